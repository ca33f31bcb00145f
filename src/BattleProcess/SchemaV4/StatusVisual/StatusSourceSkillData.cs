using System.Collections.Generic;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.StatusVisual
{
    /// <summary>
    /// source_skill 与 dispel_resist 按状态 id 的知识表（以 C# 代码形式持有）。
    /// </summary>
    internal static class StatusSourceSkillData
    {
        /// <summary>状态 id → 来源技能名。</summary>
        internal static readonly Dictionary<int, string> SourceByStatus = new Dictionary<int, string>
        {
            [90005] = "吸血",
            [90006] = "超级吸血",
            [90010] = "横扫千军",
            [90011] = "变身",
            [90012] = "象形",
            [90013] = "鹰击",
            [90015] = "隐身",
            [90026] = "雨落寒沙",
            [90027] = "冰川怒",
            [90028] = "冰川怒",
            [90029] = "尸腐毒",
            [90030] = "血雨",
            [90031] = "血雨",
            [90032] = "天罗地网",
            [90033] = "天雷斩",
            [90034] = "天雷斩",
            [90036] = "鬼魂术",
            [90050] = "蓄势待发",
            [90051] = "超级法术抵抗",
            [90052] = "超级感知",
            [90053] = "毒",
            [90054] = "超级毒",
            [90038] = "八凶法阵",
            [90039] = "八凶法阵",
            [90040] = "八凶法阵",
            [90041] = "死亡召唤",
            [90042] = "流沙轻音",
            [90043] = "超级强力",
            [90044] = "超级夜战",
            [90059] = "盾气",
            [90022] = "超级泰山压顶",
            [90023] = "超级水漫金山",
            [90025] = "超级地狱烈火",
            [90024] = "超级奔雷咒",
        };

        /// <summary>状态 id → dispel_resist 覆写。</summary>
        internal static readonly Dictionary<int, DispelResist> DispelResistOverride = new Dictionary<int, DispelResist>
        {
            [90011] = DispelResist.Undispellable,
            [90041] = DispelResist.Undispellable,
            [90095] = DispelResist.Undispellable,
            [90043] = DispelResist.StrongOnly,
            [90012] = DispelResist.StrongOnly,
            [90027] = DispelResist.StrongOnly,
        };
    }
}
