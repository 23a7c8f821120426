/*
 * Draws a search panel inside the story graph editor and lists nodes whose field exactly equals
 * the typed text. The field depends on the mode: WriteStringNode.Tag, ChangeTagNumNode.TagName,
 * ContinueNode.SaveID or StoryScenarioNode.ScenarioKey. StoryGraphEditor picks the mode and calls
 * Clear and ShowTool from its menu. It then calls DrawGUI on every OnGUI pass, passing the shared
 * mode by reference. All panel state is static, so the query, results and visibility stay the same
 * across graphs and editor instances until Clear or a new search resets them.
 */
using System.Collections.Generic;
using UnityEngine;
using XNode;
using XNodeEditor;
using UnityEditor;
using SolriDor.GameFrameworks;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SolriDor.Gameplay;
using SolriDor.XNodeConditionAttr;
using SolriDor.XNodeExecuteAttr;
using SolriDor.TableModule;

namespace SolriDor.StateMachine
{
    //查询是否有添加某个标记
    public class FindWriteStringTool
    {
        //查询的标记参数
        static string m_FieldValue = "";
        //查询的结果
        static List<Node> m_Selection = new List<Node>();
        /// <summary>
        /// Scroll offset of the result list, kept between frames.
        /// </summary>
        static Vector2 m_ScrollPosition;
        /// <summary>
        /// Set by ShowTool and cleared by the close button. DrawGUI returns at once while it is
        /// false.
        /// </summary>
        static bool showWindow = false;//是否显示窗体


        /// <summary>
        /// Empties the results and the query text but leaves the panel's visibility unchanged.
        /// </summary>
        public static void Clear()
        {
            m_Selection.Clear();
            m_FieldValue = "";
        }

        public static void ShowTool()
        {
            showWindow = true;
        }

        public static bool IsShow()
        {
            return showWindow;
        }

        /// <summary>
        /// Redrawn on every GUI pass. The search runs only on the frame the query button is
        /// clicked, and the results stay in m_Selection after that.
        /// </summary>
        public static void DrawGUI(Rect parentRect, ref StoryGraphEditor.ShowFindTool  showFindWriteStringTool, StoryGraphEditor editor)
        {
            if (!showWindow)
                return;

            // With mode None the label is empty and its width is 0, yet the panel can still be
            // drawn if it is visible.
            string label = "";
            int labelWidth = 0;
            if (showFindWriteStringTool == StoryGraphEditor.ShowFindTool.WriteString)
            {
                label = "查询标记:";
                labelWidth = 56;
            }
            else if (showFindWriteStringTool == StoryGraphEditor.ShowFindTool.TagNum)
            {
                label = "查询自定义变量:";
                labelWidth = 92;
            }
            else if(showFindWriteStringTool == StoryGraphEditor.ShowFindTool.SaveID)
            {
                label = "查找存档点:";
                labelWidth = 68;
            }
            else if (showFindWriteStringTool == StoryGraphEditor.ShowFindTool.ScenarioName)
            {
                label = "查找剧情:";
                labelWidth = 56;
            }
            int width = 300;
            int height = 240;
            // Pins the 300×240 panel to the bottom-left corner. For example, a window 800 high
            // gives y = 800 − 240 = 560.
            Rect rect = new Rect(0f, parentRect.height - height, width, height);
            Color color = Color.black;
            color.a = 0.7f;
            EditorGUI.DrawRect(rect, color);
            // Reserves empty layout space, so the GUILayout controls below start near the top of
            // the drawn box rather than at the top of the window.
            GUILayoutUtility.GetRect(0f, rect.y - 20);

            EditorGUILayout.BeginHorizontal();
            EditorGUILayout.LabelField(label, GUILayout.Width(labelWidth));
            // The text field takes the panel width minus the label width minus 10. For example, in
            // WriteString mode it is 300 − 56 − 10 = 234.
            m_FieldValue = EditorGUILayout.TextField(m_FieldValue, GUILayout.Width(rect.width - labelWidth - 10));
            EditorGUILayout.EndHorizontal();
            EditorGUILayout.Space();
            EditorGUILayout.BeginHorizontal();
            // The query button is disabled while the field is empty. GUI.enabled is reset before
            // the close button, so that button always works.
            GUI.enabled = m_FieldValue.Length > 0;
            if (GUILayout.Button("查询", GUILayout.Width((rect.width - 10) / 2)))
            {
                // Each search starts with an empty list, so results from earlier searches never
                // pile up.
                m_Selection.Clear();
                if (showFindWriteStringTool == StoryGraphEditor.ShowFindTool.SaveID)
                {
                    // Save-point search looks only at the graph open in this editor.
                    CheckGraph(editor.target as StoryGraph, showFindWriteStringTool);
                }
                else
                {
                    //判断是不是Asset目录下的
                    string jsonPath = AssetDatabase.GetAssetPath(editor.target);
                    // Scans the folder that holds the current graph, using only .asset files.
                    // Those files are loaded by name through ResourceManager under the
                    // "StateMachine/Story/" path, so the lookup relies on that folder matching
                    // that resource path.
                    System.IO.FileInfo[] files = System.IO.Directory.GetParent(jsonPath).GetFiles();
                    foreach (System.IO.FileInfo file in files)
                    {
                        if (file.Extension != ".asset")
                            continue;
                        string fileName = file.Name;
                        var temp = GTSingleton<ResourceManager>.Instance.GetAsset<StoryGraph>("StateMachine/Story/" + fileName, true, true);
                        CheckGraph(temp, showFindWriteStringTool);
                    }
                    // Also scans every file in the scenario folder. Files that don't load as a
                    // StoryGraph (such as .meta files) return null, and CheckGraph skips them.
                    string[] valueFile = System.IO.Directory.GetFiles("Assets/GameRes/Scenario/");
                    for (int i = 0; i < valueFile.Length; i++)
                    {
                        string s = valueFile[i];
                        var temp = AssetDatabase.LoadAssetAtPath<StoryGraph>(s);
                        CheckGraph(temp, showFindWriteStringTool);
                    }


                }

            }
            GUI.enabled = true;
            if (GUILayout.Button("关闭", GUILayout.Width((rect.width -10 )/2)))
            {
                showWindow = false;
            }
            EditorGUILayout.EndHorizontal();
            EditorGUILayout.Space();

            EditorGUILayout.BeginVertical();
            m_ScrollPosition = EditorGUILayout.BeginScrollView(m_ScrollPosition, GUILayout.Width(rect.width-10f));
            if (m_Selection.Count > 0)
            {
                // Keeps the current label width and sets it back after the list, so other GUI
                // drawn later keeps its usual width.
                float temp = EditorGUIUtility.labelWidth;
                EditorGUIUtility.labelWidth = 160;
                EditorGUILayout.LabelField("找到(" + m_Selection.Count + ")个:", GUILayout.Width(rect.width-110f));
                for (int i = 0; i < m_Selection.Count; i++)
                {
                    Node node = m_Selection[i];
                    EditorGUILayout.BeginHorizontal();
                    // Each row shows only the name of the graph that holds the matching node. A
                    // graph with several matches appears once for each match.
                    EditorGUILayout.LabelField(node.graph.name);
                    if (GUILayout.Button("查看", GUILayout.Width(36)))
                    {
                        // Opens the match's graph and then selects and frames the node in the
                        // current editor window.
                        AssetDatabase.OpenAsset(node.graph);
                        NodeEditorWindow.current.SelectNode(node, true);
                        NodeEditorWindow.current.Home();
                    }
                    EditorGUILayout.EndHorizontal();
                }
                EditorGUIUtility.labelWidth = temp;
            }
            else
            {
                EditorGUILayout.LabelField("没找到", GUILayout.Width(rect.width - 110f));
            }
            EditorGUILayout.EndScrollView();
            EditorGUILayout.LabelField("(注意:此界面如果挡住了标签, 标签也会被点到)");
            EditorGUILayout.EndVertical();
        }

