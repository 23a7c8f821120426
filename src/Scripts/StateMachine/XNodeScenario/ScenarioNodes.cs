/*
 * Node types for scenario graphs. ActiveBaseNode adds a ConnectNodes list to the xNode Node.
 * ScenarioGraph and the node classes in Unity.GP add no members of their own, so each node class
 * differs from the others only by its type. The using directive lets Unity.GP name ActiveBaseNode
 * without its namespace.
 */
using System.Collections.Generic;
using SolriDor.StateMachine;
using XNode;

namespace SolriDor.StateMachine
{
    /// <summary>
    /// 剧情节点的基类: ConnectNodes 为互相链接的节点
    /// </summary>
    public class ActiveBaseNode : Node
    {
        /// <summary>
        /// Links here are plain object references, not xNode ports, because the field carries no
        /// Input or Output attribute. The list starts empty on a new node.
        /// </summary>
        public List<ActiveBaseNode> ConnectNodes = new List<ActiveBaseNode>();
    }
}

namespace Unity.GP
{
    public class ScenarioGraph : NodeGraph
    {
    }

    public class StepNode : ActiveBaseNode
    {
    }
    public class TalkMessageNode : ActiveBaseNode
    {
    }
    public class WeaponActionNode : ActiveBaseNode
    {
    }
    public class PlayActionNode : ActiveBaseNode
    {
    }
    public class MoveNode : ActiveBaseNode
    {
    }
    public class DirectionNode : ActiveBaseNode
    {
    }
    public class CreateRoleNode : ActiveBaseNode
    {
    }
    public class CopyRoleNode : ActiveBaseNode
    {
    }
    public class RemoveRoleNode : ActiveBaseNode
    {
    }
    public class RevertNpcNameNode : ActiveBaseNode
    {
    }
    public class ScheduleNode : ActiveBaseNode
    {
    }
    public class ScheduleEnableNode : ActiveBaseNode
    {
    }
    public class JumpToDestinationNode : ActiveBaseNode
    {
    }
    public class PlayerVisibleNode : ActiveBaseNode
    {
    }
    public class EnterMapNode : ActiveBaseNode
    {
    }
    public class PlayerStealthNode : ActiveBaseNode
    {
    }
    public class WorldMapMoveNode : ActiveBaseNode
    {
    }
    public class MapBuildingHpNode : ActiveBaseNode
    {
    }
    public class MapBuildingMoveNode : ActiveBaseNode
    {
    }
    public class MapLightSwitchNode : ActiveBaseNode
    {
    }
    public class MapDoorNode : ActiveBaseNode
    {
    }
    public class MapMiscItemVisibleNode : ActiveBaseNode
    {
    }
    public class MapGateWayVisibleNode : ActiveBaseNode
    {
    }
    public class PlayEffectNode : ActiveBaseNode
    {
    }
    public class ShakeScreenNode : ActiveBaseNode
    {
    }
    public class ShowBlackSideNode : ActiveBaseNode
    {
    }
    public class NpcHeadNameNode : ActiveBaseNode
    {
    }
    public class ScreenDarkerNode : ActiveBaseNode
    {
    }
    public class CameraFollowNode : ActiveBaseNode
    {
    }
    public class CameraScaleNode : ActiveBaseNode
    {
    }
    public class WeatherRainNode : ActiveBaseNode
    {
    }
    public class WeatherSnowNode : ActiveBaseNode
    {
    }
    public class FlockScareNode : ActiveBaseNode
    {
    }
    public class MusicNode : ActiveBaseNode
    {
    }
    public class SoundNode : ActiveBaseNode
    {
    }
    public class GameEngingUINode : ActiveBaseNode
    {
    }
}
