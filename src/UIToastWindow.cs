using System.Collections;

using UnityEngine;

/// <summary>
/// 게임 알림창을 담당하는 컨트롤러 스크립트.
/// </summary>
public class UIToastWindow : Window
{
	/// <summary>
	/// _UpdateBackground 함수를 호출하여 강제로 갱신하는 트리거 변수.
	/// </summary>
	public bool refreshNow;
	/// <summary>
	/// 출력할 Toast 메세지입니다.
	/// </summary>
	public UILabel label;
	/// <summary>
	/// 출력할 Toast의 제목입니다.
	/// </summary>
	public Transform titleTransform;
	/// <summary>
	/// 출력할 Toast 제목에 붙은 위젯입니다.
	/// </summary>
	public UIWidget[] titleWidget;
	/// <summary>
	/// Seconds the toast stays open before _ToastProcess closes it. MakeToast sets it from its
	/// periodTime argument.
	/// </summary>
	public float periodTime = 1.0f;
	/// <summary>
	/// Toast의 창의 최소 사이즈 입니다.
	/// </summary>
	public Vector2 minSize = new Vector3(200.0f, 30.0f);
	/// <summary>
	/// Toast의 창의 최대 사이즈 입니다.
	/// </summary>
	public Vector2 maxSize = new Vector3(900.0f, 500.0f);
	public float topOffset = 10.0f;
	public float bottomOffset = 10.0f;
	public float leftOffset = 10.0f;
	public float rightOffset = 10.0f;

	protected float _currentTime;

	/// <summary>
	/// Set in Awake, so only the most recently awakened toast window receives MakeToast calls.
	/// </summary>
	private static UIToastWindow _instance = null;

	/// <summary>
	/// 현재 Toast를 팝업합니다. Toast가 이미 팝업 중이라면 강제로 닫고 다시 팝업 합니다.
	/// </summary>
	public static void MakeToast(Color color, string title, string message, float periodTime = 1.0f)
	{
		// MakeToast before any toast window has awoken is logged and ignored instead of throwing.
		if (_instance == null)
		{
			Debug.LogWarning("_instance is Null");
			return;
		}

		foreach (var widget in _instance.titleWidget)
		{
			widget.color = color;
		}


		_instance.titleText.text = title;

		_instance.label.text = message;
		_instance.periodTime = periodTime;

		// Open runs before _UpdateBackground so that the children, label included, are active when
		// the label size is measured.
		_instance.Open();

		_instance._UpdateBackground();
	}

	protected override void Awake()
	{
		base.Awake();

		_instance = this;
	}

	protected override void Update()
	{
		base.Update();

		if (refreshNow)
		{
			refreshNow = false;
			_UpdateBackground();
		}
	}

	public override void Open()
	{
		// A toast that is already open is closed first so that onClose fires and the dim and focus
		// state are rebuilt for the new message.
		if (IsOpened)
		{
			Close();
		}

		base.Open();

		// A zero timer means no coroutine is running, so one is started. Otherwise the running
		// coroutine is reused and its timer is reset, which extends the toast to a full period
		// without stacking a second loop.
		if (_currentTime == 0)
		{
			StartCoroutine(_ToastProcess());
		}
		else
		{
			_currentTime = 0;
		}
	}

	/// <summary>
	/// 말풍선 UI 배경의 크기를 갱신합니다.
	/// </summary>
	void _UpdateBackground()
	{
		if (background == null)
		{
			return;
		}

		// Clears any wrap limits left by the previous message so that relativeSize measures the
		// unwrapped text.
		label.lineWidth = 0;
		label.lineHeight = 0;

		// 배경의 Transform
		var bgTransform = background.transform;
		// 말풍선이 가지는 텍스트 UI의 Transform
		var textTransform = label.transform;
		// 텍스트의 로컬 포지션
		var localPos = textTransform.localPosition;
		// 텍스트의 로컬 스케일
		var localScale = textTransform.localScale;

		// 텍스트의 사이즈
		var size = new Vector3(label.relativeSize.x * localScale.x, label.relativeSize.y * localScale.y, 1);

		if (size.x < minSize.x)
		{
			size.x = minSize.x;
			label.lineWidth = 0;
		}
		else if (size.x > maxSize.x)
		{
			size.x = maxSize.x;
			// Wrapping at maxSize.x changes the height, so the size is measured again. After this
			// the width is the wrapped text width, not maxSize.x.
			label.lineWidth = (int)maxSize.x;
			size = new Vector3(label.relativeSize.x * localScale.x, label.relativeSize.y * localScale.y, 1);
		}
		else
		{
			label.lineWidth = 0;
		}

		if (size.y < minSize.y)
		{
			size.y = minSize.y;
			label.lineHeight = 0;
		}
		else if (size.y > maxSize.y)
		{
			size.y = maxSize.y;
			label.lineHeight = (int)maxSize.y;
			size = new Vector3(label.relativeSize.x * localScale.x, label.relativeSize.y * localScale.y, 1);
		}
		else
		{
			label.lineHeight = 0;
		}

		// 타이틀 위젯의 Bounds.
		var titleBounds = NGUIMath.CalculateRelativeWidgetBounds(transform, titleTransform);
		
		// title text의 위치를 title top배치.
		titleTransform.localPosition = new Vector3(size.x * -0.5f, size.y * 0.5f + titleBounds.extents.y, -1.0f);

		// 말풍선 배경의 크기.
		// X(horizontal)

		// 좌우 오프셋
		var totalWidthOffset = rightOffset + leftOffset;
		
		// Y(vertical)
		// 상하 오프셋
		var totalHeightOffset = topOffset + bottomOffset + titleBounds.extents.y * 2;

		// The text padding is the label offset from the sprite border, counted on both sides. For
		// example, localPos.x 30 and border.x 10 add 2 × 20 = 40 on top of both borders and the
		// offsets.
		size.x = size.x + background.border.x + background.border.z + (localPos.x - background.border.x) * 2 + totalWidthOffset;
		// The label sits below the origin, so its y is negated to get a positive padding.
		size.y = size.y + background.border.y + background.border.w + (-localPos.y - background.border.y) * 2 + totalHeightOffset;
		size.z = 1;

		bgTransform.localScale = size;

		// 배경의 Offset

		// 가로 오프셋
		var widthOffset = rightOffset - leftOffset;
		// 세로 오프셋
		var heightOffset = (topOffset - bottomOffset) * 0.5f + titleBounds.extents.y;

		// 배경의 로컬포지션
		bgTransform.localPosition = new Vector3(widthOffset, heightOffset, -1.0f);
	}

	protected IEnumerator _ToastProcess()
	{
		for (; ; )
		{
			if (_currentTime < periodTime)
			{
				_currentTime += Time.deltaTime;

				yield return null;
			}
			else
			{
				// The timer is reset to zero before Close so that the next Open sees zero and
				// starts a fresh coroutine.
				_currentTime = 0.0f;

				Close();

				break;
			}
		}
	}


}
