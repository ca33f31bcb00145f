/*
 * Works out the per-position stat multipliers a formation grants and the multiplier applied when
 * one formation meets another. Buffs come from the Buffs JSON of a formation in FormationRegistry,
 * so they stay empty until a loader has registered it. Counter coefficients come from a fixed
 * table in this class. ToPercentText turns any of these multipliers into display text.
 */
using System.Text.Json;

namespace Lordemex.SharedLogic.BattleProcess.Formation
{
    /// <summary>
    /// 阵法加成计算（含倍数显示）与阵法克制系数。
    /// 对克系数表 11×11 含「普通」中性行/列。
    /// </summary>
    public static class FormationBuffCalc
    {
        /// <summary>
        /// Pairs each buff key with its display label. GetBuffs does not consult this list, so a
        /// key absent here can still appear in its result.
        /// </summary>
        public static readonly (string Key, string Label)[] AttrKeys = new (string, string)[]
        {
            ("伤害", "物伤"), ("法伤", "法伤"), ("固伤加成", "固伤"),
            ("防御", "防御"), ("法防", "法防"), ("速度", "速度"),
            ("抗封", "抗封(TBD)"),
        };

        /// <summary>返回 "全位"+"位置{N}" 合并后的 key→倍数 字典（latest wins 覆盖）。</summary>
        public static Dictionary<string, double> GetBuffs(string? formationName, int position)
        {
            // The registry is searched by formation name, so the name must equal a registered Id.
            // An unknown name, a formation without Buffs, or Buffs that is not a JSON object all
            // give an empty dictionary.
            var result = new Dictionary<string, double>();
            if (string.IsNullOrEmpty(formationName) || formationName == "普通") return result;
            if (FormationRegistry.Get(formationName)?.Buffs is not { ValueKind: JsonValueKind.Object } buffsRoot)
                return result;

            // 叠加顺序：全位 先、位置{N} 后 → 后者覆盖前者。
            foreach (var section in new[] { "全位", $"位置{position}" })
            {
                if (!buffsRoot.TryGetProperty(section, out var sectionEl) || sectionEl.ValueKind != JsonValueKind.Object)
                    continue;
                foreach (var prop in sectionEl.EnumerateObject())
                {
                    // Keeps only numeric values. Example: 全位 {伤害: 1.1} and 位置3 {伤害: 1.2, 速度: 1.05}
                    // at position 3 give {伤害: 1.2, 速度: 1.05}.
                    if (prop.Value.ValueKind == JsonValueKind.Number && prop.Value.TryGetDouble(out var v)) result[prop.Name] = v;
                }
            }
            return result;
        }

        public static string ToPercentText(double coef)
        {
            // Example: 1.15 gives +15%, 0.9 gives -10% and 1.0 gives +0%. Rounding absorbs
            // floating error, so 14.999… becomes 15.
            int pct = (int)Math.Round((coef - 1.0) * 100);
            return pct >= 0 ? $"+{pct}%" : $"{pct}%";
        }

        /// <summary>兼容别名 · 剥「阵」后转发 GetFormationCounterCoef · 入参含/不含「阵」都兼容</summary>
        public static double GetCounterCoef(string? attacker, string? defender)
        {
            // Replace removes every 阵 in the name, not just a trailing one, so 天覆阵 becomes 天覆 and
            // matches the table keys. Null or empty input becomes empty, which the callee turns
            // into 1.0.
            string atk = string.IsNullOrEmpty(attacker) ? "" : attacker.Replace("阵", "");
            string dfn = string.IsNullOrEmpty(defender) ? "" : defender.Replace("阵", "");
            return GetFormationCounterCoef(atk, dfn);
        }

