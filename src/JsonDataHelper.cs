/*
 * Loads JSON text assets from Resources, one set per language, and gives out either the set for
 * the current language or the whole list. Setting refreshJsonList makes the next OnUpdate, which
 * also runs in the editor, clear jsonList. It then builds one JsonDataSet for each entry of
 * languageCode, filled from the folder subPath/lang. The getters load nothing themselves and
 * return only what the last refresh built.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using GoogleFu;

#region TheCodeToEdit

[ExecuteInEditMode]
public class JsonDataHelper : SingletonBase<JsonDataHelper>
{
    public string subPath = "Json";
    public string[] languageCode = new string[] { "en", "ko" };

    public bool refreshJsonList = false;

    [SerializeField]
    public List<JsonDataSet> jsonList;


    /// <summary>
    /// Keeps a list that was already deserialized and only creates an empty one when none exists.
    /// </summary>
    protected override void OnAwake()
    {
        base.OnAwake();
        if (jsonList == null)
        {
            jsonList = new List<JsonDataSet>();
        }
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        if (refreshJsonList)
        {
            UpdateJsonDataSet();
        }
    }

    private void UpdateJsonDataSet()
    {
        // The flag is cleared first, so each request triggers exactly one rebuild.
        refreshJsonList = false;

        jsonList.Clear();

        foreach (var lang in languageCode)
        {
            JsonDataSet set = new JsonDataSet(lang);

            UpdateJsonDATA(set);

            jsonList.Add(set);
        }
    }

    private void UpdateJsonDATA(JsonDataSet set)
    {
        set.data = constructJsonDATA(set.languageCode);
    }



    // return Json DATA of 1 example
    private JsonDataUnit[] constructJsonDATA(string langCode, int level = 0)
    {
        // With subPath "Json" and langCode "en" this gives "Json/en".
        string path = string.Format("{0}/{1}", subPath, langCode);
            
        // Resources.LoadAll 는 folder의 asset 을 load 할 때 폴더의 파일명에 대해 custom sort를 하지 않음. (. ~ A ~ z ~ 가;;;)
        // 그래서 파일명오름차순이 아니라 Hierarchy의 순서대로만 보여짐...
        UnityEngine.Object[] assets = Resources.LoadAll(path, typeof(TextAsset));
        // An empty or missing folder yields null, so that language's set keeps null data.
        if (assets == null || assets.Length == 0)
        {
            return null;
        }

        JsonDataUnit[] data = new JsonDataUnit[assets.Length];
        for (int i = 0; i < assets.Length; i++)
        {
            TextAsset asset = (TextAsset)assets[i];
            data[i] = new JsonDataUnit(asset);
        }
        return data;
    }

    /// <summary>
    /// Falls back to the first set when no code matches the current language. An empty jsonList
    /// makes that index throw.
    /// </summary>
    public JsonDataUnit[] getJsonDataUnit()
    {
        string curLangCode = Localization.Instance.currentLanguageCode;

        foreach (var item in jsonList)
        {
            if (item.languageCode.Equals(curLangCode))
            {
                return item.data;
            }
        }
        // if 'in-Editor' mode 'Localized Language' does 'not' worked.
        return jsonList[0].data;
    }

	/// <summary>
	/// Returns the helper's own list rather than a copy, so callers see the latest refresh and any
	/// change they make alters the helper's state.
	/// </summary>
	public List<JsonDataSet> getJsonDataSet()
	{
		return jsonList;
	}
}

[Serializable]
public class JsonDataSet
{
    public string languageCode;
    public JsonDataUnit[] data;

    public JsonDataSet(string l)
    {
        languageCode = l;
    }
}

[Serializable]
public class JsonDataUnit
{
    public string name;
    public TextAsset asset;

    public JsonDataUnit() { }

    public JsonDataUnit(TextAsset a)
    {
        name = a.name;
        asset = a;
    }
}

#endregion
