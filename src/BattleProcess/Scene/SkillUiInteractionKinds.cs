namespace Lordemex.SharedLogic.BattleProcess.Scene;

/// <summary>
/// 技能 UI 交互方式词表。
/// </summary>
public static class SkillUiInteractionKinds
{
    /// <summary>
    /// An empty string means the default flow, so null and empty may not be interchangeable for
    /// callers.
    /// </summary>
    public const string Default = "";                                // 默认：选目标后提交
    public const string AutoSubmitNoTarget = "auto_submit_no_target"; // 无需目标·自动提交
    public const string SummonPetReplace = "summon_pet_replace";     // 召唤宠物替换
    public const string SelfInstant = "self_instant";                // 对自身立即生效
}
