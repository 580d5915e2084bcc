using UnityEngine;

/// <summary>
/// Shows the localized string of its key on a label, again after every language change. A label
/// text that Localize did not write is handed to _ChangeKey first.
/// </summary>
public class UILocalize : MonoBehaviour
{
    public UILabel label;
    public string key;

    string _localizedText;

    protected virtual void Awake()
    {
        if (label == null)
            label = GetComponent<UILabel>();
    }

    protected virtual void OnEnable()
    {
        Localization.Instance.onChangeLanguage += _OnChangeLanguage;
        Localize();
    }

    protected virtual void OnDisable()
    {
        Localization localization = Localization.Instance;
        if (localization != null)
            localization.onChangeLanguage -= _OnChangeLanguage;
    }

    void _OnChangeLanguage(string language)
    {
        Localize();
    }

    protected virtual void _ChangeKey(string text)
    {
    }

    public virtual void Localize()
    {
        if (label == null)
            return;

        if (!string.IsNullOrEmpty(label.text) && label.text != _localizedText)
            _ChangeKey(label.text);

        if (!string.IsNullOrEmpty(key))
            label.text = Localization.Instance.Get(key);

        _localizedText = label.text;
    }

    public void ResetKey()
    {
        key = string.Empty;
        _localizedText = null;
    }
}
