/*
 * Loads help-block text assets from Resources, one set per language, and returns the set for the
 * current language. Setting refreshHelpBlockList makes the next OnUpdate clear helpBlockList and
 * rebuild it. OnUpdate also runs in the editor because of ExecuteInEditMode. The rebuild makes one
 * BlockDataSet for each entry of languageCode, filled from the folder subPath/lang.
 * getBlockDataUnit loads nothing itself, so it sees only what the last refresh built.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using GoogleFu;

#region TheCodeToEdit

[ExecuteInEditMode]
public class BlockDataHelper : SingletonBase<BlockDataHelper>
{
    public string subPath = "HelpBlock";
    public string[] languageCode = new string[] { "en", "ko" };

    public bool refreshHelpBlockList = false;

    [SerializeField]
    public List<BlockDataSet> helpBlockList;


    /// <summary>
    /// Keeps a list that was already deserialized and creates an empty one only when none exists,
    /// so the lookups below never meet a null list.
    /// </summary>
    protected override void OnAwake()
    {
        base.OnAwake();
        if (helpBlockList == null)
        {
            helpBlockList = new List<BlockDataSet>();
        }
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        if (refreshHelpBlockList)
        {
            UpdateBlockDataSet();
        }
    }

    private void UpdateBlockDataSet()
    {
        // The flag is cleared first, so each request triggers exactly one rebuild.
        refreshHelpBlockList = false;

        // Clearing before rebuilding drops the sets of languages that are no longer in
        // languageCode.
        helpBlockList.Clear();

        foreach (var lang in languageCode)
        {
            BlockDataSet set = new BlockDataSet(lang);

            UpdateBlockDATA(set);

            helpBlockList.Add(set);
        }
    }

    private void UpdateBlockDATA(BlockDataSet set)
    {
        set.data = constructBlockDATA(set.languageCode);
    }



    // return block DATA of 1 example
    private BlockDataUnit[] constructBlockDATA(string langCode, int level = 0)
    {
        // With subPath "HelpBlock" and langCode "ko" this gives "HelpBlock/ko".
        string path = string.Format("{0}/{1}", subPath, langCode);
            
        // Resources.LoadAll 는 folder의 asset 을 load 할 때 폴더의 파일명에 대해 custom sort를 하지 않음. (. ~ A ~ z ~ 가;;;)
        // 그래서 파일명오름차순이 아니라 Hierarchy의 순서대로만 보여짐...
        UnityEngine.Object[] assets = Resources.LoadAll(path, typeof(TextAsset));
        // An empty or missing folder yields null, so that language's set keeps null data.
        if (assets == null || assets.Length == 0)
        {
            return null;
        }

        BlockDataUnit[] data = new BlockDataUnit[assets.Length];
        for (int i = 0; i < assets.Length; i++)
        {
            // The cast holds because LoadAll was limited to TextAsset.
            TextAsset asset = (TextAsset)assets[i];
            data[i] = new BlockDataUnit(asset);
        }
        return data;
    }

    /// <summary>
    /// Returns the data of the first set whose code equals the current language, or else the data
    /// of the first set. An empty helpBlockList makes that index throw.
    /// </summary>
    public BlockDataUnit[] getBlockDataUnit()
    {
        string curLangCode = Localization.Instance.currentLanguageCode;

        foreach (var item in helpBlockList)
        {
            if (item.languageCode.Equals(curLangCode))
            {
                return item.data;
            }
        }
        // if 'in-Editor' mode 'Localized Language' does 'not' worked.
        return helpBlockList[0].data;
    }
}

[Serializable]
public class BlockDataSet
{
    public string languageCode;
    public BlockDataUnit[] data;

    public BlockDataSet(string l)
    {
        languageCode = l;
    }
}

/// <summary>
/// The name is copied from the asset when the unit is built and is not updated afterwards.
/// </summary>
[Serializable]
public class BlockDataUnit
{
    public string name;
    public TextAsset asset;

    public BlockDataUnit() { }

    public BlockDataUnit(TextAsset a)
    {
        name = a.name;
        asset = a;
    }
}

#endregion
