/*
 * Supplies the xNode editor behaviour for StoryGraph assets: it seeds new graphs with three linked
 * starter nodes, builds the right-click menu, draws a small overlay, and picks port colours and
 * link shapes. InitDict fills one static table that maps each node type to a menu path, a sort
 * order and an optional separator flag. GetNodeMenuName and GetNodeMenuOrder both read that table
 * and fill it on demand. The search menu items and OnGUI share the static showFindTool mode with
 * FindWriteStringTool, which draws the search panel over the graph.
 */
using System;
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
    /// <summary>
    /// Story节点图表编辑工具
    /// </summary>
    [CustomNodeGraphEditor(typeof(StoryGraph), "xNode.Settings")]
    public class StoryGraphEditor : NodeGraphEditor
    {
        /// <summary>
        /// Creates only the starter nodes that are missing and keeps this order: the head node
        /// first, then the open node, then the start node. Each later node connects its "enter"
        /// port to a port on the node before it, so the chain needs that node to exist already.
        /// </summary>
        public static void init(StoryGraph graph)
        {
            if (graph.headnode == null)
            {
                graph.headnode = graph.AddNode<StoryHeadInfoNode>();
                graph.headnode.position = new Vector2(0, -40);
            }
            if (graph.opennode == null)
            {
                graph.opennode = graph.AddNode<StoryOpenNode>();
                graph.opennode.position = new Vector2(250, 200);
                // Links the head node's "startPort" to the new open node's "enter" port. The start
                // node gets the same kind of link from the open node's "next" port.
                graph.opennode.GetPort("enter").Connect(graph.headnode.GetPort("startPort"));
            }
            if (graph.startnode == null)
            {
                graph.startnode = graph.AddNode<StoryStartPlayNode>();
                graph.startnode.position = new Vector2(650, 300);
                graph.startnode.GetPort("enter").Connect(graph.opennode.GetPort("next"));
            }
            // Nodes can only be added as sub-objects once the graph is saved as an asset on disk.
            // An unsaved graph gives an empty path and skips this step.
            if (!string.IsNullOrEmpty(AssetDatabase.GetAssetPath(graph)))
            {
                AssetDatabase.AddObjectToAsset(graph.headnode, graph);
                AssetDatabase.AddObjectToAsset(graph.opennode, graph);
                AssetDatabase.AddObjectToAsset(graph.startnode, graph);
            }
            // Writes the new sub-objects and connections to disk, so a freshly set-up graph is
            // saved at once.
            AssetDatabase.SaveAssets();
        }

        /// <summary>
        /// Runs each time a graph is opened in the editor window. It sets up the starter nodes
        /// once, renames the window tab, and notifies the nodes that care about opening.
        /// </summary>
        public override void OnOpen()
        {
            if (target != null)
            {
                StoryGraph tGraph = target as StoryGraph;
                // The persisted _init flag limits setup to one time per graph. After it is set,
                // deleting all three starter nodes does not bring them back on a later open.
                if (tGraph != null && tGraph._init == false)
                {
                    // init runs only when all three starter fields are empty, which is a brand-new
                    // graph. A graph missing just some of them is marked as set up and left alone.
                    if (tGraph.headnode == null && tGraph.opennode == null && tGraph.startnode == null)
                    {
                        init(tGraph);
                    }
                    tGraph._init = true;
                }
                // The tab title is the fixed prefix plus the asset name and is refreshed on every
                // open.
                NodeEditorWindow.current.titleContent = new GUIContent("事件 " + target.name);
                // Only nodes that implement INodeOnOpen are called. Other nodes are passed over.
                target.nodes.ForEach(node => { if (node is INodeOnOpen) (node as INodeOnOpen).OnOpen(); });
            }
        }

        /// <summary>
        /// Fills the static table the first time it is needed and returns early on later calls.
        /// Each entry is [menu path, sort order] or [menu path, sort order, true]. The optional
        /// third value asks GetNodeMenuName to put a separator in front of that item.
        /// </summary>
        public void InitDict()
        {
            // A non-empty table counts as already built. The empty dictionary set up by the field
            // initializer is replaced with a fresh one before filling.
            if (dict != null && dict.Keys.Count != 0)
            {
                return;
            }
            else
                dict = new Dictionary<Type, object[]>();

            // Dictionary.Add throws if a type is added twice, so each node type may appear only
            // once in this table.
            dict.Add(typeof(HaveItemInBagCondition), new object[]{
                "条件/需要玩家背包道具",20
            });
            dict.Add(typeof(HaveNpcBagItemCondition), new object[]{
                "条件/需要NPC背包(包含暗取池)道具",21
            });
            dict.Add(typeof(HaveEquipCondition), new object[]{
                "条件/需要装备",22
            });
            // Sort orders don't have to be unique. This entry and HaveEquipCondition both use 22,
            // and entries with the same order are placed by the menu's own tie-breaking.
            dict.Add(typeof(HavePartnerCondition), new object[]{
                "条件/需要伙伴",22
            });
            dict.Add(typeof(HaveMoneyCondition), new object[]{
                "条件/需要玩家达到货币",24
            });
            dict.Add(typeof(HaveNpcMoneyCondition), new object[]{
                "条件/需要NPC达到货币",26
            });
            dict.Add(typeof(HaveArraySpaceCondition), new object[]{
                "条件/需要队伍空闲位置",28
            });
            dict.Add(typeof(CharacterPropertyCondition), new object[]{
                "条件/需要人物属性",31
            });
            dict.Add(typeof(TeamPropertyCondition), new object[]{
                "条件/需要队伍属性",32
            });
            dict.Add(typeof(CheckSexCondition), new object[]{
                "条件/需要性别",34
            });
            dict.Add(typeof(KungfuLevelCondition), new object[]{
                "条件/需要武功等级",36
            });
            dict.Add(typeof(CharacterCurPropertyCondition), new object[]{
                "条件/需要人物当前生命或内力",38
            });
            dict.Add(typeof(HaveBuffCondition), new object[]
            {
                "条件/需要角色带有Buff",50
            });
            dict.Add(typeof(HaveTraitCondition), new object[]
            {
                "条件/需要玩家初始特征",51
            });
            dict.Add(typeof(RelationCondition), new object[]
            {
                "条件/需要NPC关系",123
            });
            dict.Add(typeof(AffectionCondition), new object[]
            {
                 "条件/需要NPC情缘",125
            });
            dict.Add(typeof(StangerNameCondition), new object[]
            {
                "条件/需要NPC为临时名",127
            });
            dict.Add(typeof(HaveFactionCondition), new object[]
            {
                "条件/需要角色属于帮派",130
            });
            dict.Add(typeof(FactionFameCondition), new object[]{
                "条件/需要势力关系值",134
            });
            dict.Add(typeof(PetRelationCondition), new object[]
            {
                "条件/需要宠物关系值",135
            });
            dict.Add(typeof(PetStateCondition), new object[]
            {
                "条件/需要宠物随行",136
            });
            // This entry and the next two share order 225.
            dict.Add(typeof(HaveStoryFinishCondition), new object[]
            {
                "条件/需要指定事件完成",225
            });
            dict.Add(typeof(HaveStoryTimeOutCondition), new object[]
            {
                "条件/需要指定事件逾期",225
            });
            dict.Add(typeof(HaveStoryCloseAfterOpenCondition), new object[]
            {
                "条件/需要指定事件获知后关闭",225
            });
            dict.Add(typeof(CheckNpcAtFiefCondition), new object[]
            {
                "条件/需要NPC处于家园中",255
            });
            // The third value, true, marks this item to get a separator in front of it inside its
            // submenu. The same applies to every other entry that carries a third value.
            dict.Add(typeof(CloseToNpcCondition), new object[]
            {
                "条件/当靠近NPC",300,true
            });
            dict.Add(typeof(TalkToNpcCondition), new object[]
            {
                "条件/当与NPC交互",301
            });
            dict.Add(typeof(NpcSightInCondition), new object[]
            {
                "条件/当进入NPC视野",302
            });
            dict.Add(typeof(EnterAreaCondition), new object[]
            {
                "条件/当进入场景区域",303
            });
            dict.Add(typeof(WorldMapAreaCondition), new object[]
            {
                "条件/当进入大地图区域",304
            });
            dict.Add(typeof(CommonBattleResultCondition), new object[]
            {
                "条件/当非事件战斗结束",305
            });
            dict.Add(typeof(ClickBuildingCondition), new object[]
            {
                "条件/当点击交互物",321
            });
            dict.Add(typeof(CheckBuildingBrokenCondition), new object[]{
                "条件/当建筑被毁(没去过则算未毁)",323
            });
            dict.Add(typeof(CabPassIconCondition), new object[]{
                "条件/当马车经过地点(马车界面专用)",325
            });
            dict.Add(typeof(CheckCabNpcCondition), new object[]
            {
                "条件/判断马车NPC(马车界面专用)",335,true
            });
            dict.Add(typeof(BetweenClockCondition), new object[]{
                "条件/判断时辰区间",336
            });
            dict.Add(typeof(NpcAtMapCondition), new object[]{
                "条件/判断地图存在NPC",337
            });
            dict.Add(typeof(NpcDeadCondition), new object[]{
                "条件/判断NPC死亡",339
            });
            dict.Add(typeof(NpcSwimCondition), new object[]{
                "条件/判断角色已入水",340
            });
            dict.Add(typeof(IsJoinedTeamCondition), new object[]{
                "条件/判断NPC加入过队伍",341
            });
            dict.Add(typeof(GameDayPassCondition), new object[]{
                "条件/判断生存天数",343
            });

            dict.Add(typeof(LunarCalendarCondition), new object[]
            {
                "条件/判断农历",347
            });

            dict.Add(typeof(CheckStringCondition), new object[]{
                "条件/判断标记",348
            });
            dict.Add(typeof(GameDiffCondition), new object[]{
                "条件/判断游戏难度",349
            });
            dict.Add(typeof(FactionElimatedCondition), new object[]{
                "条件/判断势力被灭",350
            });
            dict.Add(typeof(WorldMapCityVisibleCondition), new object[]{
                "条件/判断大地图图标显示",361
            });

            dict.Add(typeof(CheckTagNumCondition), new object[]{
                "条件/判断自定义变量",380
            });
            dict.Add(typeof(HaveDlcCondition), new object[]{
                "条件/是否安装DLC",388
            });
            dict.Add(typeof(TriggerNpcFunctionCondition), new object[]{
                "条件/激活NPC专属事件",392,true
            });

            dict.Add(typeof(ChoiceTextDialogNode), new object[]{
                "执行/单选项",401
            });

            dict.Add(typeof(RandomNode), new object[]{
                "执行/随机项",402
            });

            dict.Add(typeof(AffectionActiveNode), new object[]{
                "执行/触发情缘事件",403
            });
            dict.Add(typeof(FightNode), new object[]{
                "执行/无缝战斗",404
            });
            dict.Add(typeof(CustomFightNode),new object[]
            {
                "执行/预设战斗",406
            });
            dict.Add(typeof(DuelFightNode), new object[]
            {
                "执行/单挑战斗",408
            });
            dict.Add(typeof(CompetitionFightNode), new object[]
            {
                "执行/比武大会战斗",410
            });
            dict.Add(typeof(StoryScenarioNode), new object[]
            {
                "执行/播放剧情",419
            });
            dict.Add(typeof(PlayVideoNode), new object[]
            {
                "执行/播放视频",420
            });
            dict.Add(typeof(RestoreRelationNode), new object[]
            {
                "执行/关系恢复界面",421
            });
            dict.Add(typeof(ShowUIBondsNode), new object[]{
                "执行/结缘界面",422
            });
            dict.Add(typeof(SolveRiddlesNode), new object[]{
                "执行/答题",423
            });
            dict.Add(typeof(AuctionNode), new object[]{
                "执行/拍卖会启动",424
            });
            dict.Add(typeof(AuctionResetItemNode), new object[]{
                "执行/拍卖会重置道具",425
            });
            dict.Add(typeof(SicBoNode), new object[]{
                "执行/押大小启动",426
            });

            dict.Add(typeof(TutorialNode), new object[]
            {
                "执行/弹出新手引导",430
            });
            dict.Add(typeof(ItemPrizeSelectNode), new object[]
            {
                "执行/奖励多选一",432
            });

            dict.Add(typeof(HoldNode), new object[]
            {
                "执行/流程判断",456,true
            });
            dict.Add(typeof(TimeLimitNode), new object[]
            {
                "执行/时效分支",457
            });
            dict.Add(typeof(TimeLimitCancelNode), new object[]
            {
                "执行/取消时效逾期分支",458
            });

            dict.Add(typeof(WriteStringNode), new object[]{
                "执行/添加标记",460
            });
            dict.Add(typeof(RemoveStringNode), new object[]{
                "执行/删除标记",461
            });
            dict.Add(typeof(AddTipNode), new object[]{
                "执行/追加简介",470
            });
            dict.Add(typeof(WriteHearsayNode), new object[]{
                "执行/添加传闻",474
            });
            dict.Add(typeof(NoteActiveNode), new object[]
            {
                "执行/写入记事本",476
            });
            dict.Add(typeof(AddNewsNode), new object[]{
                "执行/江湖小报",478
            });

            dict.Add(typeof(ChangeHpNode), new object[]
            {
                "结果/改变当前生命值",520
            });
            dict.Add(typeof(ChangeEpNode), new object[]
            {
                "结果/改变当前内力值",522
            });
            dict.Add(typeof(ChangeMoneyNode), new object[]
            {
                "结果/改变玩家货币",524
            });
            dict.Add(typeof(ChangeNpcMoneyNode), new object[]
            {
                "结果/改变NPC货币",526
            });
            dict.Add(typeof(ChangeNpcRelationNode), new object[]
            {
                "结果/改变NPC关系值",528
            });
            dict.Add(typeof(ChangeNpcAffectionNode), new object[]
            {
                "结果/激活NPC情缘",529
            });
            dict.Add(typeof(ChangeFactionNode),new object[]
            {
                "结果/改变玩家势力",530
            });
            dict.Add(typeof(ChangeNpcFactionNode), new object[]
            {
                "结果/改变NPC势力",531
            });
            dict.Add(typeof(ChangeFactionFameNode), new object[]
            {
                "结果/改变势力关系值",532
            });
            dict.Add(typeof(FactionNpcPropertyNode), new object[]
            {
                "结果/改变势力职位下的NPC属性",534
            });
            dict.Add(typeof(ChangePropertyNode), new object[]
            {
                "结果/改变角色属性",538
            });
            dict.Add(typeof(ChangeTeamPropertyNode), new object[]
            {
                "结果/改变队伍属性",540
            });
            dict.Add(typeof(ChangeExpNode), new object[]
            {
                "结果/改变江湖历练",542
            });
            dict.Add(typeof(ChangeKungfuExpNode), new object[]
            {
                "结果/奖励全队实战经验",544
            });
            dict.Add(typeof(ChangeNpcExpNode), new object[]
            {
                "结果/奖励NPC实战经验",546
            });
            dict.Add(typeof(ChangeBuffNode), new object[]
            {
                "结果/增减buff或debuff",548
            });
            dict.Add(typeof(ChangePartnerNode), new object[]
            {
                "结果/伙伴邀请或离队", 549
            });
            dict.Add(typeof(ChangeItemNode), new object[]
            {
                "结果/增减玩家背包物品",551
            });
            dict.Add(typeof(ChangeNpcItemNode), new object[]
            {
                "结果/增减NPC背包(扣除时优先暗取池)物品",552
            });
            dict.Add(typeof(UnLockRecipeNode), new object[]
            {
                "结果/激活合成配方",553
            });

            dict.Add(typeof(ChangeKungfuNode), new object[]
            {
                "结果/获得武功或绝学",560
            });
            dict.Add(typeof(ChangePlayerAvatarNode), new object[]
            {
                "结果/改变形象(小人)",700
            });
            dict.Add(typeof(ChangePlayerPortaitNode), new object[]
            {
                "结果/改变立绘(胸像)",704
            });

            dict.Add(typeof(StoryFailNode), new object[]
            {
                "结果/事件失败",807,true
            });
            dict.Add(typeof(StoryCloseNode), new object[]
            {
                "结果/事件关闭",808
            });
            dict.Add(typeof(StoryTimeOutNode), new object[]
            {
                "结果/事件逾期",809
            });
            dict.Add(typeof(TimeGrowNode), new object[]
            {
                "结果/时间流逝",812
            });
            dict.Add(typeof(ForceNpcDeadNode), new object[]
            {
                "结果/强制NPC死亡",820
            });
            dict.Add(typeof(ChangeNpcHomeNode), new object[]
            {
                "结果/更新NPC离队位置",821
            });
            // Shares order 821 with ChangeNpcHomeNode above.
            dict.Add(typeof(FactionUniqueNpcDeadNode), new object[]
            {
                "结果/势力所有独特NPC死亡",821
            });
            dict.Add(typeof(ChangeFactionFunctionNode), new object[]
            {
                "结果/势力被灭",822
            });
            dict.Add(typeof(WorldMapIconTopNode), new object[]
            {
                "结果/大地图显隐图标",851
            });
            dict.Add(typeof(CabIconVisibleNode), new object[]
            {
                "结果/马车地图显隐图标",852
            });
            dict.Add(typeof(CabCancelNode), new object[]
            {
                "结果/马车旅程中断",853
            });
            dict.Add(typeof(HunterStateNode), new object[]
            {
                "结果/改变悬赏状态",860
            });

            dict.Add(typeof(ChangeTagNumNode), new object[]
            {
                "结果/设置自定义变量",880
            });

            dict.Add(typeof(GameEndingNode), new object[]{
                "结果/回主菜单",900
            });

            dict.Add(typeof(ShowLogNode), new object[]{
                "结果/显示一条日志", 910
            });

            // These three types are the starter nodes that init creates.
            dict.Add(typeof(StoryHeadInfoNode), new object[]
            {
                "系统/事件头" ,1000
            });
            dict.Add(typeof(StoryOpenNode), new object[]{
                "系统/玩家获知事件" ,1001
            });
            dict.Add(typeof(StoryStartPlayNode), new object[]{
                "系统/玩家进入事件" ,1002
            });
        }

        /// <summary>
        /// Holds the menu only while base.AddContextMenuItems runs. Outside that call it is null,
        /// so separator requests from GetNodeMenuName do nothing.
        /// </summary>
        GenericMenu TempMenu = null;
        /// <summary>
        /// 添加节点
        /// </summary>
        /// <param name="menu"></param>
        public override void AddContextMenuItems(GenericMenu menu)
        {
            // Sets the menu before the base call, so any GetNodeMenuName lookups made while the
            // base builds the node list can add separators to this menu.
            TempMenu = menu;

            base.AddContextMenuItems(menu);

            // Reads the mouse position now, when the menu is built, and the closure below captures
            // it. The comment node then appears where the right-click happened, not where the menu
            // item was later clicked.
            Vector2 pos = NodeEditorWindow.current.WindowToGridPosition(Event.current.mousePosition);

            // Cleared right after the base call, so later GetNodeMenuName calls (for example, from
            // other menus) cannot touch this menu.
            TempMenu = null;

            menu.AddSeparator("");

            // Places a comment node at the click point, then lets the window auto-connect it.
            menu.AddItem(new GUIContent("工具/注释"), false, () =>
            {
                Node temp = CreateNode(typeof(CommentNode), pos);
                NodeEditorWindow.current.AutoConnect(temp);
            });
            //创建查询节点工具
            menu.AddItem(new GUIContent("工具/查询标记来源"), false, () =>
            {
                // Changing to a different search mode clears the previous query text and results.
                // Picking the same mode again keeps them and just shows the panel. The three items
                // below follow the same pattern.
                if (showFindTool != ShowFindTool.WriteString)
                {
                    FindWriteStringTool.Clear();
                    showFindTool = ShowFindTool.WriteString;
                }
                FindWriteStringTool.ShowTool();
            });
            menu.AddItem(new GUIContent("工具/查询自定义变量"), false, () =>
            {
                if(showFindTool != ShowFindTool.TagNum)
                {
                    FindWriteStringTool.Clear();
                    showFindTool = ShowFindTool.TagNum;
                }
                FindWriteStringTool.ShowTool();
            });
            menu.AddItem(new GUIContent("工具/查找剧情调用"), false, () =>
            {
                if (showFindTool != ShowFindTool.ScenarioName)
                {
                    FindWriteStringTool.Clear();
                    showFindTool = ShowFindTool.ScenarioName;
                }
                FindWriteStringTool.ShowTool();
            });
            menu.AddItem(new GUIContent("工具/查找存档点"), false, () =>
            {
                if (showFindTool != ShowFindTool.SaveID)
                {
                    FindWriteStringTool.Clear();
                    showFindTool = ShowFindTool.SaveID;
                }
                FindWriteStringTool.ShowTool();
            });
        }

        /// <summary>
        /// Returns the menu path stored for the type, or null for any type not in the table.
        /// Example: CloseToNpcCondition has a third value, so this adds a separator at the submenu
        /// path before "/" (the part ahead of the first slash) before returning the full path.
        /// </summary>
        public override string GetNodeMenuName(Type type)
        {
            InitDict();
            if (dict.ContainsKey(type))
            {
                string res = dict[type][0].ToString();
                // The separator flag counts only when a third value exists and is not null.
                // Two-value entries never add separators.
                if (dict[type].Length >= 3 && dict[type][2]!= null)
                {
                    string[] arr = res.Split('/');
                    if (arr.Length > 1)
                    {
                        // xNode-style menus treat a separator path that ends in "/" as a separator
                        // inside that submenu.
                        TempMenu?.AddSeparator(arr[0] + "/");
                    }
                    else
                    {
                        // A path with no slash gets a separator at the menu's top level.
                        TempMenu?.AddSeparator("");
                    }
                }
                return res;
            }
            // A null path gives the type no entry in the add-node menu.
            return null;
        }

        public class MENU_SEPARATOR { };

        /// <summary>
        /// Returns the stored order for the menu. Example: HaveItemInBagCondition's boxed 20
        /// becomes "20" through ToString, and int.Parse gives back 20.
        /// </summary>
        public override int GetNodeMenuOrder(Type type)
        {
            InitDict();
            try
            {
                if (dict.ContainsKey(type))
                {
                    // Parsing goes through ToString, so the second slot only has to print as an
                    // integer. If the parse throws, the error message is logged and 0 is returned.
                    return int.Parse(dict[type][1].ToString());
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
            // Types missing from the table, and entries that fail to parse, sort with order 0.
            return 0;
        }

        /// <summary>
        /// An empty string means ports show no tooltip.
        /// </summary>
        public override string GetPortTooltip(NodePort port)
        {
            return "";
        }

        /// <summary>
        /// Decides the link shape by looking only at the output port's first connection. The input
        /// argument is not used.
        /// </summary>
        public override NoodlePath GetNoodlePath(NodePort output, NodePort input)
        {
            // A link whose target is a HoldNode sitting to the left of its source node is drawn
            // with right angles. For example, a source at x=600 linking to a HoldNode at x=200
            // gets Rect. Every other link, including one that goes right to a HoldNode, stays
            // straight.
            if (output.GetConnections().Count > 0 && output.GetConnection(0).node is HoldNode && output.node.position.x > output.GetConnection(0).node.position.x)
                return NoodlePath.Rect;
            else
                return NoodlePath.Straight;
        }

        /// <summary>
        /// Gives fixed colours to the story head and open port types, the condition port type and
        /// the dialog port type. Any other type falls back to the user's xNode preference colour.
        /// </summary>
        public override Color GetTypeColor(Type type)
        {
            if (type == typeof(StoryHeadAloneNodePort) || type == typeof(StoryOpenAloneNodePort))
                return new Color(0.5882353f, 0.41176474f, 0.41176474f);
            else if (type == typeof(StoryDefaultNode.ConditionPort))
                return new Color(0.54901963f, 0.39215687f, 0.039215688f);
            else if (type == typeof(DialogNodePort))
                return new Color(0.39215687f, 0.50980395f, 0.74509805f);
            else
                return NodeEditorPreferences.GetTypeColor(type);
        }

        /// <summary>
        /// Stored per editor instance and reported through IsShowConnections. It starts as true.
        /// </summary>
        bool isShowConnections = true;
        /// <summary>
        /// 绘制GUI
        /// </summary>
        public override void OnGUI()
        {
            // Draws a 106×60 black box at 70% opacity in the top-left corner, behind the toggle.
            int width = 106;
            Rect rect = new Rect(0f, 0f, width, 60);
            Color color = Color.black;
            color.a = 0.7f;
            EditorGUI.DrawRect(rect, color);

            // F12 toggles link display on key release. Calling Use() marks the event as handled so
            // nothing later in this GUI pass acts on it.
            if (Event.current.type == UnityEngine.EventType.KeyUp)
            {
                KeyCode keyCode = Event.current.keyCode;
                if (keyCode == KeyCode.F12)
                {
                    isShowConnections = !isShowConnections;
                    Event.current.Use();
                }
            }
            isShowConnections = GUILayout.Toggle(isShowConnections, "显示连线(F12)", GUILayout.Width(width));

            // Passes window.position so the search panel can sit at the bottom of the window. It
            // draws nothing while the panel is hidden.
            FindWriteStringTool.DrawGUI(window.position, ref showFindTool, this);
        }

        public override bool IsShowConnections()
        {
            return isShowConnections;
        }

        /// <summary>
        /// A static table shared by all StoryGraphEditor instances and filled once by InitDict.
        /// </summary>
        static Dictionary<Type, object[]> dict = new Dictionary<Type, object[]>();

        //查询标记的消息
        //是否开启查询标记
        public static ShowFindTool showFindTool = ShowFindTool.None;

        /// <summary>
        /// Selects which field FindWriteStringTool matches. The value is static, so every open
        /// story graph editor shares the same mode.
        /// </summary>
        public enum ShowFindTool
        {
            None,//默认关闭
            WriteString,//查询标记
            TagNum,//查询自定义变量
            SaveID,//查询读取存档点
            ScenarioName,//查询剧情
        }
    }
}
