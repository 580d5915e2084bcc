/*
 * Builds lists of example text assets from Resources, grouped by language and category, and
 * returns the list for the current language. refreshCategory rebuilds scratchCategory from the
 * names in exampleCategory. refreshExample rebuilds scratchExamples with one ScratchDataSet per
 * language. For each category, a set loads either one folder or, for leveled categories, up to
 * four level folders. Each folder that holds assets becomes a ScratchData carrying the category's
 * image. Examples are built from scratchCategory, so categories must exist before an example
 * refresh does anything.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using GoogleFu;

#region TheCodeToEdit

[ExecuteInEditMode]
public class ScratchDataHelper : SingletonBase<ScratchDataHelper>
{
    public string subPath = "BuiltInExample";
    public string[] languageCode = new string[] { "en", "ko" };
    public string[] exampleCategory = new string[] { "CM-150" };

    public bool refreshCategory = false;
    public bool refreshExample = false;

    [SerializeField]
    public List<ScratchDATACategory> scratchCategory;

    [SerializeField]
    public List<ScratchDataSet> scratchExamples;


    protected override void OnAwake()
    {
        base.OnAwake();
        if (scratchCategory == null)
        {
            scratchCategory = new List<ScratchDATACategory>();
        }
        if (scratchExamples == null)
        {
            scratchExamples = new List<ScratchDataSet>();
        }
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        // Categories are rebuilt before examples, so setting both flags in the same frame builds
        // the examples from the new categories.
        if (refreshCategory)
        {
            UpdateScratchCategory();
        }

        if (refreshExample)
        {
            UpdateScratchDataSet();
        }
    }

    private void UpdateScratchCategory()
    {
        refreshCategory = false;

        // Rebuilt entries get only a name, so hasLevel is false and image is null. Values set on
        // the previous entries are lost.
        scratchCategory.Clear();

        foreach (var category in exampleCategory)
        {
            ScratchDATACategory sc = new ScratchDATACategory(category);
            scratchCategory.Add(sc);
        }
    }

    private void UpdateScratchDataSet()
    {
        refreshExample = false;

        // With no categories the flag is still cleared, but scratchExamples is left as it was.
        if (scratchCategory == null || scratchCategory.Count == 0)
        {
            return;
        }

        scratchExamples.Clear();

        foreach (var lang in languageCode) 
        {
            ScratchDataSet set = new ScratchDataSet(lang);

            UpdateScratchDATA(set);

            scratchExamples.Add(set);
        }
    }

    private void UpdateScratchDATA(ScratchDataSet set) 
    {
        foreach (var scratch in scratchCategory)
        {
            string cat = scratch.category;
            if (scratch.hasLevel)
            {
                // Leveled categories try the four folders for levels 1 to 4. For category "CM-150"
                // and language "en", j = 2 gives the path "BuiltInExample/en/CM-150 L2". Levels
                // without assets are skipped.
                for (int j = 1; j < 5; j++)
                {
                    cat = string.Format("{0} L{1}", scratch.category, j.ToString());

                    ScratchData data = constructScratchDATA(set.languageCode, cat, j);
                    if (data != null)
                    {
                        // Every ScratchData built from one category refers to that category's
                        // image.
                        data.image = scratch.image;
                        set.data.Add(data);
                    }
                }
            }
            else
            {
                ScratchData data = constructScratchDATA(set.languageCode, cat);
                if (data != null)
                {
                    data.image = scratch.image;
                    set.data.Add(data);
                }
            }
        }
    }




    // return TSKs of 1 example(sampleName)
    private ScratchData constructScratchDATA(string langCode, string category, int level = 0)
    {
        // For an unleveled category this gives, for example, "BuiltInExample/en/CM-150".
        string path = string.Format("{0}/{1}/{2}", subPath, langCode, category);
            
        // Resources.LoadAll 는 folder의 asset 을 load 할 때 폴더의 파일명에 대해 custom sort를 하지 않음. (. ~ A ~ z ~ 가;;;)
        // 그래서 파일명오름차순이 아니라 Hierarchy의 순서대로만 보여짐...
        UnityEngine.Object[] assets = Resources.LoadAll(path, typeof(TextAsset));
        if (assets == null || assets.Length == 0)
        {
            return null;
        }

        // The category stored here is the folder name, so leveled data carries the suffix, as in
        // "CM-150 L2". Level stays 0 for unleveled categories.
        ScratchData data = new ScratchData(category, level);
        data.unit = new ScratchDataUnit[assets.Length];
        for (int i = 0; i < assets.Length; i++)
        {
            TextAsset asset = (TextAsset)assets[i];
            data.unit[i] = new ScratchDataUnit(asset);    
        }
        return data;
    }


    /// <summary>
    /// Falls back to the first set's list when no code matches the current language. An empty
    /// scratchExamples makes that index throw.
    /// </summary>
    public List<ScratchData> getScratchData()
    {
        string curLangCode = Localization.Instance.currentLanguageCode;

        foreach (var item in scratchExamples)
        {
            if (item.languageCode.Equals(curLangCode))
            {
                return item.data;
            }
        }

        // if 'in-Editor' mode 'Localized Language' does 'not' worked.
        return scratchExamples[0].data;
    }
}

[Serializable]
public class ScratchDataSet
{
    public string languageCode;
    public List<ScratchData> data;

    public ScratchDataSet(string l)
    {
        languageCode = l;
        data = new List<ScratchData>();
    }
}

[Serializable]
public class ScratchData
{
    public string category;     // Monthly, Free 등
    public Texture2D image;
    public int level;
    public ScratchDataUnit[] unit;   // TSKs

    public ScratchData(string c, int l = 0)
    {
        category = c;
        level = l;
    }
}


[Serializable]
public class ScratchDataUnit
{
    public string name;
    public TextAsset asset;   // TSK

    public ScratchDataUnit() { }

    public ScratchDataUnit(TextAsset a)
    {
        name = a.name;
        asset = a;
    }
}

/// <summary>
/// Describes one example folder. hasLevel selects the four-level folder scheme in
/// UpdateScratchDATA, and image is copied onto each ScratchData built from this category.
/// </summary>
[Serializable]
public class ScratchDATACategory
{
    public string category;
    public bool hasLevel = false;
    public Texture2D image;

    public ScratchDATACategory() { }

    public ScratchDATACategory(string c)
    {
        category = c;
    }

    public ScratchDATACategory(string c, Texture2D t)
    {
        category = c;
        image = t;
    }
}

#endregion
