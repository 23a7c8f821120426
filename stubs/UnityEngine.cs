// Stand-in for the Unity engine (UnityEngine): the value types, Object/ScriptableObject/TextAsset, Event,
// Debug, Application and an IMGUI that is a text renderer: each draw call prints one line on Repaint.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    // the two drawers name this namespace and use nothing from it; a namespace holds at least one type
    internal class Namespace
    {
    }
}

namespace UnityEngine
{
    public class Object
    {
        internal string assetPath;
        public string name { get; set; }
    }

    public class ScriptableObject : Object
    {
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public override string ToString() => $"({x:0.##},{y:0.##})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        /// <summary>
        /// Prints only x and y and leaves out z, unlike Unity, whose Vector3 string shows all three
        /// components.
        /// </summary>
        public override string ToString() => $"({x:0.##},{y:0.##})";
    }

    public struct Vector2Int
    {
        public int x, y;
        public Vector2Int(int x, int y) { this.x = x; this.y = y; }
        public static Vector2Int one => new Vector2Int(1, 1);
        public static Vector2Int operator *(Vector2Int a, int d) => new Vector2Int(a.x * d, a.y * d);
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public static Quaternion identity => new Quaternion { w = 1 };

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float half = angle * (float)Math.PI / 360f, s = (float)Math.Sin(half);
            float len = (float)Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
            return new Quaternion { x = axis.x / len * s, y = axis.y / len * s, z = axis.z / len * s, w = (float)Math.Cos(half) };
        }
    }

    public struct Matrix4x4
    {
        /// <summary>
        /// A default matrix, with m null, reads as the identity here, unlike Unity, where a default
        /// Matrix4x4 is all zeros and only Matrix4x4.identity is the identity.
        /// </summary>
        float[] m; // row-major, null means identity

        float this[int r, int c] => m == null ? (r == c ? 1 : 0) : m[r * 4 + c];

        public static Matrix4x4 identity => new Matrix4x4();

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            float x = q.x, y = q.y, z = q.z, w = q.w;
            return new Matrix4x4
            {
                m = new[]
                {
                    (1 - 2 * (y * y + z * z)) * s.x, 2 * (x * y - z * w) * s.y, 2 * (x * z + y * w) * s.z, pos.x,
                    2 * (x * y + z * w) * s.x, (1 - 2 * (x * x + z * z)) * s.y, 2 * (y * z - x * w) * s.z, pos.y,
                    2 * (x * z - y * w) * s.x, 2 * (y * z + x * w) * s.y, (1 - 2 * (x * x + y * y)) * s.z, pos.z,
                    0, 0, 0, 1,
                }
            };
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            var r = new float[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        r[i * 4 + j] += a[i, k] * b[k, j];
            return new Matrix4x4 { m = r };
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color black => new Color(0, 0, 0);
        public static Color red => new Color(1, 0, 0);
        public static Color white => new Color(1, 1, 1);
        public override string ToString() => $"RGBA({r:0.000}, {g:0.000}, {b:0.000}, {a:0.000})";
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public Vector2 position => new Vector2(x, y);
        public bool Contains(Vector2 p) => p.x >= x && p.x < x + width && p.y >= y && p.y < y + height;
        public override string ToString() => $"(x:{x:0.##}, y:{y:0.##}, w:{width:0.##}, h:{height:0.##})";
    }

    public static class Mathf
    {
        public static int Clamp(int value, int min, int max) => Math.Min(Math.Max(value, min), max);
    }

    public enum EventType { MouseDown, MouseUp, MouseDrag, KeyUp, Repaint, Layout, Used }

    public enum KeyCode { None, F12 }

    public class Event
    {
        EventType _type;
        /// <summary>
        /// Starts as a Repaint event and is never null here, unlike Unity, where Event.current is
        /// null outside GUI calls.
        /// </summary>
        public static Event current { get; set; } = new Event { type = EventType.Repaint };
        public EventType rawType { get; private set; }
        public EventType type { get => _type; set { _type = value; rawType = value; } }
        public Vector2 mousePosition { get; set; }
        public int button { get; set; }
        public KeyCode keyCode { get; set; }
        public void Use() => _type = EventType.Used;
    }

    public static class Debug
    {
        /// <summary>
        /// Writes a prefixed line to standard output, unlike Unity, which sends the message to its
        /// console and log file.
        /// </summary>
        public static void Log(object message) => Console.WriteLine("Log: " + message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Application
    {
        public static bool isBatchMode { get; internal set; }
    }

    public class GUIContent
    {
        public string text;
        public GUIContent(string text) { this.text = text; }
    }

    public enum TextAnchor { MiddleCenter }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
    }

    public class GUILayoutOption
    {
    }

    public static class GUI
    {
        public static bool enabled = true;
        public static Matrix4x4 matrix = Matrix4x4.identity;

        // what the host feeds one frame: the labels it clicks and the text it types
        internal static List<string> clicks = new List<string>();
        internal static string typed;

        internal static void Print(string line)
        {
            if (Event.current.type == EventType.Repaint)
                Console.WriteLine(line);
        }

        internal static bool Click(string label) => enabled && clicks.Remove(label);

        public static void Label(Rect position, string text, GUIStyle style) => Print($"Label {position} \"{text}\"");
    }

    public static class GUILayout
    {
        /// <summary>
        /// Ignores the width and gives an empty option, unlike Unity, whose option fixes the width
        /// of the laid-out element.
        /// </summary>
        public static GUILayoutOption Width(float width) => new GUILayoutOption();

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            GUI.Print("Button " + text + (GUI.enabled ? "" : " (disabled)"));
            return GUI.Click(text);
        }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
        {
            value ^= GUI.Click(text);
            GUI.Print($"Toggle {text} {(value ? "on" : "off")}");
            return value;
        }
    }

    public static class GUILayoutUtility
    {
        // the layout's vertical cursor: each laid-out rect is placed below the last one
        internal static float cursor;

        public static Rect GetRect(float width, float height)
        {
            var rect = new Rect(0, cursor, width, height);
            cursor += height;
            return rect;
        }
    }
}
