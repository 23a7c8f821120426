using Xunit;

public class StoryGraphTests
{
    const string Story = "Assets/GameRes/StateMachine/Story/事件1.asset";

    [Fact]
    public void OpeningAnEmptyStoryGraphAddsTheThreeSystemNodesOnce()
    {
        var project = Host.NewProject();
        Host.Run(project, "new", "StoryGraph", Story);
        string first = Host.Run(project, "open", Story);
        Assert.Contains("Title: 事件 事件1", first);
        Assert.Contains("Node 0 StoryHeadInfoNode (0,-40)", first);
        Assert.Contains("Node 1 StoryOpenNode (250,200)", first);
        Assert.Contains("Node 2 StoryStartPlayNode (650,300)", first);
        Assert.Contains("Connection 0.startPort -> 1.enter Straight", first);
        Assert.Contains("Connection 1.next -> 2.enter Straight", first);
        string second = Host.Run(project, "open", Story);
        Assert.DoesNotContain("Node 3", second);
        Assert.Equal(3, Host.Read(project, Story).Split("\"position\"").Length - 1);
    }
}
