using UnityEngine;

/// <summary>
/// A tooltip with a title, a subtitle and a text, shown beside the pointer.
/// </summary>
public class UIPreview : MonoBehaviour
{
    public UILabel titleLabel;
    public UILabel subTitleLabel;
    public UILabel textLabel;

    static UIPreview _instance;

    void Awake()
    {
        _instance = this;
    }

    void OnDestroy()
    {
        if (_instance == this)
            _instance = null;
    }

    /// <summary>
    /// A null item hides the preview.
    /// </summary>
    public static void ShowText(GameObject target, PreviewItem item, Vector2 mousePos)
    {
        if (_instance == null)
            return;

        if (item == null)
        {
            NGUITools.SetActiveChildren(_instance.gameObject, false);
            return;
        }

        NGUITools.SetActiveChildren(_instance.gameObject, true);
        if (_instance.titleLabel != null) _instance.titleLabel.text = item.title;
        if (_instance.subTitleLabel != null) _instance.subTitleLabel.text = item.subTitle;
        if (_instance.textLabel != null) _instance.textLabel.text = item.previewText;
    }
}
