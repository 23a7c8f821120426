/*
 * Checks the scenario graph editor through host open runs. Graph writes a ScenarioGraph asset of
 * MoveNodes by hand, with the graph as $id 1 and node i as $id i+2, so a link to node l is a $ref
 * to l+2 and a -1 is a null entry. The printed DrawAAPolyLine lines give each link's width, colour
 * and end points, and Lines counts them; every link drawn here adds three polylines, the line and
 * a tick at each end. A node placed at the mouse gets the mouse position less (600,400), so screen
 * x is graph x plus 600.
 */
using System.Text.RegularExpressions;
using SolriDor.StateMachine;
using XNodeEditor;
using Xunit;

public class ScenarioGraphTests
{
    const string C = "Assets/GameRes/Scenario/s1.asset";
    const string Yellow = "RGBA(0.863, 0.863, 0.667, 1.000)", Red = "RGBA(1.000, 0.000, 0.000, 1.000)";

    // a scenario graph of MoveNodes: node i at (x,y), linked one way to the earlier nodes in links (-1: a deleted node)
    static string Graph(params (int x, int y, string links)[] nodes)
    {
        var project = Host.NewProject();
        // $ref l+2 turns a node index into that node's $id.
        var items = nodes.Select((n, i) => $"{{\"$id\":\"{i + 2}\",\"$type\":\"Unity.GP.MoveNode\",\"graph\":{{\"$ref\":\"1\"}}," +
            $"\"position\":{{\"x\":{n.x},\"y\":{n.y}}},\"ConnectNodes\":[" +
            string.Join(",", n.links.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(l => l == "-1" ? "null" : $"{{\"$ref\":\"{int.Parse(l) + 2}\"}}")) + "]}");
        Directory.CreateDirectory(Path.Combine(project, Path.GetDirectoryName(C)));
        File.WriteAllText(Path.Combine(project, C), "{\"$id\":\"1\",\"$type\":\"Unity.GP.ScenarioGraph\",\"nodes\":[" + string.Join(",", items) + "]}");
        return project;
    }

    static int Lines(string output) => Regex.Matches(output, "DrawAAPolyLine").Count;

    [Fact]
    public void OpeningAScenarioGraphTitlesItAndItsMenuAddsNodesFromTheDict()
    {
        var project = Host.NewProject();
        Directory.CreateDirectory(Path.Combine(project, "Assets"));
        File.WriteAllText(Path.Combine(project, "Assets/Opened.cs"),
            "public class Opened : SolriDor.StateMachine.ActiveBaseNode, SolriDor.StateMachine.INodeOnOpen { public void OnOpen() => UnityEngine.Debug.Log(\"opened\"); }");
        Host.Run(project, "new", "ScenarioGraph", C);
        File.WriteAllText(Path.Combine(project, C), "{\"$id\":\"1\",\"$type\":\"Unity.GP.ScenarioGraph\",\"nodes\":[{\"$type\":\"Opened\",\"graph\":{\"$ref\":\"1\"}}]}");
        // --menu ? prints the canvas menu without picking an entry.
        string menu = Host.Run(project, "open", C, "--menu", "?");
        Assert.Single(Regex.Matches(menu, "Log: opened"));
        // sorted by order number, a separator before each flagged entry, no story (path) or undeclared types
        Assert.Contains("Menu:\n  分隔线\n  注释\n  ----\n  对话\n  更换主角武器形象\n", menu);
        Assert.Contains("  修改NPC位置\n  ----\n  玩家显示或隐藏\n", menu);
        Assert.Contains("  音效\n  ----\n  结局\nNode 0 Opened", menu);
        // Six flagged entries, each with its own separator line.
        Assert.Equal(6, Regex.Matches(menu, "----").Count);
        // No entry has a path, so no story node types appear.
        Assert.DoesNotContain("/", menu);
        Assert.Contains("Title: 剧情 s1", menu);
        // The mouse at (300,300) places the node at (-300,-100).
        string added = Host.Run(project, "open", C, "--menu", "对话", "--mouse", "300,300");
        Assert.Contains("Node 1 TalkMessageNode (-300,-100)", added);
        Assert.Contains("Unity.GP.TalkMessageNode", Host.Read(project, C));
        // With no port given, the path style is ShaderLab.
        Assert.Equal(NoodlePath.ShaderLab, new ScenarioGraphEditor().GetNoodlePath(null, null));
    }

