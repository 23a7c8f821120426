// The editor host: a console program that plays the Unity editor's part for the SolriDor editor tools.
// It opens the Unity project folder, compiles the game's scripts under Assets/, runs the [InitializeOnLoad]
// static constructors, carries out one command (new, open, inspect) and saves the assets.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using GamePlugins.InspectorEnhance.Editor;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using UnityEditor;
using UnityEngine;
using XNode;
using XNodeEditor;
using Object = UnityEngine.Object;

namespace EditorHost
{
    /// <summary>
    /// All steps share state through static members of the editor classes, such as the asset
    /// caches, Selection, Event.current and GUI.typed. Main clears them first, and every step reads
    /// its options out of one shared list.
    /// </summary>
    public static class Program
    {
        const string Usage = "usage: EditorHost <unity project folder> [-batchmode] [--define A;B] new <Type> <asset> | open <graph asset> [options] | inspect <asset> [options]";

        /// <summary>
        /// Returns 2 when the arguments don't fit the usage, and otherwise Command's code: 1 when a
        /// type, asset or graph is missing, 0 on success.
        /// </summary>
        public static int Main(string[] args)
        {
            var rest = new List<string>(args.Skip(1));
            if (args.Length < 2)
            {
                Console.WriteLine(Usage);
                return 2;
            }
            // The working directory becomes the project folder, so relative paths such as
            // Assets/a.asset resolve inside it. Creating the folder first lets a new project start
            // empty.
            Directory.CreateDirectory(args[0]);
            Directory.SetCurrentDirectory(args[0]);
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            // Remove returns whether the flag was there, so -batchmode may stand anywhere.
            Application.isBatchMode = rest.Remove("-batchmode");
            // Must come before Compile, which reads the symbols back as preprocessor defines.
            // Without --define, no symbols are set.
            PlayerSettings.SetScriptingDefineSymbolsForGroup(EditorUserBuildSettings.selectedBuildTargetGroup, Option(rest, "--define") ?? "");
            AssetDatabase.Reset();
            NodeEditorWindow.current = null;
            Selection.objects = null;

            var scripts = Compile();
            foreach (var type in new[] { typeof(SolriDor.StateMachine.StoryGraph).Assembly, scripts }.Where(a => a != null).SelectMany(a => a.GetTypes()))
            {
                // A static constructor runs at most once. Each runs inside Run, so a failure is
                // printed and the next type is still checked.
                if (type.IsDefined(typeof(InitializeOnLoadAttribute)))
                    Run(() => System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle));
            }

            int code = 0;
            Run(() => code = Command(rest));
            // Runs after failed commands too; only .asset files whose text changed are rewritten.
            AssetDatabase.SaveAssets();
            return code;
        }

        static int Command(List<string> args)
        {
            string command = args.ElementAtOrDefault(0);
            if (command == "new" && args.Count == 3)
            {
                // Matches the simple name among concrete ScriptableObject subclasses. If two
                // namespaces held that name, the first one listed would win.
                var type = XNodeEditor.Editors.AllTypes().FirstOrDefault(t => t.Name == args[1] && t.IsSubclassOf(typeof(ScriptableObject)) && !t.IsAbstract);
                if (type == null)
                {
                    Console.WriteLine("No such type: " + args[1]);
                    return 1;
                }
                AssetDatabase.CreateAsset((Object)Activator.CreateInstance(type), args[2]);
                Console.WriteLine($"Created {args[2]} ({type.Name})");
                return 0;
            }
            if ((command == "open" || command == "inspect") && args.Count >= 2)
            {
                var asset = AssetDatabase.LoadAssetAtPath<Object>(args[1]);
                if (asset == null)
                {
                    Console.WriteLine("No asset at " + args[1]);
                    return 1;
                }
                args.RemoveRange(0, 2);
                // A non-graph asset becomes null through as; OpenAsset then rejects it and Not a
                // graph is printed.
                return command == "open" ? Open(asset as NodeGraph, args) : Inspect(asset, args);
            }
            Console.WriteLine(Usage);
            return 2;
        }

