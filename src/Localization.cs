using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The strings of the current language, read from Resources/Localization/&lt;code&gt; as lines
/// of "key=value" ("\n" in a value is a line break). A key with no string is shown as itself.
/// </summary>
public class Localization : SingletonBase<Localization>
{
    public string subPath = "Localization";
    public string defaultLanguageCode = "en";

    /// <summary>
    /// Raised with the system language name after every language change.
    /// </summary>
    public Action<string> onChangeLanguage;

    Dictionary<string, string> _strings = new Dictionary<string, string>();

    public string currentLanguageCode { get; private set; }

    /// <summary>
    /// The strings of the current language.
    /// </summary>
    public ICollection<string> data
    {
        get { return _strings.Values; }
    }

    static readonly string[][] _languages =
    {
        new[] { "en", "English" },
        new[] { "ko", "Korean" },
    };

    /// <summary>
    /// "ko" gives "Korean"; a code with no language here gives "English".
    /// </summary>
    public static string ConvertIso639_1ToSystemLanguage(string code)
    {
        foreach (string[] language in _languages)
            if (string.Equals(language[0], code, StringComparison.OrdinalIgnoreCase))
                return language[1];
        return "English";
    }

    static string _ConvertSystemLanguageToIso639_1(string systemLanguage)
    {
        foreach (string[] language in _languages)
            if (language[1] == systemLanguage)
                return language[0];
        return null;
    }

    public static string Localize(string key)
    {
        return Instance.Get(key);
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();
        if (currentLanguageCode == null)
            _Load(defaultLanguageCode);
    }

    /// <summary>
    /// Takes a system language name ("Korean"); one with no strings falls back to the default
    /// language.
    /// </summary>
    public void ChangeLanguage(string systemLanguageName)
    {
        string code = _ConvertSystemLanguageToIso639_1(systemLanguageName);
        if (code == null || Resources.Load<TextAsset>(subPath + "/" + code) == null)
            code = defaultLanguageCode;

        _Load(code);

        if (onChangeLanguage != null)
            onChangeLanguage(systemLanguageName);
    }

    void _Load(string code)
    {
        currentLanguageCode = code;
        _strings = new Dictionary<string, string>();

        TextAsset asset = Resources.Load<TextAsset>(subPath + "/" + code);
        if (asset == null)
            return;

        foreach (string line in asset.text.Split('\n'))
        {
            int separator = line.IndexOf('=');
            if (separator <= 0 || line.StartsWith("#"))
                continue;
            _strings[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).TrimEnd('\r').Replace("\\n", "\n");
        }
    }

    public string Get(string key)
    {
        string value;
        if (key != null && _strings.TryGetValue(key, out value))
            return value;
        return key;
    }
}
