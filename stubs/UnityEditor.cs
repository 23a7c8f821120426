// Stand-in for the Unity editor (UnityEditor): an AssetDatabase that keeps assets as JSON files under the
// project folder, dialogs that print and answer OK, the editor IMGUI calls as a text renderer, menus,
// selection and the build settings' defines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    [AttributeUsage(AttributeTargets.Class)]
    public class InitializeOnLoadAttribute : Attribute
    {
    }

    public static class AssetDatabase
    {
        // main assets loaded this session by full path, the text last read or written for each, and the guids handed out
        static Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static Dictionary<string, string> saved = new Dictionary<string, string>();
        static Dictionary<string, string> guids = new Dictionary<string, string>();

        internal static void Reset()
        {
            cache.Clear();
            saved.Clear();
            guids.Clear();
        }

        static string Normal(string path)
        {
            path = path.Replace('\\', '/');
            return path.StartsWith("./") ? path.Substring(2) : path;
        }

        public static string GetAssetPath(Object asset) => asset?.assetPath ?? "";

        public static void CreateAsset(Object asset, string path)
        {
            asset.assetPath = Normal(path);
            asset.name = Path.GetFileNameWithoutExtension(path);
            cache[Path.GetFullPath(path)] = asset;
            Write(asset);
        }

        public static void AddObjectToAsset(Object objectToAdd, Object assetObject)
        {
            objectToAdd.assetPath = assetObject.assetPath;
        }

        // writes every loaded asset whose content changed since it was read or written
        public static void SaveAssets()
        {
            foreach (var asset in cache.Values.Where(a => a.assetPath.EndsWith(".asset")).ToList())
                Write(asset);
        }

        /// <summary>
        /// Only drops cached text assets so they are read again. Unity's Refresh also imports
        /// changed and new files of every kind.
        /// </summary>
        public static void Refresh()
        {
            foreach (var key in cache.Where(p => p.Value is TextAsset).Select(p => p.Key).ToList())
                cache.Remove(key);
        }

        static void Write(Object asset)
        {
            string full = Path.GetFullPath(asset.assetPath);
            string text = JsonConvert.SerializeObject(asset, typeof(Object), Settings(asset.assetPath));
            if (saved.TryGetValue(full, out var old) && old == text)
                return;
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            File.WriteAllText(full, text);
            saved[full] = text;
        }

        public static T LoadAssetAtPath<T>(string assetPath) where T : Object => LoadAssetAtPath(assetPath, typeof(T)) as T;

        public static Object LoadAssetAtPath(string assetPath, Type type)
        {
            assetPath = Normal(assetPath);
            string full = Path.GetFullPath(assetPath);
            if (!cache.TryGetValue(full, out var asset))
            {
                if (!File.Exists(full))
                    return null;
                string ext = Path.GetExtension(full), text = File.ReadAllText(full);
                // Only .txt, .json and .asset files load here, with .asset read as JSON. Any other
                // extension gives null, whereas Unity loads every imported asset type.
                if (ext == ".txt" || ext == ".json")
                    asset = new TextAsset { text = text };
                else if (ext == ".asset")
                    asset = JsonConvert.DeserializeObject<Object>(text, Settings(assetPath));
                else
                    return null;
                asset.assetPath = assetPath;
                asset.name = Path.GetFileNameWithoutExtension(full);
                cache[full] = asset;
                saved[full] = text;
            }
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        /// <summary>
        /// The filter is ignored, and every non-.meta file under the folders is returned. Unity
        /// applies the search filter, such as t:Type.
        /// </summary>
        public static string[] FindAssets(string filter, string[] searchInFolders)
        {
            var found = new List<string>();
            foreach (var folder in searchInFolders.Where(Directory.Exists))
            {
                foreach (var file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".meta")).OrderBy(f => f))
                {
                    string path = Normal(file).Replace("//", "/");
                    string guid = guids.FirstOrDefault(p => p.Value == path).Key ?? Guid.NewGuid().ToString("N");
                    guids[guid] = path;
                    found.Add(guid);
                }
            }
            return found.ToArray();
        }

        public static string GUIDToAssetPath(string guid) => guids.TryGetValue(guid, out var path) ? path : "";

        /// <summary>
        /// Only node graphs open in this stub. Unity opens any asset, through OnOpenAsset handlers
        /// or the default application.
        /// </summary>
        public static bool OpenAsset(Object target)
        {
            if (!(target is XNode.NodeGraph graph))
                return false;
            XNodeEditor.NodeEditorWindow.Open(graph);
            return true;
        }

        static JsonSerializerSettings Settings(string self) => new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            PreserveReferencesHandling = PreserveReferencesHandling.Objects,
            ReferenceResolverProvider = () => new References(self),
            ContractResolver = new FieldsOnly(),
            SerializationBinder = new TypesByName(),
            Formatting = Formatting.Indented,
        };

        // an asset saved inside another asset's file is written as {"$ref": "<its path>"} and read back as that asset
        class References : IReferenceResolver
        {
            readonly string self;
            readonly Dictionary<string, object> byId = new Dictionary<string, object>();
            readonly Dictionary<object, string> ids = new Dictionary<object, string>(ReferenceEqualityComparer.Instance);

            public References(string self) { this.self = self; }

            string OtherAsset(object value) => value is Object o && !string.IsNullOrEmpty(o.assetPath) && o.assetPath != self ? o.assetPath : null;

            public object ResolveReference(object context, string reference) =>
                byId.TryGetValue(reference, out var value) ? value : LoadAssetAtPath(reference, typeof(Object));

            public string GetReference(object context, object value)
            {
                if (!ids.TryGetValue(value, out var id))
                    AddReference(context, id = OtherAsset(value) ?? (ids.Count + 1).ToString(), value);
                return id;
            }

            public bool IsReferenced(object context, object value) => ids.ContainsKey(value) || OtherAsset(value) != null;

            public void AddReference(object context, string reference, object value)
            {
                ids[value] = reference;
                byId[reference] = value;
                if (value is Object o && o.assetPath == null)
                    o.assetPath = self;
            }
        }

        // Unity serializes public fields, not properties; structs are values, never references
        class FieldsOnly : DefaultContractResolver
        {
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var contract = base.CreateObjectContract(objectType);
                contract.IsReference = objectType.IsValueType ? false : contract.IsReference;
                return contract;
            }

            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                objectType.GetFields(BindingFlags.Instance | BindingFlags.Public).Cast<MemberInfo>().ToList();
        }

        // "$type" holds the full type name, found in whichever loaded assembly has it (the last compiled first)
        class TypesByName : ISerializationBinder
        {
            public Type BindToType(string assemblyName, string typeName) =>
                AppDomain.CurrentDomain.GetAssemblies().Reverse().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null) ?? Type.GetType(typeName);

            public void BindToName(Type serializedType, out string assemblyName, out string typeName)
            {
                assemblyName = null;
                typeName = serializedType.FullName;
            }
        }
    }

    public static class EditorUtility
    {
        // SaveAssets writes every loaded asset that changed, so nothing more is kept here
        public static void SetDirty(Object target)
        {
        }

        /// <summary>
        /// Prints and always returns true, as if OK were pressed. Unity shows a modal dialog and
        /// returns the user's choice.
        /// </summary>
        public static bool DisplayDialog(string title, string message, string ok, string cancel = "")
        {
            Console.WriteLine($"Dialog {title}: {message} [{ok}]");
            return true;
        }
    }

    public static class EditorGUI
    {
        public static void DrawRect(Rect rect, Color color) => GUI.Print($"DrawRect {rect} {color}");
    }

    public static class EditorGUIUtility
    {
        public static float labelWidth = 150;
        public static float currentViewWidth = 400;
    }

    public static class EditorGUILayout
    {
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void Space() { }
        /// <summary>
        /// Returns the position unchanged, so nothing scrolls. Unity returns the position after the
        /// user's scrolling.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
        public static void EndScrollView() { }

        public static void LabelField(string label, params GUILayoutOption[] options) => GUI.Print("Label " + label);

        public static string TextField(string text, params GUILayoutOption[] options)
        {
            if (GUI.typed != null)
            {
                text = GUI.typed;
                GUI.typed = null;
            }
            GUI.Print($"TextField \"{text}\"");
            return text;
        }

        public static Rect GetControlRect(bool hasLabel, float height, params GUILayoutOption[] options) =>
            GUILayoutUtility.GetRect(EditorGUIUtility.currentViewWidth, height);
    }

    public class GenericMenu
    {
        internal readonly List<(string path, Action func, bool separator)> items = new List<(string, Action, bool)>();

        /// <summary>
        /// The on flag is ignored, so no check mark is kept. Unity shows it in the menu.
        /// </summary>
        public void AddItem(GUIContent content, bool on, Action func) => items.Add((content.text, func, false));

        public void AddSeparator(string path) => items.Add((path, null, true));
    }

    public static class Selection
    {
        static Object[] selected = new Object[0];

        public static Object activeObject
        {
            get => selected.FirstOrDefault();
            set => selected = value == null ? new Object[0] : new[] { value };
        }

        public static Object[] objects
        {
            get => selected;
            set => selected = value ?? new Object[0];
        }
    }

    public static class Handles
    {
        public static Color color = Color.white;

        public static void DrawAAPolyLine(float width, params Vector3[] points) =>
            GUI.Print($"DrawAAPolyLine {width} {color} {string.Join("-", points)}");
    }

    public enum BuildTargetGroup { Standalone }

    public static class EditorUserBuildSettings
    {
        public static BuildTargetGroup selectedBuildTargetGroup => BuildTargetGroup.Standalone;
    }

    public static class PlayerSettings
    {
        static Dictionary<BuildTargetGroup, string> defines = new Dictionary<BuildTargetGroup, string>();

        public static string GetScriptingDefineSymbolsForGroup(BuildTargetGroup group) => defines.TryGetValue(group, out var d) ? d : "";

        /// <summary>
        /// Symbols live only in memory for this process. Unity stores them in the project settings.
        /// </summary>
        public static void SetScriptingDefineSymbolsForGroup(BuildTargetGroup group, string symbols) => defines[group] = symbols;
    }
}