        // double-click on a graph asset: opens it, applies the edits, right-clicks, draws one frame
        static int Open(NodeGraph graph, List<string> args)
        {
            if (!AssetDatabase.OpenAsset(graph))
            {
                Console.WriteLine("Not a graph");
                return 1;
            }
            var window = NodeEditorWindow.current;
            // Option removes each --set it returns, so every occurrence is applied in order. For
            // 2.SaveID=5, the '.' is at 1 and the '=' at 8, giving node 2, a field name of length
            // 8-1-1 = 6 (SaveID), and value 5.
            for (string set; (set = Option(args, "--set")) != null;)
            {
                var (node, value) = (graph.nodes[int.Parse(set.Substring(0, set.IndexOf('.')))], set.Substring(set.IndexOf('=') + 1));
                // Only public fields are found. An unknown name leaves field null, and the
                // exception that follows ends the command and is printed by Run.
                var field = node.GetType().GetField(set.Substring(set.IndexOf('.') + 1, set.IndexOf('=') - set.IndexOf('.') - 1));
                // Enums parse by member name. Other values use the invariant culture, so a decimal
                // is written 1.5.
                field.SetValue(node, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, value) : Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture));
            }
            string select = Option(args, "--select");
            if (select != null)
                Selection.objects = select.Split(',').Select(i => (Object)graph.nodes[int.Parse(i)]).ToArray();
            var mouse = Vector(Option(args, "--mouse"));
            // The right-button mouse-up is set before the menus are built, so their builders see
            // the click position.
            Event.current = new Event { type = EventType.MouseUp, button = 1, mousePosition = mouse };
            string menuPath = Option(args, "--menu"), nodeMenuPath = Option(args, "--node-menu");
            if (menuPath != null)
                Menu(window.graphEditor.AddContextMenuItems, menuPath);
            if (nodeMenuPath != null && Selection.activeObject is Node selected)
                Menu(NodeEditor.GetEditor(selected, window).AddContextMenuItems, nodeMenuPath);
            string key = Option(args, "--key");
            Frames(args, () => NodeEditorWindow.current.OnGUI(), key == null ? EventType.Layout : EventType.KeyUp, mouse, 0,
                key == null ? KeyCode.None : Enum.Parse<KeyCode>(key));
            Console.WriteLine("Title: " + NodeEditorWindow.current.titleContent.text);
            return 0;
        }

        // the inspector: presses a button or sends the mouse, then draws
        static int Inspect(Object asset, List<string> args)
        {
            Console.WriteLine($"Inspector {asset.name} ({asset.GetType().Name})");
            // --mouse takes x,y,button: 10,20,0 gives a left-button MouseDown at (10, 20). Without
            // it, the input frame is a Layout event.
            var mouse = Option(args, "--mouse")?.Split(',');
            Frames(args, () => Inspector.Draw(asset), mouse == null ? EventType.Layout : EventType.MouseDown,
                Vector(mouse == null ? null : mouse[0] + "," + mouse[1]), mouse == null ? 0 : int.Parse(mouse[2]), KeyCode.None);
            return 0;
        }

        // an input frame with the host's event, clicks and typed text, then a repaint frame that prints what is drawn
        static void Frames(List<string> args, Action draw, EventType type, Vector2 mouse, int button, KeyCode key)
        {
            // Read before drawing. The stored text replaces the value of the first text field
            // drawn and is then cleared.
            GUI.typed = Option(args, "--type");
            GUI.clicks.Clear();
            for (string click; (click = Option(args, "--click")) != null;)
                GUI.clicks.Add(click);
            Event.current = new Event { type = type, mousePosition = mouse, button = button, keyCode = key };
            Run(draw);
            Event.current = new Event { type = EventType.Repaint, mousePosition = mouse };
            Run(draw);
        }

        // builds a context menu; picks the item at path, or prints the menu when it has none
        static void Menu(Action<GenericMenu> build, string path)
        {
            var menu = new GenericMenu();
            build(menu);
            // A missing path gives the default tuple, whose path is null; the test below checks
            // for that.
            var item = menu.items.FirstOrDefault(i => !i.separator && i.path == path);
            if (item.path != null)
            {
                Console.WriteLine("Menu: " + path);
                item.func?.Invoke();
                return;
            }
            Console.WriteLine("Menu:");
            foreach (var i in menu.items)
                Console.WriteLine("  " + (i.separator ? i.path + "----" : i.path));
        }

        static Vector2 Vector(string xy)
        {
            var parts = (xy ?? "0,0").Split(',').Select(p => float.Parse(p, CultureInfo.InvariantCulture)).ToArray();
            return new Vector2(parts[0], parts[1]);
        }

        // the value after an option, the option and value removed from the list
        static string Option(List<string> args, string name)
        {
            int i = args.IndexOf(name);
            // An option given last, with no value after it, returns null and stays in the list.
            if (i < 0 || i + 1 >= args.Count)
                return null;
            string value = args[i + 1];
            // Removing the pair lets the next call find the next occurrence of the same option.
            args.RemoveRange(i, 2);
            return value;
        }

        static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                // Reflection and static-constructor failures wrap the real cause, so the wrappers
                // are peeled off before printing. Nothing is rethrown.
                while (e is TargetInvocationException || e is TypeInitializationException)
                    e = e.InnerException;
                Console.WriteLine("Exception: " + e);
            }
        }

        // compiles Assets/**/*.cs against the editor tools, as Unity compiles the game's scripts
        static Assembly Compile()
        {
            var files = Directory.Exists("Assets") ? Directory.GetFiles("Assets", "*.cs", SearchOption.AllDirectories) : new string[0];
            if (files.Length == 0)
                return null;
            // A;;B gives the symbols A and B, because empty entries are dropped.
            var defines = PlayerSettings.GetScriptingDefineSymbolsForGroup(EditorUserBuildSettings.selectedBuildTargetGroup).Split(';', StringSplitOptions.RemoveEmptyEntries);
            var options = new CSharpParseOptions(LanguageVersion.Latest, preprocessorSymbols: defines);
            var trees = files.Select(f => CSharpSyntaxTree.ParseText(File.ReadAllText(f), options, f));
            // References every assembly the runtime lists as trusted for this process, including
            // the host's own libraries, so the scripts compile against the editor tools and the
            // src code.
            var references = ((string)AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES")).Split(Path.PathSeparator).Select(p => MetadataReference.CreateFromFile(p));
            var compilation = CSharpCompilation.Create("Assembly-CSharp", trees, references, new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
            using var stream = new MemoryStream();
            var result = compilation.Emit(stream);
            foreach (var error in result.Diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error))
                Console.WriteLine("Compile error: " + error);
            // Errors have already been printed. A failed build gives null, and then no scripts are
            // scanned.
            return result.Success ? Assembly.Load(stream.ToArray()) : null;
        }
    }
}
