/*
 * Checks monster cultivation derivation and the equipment score pipeline. Two JSON configs written
 * to a temp folder are loaded into a config and a range table. Both the calculator and the JSON
 * annotator take that config and table.
 */
using System.Text.Json;
using Lordemex.SharedLogic.Combat;
using Lordemex.SharedLogic.Equipment;
using Xunit;

namespace Lordemex.SharedLogic.Tests.B;

public class CombatEquipmentTests
{
    [Fact]
    public void Monster_cultivation_scales_with_level_difficulty_and_load_type()
    {
        // "中级" at level 100 gives 16 on all four, an unknown difficulty falls back to 8, and "群杀"
        // gives (8, 8, 4, 4).
        Assert.Equal((16, 16, 16, 16), MonsterCultivationDeriver.DeriveAll(100, "中级"));
        Assert.Equal((8, 8, 8, 8), MonsterCultivationDeriver.DeriveAll(100, "不存在"));
        Assert.Equal((8, 8, 4, 4), MonsterCultivationDeriver.DeriveAll(100, "中级", "群杀"));
        // Worked: level 10 gives cultivation 2, and level 300 is capped at 30.
        Assert.Equal(2, MonsterCultivationDeriver.CultivationLevel(10));
        Assert.Equal(30, MonsterCultivationDeriver.CultivationCap(300));
    }

    [Fact]
    public void Equipment_score_loads_both_configs_and_annotates_an_instance()
    {
        // The finally block deletes the temp folder even when an assertion fails partway.
        var dir = Directory.CreateTempSubdirectory("B-equip-");
        try
        {
            var scoring = Path.Combine(dir.FullName, "scoring.json");
            var forge = Path.Combine(dir.FullName, "forge.json");
            // Keys starting with "_" and the "_note" object sit among real entries, and the load
            // must still succeed.
            File.WriteAllText(scoring, """
                {"满分基线":{"基准值":500,"基准等级":100},"饱和位置":{"值":1},"范围引用":{"渠道":"强化打造"},
                 "部位主属性权重":{"_note":{},"武器":{"伤害":1.0,"_x":5}},
                 "绿字":{"满值":80,"满分":400},"特效稀有度分值":{"稀有":100,"_c":1},"特技稀有度分值":{"普通":50},
                 "宝石":{"每孔满分":400,"满级":20},
                 "评级档":{"档位":[{"名":"精品","色码":"FF8000","下限":600},{"名":"普通","色码":"FFFFFF","下限":0}]}}
                """);
            File.WriteAllText(forge, """{"公式表":{"武器":{"伤害":{"强化打造":[2,0,3,0]}}}}""");
            var (cfg, ranges) = EquipScoreConfigLoader.Load(scoring, forge);
            // The "强化打造" coefficients [2, 0, 3, 0] give a weapon damage range of (200, 300) at
            // level 100: 2 × 100 and 3 × 100.
            Assert.Equal((200.0, 300.0), ranges.Range("武器", "伤害", 100));

            var inst = JsonDocument.Parse("""
                {"Damage":300,"LevelRequire":100,"Strength":40,"绿字":[{"Value":40}],"Effects":["永不磨损","未知"],"SpecialSkills":["破血"],"宝石":[10,0]}
                """).RootElement;
            // Only names listed in these maps score. "未知" in Effects has no rarity and adds
            // nothing.
            var effects = new Dictionary<string, string> { ["永不磨损"] = "稀有" };
            var skills = new Dictionary<string, string> { ["破血"] = "普通" };
            var scored = EquipScoreJson.Annotate(inst, "武器", cfg, ranges, effects, skills);
            // 500 base + 400 green + 100 effect + 50 skill + 100 gem.
            Assert.Equal(1150, scored.GetProperty("装备评分").GetInt32());
            // 1150 clears the 600 floor of "精品", so that tier's color code is attached.
            Assert.Equal("FF8000", scored.GetProperty("评分色码").GetString());
            // Annotate returns a new element, and the parsed input stays without the score
            // property.
            Assert.False(inst.TryGetProperty("装备评分", out _));

            // A part with no main-stat weight and no extras totals 0 and lands in the lowest tier,
            // "普通".
            var plain = EquipScoreCalculator.Compute(new EquipScoreInput { Part = "头盔", Level = 100 }, cfg, ranges);
            Assert.Equal((0, "普通"), (plain.Total, plain.TierName));
            var noMain = JsonDocument.Parse("{\"LevelRequire\":100}").RootElement;
            // Without the main stat, the annotator adds no score property at all rather than
            // writing 0.
            Assert.False(EquipScoreJson.Annotate(noMain, "武器", cfg, ranges, effects, skills).TryGetProperty("装备评分", out _));
        }
        finally { dir.Delete(true); }
    }
}
