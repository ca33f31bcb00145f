/*
 * Computes the level needed to wear an item from its base requirement, lowered or removed by
 * effect strings matched by exact equality.
 */
using System.Collections.Generic;

namespace Lordemex.SharedLogic.Character;

/// <summary>
/// 装备穿戴效果规则。
/// 纯函数：从装备效果串派生穿戴要求的有效级别。「简易」「超级简易」放宽级别要求，
/// 「无级别限制」免级别限制。
/// </summary>
public static class EquipWearRule
{
    private const string FxJianYi = "简易";
    private const string FxSuperJianYi = "超级简易";
    private const string FxNoLevelLimit = "无级别限制";

    /// <summary>
    /// 有效级别要求：
    /// baseRequire；「无级别限制」→0；「简易」→−5；「超级简易」→−20；
    /// 最终钳制为 max(0, …)。
    /// </summary>
    public static int EffectiveLevelRequire(int baseRequire, IEnumerable<string>? effects)
    {
        var need = baseRequire;
        if (effects != null)
        {
            foreach (var fx in effects)
            {
                // The no-level-limit effect returns 0 at once, discarding any reductions already
                // applied.
                if (fx == FxNoLevelLimit) return 0;
                // Reductions stack per entry, duplicates included. Base 30 with one of each gives
                // 30 − 5 − 20 = 5.
                if (fx == FxJianYi) need -= 5;
                else if (fx == FxSuperJianYi) need -= 20;
            }
        }
        // Clamp so large reductions cannot go negative; base 10 with the super-easy effect gives
        // −10, reported as 0.
        return need < 0 ? 0 : need;
    }
}
