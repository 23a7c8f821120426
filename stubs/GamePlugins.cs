// Stand-in for the inspector framework GamePlugins (InspectorEnhance, Utilities.Editor): its attributes,
// SerializedScriptableObject, attribute drawers, GUI helpers and Rect extensions, and an inspector that
// draws an object's info boxes, [Button]s and drawer-drawn fields as text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEditor;
using UnityEngine;

namespace GamePlugins.InspectorEnhance
{
    public class SerializedScriptableObject : ScriptableObject
    {
    }

    public class ButtonAttribute : Attribute
    {
        public string Name;
        public ButtonAttribute(string name, int buttonSize = 0) { Name = name; }
    }

    public class GUIColorAttribute : Attribute
    {
        public GUIColorAttribute(float r, float g, float b, float a = 1) { }
    }

    public class PropertySpaceAttribute : Attribute
    {
        public PropertySpaceAttribute(float spaceBefore) { }
    }

    public class LabelTextAttribute : Attribute
    {
        public LabelTextAttribute(string text) { }
    }

    public enum InfoMessageType { Info, Warning, Error }

    public class InfoBoxAttribute : Attribute
    {
        public string Message, VisibleIf;
        public InfoMessageType InfoMessageType;

        public InfoBoxAttribute(string message, InfoMessageType infoMessageType = InfoMessageType.Info, string visibleIfMemberName = null)
        {
            Message = message;
            InfoMessageType = infoMessageType;
            VisibleIf = visibleIfMemberName;
        }
    }
}

namespace GamePlugins.InspectorEnhance.Editor
{
    public class InspectorProperty
    {
        public Rect LastDrawnValueRect;
    }

    public class PropertyValueEntry<TValue>
    {
        public TValue SmartValue;
    }

    public abstract class InspectorEnhanceDrawer
    {
        internal abstract void Draw(object value, GUIContent label);
    }

    public abstract class InspectorEnhanceAttributeDrawer<TAttribute, TValue> : InspectorEnhanceDrawer where TAttribute : Attribute
    {
        public InspectorProperty Property { get; } = new InspectorProperty();
        public PropertyValueEntry<TValue> ValueEntry { get; } = new PropertyValueEntry<TValue>();

        protected virtual void DrawPropertyLayout(GUIContent label) { }

        internal override void Draw(object value, GUIContent label)
        {
            ValueEntry.SmartValue = (TValue)value;
            float top = GUILayoutUtility.cursor;
            DrawPropertyLayout(label);
            Property.LastDrawnValueRect = new Rect(0, top, EditorGUIUtility.currentViewWidth, GUILayoutUtility.cursor - top);
        }
    }

    // draws one frame of an object's inspector
    internal static class Inspector
    {
        static Dictionary<(object, string), InspectorEnhanceDrawer> drawers = new Dictionary<(object, string), InspectorEnhanceDrawer>();

        internal static void Draw(object target)
        {
            GUILayoutUtility.cursor = 0;
            GUI.matrix = Matrix4x4.identity;
            DrawMethods(target);
            foreach (var field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                object value = field.GetValue(target);
                if (value is IList list)
                {
                    foreach (var item in list.Cast<object>().Where(i => i != null))
                        DrawMethods(item);
                }
                var drawer = DrawerFor(target, field);
                if (drawer == null)
                    continue;
                if (value == null && !typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType))
                    field.SetValue(target, value = Activator.CreateInstance(field.FieldType));
                GUI.Print($"Field {field.Name}");
                drawer.Draw(value, new GUIContent(field.Name));
            }
        }

        static void DrawMethods(object target)
        {
            foreach (var method in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).OrderBy(m => m.MetadataToken))
            {
                var box = method.GetCustomAttribute<InfoBoxAttribute>();
                if (box != null && (box.VisibleIf == null || Equals(Member(target, box.VisibleIf), true)))
                    GUI.Print($"InfoBox {box.InfoMessageType} {box.Message}");
                var button = method.GetCustomAttribute<ButtonAttribute>();
                if (button != null && GUILayout.Button(button.Name))
                    method.Invoke(target, null);
            }
        }

        static object Member(object target, string name)
        {
            var type = target.GetType();
            var property = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (property != null)
                return property.GetValue(target);
            return type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(target);
        }

        // the drawer class deriving from InspectorEnhanceAttributeDrawer<A, V> for a field of type V marked with A
        static InspectorEnhanceDrawer DrawerFor(object target, FieldInfo field)
        {
            if (drawers.TryGetValue((target, field.Name), out var drawer))
                return drawer;
            var type = XNodeEditor.Editors.AllTypes().FirstOrDefault(t => !t.IsAbstract && t.BaseType != null && t.BaseType.IsGenericType
                && t.BaseType.GetGenericTypeDefinition() == typeof(InspectorEnhanceAttributeDrawer<,>)
                && field.IsDefined(t.BaseType.GetGenericArguments()[0]) && t.BaseType.GetGenericArguments()[1] == field.FieldType);
            return drawers[(target, field.Name)] = type == null ? null : (InspectorEnhanceDrawer)Activator.CreateInstance(type);
        }
    }
}

namespace GamePlugins.Utilities.Editor
{
    public static class GUIHelper
    {
        static Stack<Matrix4x4> matrices = new Stack<Matrix4x4>();

        public static void PushMatrix(Matrix4x4 matrix)
        {
            matrices.Push(GUI.matrix);
            GUI.matrix = matrix;
        }

        public static void PopMatrix()
        {
            GUI.matrix = matrices.Pop();
        }

        // the host draws its frames itself
        public static void RequestRepaint()
        {
        }
    }

    public static class GamePluginsEditorGUI
    {
        public static Rect BeginBox(string label, bool centerLabel = false, params GUILayoutOption[] options)
        {
            GUI.Print("BeginBox " + label);
            return GUILayoutUtility.GetRect(EditorGUIUtility.currentViewWidth, 20);
        }

        public static void EndBox() => GUI.Print("EndBox");

        public static void DrawBorders(Rect rect, int borderWidth) => GUI.Print($"DrawBorders {rect} {borderWidth}");

        public static void DrawSolidRect(Rect rect, Color color) => GUI.Print($"DrawSolidRect {rect} {color}");
    }

    public static class RectExtensions
    {
        public static Rect AlignCenter(this Rect rect, float width) => new Rect(rect.x + (rect.width - width) / 2, rect.y, width, rect.height);

        // cell i of a grid of width x height cells filling the rect's width, row by row
        public static Rect SplitGrid(this Rect rect, float width, float height, int index)
        {
            int columns = Math.Max(1, (int)(rect.width / width));
            return new Rect(rect.x + index % columns * width, rect.y + index / columns * height, width, height);
        }

        public static Rect SetWidth(this Rect rect, float width) => new Rect(rect.x, rect.y, width, rect.height);

        public static Rect SetHeight(this Rect rect, float height) => new Rect(rect.x, rect.y, rect.width, height);
    }
}
