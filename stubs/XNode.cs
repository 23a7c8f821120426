// Stand-in for xNode (XNode, XNodeEditor): nodes with ports built from their [Input]/[Output] fields, graphs,
// graph and node editors found by their attributes, the create-node menu and a node editor window that
// draws one frame as text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace XNode
{
    [AttributeUsage(AttributeTargets.Field)]
    public class InputAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class OutputAttribute : Attribute
    {
    }

    public abstract class Node : ScriptableObject
    {
        public NodeGraph graph;
        public Vector2 position;
        public List<NodePort> ports = new List<NodePort>();

        /// <summary>
        /// Makes a port on its first request for an [Input] or [Output] field and gives null for
        /// any other name, unlike xNode, which builds all of a node's ports when the node is set
        /// up.
        /// </summary>
        public NodePort GetPort(string fieldName)
        {
            var port = ports.FirstOrDefault(p => p.fieldName == fieldName);
            var field = GetType().GetField(fieldName);
            if (port == null && field != null && (field.IsDefined(typeof(InputAttribute)) || field.IsDefined(typeof(OutputAttribute))))
                ports.Add(port = new NodePort { fieldName = fieldName, node = this });
            return port;
        }

        internal IEnumerable<NodePort> Outputs =>
            GetType().GetFields().Where(f => f.IsDefined(typeof(OutputAttribute))).Select(f => GetPort(f.Name));
    }

    public class NodePort
    {
        public string fieldName;
        public Node node;
        public List<NodePort> connections = new List<NodePort>();

        public Type ValueType => node.GetType().GetField(fieldName).FieldType;

        /// <summary>
        /// Connects any two ports, including two of the same direction or a port to itself, where
        /// xNode warns and refuses.
        /// </summary>
        public void Connect(NodePort port)
        {
            if (!connections.Contains(port))
                connections.Add(port);
            if (!port.connections.Contains(this))
                port.connections.Add(this);
        }

        public List<NodePort> GetConnections() => connections.ToList();

        public NodePort GetConnection(int i) => connections[i];
    }

    public abstract class NodeGraph : ScriptableObject
    {
        public List<Node> nodes = new List<Node>();

        public T AddNode<T>() where T : Node => AddNode(typeof(T)) as T;

        public Node AddNode(Type type)
        {
            var node = (Node)Activator.CreateInstance(type);
            node.graph = this;
            nodes.Add(node);
            return node;
        }
    }
}

namespace XNodeEditor
{
    using XNode;

    public enum NoodlePath { Straight, ShaderLab, Rect }

