namespace Lordemex.SharedLogic.BattleProcess.Scene;

/// <summary>
/// 行动类型 → 技能 ID 映射。
/// 与 battle-report-pipeline.md §7.2 一致 — 后端推导 SkillId 的第一步。
/// </summary>
public static class ActionSkillMap
{
    /// <summary>
    /// 普通攻击技能 ID。Pipeline §7.2：无 skill_id 的 action_type=1 技能按普通攻击处理。
    /// Phase I 区分 Defend/Protect 的字符串标识（Pipeline §7.2 历史约定）。
    /// </summary>
    public const string NormalAttack = "10001";
    /// <summary>
    /// Compared as literal text; the Chinese strings must match exactly what the backend produces.
    /// </summary>
    public const string Defend = "防御";
    public const string Protect = "保护";
}
