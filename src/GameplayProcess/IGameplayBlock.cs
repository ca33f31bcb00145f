using System.Collections.Generic;
using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.GameplayProcess
{
    /// <summary>
    /// <para><b>[内容积木通用契约 / Gameplay Block Interface]</b></para>
    /// 用来统一描述内容拼装部件（例如：副本闯关区块、怪物遭遇战区块、BOSS战区块、裂隙复刷区块）。
    /// 任何新玩法如果需要被极简副本平台拼进去，都必须实现此接口。
    /// </summary>
    public interface IGameplayBlock
    {
        /// <summary>
        /// 告诉前端/GM这是个什么玩法积木，如 "encounter_combat", "daily_fixed"
        /// </summary>
        string BlockType { get; }

        /// <summary>
        /// 面向策划或普通大众的玩法说明（如："刷怪通关", "推图剧情"）
        /// </summary>
        string DisplayNameZh { get; }

        /// <summary>
        /// 生成该积木面向人阅读的摘要片段
        /// </summary>
        GameplayBlockSummaryFragment RenderHumanSummary(GameplayBlueprint blueprint, GameplayStageDef stage, GameplayBlockDef blockDef, IReadOnlyDictionary<string, object> currentKnobs = null);

        /// <summary>
        /// 对该积木做静态健康检查
        /// </summary>
        IReadOnlyList<HealthCheckIssue> CheckStaticHealth(GameplayBlueprint blueprint, GameplayStageDef stage, GameplayBlockDef blockDef);
    }
}
