/*
 * Abstract base for UI controls that forwards Unity's Awake, Start, Update and LateUpdate to
 * abstract hooks and runs a one-shot refresh whenever the refreshNow flag is set. It also manages
 * keyboard focus. Controls register in the shared ItemsRootFocuser.keyFocused stack.
 * CheckPressTabKey moves focus forward on Tab and backward on Shift+Tab, first through explicit
 * next/prev links and otherwise through the stack. Holding Tab repeats the move, timed by a static
 * counter that every control shares.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public abstract class UIControlBase : MonoBehaviour
{
	/// <summary>
	/// Seconds Tab must stay held before focus moves again. At 60 fps (deltaTime about 0.0167) the
	/// timer passes 0.2 on the 13th held frame.
	/// </summary>
	protected const float PressingThresholdTab = 0.2f;
	protected const float PressingThresholdArrow = 0.1f;
	//==============================
	public bool      refreshNow;
	
	/// <summary>
	/// Owning window, looked up in Refresh only outside play mode. When null, focus and open checks
	/// fall back to this control's own state.
	/// </summary>
	public Window    window;
	/// <summary>
	/// When set, focus is judged by selection of the background's game object, and Size comes from
	/// its scale.
	/// </summary>
	public UISprite  background;
	
	/// <summary>
	/// Gates both KeyFocus and KeyLastFocus. When false, this control never enters the keyFocused
	/// stack.
	/// </summary>
	public bool      useKeyFocus;
	//==============================
	public static readonly Vector3 hideSizeVector = Vector2.one * 0.00001f;
	//==============================
	Transform        _parent;
	Transform        _cachedTransform;
	//==============================
	#region Variables.
	protected static float          tabPressingTime;
	
	/// <summary>
	/// Explicit Shift+Tab and Tab targets, used only while the target is opened. Other controls'
	/// prev/next fields are also searched in reverse to find one that names this control.
	/// </summary>
	public UIControlBase prev;
	public UIControlBase next;
	
	//==============================
	#endregion

	//==============================
	#region Properties.
	public Transform    CachedTransform		{ get { if (_cachedTransform == null) _cachedTransform = transform; return _cachedTransform; } }
	/// <summary>
	/// The first non-null parent is cached and kept even if the transform is later reparented.
	/// </summary>
	public Transform    Parent				{ get { if (_parent == null) _parent = transform.parent; return _parent; } }
	
	public virtual bool IsFocused			{ get { return background == null ? UICamera.selectedObject == gameObject : UICamera.selectedObject == background.gameObject; } }		// The upper hierarchical limit to its OwnerWindow.
	public virtual bool IsFocusedWindow		{ get { return window == null ? IsFocused : window.IsFocused; } }
	public virtual bool IsEnabled			{ set { } get { return enabled; } }
	/// <summary>
	/// Inside a window, both the window and this object must be open or active.
	/// </summary>
	public virtual bool IsOpened			{ get { return window == null ? gameObject.activeInHierarchy : window.IsOpened && gameObject.activeInHierarchy; } }
	
	public virtual Vector2 Size				{ get { return background == null ? transform.localScale : background.transform.localScale; } }
	#endregion
	//============================================================
	#region MonoBehaviour functions.
	// Might force override that functions.
	protected abstract void OnAwake ();
	protected abstract void OnStart ();
	protected abstract void OnUpdate ();
	protected abstract void OnLateUpdate ();
	
	protected void Awake ()       {OnAwake();}
	protected void Start ()       {OnStart();}
	
	protected void Update ()
	{
		if (!enabled) return;
		// Lets the inspector trigger a refresh. The flag is cleared before OnRefresh runs, so each
		// request refreshes once. ExecuteInEditMode also runs this in the editor.
		if (refreshNow) {refreshNow = false; OnRefresh();}
		
		OnUpdate();
	}
	protected void LateUpdate ()  {OnLateUpdate();}
	protected virtual void OnRefresh ()   {Refresh();}
	
	protected virtual void OnEnable ()
	{
		// Re-enabling appends this control to the end of the focus stack.
		if (IsEnabled)
			KeyLastFocus();
	}
	protected virtual void OnDisable ()
	{
	}
	protected virtual void OnDrawGizmos ()
	{
	}
	#endregion
	//============================================================

	//============================================================
	#region Virtual functions.
	public virtual void Refresh ()                        { if (!Application.isPlaying) window = Window.FindWindow(transform); }
	
	/// <summary>
	/// Only to be called once.
	/// </summary>
	public virtual void KeyFocus ()
	{
		if (useKeyFocus)
			ItemsRootFocuser.keyFocused.Current = this;
	}
	/// <summary>
	/// To be called any number of times.
	/// </summary>
	public void KeyLastFocus ()
	{ 
		if (useKeyFocus)
			ItemsRootFocuser.keyFocused.AddLast(this);
	}
	public virtual void CheckPressTabKey ()
	{
		bool downTab = false;
		DontOverlapStack<UIControlBase> keyFocused = ItemsRootFocuser.keyFocused;
		
		// downTab is true only on the press frame. Held time accumulates on every frame Tab is
		// down.
		downTab = Input.GetKeyDown(KeyCode.Tab);
		if (Input.GetKey(KeyCode.Tab)) tabPressingTime += Time.deltaTime;
		
		// The press frame fires immediately. Resetting the timer makes held repeats fire after
		// each further 0.2 s.
		if (downTab || tabPressingTime > PressingThresholdTab)
		{
			tabPressingTime = 0;
			
			if (!GUIMainBase.IsPressShift)
			{
				// The current focus is moved to the end of the stack before handing focus to the
				// linked next control.
				if (next != null && next.IsOpened)
				{
					keyFocused.MoveLast(keyFocused.Current);
					keyFocused.Current = next;
				}
				else
				{
					keyFocused.Next();
					
					// Inactive dim windows are popped so IsOverTheDim tests against a live top
					// dim.
					while (Window.dimStack.Current != null && !Window.dimStack.Current.cachedGameObject.activeInHierarchy)
					{
						Window.dimStack.RemoveCurrent();
					}
					
					// 이건 좋지 않음, 왜냐하면 특별히 Refresh or OnEnable or OnDisable 이런 곳에서 Register()를 하지 않아도 실행되어 lastStack에 연결되기 때문임.
					// 이건 좋지 않음, 가령 닫히는 script가 좀 느게 삭제되기 때문임.
					// 만약 창을 닫을 때 그 window가 포함한 script들을 다 지우고 가는 구조라면 좋은방법이지만, 그게 아니라면 안됨.
					List<UIControlBase> items = keyFocused.GetData();
					// Prefers an opened item above the dim that declares this control as its prev.
					UIControlBase foundItem = items.Find(c => c.IsOpened && Window.IsOverTheDim(c) && c.prev == this);
					
					foreach (UIControlBase c in items)
						if (c.IsOpened && Window.IsOverTheDim(c))
							Debug.Log(c.name + ":" + (c.prev == this));
					
					if (foundItem != null)
					{
						keyFocused.Current = foundItem;
						Debug.LogWarning("FIND " + keyFocused.Current);
					}
					else
					{
						// Fallback: the first opened item above the dim other than this one, in
						// stack order. If there is none, focus stays on this control.
						List<UIControlBase> itself = items.FindAll(c => c.IsOpened && Window.IsOverTheDim(c));
						if (itself.Exists(c => c != this))
						{
							for (int i=0; i<itself.Count; i++)
								if (this != itself[i])
								{
									keyFocused.Current = itself[i];
									Debug.LogWarning("FIND2 " + keyFocused.Current);
									break;
								}
						}
						else
						{
							keyFocused.Current = this;
							Debug.LogWarning("Not FIND");
						}
					}
				}
			}
			else
			{
				// Mirrors the Tab branch, moving the current focus to the front and searching for
				// items whose next is this control.
				if (prev != null && prev.IsOpened)
				{
					keyFocused.MoveFirst(keyFocused.Current);
					keyFocused.Current = prev;
				}
				else
				{
					keyFocused.Prev();
					
					while (Window.dimStack.Current != null && !Window.dimStack.Current.cachedGameObject.activeInHierarchy)
					{
						Window.dimStack.RemoveCurrent();
					}
					
					List<UIControlBase> items = keyFocused.GetData();
					UIControlBase foundItem = items.Find(c => c.IsOpened && Window.IsOverTheDim(c) && c.next == this);
					
					if (foundItem != null)
					{
						keyFocused.Current = foundItem;
						Debug.LogWarning("FIND " + keyFocused.Current);
					}
					else
					{
						List<UIControlBase> itself = items.FindAll(c => c.IsOpened && Window.IsOverTheDim(c));
						if (itself.Exists(c => c != this))
						{
							for (int i=0; i<itself.Count; i++)
								if (this != itself[i])
								{
									keyFocused.Current = itself[i];
									Debug.LogWarning("FIND2 " + keyFocused.Current);
									break;
								}
						}
						else
						{
							keyFocused.Current = this;
							Debug.LogWarning("Not FIND");
						}
					}
				}
			}
			
			// Applying focus when UIItemsControl is focused.
			UIItemsRootControl currentKeyFocusControl = GUIMainBase.FindCurrentKeyFocus() as UIItemsRootControl;
			// If the new focus is an items root with nothing picked, item 0 is picked as Selected1
			// with the cursor moved.
			if (currentKeyFocusControl != null && currentKeyFocusControl.PickedItems.Count == 0)
			{
				currentKeyFocusControl.ResetPickedItems();
				currentKeyFocusControl.Pick(0, SelectedState.Selected1, true);
			}
		}
	}
	//==============================
	#endregion
}
