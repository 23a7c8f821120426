/*
 * Story node classes sit in three namespaces, one for each kind named in the comments. All derive
 * from StoryDefaultNode and inherit its enter and next ConditionPort fields. Only
 * StoryScenarioNode, WriteStringNode and ChangeTagNumNode add a field, a public string each. The
 * rest have no body, so a node's kind is carried by its class alone.
 */
using SolriDor.StateMachine;

namespace SolriDor.XNodeConditionAttr
{
    // 条件节点
    public class HaveItemInBagCondition : StoryDefaultNode
    {
    }
    /// <summary>
    /// The host's asset files record each node by its full type name, namespace included, and read
    /// it back by that name. Renaming a class here, or moving it to another namespace, leaves nodes
    /// already saved pointing at a name that no longer exists.
    /// </summary>
    public class HaveNpcBagItemCondition : StoryDefaultNode
    {
    }
    public class HaveEquipCondition : StoryDefaultNode
    {
    }
    public class HavePartnerCondition : StoryDefaultNode
    {
    }
    public class HaveMoneyCondition : StoryDefaultNode
    {
    }
    public class HaveNpcMoneyCondition : StoryDefaultNode
    {
    }
    public class HaveArraySpaceCondition : StoryDefaultNode
    {
    }
    public class CharacterPropertyCondition : StoryDefaultNode
    {
    }
    public class TeamPropertyCondition : StoryDefaultNode
    {
    }
    public class CheckSexCondition : StoryDefaultNode
    {
    }
    public class KungfuLevelCondition : StoryDefaultNode
    {
    }
    public class CharacterCurPropertyCondition : StoryDefaultNode
    {
    }
    public class HaveBuffCondition : StoryDefaultNode
    {
    }
    public class HaveTraitCondition : StoryDefaultNode
    {
    }
    public class RelationCondition : StoryDefaultNode
    {
    }
    public class AffectionCondition : StoryDefaultNode
    {
    }
    public class StangerNameCondition : StoryDefaultNode
    {
    }
    public class HaveFactionCondition : StoryDefaultNode
    {
    }
    public class FactionFameCondition : StoryDefaultNode
    {
    }
    public class PetRelationCondition : StoryDefaultNode
    {
    }
    public class PetStateCondition : StoryDefaultNode
    {
    }
    public class HaveStoryFinishCondition : StoryDefaultNode
    {
    }
    public class HaveStoryTimeOutCondition : StoryDefaultNode
    {
    }
    public class HaveStoryCloseAfterOpenCondition : StoryDefaultNode
    {
    }
    public class CheckNpcAtFiefCondition : StoryDefaultNode
    {
    }
    public class CloseToNpcCondition : StoryDefaultNode
    {
    }
    public class TalkToNpcCondition : StoryDefaultNode
    {
    }
    public class NpcSightInCondition : StoryDefaultNode
    {
    }
    public class EnterAreaCondition : StoryDefaultNode
    {
    }
    public class WorldMapAreaCondition : StoryDefaultNode
    {
    }
    public class CommonBattleResultCondition : StoryDefaultNode
    {
    }
    public class ClickBuildingCondition : StoryDefaultNode
    {
    }
    public class CheckBuildingBrokenCondition : StoryDefaultNode
    {
    }
    public class CabPassIconCondition : StoryDefaultNode
    {
    }
    public class CheckCabNpcCondition : StoryDefaultNode
    {
    }
    public class BetweenClockCondition : StoryDefaultNode
    {
    }
    public class NpcAtMapCondition : StoryDefaultNode
    {
    }
    public class NpcDeadCondition : StoryDefaultNode
    {
    }
    public class NpcSwimCondition : StoryDefaultNode
    {
    }
    public class IsJoinedTeamCondition : StoryDefaultNode
    {
    }
    public class GameDayPassCondition : StoryDefaultNode
    {
    }
    public class LunarCalendarCondition : StoryDefaultNode
    {
    }
    public class CheckStringCondition : StoryDefaultNode
    {
    }
    public class GameDiffCondition : StoryDefaultNode
    {
    }
    public class FactionElimatedCondition : StoryDefaultNode
    {
    }
    public class WorldMapCityVisibleCondition : StoryDefaultNode
    {
    }
    public class CheckTagNumCondition : StoryDefaultNode
    {
    }
    public class HaveDlcCondition : StoryDefaultNode
    {
    }
    public class TriggerNpcFunctionCondition : StoryDefaultNode
    {
    }
}