    [Fact]
    public void EachLinkIsDrawnFromTheNodesEdgeFacingItsTarget()
    {
        // Node 1 at graph x -300 links right to node 0, and node 2 at x 300 links left to it.
        var project = Graph((0, 0, ""), (-300, 0, "0"), (300, 0, "0"));
        string output = Host.Run(project, "open", C);
        // Node 0 spans screen x 610 to 798 at y 415. Node 1's link leaves its right edge at 498
        // for node 0's left edge, and node 2's link leaves its left edge at 910 for node 0's right
        // edge. Each link is a width-3 line plus two width-4 ticks, 6 pixels tall.
        Assert.Contains($"DrawAAPolyLine 3 {Yellow} (498,415)-(610,415)\nDrawAAPolyLine 4 {Yellow} (498,412)-(498,418)\n" +
            $"DrawAAPolyLine 4 {Yellow} (610,412)-(610,418)\nDrawAAPolyLine 3 {Yellow} (910,415)-(798,415)\n" +
            $"DrawAAPolyLine 4 {Yellow} (910,412)-(910,418)\nDrawAAPolyLine 4 {Yellow} (798,412)-(798,418)\n", output);
        Assert.Equal(6, Lines(output));
    }

    [Fact]
    public void SecondLinksOnASideAndLinksAtTheSameXAreRedAndDeletedNodesAreDropped()
    {
        // Node 3 links to nodes 0 and 1 on its right, to node 2 on its left and to a deleted node.
        // Node 4, directly below node 3, links to nodes 3 and 2.
        var project = Graph((300, 0, ""), (300, 100, ""), (-300, 0, ""), (0, 0, "0,1,2,-1"), (0, 200, "3,2"));
        string output = Host.Run(project, "open", C);
        Assert.Contains($"DrawAAPolyLine 3 {Yellow} (798,415)-(910,415)", output);
        // The second link on node 3's right side is red and wider: width 5, with ticks of width 6.
        Assert.Contains($"DrawAAPolyLine 5 {Red} (798,415)-(910,515)\nDrawAAPolyLine 6 {Red} (798,412)-(798,418)", output);
        Assert.Contains($"DrawAAPolyLine 3 {Yellow} (610,415)-(498,415)", output);
        // Node 4's link to node 3, at the same x, is red and leaves from node 4's left edge. Its
        // next link, to node 2 on the left, is red with width 5.
        Assert.Contains($"DrawAAPolyLine 3 {Red} (610,615)-(798,415)", output);
        Assert.Contains($"DrawAAPolyLine 5 {Red} (610,615)-(498,415)", output);
        // Five kept links at three polylines each; the null link draws nothing.
        Assert.Equal(15, Lines(output));
        // Opening saves the graph with the deleted node's null entry dropped.
        Assert.DoesNotContain("null", Host.Read(project, C));
    }

    [Fact]
    public void LinkingTwoSelectedNodesLinksThemBothWays()
    {
        var project = Host.NewProject();
        Host.Run(project, "new", "ScenarioGraph", C);
        Host.Run(project, "open", C, "--menu", "对话", "--mouse", "300,300");
        // The two nodes land at graph (-300,-100) and (200,-100), each added in its own run.
        Host.Run(project, "open", C, "--menu", "移动", "--mouse", "800,300");
        // With two nodes selected, the node menu entry 链接 links them in both directions, so two
        // opposite lines join 498 and 810.
        string linked = Host.Run(project, "open", C, "--select", "0,1", "--node-menu", "链接");
        Assert.Contains($"DrawAAPolyLine 3 {Yellow} (498,315)-(810,315)", linked);
        Assert.Contains($"DrawAAPolyLine 3 {Yellow} (810,315)-(498,315)", linked);
        // Afterwards the menu for the pair starts with 已链接 instead, and the order of the selection
        // makes no difference.
        Assert.Contains("Menu:\n  已链接\n", Host.Run(project, "open", C, "--select", "1,0", "--node-menu", "?"));
    }

    [Fact]
    public void UnlinkingRemovesAllTheNodesLinksBothWaysAndOtherSelectionsGetNoItems()
    {
        var project = Graph((-300, -100, ""), (100, -100, ""), (300, 100, ""));
        // Links each pair, six one-way links in all.
        foreach (var pair in new[] { "0,1", "0,2", "1,2" })
            Host.Run(project, "open", C, "--select", pair, "--node-menu", "链接");
        // Three selected nodes get an empty menu; the 18 polylines are the six links.
        string three = Host.Run(project, "open", C, "--select", "0,1,2", "--node-menu", "?");
        Assert.Contains("Menu:\nNode 0", three);
        Assert.Equal(18, Lines(three));
        // 解除链接 on node 0 alone removes its links to nodes 1 and 2 in both directions.
        Host.Run(project, "open", C, "--select", "0", "--node-menu", "解除链接");
        string output = Host.Run(project, "open", C, "--select", "0", "--node-menu", "?");
        Assert.Contains("Menu:\nNode 0", output);
        // Only the two links between nodes 1 and 2 are left, six polylines. Nothing starts at 498,
        // node 0's right edge, and with no links left node 0's menu is empty.
        Assert.Equal(6, Lines(output));
        Assert.DoesNotContain("(498,", output);
    }
}
