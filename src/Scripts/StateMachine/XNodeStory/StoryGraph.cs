/*
 * StoryGraph keeps direct fields for its three system nodes, which are chained by port types.
 * StoryHeadInfoNode's output and StoryOpenNode's input share StoryHeadAloneNodePort, and
 * StoryOpenNode's output and StoryStartPlayNode's input share StoryOpenAloneNodePort. All other
 * story nodes derive from StoryDefaultNode.
 */
using XNode;

namespace SolriDor.StateMachine
{
    /// <summary>
    /// 打开节点图时通知节点
    /// </summary>
    public interface INodeOnOpen
    {
        void OnOpen();
    }

    /// <summary>
    /// 注释节点
    /// </summary>
    public class CommentNode : Node
    {
    }

    /// <summary>
    /// 事件节点图: 事件头、玩家获知事件、玩家进入事件三个系统节点
    /// </summary>
    public class StoryGraph : NodeGraph
    {
        public StoryHeadInfoNode headnode;
        public StoryOpenNode opennode;
        public StoryStartPlayNode startnode;
        public bool _init;
    }

    public class StoryHeadAloneNodePort
    {
    }

    public class StoryOpenAloneNodePort
    {
    }

    public class DialogNodePort
    {
    }

    /// <summary>
    /// 条件、执行、结果节点的基类
    /// </summary>
    public class StoryDefaultNode : Node
    {
        /// <summary>
        /// Every subclass inherits this input and output, so condition, execute and result nodes
        /// all share the one ConditionPort type.
        /// </summary>
        [Input] public ConditionPort enter;
        [Output] public ConditionPort next;

        public class ConditionPort
        {
        }
    }

    public class StoryHeadInfoNode : Node
    {
        [Output] public StoryHeadAloneNodePort startPort;
    }

    public class StoryOpenNode : Node
    {
        [Input] public StoryHeadAloneNodePort enter;
        [Output] public StoryOpenAloneNodePort next;
    }

    public class StoryStartPlayNode : Node
    {
        [Input] public StoryOpenAloneNodePort enter;
    }

    public class HoldNode : StoryDefaultNode
    {
    }

    /// <summary>
    /// 存档点
    /// </summary>
    public class ContinueNode : StoryDefaultNode
    {
        public int SaveID;
    }
}