namespace SolriDor.XNodeExecuteAttr
{
    // 执行节点
    public class ChoiceTextDialogNode : StoryDefaultNode
    {
    }
    public class RandomNode : StoryDefaultNode
    {
    }
    public class AffectionActiveNode : StoryDefaultNode
    {
    }
    public class FightNode : StoryDefaultNode
    {
    }
    public class CustomFightNode : StoryDefaultNode
    {
    }
    public class DuelFightNode : StoryDefaultNode
    {
    }
    public class CompetitionFightNode : StoryDefaultNode
    {
    }
    public class StoryScenarioNode : StoryDefaultNode
    {
        /// <summary>
        /// This is a public string field, so the host's open command can set it with --set
        /// index.ScenarioKey=value, and Convert.ChangeType passes the string through unchanged. On
        /// a new node it is null.
        /// </summary>
        public string ScenarioKey;
    }
    public class PlayVideoNode : StoryDefaultNode
    {
    }
    public class RestoreRelationNode : StoryDefaultNode
    {
    }
    public class ShowUIBondsNode : StoryDefaultNode
    {
    }
    public class SolveRiddlesNode : StoryDefaultNode
    {
    }
    public class AuctionNode : StoryDefaultNode
    {
    }
    public class AuctionResetItemNode : StoryDefaultNode
    {
    }
    public class SicBoNode : StoryDefaultNode
    {
    }
    public class TutorialNode : StoryDefaultNode
    {
    }
    public class ItemPrizeSelectNode : StoryDefaultNode
    {
    }
    public class TimeLimitNode : StoryDefaultNode
    {
    }
    public class TimeLimitCancelNode : StoryDefaultNode
    {
    }
    public class WriteStringNode : StoryDefaultNode
    {
        /// <summary>
        /// Set the same way as ScenarioKey. Program's --set takes everything after the first '=' as
        /// the value, so a tag may itself contain '='.
        /// </summary>
        public string Tag;
    }
    public class RemoveStringNode : StoryDefaultNode
    {
    }
    public class AddTipNode : StoryDefaultNode
    {
    }
    public class WriteHearsayNode : StoryDefaultNode
    {
    }
    public class NoteActiveNode : StoryDefaultNode
    {
    }
    public class AddNewsNode : StoryDefaultNode
    {
    }
}

namespace SolriDor.Gameplay
{
    // 结果节点
    public class ChangeHpNode : StoryDefaultNode
    {
    }
    public class ChangeEpNode : StoryDefaultNode
    {
    }
    public class ChangeMoneyNode : StoryDefaultNode
    {
    }
    public class ChangeNpcMoneyNode : StoryDefaultNode
    {
    }
    public class ChangeNpcRelationNode : StoryDefaultNode
    {
    }
    public class ChangeNpcAffectionNode : StoryDefaultNode
    {
    }
    public class ChangeFactionNode : StoryDefaultNode
    {
    }
    public class ChangeNpcFactionNode : StoryDefaultNode
    {
    }
    public class ChangeFactionFameNode : StoryDefaultNode
    {
    }
    public class FactionNpcPropertyNode : StoryDefaultNode
    {
    }
    public class ChangePropertyNode : StoryDefaultNode
    {
    }
    public class ChangeTeamPropertyNode : StoryDefaultNode
    {
    }
    public class ChangeExpNode : StoryDefaultNode
    {
    }
    public class ChangeKungfuExpNode : StoryDefaultNode
    {
    }
    public class ChangeNpcExpNode : StoryDefaultNode
    {
    }
    public class ChangeBuffNode : StoryDefaultNode
    {
    }
    public class ChangePartnerNode : StoryDefaultNode
    {
    }
    public class ChangeItemNode : StoryDefaultNode
    {
    }
    public class ChangeNpcItemNode : StoryDefaultNode
    {
    }
    public class UnLockRecipeNode : StoryDefaultNode
    {
    }
    public class ChangeKungfuNode : StoryDefaultNode
    {
    }
    public class ChangePlayerAvatarNode : StoryDefaultNode
    {
    }
    public class ChangePlayerPortaitNode : StoryDefaultNode
    {
    }
    public class StoryFailNode : StoryDefaultNode
    {
    }
    public class StoryCloseNode : StoryDefaultNode
    {
    }
    public class StoryTimeOutNode : StoryDefaultNode
    {
    }
    public class TimeGrowNode : StoryDefaultNode
    {
    }
    public class ForceNpcDeadNode : StoryDefaultNode
    {
    }
    public class ChangeNpcHomeNode : StoryDefaultNode
    {
    }
    public class FactionUniqueNpcDeadNode : StoryDefaultNode
    {
    }
    public class ChangeFactionFunctionNode : StoryDefaultNode
    {
    }
    public class WorldMapIconTopNode : StoryDefaultNode
    {
    }
    public class CabIconVisibleNode : StoryDefaultNode
    {
    }
    public class CabCancelNode : StoryDefaultNode
    {
    }
    public class HunterStateNode : StoryDefaultNode
    {
    }
    public class ChangeTagNumNode : StoryDefaultNode
    {
        /// <summary>
        /// Like Tag, this is null until set. With --set the field name must match exactly, because
        /// the reflection lookup is case-sensitive.
        /// </summary>
        public string TagName;
    }
    public class GameEndingNode : StoryDefaultNode
    {
    }
    public class ShowLogNode : StoryDefaultNode
    {
    }
}
