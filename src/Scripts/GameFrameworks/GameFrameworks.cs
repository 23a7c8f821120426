/*
 * Runtime helpers: a lazily created singleton, asset loading through AssetDatabase, and
 * EditorHelper, a set of delegates that editor code assigns so runtime code can call editor
 * functions.
 */
using System;
using GamePlugins.InspectorEnhance;
using UnityEditor;
using UnityEngine;

namespace SolriDor.GameFrameworks
{
    /// <summary>
    /// 单例
    /// </summary>
    public class GTSingleton<T> where T : class, new()
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                    instance = new T();
                return instance;
            }
        }
    }

    /// <summary>
    /// 资源加载: 编辑器下通过AssetDatabase加载
    /// </summary>
    public class ResourceManager
    {
        /// <param name="path">inGameRes为true时是Assets/GameRes/下的路径</param>
        public T GetAsset<T>(string path, bool inGameRes, bool sync) where T : UnityEngine.Object
        {
            // With inGameRes, Story/a.asset becomes Assets/GameRes/Story/a.asset; otherwise the
            // path is used as given.
            return AssetDatabase.LoadAssetAtPath<T>((inGameRes ? "Assets/GameRes/" : "") + path);
        }
    }

    /// <summary>
    /// 运行时代码调用编辑器功能的入口, 由编辑器启动时设置
    /// </summary>
    public static class EditorHelper
    {
        /// <summary>
        /// Each delegate is null until assigned, and invoking an unset one throws.
        /// </summary>
        public static Action<UnityEngine.Object> setDirty;
        public static Action saveAssets;
        public static Action<string, bool, GUILayoutOption[]> beginBox;
        public static Action endBox;
        public static Func<Type, string, SerializedScriptableObject> loadGameDataFromDisk;
    }
}