        /// <summary>
        /// Adds each node of the graph that matches the current mode and query to m_Selection.
        /// Matches use exact, case-sensitive string equality. A null graph adds nothing.
        /// </summary>
        static void CheckGraph(StoryGraph graph, StoryGraphEditor.ShowFindTool showFindWriteStringTool)
        {
            if (graph==null)
                return;
            foreach (Node node in graph.nodes)
            {
                if (showFindWriteStringTool == StoryGraphEditor.ShowFindTool.WriteString
                    && (node as WriteStringNode) != null)
                {
                    //说明是添加标记节点
                    WriteStringNode temp = (node as WriteStringNode);
                    if (temp.Tag == m_FieldValue)
                    {
                        m_Selection.Add(node);
                    }
                }
                else if(showFindWriteStringTool == StoryGraphEditor.ShowFindTool.TagNum && (node as ChangeTagNumNode) != null)
                {
                    ChangeTagNumNode temp = (node as ChangeTagNumNode);
                    if (temp.TagName == m_FieldValue)
                    {
                        m_Selection.Add(node);
                    }
                }
                else if (showFindWriteStringTool == StoryGraphEditor.ShowFindTool.SaveID && (node as ContinueNode) != null)
                {
                    ContinueNode temp = (node as ContinueNode);
                    // SaveID is compared through ToString. For example, a SaveID of 12 matches
                    // "12" but not "012" or " 12".
                    if (temp.SaveID.ToString() == m_FieldValue)
                    {
                        // Only the first save-point match in a search is selected, framed and
                        // shown at zoom 1. Later matches are just listed.
                        if(m_Selection.Count==0)
                        {
                            NodeEditorWindow.current.SelectNode(node, true);
                            NodeEditorWindow.current.Home();
                            NodeEditorWindow.current.zoom = 1;
                        }
                        m_Selection.Add(node);
                    }
                }
                else if (showFindWriteStringTool == StoryGraphEditor.ShowFindTool.ScenarioName && (node as StoryScenarioNode) != null)
                {
                    StoryScenarioNode temp = (node as StoryScenarioNode);
                    if (temp.ScenarioKey == m_FieldValue)
                    {
                        m_Selection.Add(node);
                    }
                }
            }
        }
    }
}
