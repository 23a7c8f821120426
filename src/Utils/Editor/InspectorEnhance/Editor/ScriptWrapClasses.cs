/*
 * Pairs text assets with BaseDataClass assets found in the txt/ and data/ folders next to this
 * asset, and converts the text into those assets in bulk. FixAll rebuilds wappers by matching
 * asset names, and NeedFix shows the error box while that list is absent or holds an incomplete
 * pair. WarpAll parses every pair before calling OnPostAllDataGenerated on any target, so
 * post-processing runs after all tables are parsed. DataWapper performs the same steps for a
 * single pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GamePlugins.InspectorEnhance;
using UnityEditor;
using UnityEngine;
using SolriDor;

public class UnityDataWrapper : SerializedScriptableObject
{
    public DataWapper[] wappers;
    private static Dictionary<Type, Action> customCheck =null;

    public static Dictionary<Type, Action> CustomCheck
    {
        get
        {
            if (customCheck==null)
                InitCheck();
            
            return customCheck;
        }
    }


    [InfoBox("发现内部错误，请先一键修复", InfoMessageType.Error, "NeedFix")]
    [Button("一键修复+整理")]
    public void FixAll()
    {
        // The folders are found by replacing the asset file name in its own path:
        // Assets/Config/Tables.asset named Tables gives Assets/Config/txt/ and
        // Assets/Config/data/.
        var path = AssetDatabase.GetAssetPath(this).Replace(name + ".asset", "txt/");
        var path2 = AssetDatabase.GetAssetPath(this).Replace(name + ".asset", "data/");
        var guid = AssetDatabase.FindAssets("", new string[] {path});
        var guid2 = AssetDatabase.FindAssets("", new string[] {path2});
        Dictionary<string, TextAsset> textAssets = new Dictionary<string, TextAsset>();
        foreach (var s in guid)
        {
            var p = AssetDatabase.GUIDToAssetPath(s);
            // Every asset in the folder is listed. Assets of another type load as null and are
            // skipped.
            var t = AssetDatabase.LoadAssetAtPath(p, typeof(TextAsset)) as TextAsset;
            if (t != null)
            {
                // Keys drop "Data" and "ScriptObject", so ItemData and ItemScriptObject both
                // become Item. If two assets reduce to the same key, the one loaded later replaces
                // the earlier one.
                textAssets[t.name.Replace("Data", "").Replace("ScriptObject", "")] = t;
            }
        }

        Dictionary<string, BaseDataClass> BaseDataClasses = new Dictionary<string, BaseDataClass>();
        foreach (var s in guid2)
        {
            var p = AssetDatabase.GUIDToAssetPath(s);
            var t = AssetDatabase.LoadAssetAtPath(p, typeof(BaseDataClass)) as BaseDataClass;
            if (t != null)
            {
                BaseDataClasses[t.name.Replace("Data", "").Replace("ScriptObject", "")] = t;
            }
        }

        List<DataWapper> dataWappers = new List<DataWapper>();
        foreach (var s in textAssets.Keys)
        {
            // Only names found in both folders form a pair; a text asset without a matching target
            // is dropped.
            if (BaseDataClasses.ContainsKey(s))
            {
                DataWapper w = new DataWapper();
                
                w.data = textAssets[s];
                w.target = BaseDataClasses[s];
                dataWappers.Add(w);
            }
        }


        // The whole array is replaced, so any earlier pairs not rebuilt here are lost. The asset
        // is marked dirty so the save below writes it.
        wappers = dataWappers.ToArray();
       
        
        EditorUtility.SetDirty(this);
        AssetDatabase.SaveAssets();
    }

    public bool NeedFix
    {
        get
        {
            if (wappers == null) return true;
            foreach (var wapper in wappers)
            {
                if (wapper.data==null || wapper.target==null)
                {
                    return true;
                }
            }
            return false;
        }
    }

    [GUIColor(0, 1, 0)]
    [Button("转换所有",40)]
    public void WarpAll()
    {
        // Errors are caught for each entry, so one bad table doesn't stop the rest. Warp already
        // shows its own dialog for parse failures; this catch logs whatever still gets out.
        foreach (var dataWapper in wappers)
        {
            try
            {
                dataWapper.Warp();
            }
            catch (Exception e)
            {
                Debug.Log("转换过程发生错误!" + e);
            }
        }
        
        // This second pass starts only after every target has been parsed.
        foreach (var dataWapper in wappers)
        {
            try
            {
                dataWapper.target.OnPostAllDataGenerated();
            }
            catch (Exception e)
            {
                Debug.Log("转换过程发生错误!" + e);
            }
        }

        AssetDatabase.SaveAssets();
    }



    public static void InitCheck()
    {
    }

    public static void Check(BaseDataClass baseDataStorageClass, BaseDataClass target,
        string checkFieldName)
    {
        if (string.IsNullOrEmpty(checkFieldName))
        {
        }
    }
}


public class DataWapper
{
    public TextAsset data;
    public BaseDataClass target;

    [Button("转换")]
    public void WarpSingle()
    {
        // Unlike WarpAll, this has no try here, so an exception from OnPostAllDataGenerated stops
        // the save.
        Warp();
        target.OnPostAllDataGenerated();
        AssetDatabase.SaveAssets();
    }

    public void Warp()
    {
        try
        {
            target.ParseJson(data.text);
        }
        catch (Exception e)
        {
            EditorUtility.DisplayDialog($"{data.name}表转换失败，详情如下", e.Message, "OK");
            Debug.LogError(e.Message);
        }

        // The target is marked dirty even when parsing failed, so it is saved with whatever state
        // ParseJson left behind.
        EditorUtility.SetDirty(target);
    }

    
}
