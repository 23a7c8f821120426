/*
 * Exercises the story graph editor: opening a graph, its canvas menu, the finder tools, the
 * connection toggle, noodle paths and port colours. Most tests run the host with open on 事件1,
 * where --menu picks a canvas entry (or prints the menu with ?), --set writes a node field by node
 * index and --click presses a panel button; the last two build a graph and an editor in process.
 * Graphs builds the shared fixture for the finders, and Find picks a tool by its 工具/ entry and
 * then passes the remaining arguments. The chosen tool lives in a static that persists across runs
 * in this process, which is why Graphs resets showFindTool first.
 */
using SolriDor.StateMachine;
using SolriDor.XNodeExecuteAttr;
using UnityEngine;
using Xunit;
using Tool = SolriDor.StateMachine.StoryGraphEditor.ShowFindTool;

public class StoryGraphTests
{
    const string Story = "Assets/GameRes/StateMachine/Story/事件1.asset";
    const string Scenario = "Assets/GameRes/Scenario/剧情1.asset";

    // 事件1 with nodes 3 WriteStringNode Tag=met_master, 4 ChangeTagNumNode TagName=hp, 5 StoryScenarioNode
    // ScenarioKey=s1, copied beside it (事件2), to the scenario folder (剧情1) and to a folder not searched (x)
    static string Graphs()
    {
        var p = Host.NewProject();
        // showFindTool is static and kept between runs, so a panel left open by an earlier test is
        // closed here.
        StoryGraphEditor.showFindTool = Tool.None;
        Host.Run(p, "new", "StoryGraph", Story);
        // The first open also adds the three system nodes 0 to 2, so the nodes added here become
        // 3, 4 and 5.
        Host.Run(p, "open", Story, "--menu", "执行/添加标记");
        Host.Run(p, "open", Story, "--menu", "结果/设置自定义变量");
        Host.Run(p, "open", Story, "--menu", "执行/播放剧情", "--set", "3.Tag=met_master", "--set", "4.TagName=hp");
        // 5.ScenarioKey is set in a separate run, after the run that adds node 5.
        Host.Run(p, "open", Story, "--set", "5.ScenarioKey=s1");
        // The copies in the story and scenario folders are searched; the one under x is not.
        foreach (var to in new[] { "Assets/GameRes/StateMachine/Story/事件2.asset", Scenario, "Assets/GameRes/x/x.asset" })
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(p, to)));
            File.Copy(Path.Combine(p, Story), Path.Combine(p, to));
        }
        return p;
    }

    static string Find(string p, string tool, params string[] args) =>
        Host.Run(p, new[] { "open", Story, "--menu", "工具/" + tool }.Concat(args).ToArray());

    [Fact]
    public void OpeningAnEmptyStoryGraphAddsTheThreeSystemNodesOnce()
    {
        var project = Host.NewProject();
        Host.Run(project, "new", "StoryGraph", Story);
        string first = Host.Run(project, "open", Story);
        Assert.Contains("Title: 事件 事件1", first);
        // The head node sits at (0,-40), and Straight connections chain the head node to the open
        // node and then to the start-play node.
        Assert.Contains("Node 0 StoryHeadInfoNode (0,-40)", first);
        Assert.Contains("Node 1 StoryOpenNode (250,200)", first);
        Assert.Contains("Node 2 StoryStartPlayNode (650,300)", first);
        Assert.Contains("Connection 0.startPort -> 1.enter Straight", first);
        Assert.Contains("Connection 1.next -> 2.enter Straight", first);
        string second = Host.Run(project, "open", Story);
        Assert.DoesNotContain("Node 3", second);
        // Counting the "position" keys counts the nodes in the file, which is still three after
        // the second open.
        Assert.Equal(3, Host.Read(project, Story).Split("\"position\"").Length - 1);
    }

    [Fact]
    public void PickingACanvasMenuEntryCreatesItsNodeAtTheMouse()
    {
        var p = Host.NewProject();
        Host.Run(p, "new", "StoryGraph", Story);
        // The mouse at (400,300) places the node at (-200,-100); the comment tool is a menu entry
        // that also creates a node there.
        Host.Run(p, "open", Story, "--mouse", "400,300", "--menu", "执行/添加标记");
        string o = Host.Run(p, "open", Story, "--mouse", "400,300", "--menu", "工具/注释");
        Assert.Contains("Node 3 WriteStringNode (-200,-100)", o);
        Assert.Contains("Node 4 CommentNode (-200,-100)", o);
    }

    [Fact]
    public void TheCanvasMenuIsSortedWithSeparatorsAndHoldsOnlyStoryNodesAndTools()
    {
        var p = Host.NewProject();
        Host.Run(p, "new", "StoryGraph", Story);
        // The indented menu lines become |-separated, so the whole menu fits on one line; the +6
        // below skips "Menu:|".
        string o = Host.Run(p, "open", Story, "--menu", "?").Replace("\n  ", "|");
        string menu = o.Substring(o.IndexOf("Menu:") + 6).Split('\n')[0];
        // 116 story node types, 5 flagged separators, then one separator and 5 tools
        Assert.Equal(127, menu.Split('|').Length);
        // The sorted entries begin with the 条件 group, and flagged separators appear inside a group
        // as group/----.
        Assert.StartsWith("条件/需要玩家背包道具|", menu);
        // HoldNode and the system nodes are declared in another file than the other story nodes
        foreach (var s in new[] { "需要NPC处于家园中|条件/----|条件/当靠近NPC", "奖励多选一|执行/----|执行/流程判断|执行/时效分支",
            "显示一条日志|系统/事件头|系统/玩家获知事件|系统/玩家进入事件|----|工具/注释|工具/查询标记来源|工具/查询自定义变量|工具/查找剧情调用|工具/查找存档点" })
            Assert.Contains(s, menu);
    }

    [Fact]
    public void TheMarkFinderListsEveryGraphWithTheTagBesideTheOpenOneAndInScenario()
    {
        var p = Graphs();
        // met_master is the WriteStringNode Tag in all four copies, but x is outside the searched
        // folders, so three graphs are listed.
        string o = Find(p, "查询标记来源", "--type", "met_master", "--click", "查询");
        foreach (var s in new[] { "找到(3)个:", "事件1\n", "事件2\n", "剧情1\n" })
            Assert.Contains("Label " + s, o);
    }

    [Fact]
    public void EachFinderMatchesOnlyItsOwnNodeField()
    {
        var p = Graphs();
        // hp is the ChangeTagNumNode TagName and s1 the StoryScenarioNode ScenarioKey, each found
        // in the same three graphs; the mark finder does not look at TagName.
        Assert.Contains("Label 找到(3)个:", Find(p, "查询自定义变量", "--type", "hp", "--click", "查询"));
        Assert.Contains("Label 找到(3)个:", Find(p, "查找剧情调用", "--type", "s1", "--click", "查询"));
        Assert.Contains("Label 没找到", Find(p, "查询标记来源", "--type", "hp", "--click", "查询"));
    }

    [Fact]
    public void TheSameToolKeepsItsValueAnotherClearsItAndAnEmptyValueSearchesNothing()
    {
        var p = Graphs();
        Find(p, "查询自定义变量", "--type", "hp", "--click", "查询");
        // Reopening the same tool without --type shows the last value and its result.
        string same = Find(p, "查询自定义变量");
        Assert.Contains("TextField \"hp\"", same);
        Assert.Contains("Label 找到(3)个:", same);
        // no scenario folder: a search would throw
        Directory.Delete(Path.Combine(p, "Assets/GameRes/Scenario"), true);
        // Another tool starts empty: its search button is disabled, the result reads 没找到, and no
        // search runs, as the deleted scenario folder shows.
        string other = Find(p, "查找剧情调用", "--click", "查询");
        Assert.Contains("TextField \"\"\nButton 查询 (disabled)", other);
        Assert.Contains("Label 没找到", other);
        Assert.DoesNotContain("Exception", other);
    }

    [Fact]
    public void ViewOpensTheHitsGraphAndSelectsItsNodeAndClosingHidesThePanel()
    {
        var p = Graphs();
        // Only the scenario copy gets Tag=only, so the search has one hit.
        Host.Run(p, "open", Scenario, "--set", "3.Tag=only");
        string o = Find(p, "查询标记来源", "--type", "only", "--click", "查询", "--click", "查看");
        // 查看 opens 剧情1 under the 事件 title prefix of a story graph and selects node 3 there.
        Assert.Contains("Node 3 WriteStringNode (-600,-400) selected Tag=only", o);
        Assert.Contains("Title: 事件 剧情1", o);
        // 关闭 hides the panel, and a plain open afterwards keeps it hidden.
        Assert.DoesNotContain("TextField", Host.Run(p, "open", Story, "--click", "关闭"));
        Assert.DoesNotContain("TextField", Host.Run(p, "open", Story));
    }

    [Fact]
    public void TheSavePointFinderSearchesTheOpenGraphOnlyAndSelectsTheFirstHit()
    {
        var p = Graphs();
        string file = Path.Combine(p, Story), json = File.ReadAllText(file);
        const string node = ",{\"$type\":\"SolriDor.StateMachine.ContinueNode\",\"SaveID\":7,\"graph\":{\"$ref\":\"1\"},\"position\":{\"x\":X,\"y\":0}}";
        // Two ContinueNodes with SaveID 7 are inserted before the last ], becoming nodes 6 and 7.
        File.WriteAllText(file, json.Insert(json.LastIndexOf(']'), node.Replace("X", "1") + node.Replace("X", "2")));
        // A copy with the same save points sits beside it, so only two hits means only the open
        // graph is searched.
        File.Copy(file, Path.Combine(p, "Assets/GameRes/StateMachine/Story/事件3.asset"));
        string o = Find(p, "查找存档点", "--type", "7", "--click", "查询");
        Assert.Contains("Label 找到(2)个:", o);
        // Only the first hit, node 6, is selected.
        Assert.Contains("Node 6 ContinueNode (1,0) selected SaveID=7", o);
        Assert.Contains("Node 7 ContinueNode (2,0) SaveID=7", o);
    }

    [Fact]
    public void F12OrTheToggleHidesTheConnections()
    {
        var p = Host.NewProject();
        Host.Run(p, "new", "StoryGraph", Story);
        // Chunk(2) gives two runs, one pressing F12 and one clicking the toggle; each must show
        // the toggle off and no Connection line.
        foreach (var input in new[] { "--key", "F12", "--click", "显示连线(F12)" }.Chunk(2))
        {
            string o = Host.Run(p, "open", Story, input[0], input[1]);
            Assert.Contains("Toggle 显示连线(F12) off", o);
            Assert.DoesNotContain("Connection", o);
        }
    }

    [Fact]
    public void AnOutputWhoseFirstLinkGoesToAHoldNodeOnItsLeftIsRect()
    {
        var g = new StoryGraph();
        var editor = new StoryGraphEditor();
        XNode.NodePort Out(float x, params XNode.Node[] to)
        {
            var n = g.AddNode<WriteStringNode>();
            n.position = new Vector2(x, 0);
            foreach (var t in to)
                n.GetPort("next").Connect(t.GetPort("enter"));
            return n.GetPort("next");
        }
        // hold's position is never set here; the outputs at x 1 lie to its right, and the one at x
        // 0 is level with it.
        var hold = g.AddNode<HoldNode>();
        var other = g.AddNode<WriteStringNode>();
        // The result is Rect only when the first link goes to hold and the node lies to its right.
        Assert.Equal(XNodeEditor.NoodlePath.Rect, editor.GetNoodlePath(Out(1, hold), null));
        // The result is Straight for an output level with hold, for hold as a second link, and for
        // an output with no links.
        foreach (var output in new[] { Out(0, hold), Out(1, other, hold), Out(1) })
            Assert.Equal(XNodeEditor.NoodlePath.Straight, editor.GetNoodlePath(output, null));
    }

    [Fact]
    public void PortColoursComeFromTheStoryPortTypesOrThePreferences()
    {
        var e = new StoryGraphEditor();
        // The two alone-port types share one colour; int has no story colour and takes the
        // preference colour.
        var types = new[] { typeof(StoryHeadAloneNodePort), typeof(StoryOpenAloneNodePort), typeof(StoryDefaultNode.ConditionPort), typeof(DialogNodePort), typeof(int) };
        Assert.Equal("RGBA(0.588, 0.412, 0.412, 1.000) RGBA(0.588, 0.412, 0.412, 1.000) RGBA(0.549, 0.392, 0.039, 1.000) "
            + "RGBA(0.392, 0.510, 0.745, 1.000) " + XNodeEditor.NodeEditorPreferences.GetTypeColor(typeof(int)),
            string.Join(" ", types.Select(t => e.GetTypeColor(t))));
    }
}
