/*
 * Customises the xNode editor for ScenarioGraph assets. On open it retitles the window and calls
 * OnOpen on every node that implements INodeOnOpen. Context-menu labels and ordering for node
 * types come from a static table built lazily by InitDict. While AddContextMenuItems runs, the
 * menu is held in TempMenu so that GetNodeMenuName can add separators to it. After the standard
 * GUI pass, OnLateGUI draws extra lines from each ActiveBaseNode to its ConnectNodes, marks
 * suspicious links in red and prunes null targets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;
using XNodeEditor;
using Unity.GP;
namespace SolriDor.StateMachine
{
    /// <summary>
    /// Binds this editor to ScenarioGraph and passes "xNode.Settings" as the editor preferences
    /// key.
    /// </summary>
    [CustomNodeGraphEditor(typeof(ScenarioGraph), "xNode.Settings")]
    public class ScenarioGraphEditor : NodeGraphEditor
    {
        /// <summary>
        /// Static, so it is shared by every open editor and filled once. Each value holds a menu
        /// label at index 0, a sort order at index 1 and, for some entries, a non-null flag at
        /// index 2 that asks for a separator.
        /// </summary>
        private static Dictionary<System.Type, object[]> dict = new Dictionary<Type, object[]>();
        /// <summary>
        /// Holds the menu only for the duration of AddContextMenuItems and is null at all other
        /// times.
        /// </summary>
        private GenericMenu TempMenu = null;
        /// <summary>
        /// Two-point buffer reused for every segment that OnLateGUI draws; each draw overwrites
        /// both entries first.
        /// </summary>
        private Vector3[] lineTemp = new Vector3[2];
        /// <summary>
        /// Default colour for connection lines; red replaces it for flagged links.
        /// </summary>
        private Color lineColor = new Color(220f / 255f, 220f / 255f, 170f / 255f);
        /// <summary>
        /// 开启节点编辑器时调用
        /// </summary>
        public override void OnOpen()
        {
            if (target != null)
            {  // 更改编辑器窗口名
                // The title is a fixed prefix plus the graph asset's name.
                window.titleContent = new GUIContent("剧情 " + target.name);
                target.nodes.ForEach(node =>
                {
                    // Only nodes that implement INodeOnOpen are notified; all other nodes are
                    // skipped.
                    if (node is INodeOnOpen)
                        (node as INodeOnOpen).OnOpen();
                });
            }

        }
        /// <summary>
        /// 执行菜单功能命名
        /// </summary>
        public void InitDict()
        {

            // The table is rebuilt only when it is null or empty, so repeated calls from the menu
            // methods return immediately once it is filled.
            if (dict == null || dict.Keys.Count == 0)
            {
                dict = new Dictionary<Type, object[]>();
            }
            else
            {
                return;
            }
            //默认
            dict.Add(typeof(StepNode), new object[] { "分隔线", 1 });
            dict.Add(typeof(CommentNode), new object[] { "注释", 2 });

            //对话剧情
            dict.Add(typeof(TalkMessageNode), new object[] { "对话", 9, true });
            dict.Add(typeof(WeaponActionNode), new object[] { "更换主角武器形象", 10 });

            dict.Add(typeof(PlayActionNode), new object[] { "动作", 12 });

            dict.Add(typeof(MoveNode), new object[] { "移动", 14 });

            dict.Add(typeof(DirectionNode), new object[] { "朝向", 16 });

            //舞台
            dict.Add(typeof(CreateRoleNode), new object[] { "创建NPC", 30 });
            dict.Add(typeof(CopyRoleNode), new object[] { "复制NPC", 32 });
            dict.Add(typeof(RemoveRoleNode), new object[] { "NPC消失", 34 });
            dict.Add(typeof(RevertNpcNameNode), new object[] { "NPC恢复原名", 113 });
            dict.Add(typeof(ScheduleNode), new object[] { "NPC坚守位置", 114 });
            dict.Add(typeof(ScheduleEnableNode), new object[] { "NPC作息", 115 });
            dict.Add(typeof(JumpToDestinationNode), new object[] { "修改NPC位置", 116 });
            dict.Add(typeof(PlayerVisibleNode), new object[] { "玩家显示或隐藏", 118, true });
            dict.Add(typeof(EnterMapNode), new object[] { "玩家进入地图", 119 });
            dict.Add(typeof(PlayerStealthNode), new object[] { "玩家切换潜行", 120 });
            dict.Add(typeof(WorldMapMoveNode), new object[] { "大地图玩家回到指定边界", 121 });

            //地图
            dict.Add(typeof(MapBuildingHpNode), new object[] { "破坏或修复家具", 601, true });
            dict.Add(typeof(MapBuildingMoveNode), new object[] { "移动后隐藏家具", 607 });
            dict.Add(typeof(MapLightSwitchNode), new object[] { "灯的打开或关闭", 608 });
            dict.Add(typeof(MapDoorNode), new object[] { "门的打开或关闭", 609 });
            dict.Add(typeof(MapMiscItemVisibleNode), new object[] { "杂物显示或隐藏", 611 });
            dict.Add(typeof(MapGateWayVisibleNode), new object[] { "传送点显示或隐藏", 613 });

            //镜头表现
            dict.Add(typeof(PlayEffectNode), new object[] { "技能动画", 720, true });
            dict.Add(typeof(ShakeScreenNode), new object[] { "震屏", 722 });
            dict.Add(typeof(ShowBlackSideNode), new object[] { "上下黑边", 724 });
            dict.Add(typeof(NpcHeadNameNode), new object[] { "显隐头顶人名", 726 });
            dict.Add(typeof(ScreenDarkerNode), new object[] { "黑屏", 728 });
            dict.Add(typeof(CameraFollowNode), new object[] { "摄像机跟随", 730 });
            dict.Add(typeof(CameraScaleNode), new object[] { "摄像机缩放", 731 });

            // 天气
            dict.Add(typeof(WeatherRainNode), new object[] { "下雨", 750 });
            dict.Add(typeof(WeatherSnowNode), new object[] { "下雪", 751 });
            dict.Add(typeof(FlockScareNode), new object[] { "吓走鸟群", 755 });


            dict.Add(typeof(MusicNode), new object[] { "音乐", 840, true });
            dict.Add(typeof(SoundNode), new object[] { "音效", 841 });
            //系统
            dict.Add(typeof(GameEngingUINode), new object[] { "结局", 950, true });
        }
        public override void AddContextMenuItems(GenericMenu menu)
        {
            // Capturing the menu lets GetNodeMenuName add separators whenever it is called during
            // the base implementation. TempMenu is cleared afterwards so later calls add nothing.
            TempMenu = menu;
            base.AddContextMenuItems(menu);
            TempMenu = null;
        }
        public override string GetNodeMenuName(System.Type type)
        {
            // Ensures the table exists, because this can be called before any other method has
            // filled it.
            InitDict();
            if (dict.ContainsKey(type))
            {
                string pathStr = dict[type][0].ToString();
                // Only flagged entries add a separator. For example, TalkMessageNode has three
                // elements, and its label contains no '/', so Split returns one part and a
                // top-level separator is added.
                if (dict[type].Length >= 3 && dict[type][2] != null)
                {
                    string[] spliteStr = pathStr.Split('/');
                    if (spliteStr.Length <= 1)
                    {
                        // The null-conditional makes the separator step a no-op when the call
                        // happens outside AddContextMenuItems.
                        TempMenu?.AddSeparator("");
                    }
                    else
                    {
                        // A label with a path such as "A/B" would place the separator inside
                        // submenu "A/".
                        TempMenu?.AddSeparator(spliteStr[0] + "/");
                    }
                }

                // Types missing from the table return null instead of a label.
                return pathStr;
            }
            else return null;

        }

        public override int GetNodeMenuOrder(System.Type type)
        {
            InitDict();

            try
            {
                if (dict.ContainsKey(type))
                {
                    // Index 1 is boxed, so it is converted through ToString and int.Parse.
                    // MusicNode, for example, yields 840, which places it after the map entries in
                    // the 600s.
                    return int.Parse(dict[type][1].ToString());
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);

            }
            // Types not in the table, and entries whose order fails to parse (the error is
            // logged), fall back to order 0.
            return 0;

        }
        /// <summary>
        /// 节点面板 连线样式
        /// </summary>
        /// <param name="output"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        public override NoodlePath GetNoodlePath(XNode.NodePort output, XNode.NodePort input)
        {
            // Every connection uses the ShaderLab style, whichever ports it joins.
            return NoodlePath.ShaderLab;
        }
        public override Color GetTypeColor(System.Type type)
        {
            return NodeEditorPreferences.GetTypeColor(type);
        }
        public override void OnGUI()
        {
            // OnGUI runs on every repaint, so the handler is removed before being re-added to keep
            // exactly one subscription.
            window.onLateGUI -= OnLateGUI;
            window.onLateGUI += OnLateGUI;
        }
        private void OnLateGUI()
        {
            // The previous Handles colour is saved and restored at the end so other drawing is not
            // tinted.
            Color tempColor = Handles.color;
            Handles.color = lineColor;
            // Collects null entries of ConnectNodes; they are removed after the foreach loop
            // because the list cannot be changed while it is being enumerated.
            List<ActiveBaseNode> delList = new List<ActiveBaseNode>();
            for (int i = 0; i < window.graph.nodes.Count; i++)
            {
                ActiveBaseNode fromNode = window.graph.nodes[i] as ActiveBaseNode;
                // Nodes that are not ActiveBaseNode, or that have no connections, draw nothing.
                if (fromNode == null || fromNode.ConnectNodes.Count == 0)
                {
                    continue;
                }
                NodeEditor fromEditorNode = NodeEditor.GetEditor(fromNode, window);
                // These remember the first target on each side; any further target on the same
                // side is drawn red and thicker.
                ActiveBaseNode leftNode = null;
                ActiveBaseNode rightNode = null;
                foreach (var targetNode in fromNode.ConnectNodes)
                {
                    if (targetNode == null)
                    {
                        delList.Add(targetNode);
                        continue;
                    }
                    Handles.color = lineColor;
                    float lineWeight = 3f;

                    NodeEditor targetEditorNode = NodeEditor.GetEditor(targetNode, window);
                    Vector2 from = window.GridToWindowPosition(fromNode.position);
                    Vector2 to = window.GridToWindowPosition(targetNode.position);
                    // For a target further right, the line leaves near the source's right edge and
                    // enters just inside the target's left edge. With width 200 and zoom 2, from.x
                    // moves by (200-10)/2 = 95 and to.x by 5.
                    if (fromNode.position.x < targetNode.position.x)
                    {
                        from.x += (fromEditorNode.GetWidth() - 10) / window.zoom;
                        to.x += 10 / window.zoom;
                        if (rightNode == null)
                        {
                            rightNode = targetNode;
                        }
                        else
                        {
                            Handles.color = Color.red;
                            lineWeight = 5f;
                        }
                    }
                    else
                    {
                        if (leftNode == null)
                        {
                            leftNode = targetNode;
                        }
                        else
                        {
                            Handles.color = Color.red;
                            lineWeight = 5f;
                        }
                        // A target at exactly the same x falls into the left-hand branch but is
                        // always drawn red.
                        if (fromNode.position.x == targetNode.position.x)
                        { Handles.color = Color.red; }
                        from.x += 10 / window.zoom;
                        to.x += (targetEditorNode.GetWidth() - 10) / window.zoom;
                    }
                    // Both ends are lowered by 15 units scaled by zoom, so the line meets the node
                    // near its top rather than at the corner.
                    from.y += 15 / window.zoom;
                    to.y += 15 / window.zoom;
                    lineTemp[0] = from;
                    lineTemp[1] = to;
                    Handles.DrawAAPolyLine(lineWeight, lineTemp);
                    // Draws a short vertical tick 6/zoom tall at the start point, one unit thicker
                    // than the line, to mark the endpoint.
                    lineTemp[0] = from;
                    lineTemp[0].y -= 3f / window.zoom;
                    lineTemp[1] = from;
                    lineTemp[1].y += 3f / window.zoom;
                    Handles.DrawAAPolyLine(lineWeight + 1, lineTemp);
                    // Draws the matching tick at the target end.
                    lineTemp[0] = to;
                    lineTemp[0].y -= 3f / window.zoom;
                    lineTemp[1] = to;
                    lineTemp[1].y += 3f / window.zoom;
                    Handles.DrawAAPolyLine(lineWeight + 1, lineTemp);
                }
                // Removes the collected null targets from this node's ConnectNodes.
                foreach (var conn in delList)
                {
                    fromNode.ConnectNodes.Remove(conn);
                }
            }

            Handles.color = tempColor;
        }
        public class MENU_SEPARATOR { }
    }
}
