/*
 * Holds one dot-prefixed message type string for battle rule banner pushes.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>规则演出消息类型（与具体玩法文案解耦）。</summary>
public static class BattleNarrativeRuleMessageTypes
{
    public const string RuleBannerPush = "battle.rule_banner_push";
}
