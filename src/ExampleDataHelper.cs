/*
 * Loads built-in example text assets from Resources, grouped by language and then by controller,
 * and returns the list for the current language and platform. Setting refreshExample makes the
 * next OnUpdate clear exampleList and build one ExampleDataSet per language. Each set holds one
 * ControllerData per entry in controller, filled from subPath/lang/controller. The assets of each
 * folder are reordered by a comparator that zero-pads the numeric parts of their names, so the
 * order follows those numbers instead of load order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using GoogleFu;

#region TheCodeToEdit

[ExecuteInEditMode]
public class ExampleDataHelper : SingletonBase<ExampleDataHelper>
{
    public string subPath = "BuiltInExample";
    public string[] languageCode = new string[] { "en", "ko" };
    public string[] controller = new string[] { "CAR_CONT", "OpenCM7.0" };

    public bool refreshExample = false;


    //아래 변수는 SybeVelExampleProject/Resources/{BuiltInExample} 폴더의 {lang} 폴더 하위에 {controller} 폴더가 존재하고 {controller}의 하위에 TextAsset(TSKs)이 존재 함
    [SerializeField]
    public List<ExampleDataSet> exampleList;


    protected override void OnAwake()
    {
        base.OnAwake();
        if (exampleList == null)
        {
            exampleList = new List<ExampleDataSet>();
        }
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();        
        if (refreshExample)
        {
            UpdateExampleDataSet();
        }
    }

    private void UpdateExampleDataSet()
    {
        // The flag is cleared first, so each request triggers exactly one rebuild.
        refreshExample = false;

        exampleList.Clear();

        foreach (var lang in languageCode) 
        {
            ExampleDataSet set = new ExampleDataSet(lang);

            UpdateExampleDATA(set);

            exampleList.Add(set);
        }
    }

    private void UpdateExampleDATA(ExampleDataSet set) 
    {
        set.data = constructExampleDATA(set.languageCode); 
    }


    private ControllerData[] constructExampleDATA(string langCode) {
        // An entry is created for each controller even when its folder is empty, so data always
        // has controller.Length entries. An empty folder leaves that entry's example array null.
        ControllerData[] data = new ControllerData[controller.Length];

        for (int i = 0; i < controller.Length; i++)
        { 
            // For example "BuiltInExample/en/CAR_CONT".
            string path = string.Format("{0}/{1}/{2}", subPath, langCode, controller[i]);

            ControllerData cont = new ControllerData(controller[i]);
            data[i] = cont;

            // Resources.LoadAll 는 folder의 asset 을 load 할 때 폴더의 파일명에 대해 custom sort를 하지 않음. (. ~ A ~ z ~ 가;;;)
            // 그래서 파일명오름차순이 아니라 Hierarchy의 순서대로만 보여짐...
            TextAsset[] assets = Resources.LoadAll<TextAsset>(path);
            // Each name is split on '_', and every part that parses as a 16-bit integer is padded
            // to at least three digits before the strings are compared. "ex_2" becomes "ex_002"
            // and "ex_10" becomes "ex_010", so ex_2 sorts first, whereas a plain comparison would
            // put ex_10 first. Padding only reaches three digits, so numeric order holds only up
            // to 999.
            Array.Sort<TextAsset>(assets, delegate(TextAsset t1, TextAsset t2)
            {
                string padded1 = string.Empty;
                string padded2 = string.Empty;

                string[] n1 = t1.name.Split('_');
                string[] n2 = t2.name.Split('_');
                
                for (int j = 0; j < n1.Length; j++)
                {
                    // Parts that are not numbers, or that fall outside the Int16 range, throw here
                    // and are kept unchanged.
                    try { n1[j] = Convert.ToInt16(n1[j]).ToString("D3"); }
                    catch (Exception) { }
                    padded1 += n1[j];
                    if (j < n1.Length - 1) padded1 += '_';
                }

                for (int j = 0; j < n2.Length; j++)
                {
                    try { n2[j] = Convert.ToInt16(n2[j]).ToString("D3"); }
                    catch (Exception) { }
                    padded2 += n2[j];
                    if (j < n2.Length - 1) padded2 += '_';
                }

                return padded1.CompareTo(padded2);
            });

            if (assets == null || assets.Length == 0) {
                continue;
            }

            cont.example = new ExampleData[assets.Length];
            for (int j = 0; j < assets.Length; j++)
            {
                TextAsset asset = assets[j];
                cont.example[j]= new ExampleData(asset);
            }
        }

        return data;
    }

    /// <summary>
    /// Returns the examples of the first controller entry named like TSKCommon.platform, inside the
    /// set for the current language. There is no fallback to another language, so any mismatch
    /// yields null, and so does an empty folder.
    /// </summary>
    public ExampleData[] getExampleData()
    {
        string curLangCode = Localization.Instance.currentLanguageCode;

        foreach (var item in exampleList)
        {
            if (item.languageCode.Equals(curLangCode))
            {
                foreach (var ctrl in item.data)
                {
                    if (ctrl.controller.Equals(TSKCommon.platform))
                    {
                        return ctrl.example;
                    }
                }
            }
        }

        return null;
    }
}


[Serializable]
public class ExampleDataSet
{
    public string languageCode;
    public ControllerData[] data;

    public ExampleDataSet(string l) {
        languageCode = l;
    }
}

[Serializable]
public class ControllerData
{
    public string controller;       // controller name
    public ExampleData[] example;   // TSKs

    public ControllerData(string c) {
        controller = c;
    }
}


[Serializable]
public class ExampleData
{
    public string name;
    public TextAsset asset;   // TSK

    public ExampleData() { }

    public ExampleData(TextAsset a)
    {
        name = a.name;
        asset = a;
    }
}

#endregion
