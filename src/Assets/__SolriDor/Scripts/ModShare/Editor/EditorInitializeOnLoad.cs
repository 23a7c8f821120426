/*
 * Runs when the editor loads scripts and points EditorHelper's delegates at editor-only APIs, so
 * code that cannot reference UnityEditor can still call them. GetGameData, registered as the
 * loader, picks where a game-data asset is found. It checks for the map-editor define symbol
 * first, then for batch mode.
 */
using System.IO;
using System.Linq;
using UnityEditor;
using GamePlugins.InspectorEnhance;
using GamePlugins.Utilities.Editor;
using System;
using UnityEngine;
using SolriDor.GameFrameworks;
/// <summary>
/// 编辑器环境初始化执行类
/// </summary>
[InitializeOnLoad]
public static class EditorInitializeOnLoad
{
    static EditorInitializeOnLoad()
    {
        EditorHelper.setDirty = EditorUtility.SetDirty;
        EditorHelper.saveAssets = AssetDatabase.SaveAssets;
        EditorHelper.beginBox = (label, centerLabel, options) => GamePluginsEditorGUI.BeginBox(label, centerLabel, options);
        EditorHelper.endBox = GamePluginsEditorGUI.EndBox;
        EditorHelper.loadGameDataFromDisk = GetGameData;
    }
    public static SerializedScriptableObject GetGameData(Type type, string dataGroup)
    {
        SerializedScriptableObject ssob = null;

        //加载地编工具专用asset
        if (PlayerSettings.GetScriptingDefineSymbolsForGroup(EditorUserBuildSettings.selectedBuildTargetGroup).Split(';').ToList().Contains("SOLRIDOR_MAP_EDITOR"))
        {
            // Type GameData.ItemScriptObject maps to Item.asset. The first match found under any
            // subfolder is used, and indexing [0] throws when there is none.
            string path = Directory.GetFiles("Assets/__SolriDor/GDData", type.ToString().Replace("GameData.", "").Replace("ScriptObject", null) + ".asset", SearchOption.AllDirectories)[0];
            ssob = UnityEditor.AssetDatabase.LoadAssetAtPath<SerializedScriptableObject>(path);
        }
        else if (!Application.isBatchMode)
        {
            // The "Default" group maps to the data root. Any other group adds a subfolder of its
            // own name.
            string path = "Assets/__SolriDor/GDData/GeneratedData/data/" + (dataGroup == "Default" ? "" : dataGroup + "/") + type.ToString().Replace("GameData.", "").Replace("ScriptObject", null) + ".asset";
            ssob = GTSingleton<ResourceManager>.Instance.GetAsset<SerializedScriptableObject>(path, false, true);
        }
        else
        {
            string path = Directory.GetFiles("Assets/__SolriDor/Scripts/ModShare/Runtime/GDData", type.ToString().Replace("GameData.", "").Replace("ScriptObject", null) + ".asset", SearchOption.AllDirectories)[0];
            ssob = UnityEditor.AssetDatabase.LoadAssetAtPath<SerializedScriptableObject>(path);
        }

        return ssob;
    }
}