    [AttributeUsage(AttributeTargets.Class)]
    public class CustomNodeGraphEditorAttribute : Attribute
    {
        public Type inspectedType;
        /// <summary>
        /// editorPrefsKey is ignored here, unlike xNode, which keeps it on the attribute to choose
        /// the preferences the editor uses.
        /// </summary>
        public CustomNodeGraphEditorAttribute(Type inspectedType, string editorPrefsKey = "xNode.Settings") { this.inspectedType = inspectedType; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CustomNodeEditorAttribute : Attribute
    {
        public Type inspectedType;
        public CustomNodeEditorAttribute(Type inspectedType) { this.inspectedType = inspectedType; }
    }

    static class Editors
    {
        static Type[] types;
        static int assemblies;

        // every loaded type, read again only when an assembly has been loaded since (e.g. the compiled game scripts)
        internal static IEnumerable<Type> AllTypes()
        {
            var loaded = AppDomain.CurrentDomain.GetAssemblies();
            if (loaded.Length != assemblies)
            {
                types = loaded.SelectMany(a =>
                {
                    try { return a.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
                }).ToArray();
                assemblies = loaded.Length;
            }
            return types;
        }

        // the editor class whose attribute names the target's type or its nearest base type
        internal static T Create<T>(Type target, Func<Type, Type> inspected) where T : class
        {
            var editors = AllTypes().Where(t => typeof(T).IsAssignableFrom(t) && inspected(t) != null).ToList();
            for (var type = target; type != null; type = type.BaseType)
            {
                var editor = editors.FirstOrDefault(t => inspected(t) == type);
                if (editor != null)
                    return (T)Activator.CreateInstance(editor);
            }
            return (T)Activator.CreateInstance(typeof(T));
        }
    }

    public class NodeGraphEditor
    {
        static Dictionary<NodeGraph, NodeGraphEditor> editors = new Dictionary<NodeGraph, NodeGraphEditor>();

        public NodeGraph target;
        public NodeEditorWindow window;

        internal static NodeGraphEditor GetEditor(NodeGraph graph, NodeEditorWindow window)
        {
            if (!editors.TryGetValue(graph, out var editor))
                editors[graph] = editor = Editors.Create<NodeGraphEditor>(graph.GetType(), t => t.GetCustomAttribute<CustomNodeGraphEditorAttribute>()?.inspectedType);
            editor.target = graph;
            editor.window = window;
            return editor;
        }

        public virtual void OnOpen() { }

        public virtual void OnGUI() { }

        /// <summary>
        /// Gives the bare type name, unlike xNode, which uses a menu attribute's path or a path
        /// made from the full type name.
        /// </summary>
        public virtual string GetNodeMenuName(Type type) => type.Name;

        public virtual int GetNodeMenuOrder(Type type) => 0;

        public virtual string GetPortTooltip(NodePort port) => port.ValueType.Name;

        public virtual NoodlePath GetNoodlePath(NodePort output, NodePort input) => NoodlePath.Straight;

        public virtual Color GetTypeColor(Type type) => NodeEditorPreferences.GetTypeColor(type);

        public virtual bool IsShowConnections() => true;

        // every node type that has a menu name, in menu order, each creating its node at the mouse
        public virtual void AddContextMenuItems(GenericMenu menu)
        {
            Vector2 pos = window.WindowToGridPosition(Event.current.mousePosition);
            var types = Editors.AllTypes().Where(t => t.IsSubclassOf(typeof(Node)) && !t.IsAbstract).OrderBy(GetNodeMenuOrder).ToList();
            foreach (var type in types)
            {
                string path = GetNodeMenuName(type);
                if (path != null)
                    menu.AddItem(new GUIContent(path), false, () => CreateNode(type, pos));
            }
        }

        public Node CreateNode(Type type, Vector2 position)
        {
            Node node = target.AddNode(type);
            node.position = position;
            if (AssetDatabase.GetAssetPath(target) != "")
                AssetDatabase.AddObjectToAsset(node, target);
            AssetDatabase.SaveAssets();
            return node;
        }
    }

    public class NodeEditor
    {
        public Node target;
        public NodeEditorWindow window;

        /// <summary>
        /// Makes a new editor on every call, unlike xNode, which keeps one editor per node.
        /// </summary>
        public static NodeEditor GetEditor(Node node, NodeEditorWindow window)
        {
            var editor = Editors.Create<NodeEditor>(node.GetType(), t => t.GetCustomAttribute<CustomNodeEditorAttribute>()?.inspectedType);
            editor.target = node;
            editor.window = window;
            return editor;
        }

        public virtual void AddContextMenuItems(GenericMenu menu) { }

        public virtual int GetWidth() => 208;
    }

    public static class NodeEditorPreferences
    {
        // a colour made from the type's name, the same in every run
        public static Color GetTypeColor(Type type)
        {
            uint hash = 2166136261;
            foreach (char c in type.Name)
                hash = (hash ^ c) * 16777619;
            return new Color((hash & 255) / 255f, (hash >> 8 & 255) / 255f, (hash >> 16 & 255) / 255f);
        }
    }

    public class NodeEditorWindow
    {
        public static NodeEditorWindow current;

        public NodeGraph graph;
        public float zoom = 1;
        public Vector2 panOffset;
        public Rect position = new Rect(0, 0, 1200, 800);
        public GUIContent titleContent = new GUIContent("xNode");
        public Action onLateGUI;
        internal NodeGraphEditor graphEditor;

        public static NodeEditorWindow Open(NodeGraph graph)
        {
            current = current ?? new NodeEditorWindow();
            current.graph = graph;
            current.graphEditor = NodeGraphEditor.GetEditor(graph, current);
            current.graphEditor.OnOpen();
            return current;
        }

        Vector2 Center => new Vector2(position.width, position.height) * 0.5f;

        public Vector2 WindowToGridPosition(Vector2 windowPosition) => (windowPosition - Center) * zoom - panOffset;

        public Vector2 GridToWindowPosition(Vector2 gridPosition) => Center + (gridPosition + panOffset) / zoom;

        public void SelectNode(Node node, bool add)
        {
            Selection.objects = add ? Selection.objects.Append(node).ToArray() : new Object[] { node };
        }

        public void Home()
        {
            zoom = 2;
            panOffset = Vector2.zero;
        }

        // connects the port being dragged to the new node; the host drags no port
        public void AutoConnect(Node node)
        {
        }

        // one frame: the connections, the nodes, the graph editor's GUI, then onLateGUI
        internal void OnGUI()
        {
            var nodes = graph.nodes;
            if (graphEditor.IsShowConnections())
            {
                foreach (var output in nodes.SelectMany(n => n.Outputs))
                {
                    foreach (var input in output.GetConnections())
                        GUI.Print($"Connection {nodes.IndexOf(output.node)}.{output.fieldName} -> {nodes.IndexOf(input.node)}.{input.fieldName} " +
                                  $"{graphEditor.GetNoodlePath(output, input)} {graphEditor.GetTypeColor(output.ValueType)}");
                }
            }
            for (int i = 0; i < nodes.Count; i++)
            {
                var fields = nodes[i].GetType().GetFields().Where(f => f.DeclaringType.Assembly != typeof(Node).Assembly && (f.FieldType.IsPrimitive || f.FieldType == typeof(string)));
                GUI.Print($"Node {i} {nodes[i].GetType().Name} {nodes[i].position}{(Selection.objects.Contains(nodes[i]) ? " selected" : "")}" +
                          string.Concat(fields.Select(f => $" {f.Name}={f.GetValue(nodes[i])}")));
            }
            graphEditor.OnGUI();
            onLateGUI?.Invoke();
        }
    }
}