        /// <summary>克制系数表 · key 不带「阵」尾 · 外层 key 为防守方、内层 key 为攻击方</summary>
        private static readonly Dictionary<string, Dictionary<string, double>> _formationCounter = new()
        {
            ["普通"] = new() { ["天覆"] = 1.05, ["地载"] = 0.95, ["风扬"] = 1.05, ["云垂"] = 0.95, ["龙飞"] = 1.05, ["虎翼"] = 0.95, ["鸟翔"] = 1.05, ["蛇蟠"] = 0.95, ["鹰啸"] = 1.05, ["雷绝"] = 0.95 },
            ["天覆"] = new() { ["普通"] = 0.95, ["地载"] = 0.90, ["风扬"] = 1.10, ["云垂"] = 1.05, ["龙飞"] = 0.90, ["虎翼"] = 1.05, ["鸟翔"] = 0.95, ["蛇蟠"] = 1.10, ["鹰啸"] = 0.95, ["雷绝"] = 1.05 },
            ["地载"] = new() { ["普通"] = 1.05, ["天覆"] = 1.10, ["风扬"] = 0.90, ["云垂"] = 0.95, ["龙飞"] = 1.05, ["虎翼"] = 0.90, ["鸟翔"] = 1.10, ["蛇蟠"] = 0.95, ["鹰啸"] = 1.10, ["雷绝"] = 0.90 },
            ["风扬"] = new() { ["普通"] = 0.95, ["天覆"] = 0.90, ["地载"] = 1.10, ["云垂"] = 1.05, ["龙飞"] = 1.05, ["虎翼"] = 1.10, ["鸟翔"] = 0.90, ["蛇蟠"] = 0.95, ["鹰啸"] = 0.90, ["雷绝"] = 1.10 },
            ["云垂"] = new() { ["普通"] = 1.05, ["天覆"] = 0.95, ["地载"] = 1.05, ["风扬"] = 0.95, ["龙飞"] = 1.10, ["虎翼"] = 1.10, ["鸟翔"] = 0.90, ["蛇蟠"] = 0.90, ["鹰啸"] = 0.90, ["雷绝"] = 1.10 },
            ["龙飞"] = new() { ["普通"] = 0.95, ["天覆"] = 1.10, ["地载"] = 0.95, ["风扬"] = 0.95, ["云垂"] = 0.90, ["虎翼"] = 1.05, ["鸟翔"] = 1.05, ["蛇蟠"] = 1.05, ["鹰啸"] = 1.10, ["雷绝"] = 0.90 },
            ["虎翼"] = new() { ["普通"] = 1.05, ["天覆"] = 0.95, ["地载"] = 1.10, ["风扬"] = 0.90, ["云垂"] = 0.90, ["龙飞"] = 0.95, ["鸟翔"] = 1.10, ["蛇蟠"] = 1.05, ["鹰啸"] = 1.05, ["雷绝"] = 0.95 },
            ["鸟翔"] = new() { ["普通"] = 0.95, ["天覆"] = 1.05, ["地载"] = 0.90, ["风扬"] = 1.10, ["云垂"] = 1.10, ["龙飞"] = 0.95, ["虎翼"] = 0.90, ["蛇蟠"] = 1.05, ["鹰啸"] = 0.95, ["雷绝"] = 1.05 },
            ["蛇蟠"] = new() { ["普通"] = 1.05, ["天覆"] = 0.90, ["地载"] = 1.05, ["风扬"] = 1.05, ["云垂"] = 1.10, ["龙飞"] = 0.95, ["虎翼"] = 0.95, ["鸟翔"] = 0.95, ["鹰啸"] = 1.05, ["雷绝"] = 0.95 },
            ["鹰啸"] = new() { ["普通"] = 0.95, ["天覆"] = 1.05, ["地载"] = 0.90, ["风扬"] = 1.10, ["云垂"] = 1.10, ["龙飞"] = 0.90, ["虎翼"] = 0.95, ["鸟翔"] = 1.05, ["蛇蟠"] = 0.95, ["雷绝"] = 0.95 },
            ["雷绝"] = new() { ["普通"] = 1.05, ["天覆"] = 0.95, ["地载"] = 1.10, ["风扬"] = 0.90, ["云垂"] = 0.90, ["龙飞"] = 1.10, ["虎翼"] = 1.05, ["鸟翔"] = 0.95, ["蛇蟠"] = 1.05, ["鹰啸"] = 0.95 },
        };

        /// <summary>
        /// Looks up the defender first, then the attacker: attacker 地载 against defender 天覆 reads
        /// row 天覆, column 地载 and gives 0.90. A formation against itself has no entry and gives 1.0,
        /// as do empty names, unknown names and names still ending in 阵.
        /// </summary>
        public static double GetFormationCounterCoef(string? attackerFormation, string? defenderFormation)
        {
            if (string.IsNullOrEmpty(attackerFormation) || string.IsNullOrEmpty(defenderFormation)) return 1.0;
            return _formationCounter.TryGetValue(defenderFormation, out var vsRow)
                   && vsRow.TryGetValue(attackerFormation, out var c)
                ? c
                : 1.0;
        }
    }
}
