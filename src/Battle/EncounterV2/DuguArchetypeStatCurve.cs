/*
 * Turns an archetype id and a level into a full monster stat block. The id is resolved to a
 * definition, falling back to high_phys, and the definition's DuguBaseKind picks one anchor table.
 * InterpolateRaw blends the two anchors around the clamped level into raw hp, damage, speed and
 * spirit. Evaluate then derives defenses, hit, dodge, crit, seal, healing and cultivation from
 * those raw values and the definition's multipliers. The active definitions live in the static
 * ArchetypeDefs field that every call shares: it starts as the built-ins, and LoadSeedDefinitions
 * swaps in the built-ins merged with entries from a JSON file, so results depend on whether, and
 * with what file, LoadSeedDefinitions last ran.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Lordemex.SharedLogic.ConfigRelease;

namespace Lordemex.SharedLogic.Battle.EncounterV2;

/// <summary>独孤原型等级曲线评估：锚点表插值 + 原型倍率 + 通用推导算法。</summary>
public static class DuguArchetypeStatCurve
{
    /// <summary>
    /// Ids of the built-in archetypes. They are the keys of BuiltInArchetypeDefs, and HighPhys is
    /// also the entry GetArchetypeDefinition returns for blank or unknown ids.
    /// </summary>
    public const string BloodBoss = "blood_boss";
    public const string HighPhys = "high_phys";
    public const string AoeMage = "aoe_mage";
    public const string FastSeal = "fast_seal";
    public const string HealerSupport = "healer_support";
    public const string DualResGuard = "dual_res_guard";
    public const string GhostPhysRes = "ghost_phys_res";
    public const string GhostMagRes = "ghost_mag_res";
    public const string FragileBonus = "fragile_bonus";
    public const string FixedDamage = "fixed_damage";
    public const string GhostDodge = "ghost_dodge";

    /// <summary>
    /// One anchor row of a raw table: the base hp, damage, speed and spirit a monster has exactly
    /// at AnchorLevel, before any archetype multiplier. InterpolateRaw blends levels that fall
    /// between two rows linearly.
    /// </summary>
    private sealed record RawDuguBracket(int AnchorLevel, int Hp, int Damage, int Speed, int Spirit);

    /// <summary>
    /// Raw stat tables keyed by a definition's DuguBaseKind, matched ordinally and
    /// case-sensitively. Each table has 18 rows with the same ascending anchors from 1 to 175,
    /// which InterpolateRaw's scan relies on. The Hp column is identical in all six tables, so the
    /// kinds differ only in damage, speed and spirit.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, RawDuguBracket[]> RawTables =
        new Dictionary<string, RawDuguBracket[]>(StringComparer.Ordinal)
        {
            ["物理"] =
            [
                new(1, 70, 35, 15, 10),
                new(9, 100, 50, 23, 15),
                new(19, 200, 90, 38, 30),
                new(29, 300, 130, 55, 50),
                new(39, 400, 210, 76, 80),
                new(49, 500, 260, 98, 100),
                new(59, 600, 350, 130, 120),
                new(69, 850, 520, 180, 180),
                new(79, 1000, 750, 250, 220),
                new(89, 1500, 950, 300, 280),
                new(99, 2000, 1100, 350, 320),
                new(109, 2800, 1400, 400, 450),
                new(119, 3200, 1600, 450, 500),
                new(129, 3500, 1750, 500, 560),
                new(139, 3800, 1850, 550, 620),
                new(149, 4100, 1950, 580, 680),
                new(159, 4500, 2100, 630, 780),
                new(175, 5000, 2300, 700, 880),
            ],
            ["法系"] =
            [
                new(1, 70, 20, 12, 25),
                new(9, 100, 30, 18, 40),
                new(19, 200, 50, 30, 80),
                new(29, 300, 80, 46, 130),
                new(39, 400, 120, 66, 210),
                new(49, 500, 160, 86, 290),
                new(59, 600, 220, 112, 380),
                new(69, 850, 280, 150, 500),
                new(79, 1000, 350, 200, 680),
                new(89, 1500, 420, 250, 820),
                new(99, 2000, 500, 280, 980),
                new(109, 2800, 550, 320, 1200),
                new(119, 3200, 600, 360, 1300),
                new(129, 3500, 660, 400, 1400),
                new(139, 3800, 720, 450, 1500),
                new(149, 4100, 780, 480, 1600),
                new(159, 4500, 860, 550, 1750),
                new(175, 5000, 960, 600, 1950),
            ],
            ["固伤"] =
            [
                new(1, 70, 20, 17, 18),
                new(9, 100, 30, 27, 25),
                new(19, 200, 50, 45, 50),
                new(29, 300, 80, 64, 80),
                new(39, 400, 120, 88, 120),
                new(49, 500, 160, 112, 160),
                new(59, 600, 220, 148, 220),
                new(69, 850, 280, 208, 280),
                new(79, 1000, 350, 286, 350),
                new(89, 1500, 420, 338, 420),
                new(99, 2000, 500, 390, 500),
                new(109, 2800, 550, 458, 550),
                new(119, 3200, 600, 510, 600),
                new(129, 3500, 660, 570, 660),
                new(139, 3800, 720, 630, 720),
                new(149, 4100, 780, 690, 780),
                new(159, 4500, 860, 770, 860),
                new(175, 5000, 960, 835, 960),
            ],
            ["封系"] =
            [
                new(1, 70, 20, 19, 18),
                new(9, 100, 30, 31, 25),
                new(19, 200, 50, 50, 50),
                new(29, 300, 80, 72, 80),
                new(39, 400, 120, 98, 120),
                new(49, 500, 160, 125, 160),
                new(59, 600, 220, 165, 220),
                new(69, 850, 280, 235, 280),
                new(79, 1000, 350, 325, 350),
                new(89, 1500, 420, 385, 420),
                new(99, 2000, 500, 430, 500),
                new(109, 2800, 550, 505, 550),
                new(119, 3200, 600, 585, 600),
                new(129, 3500, 660, 655, 660),
                new(139, 3800, 720, 725, 720),
                new(149, 4100, 780, 785, 780),
                new(159, 4500, 860, 885, 860),
                new(175, 5000, 960, 960, 960),
            ],
            ["辅助"] =
            [
                new(1, 70, 20, 16, 18),
                new(9, 100, 30, 25, 25),
                new(19, 200, 50, 42, 50),
                new(29, 300, 80, 60, 80),
                new(39, 400, 120, 82, 120),
                new(49, 500, 160, 105, 160),
                new(59, 600, 220, 140, 220),
                new(69, 850, 280, 196, 280),
                new(79, 1000, 350, 272, 350),
                new(89, 1500, 420, 322, 420),
                new(99, 2000, 500, 372, 500),
                new(109, 2800, 550, 435, 550),
                new(119, 3200, 600, 485, 600),
                new(129, 3500, 660, 542, 660),
                new(139, 3800, 720, 600, 720),
                new(149, 4100, 780, 655, 780),
                new(159, 4500, 860, 730, 860),
                new(175, 5000, 960, 790, 960),
            ],
            ["物法"] =
            [
                new(1, 70, 35, 13, 25),
                new(9, 100, 50, 20, 40),
                new(19, 200, 90, 33, 80),
                new(29, 300, 130, 49, 130),
                new(39, 400, 210, 70, 210),
                new(49, 500, 260, 90, 290),
                new(59, 600, 350, 116, 380),
                new(69, 850, 520, 158, 500),
                new(79, 1000, 750, 210, 680),
                new(89, 1500, 950, 260, 820),
                new(99, 2000, 1100, 295, 980),
                new(109, 2800, 1400, 340, 1200),
                new(119, 3200, 1600, 380, 1300),
                new(129, 3500, 1750, 425, 1400),
                new(139, 3800, 1850, 475, 1500),
                new(149, 4100, 1950, 510, 1600),
                new(159, 4500, 2100, 575, 1750),
                new(175, 5000, 2300, 630, 1950),
            ],
        };

    /// <summary>
    /// Built-in definitions, keyed case-insensitively. LoadSeedDefinitions copies this dictionary
    /// as the base of every merge, so these ids stay resolvable even when a file overrides some of
    /// them. Evaluate reads the multipliers, DuguBaseKind, SealResPct, ArchetypeId and DisplayName;
    /// Description takes no part in any calculation here.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, DuguArchetypeDefinition> BuiltInArchetypeDefs =
        new Dictionary<string, DuguArchetypeDefinition>(StringComparer.OrdinalIgnoreCase)
        {
            [BloodBoss] = new()
            {
                ArchetypeId = BloodBoss,
                DisplayName = "血牛主怪",
                Description = "独孤主怪原型（气血×6.5、伤害×1.5、法伤×1.5、速度×1.5，带抗封加成）",
                DuguBaseKind = "物法",
                HpMult = 6.50,
                DamageMult = 1.50,
                DefenseMult = 1.25,
                MagicDamageMult = 1.50,
                MagicDefenseMult = 1.25,
                SpeedMult = 1.12,
                PhysDamageTakenMultiplier = 0.90,
                MagDamageTakenMultiplier = 0.90,
                SealResPct = 25,
            },
            [HighPhys] = new()
            {
                ArchetypeId = HighPhys,
                DisplayName = "高攻物理",
                Description = "独孤物理原型（高物攻、中血、低法防，适合点杀与横扫/鹰击）",
                DuguBaseKind = "物理",
                HpMult = 1,
                DamageMult = 1.15,
                DefenseMult = 1.00,
                MagicDamageMult = 1,
                MagicDefenseMult = 0.85,
                SpeedMult = 1,
                PhysDamageTakenMultiplier = 1.00,
                MagDamageTakenMultiplier = 1.05,
                SealResPct = 0,
            },
            [AoeMage] = new()
            {
                ArchetypeId = AoeMage,
                DisplayName = "群秒法系",
                Description = "独孤法系原型（高灵力/法伤、低物防、慢速，适合龙卷雨击/地狱烈火面伤）",
                DuguBaseKind = "法系",
                HpMult = 1,
                DamageMult = 1,
                DefenseMult = 0.85,
                MagicDamageMult = 1.15,
                MagicDefenseMult = 1.20,
                SpeedMult = 0.92,
                PhysDamageTakenMultiplier = 1.05,
                MagDamageTakenMultiplier = 0.90,
                SealResPct = 0,
            },
            [FastSeal] = new()
            {
                ArchetypeId = FastSeal,
                DisplayName = "高速封系",
                Description = "独孤封系原型（全场一速、高封印命中、中血量）",
                DuguBaseKind = "封系",
                HpMult = 1,
                DamageMult = 1,
                DefenseMult = 1,
                MagicDamageMult = 1,
                MagicDefenseMult = 1,
                SpeedMult = 1.08,
                PhysDamageTakenMultiplier = 1.00,
                MagDamageTakenMultiplier = 1.00,
                SealResPct = 10,
            },
            [HealerSupport] = new()
            {
                ArchetypeId = HealerSupport,
                DisplayName = "治疗辅助",
                Description = "独孤辅助原型（高双防、中高气血、高治疗强度，负责推气过宫/我佛慈悲拉人）",
                DuguBaseKind = "辅助",
                HpMult = 1.20,
                DamageMult = 0.90,
                DefenseMult = 1.30,
                MagicDamageMult = 1,
                MagicDefenseMult = 1.30,
                SpeedMult = 1.04,
                PhysDamageTakenMultiplier = 0.90,
                MagDamageTakenMultiplier = 0.90,
                SealResPct = 10,
            },
            [DualResGuard] = new()
            {
                ArchetypeId = DualResGuard,
                DisplayName = "双抗护卫",
                Description = "独孤抓鬼野鬼原型（物伤减少=0.4、法伤减少=0.4，双抗+60%、血量偏低）",
                DuguBaseKind = "物法",
                HpMult = 0.85,
                DamageMult = 1.1,
                DefenseMult = 1.40,
                MagicDamageMult = 1.1,
                MagicDefenseMult = 1.40,
                SpeedMult = 0.92,
                PhysDamageTakenMultiplier = 0.4,
                MagDamageTakenMultiplier = 0.4,
                SealResPct = 5,
            },
            [GhostPhysRes] = new()
            {
                ArchetypeId = GhostPhysRes,
                DisplayName = "抓鬼物抗鬼",
                Description = "独孤抓鬼牛头原型（物伤减少=0.4即物抗+60%，法伤减少=1.15即畏惧法术，主怪高血量×3.5）",
                DuguBaseKind = "物理",
                HpMult = 3.5,
                DamageMult = 1.35,
                DefenseMult = 1.6,
                MagicDamageMult = 1.1,
                MagicDefenseMult = 0.75,
                SpeedMult = 0.96,
                PhysDamageTakenMultiplier = 0.4,
                MagDamageTakenMultiplier = 1.15,
                SealResPct = 15,
            },
            [GhostMagRes] = new()
            {
                ArchetypeId = GhostMagRes,
                DisplayName = "抓鬼法抗鬼",
                Description = "独孤抓鬼马面原型（法伤减少=0.4即法抗+60%，物伤减少=1.25即畏惧物理，主怪高血量×3.5）",
                DuguBaseKind = "法系",
                HpMult = 3.5,
                DamageMult = 1.1,
                DefenseMult = 0.75,
                MagicDamageMult = 1.35,
                MagicDefenseMult = 1.6,
                SpeedMult = 1.05,
                PhysDamageTakenMultiplier = 1.25,
                MagDamageTakenMultiplier = 0.4,
                SealResPct = 15,
            },
            [FragileBonus] = new()
            {
                ArchetypeId = FragileBonus,
                DisplayName = "脆皮奖励怪",
                Description = "独孤封妖幼童/奖励怪原型（低血脆皮×0.45，供解救幼童或速杀奖励）",
                DuguBaseKind = "辅助",
                HpMult = 0.45,
                DamageMult = 0.50,
                DefenseMult = 0.6,
                MagicDamageMult = 0.50,
                MagicDefenseMult = 0.6,
                SpeedMult = 0.78,
                PhysDamageTakenMultiplier = 1.20,
                MagDamageTakenMultiplier = 1.20,
                SealResPct = 0,
            },
            [FixedDamage] = new()
            {
                ArchetypeId = FixedDamage,
                DisplayName = "固伤输出",
                Description = "独孤固伤原型（敏捷与固伤突出，适合盘丝/无底洞/地府类怪物）",
                DuguBaseKind = "固伤",
                HpMult = 1,
                DamageMult = 1,
                DefenseMult = 1,
                MagicDamageMult = 1,
                MagicDefenseMult = 1,
                SpeedMult =1.05,
                PhysDamageTakenMultiplier = 1.00,
                MagDamageTakenMultiplier = 1.00,
                SealResPct = 0,
            },
            [GhostDodge] = new()
            {
                ArchetypeId = GhostDodge,
                DisplayName = "抓鬼高敏骷髅",
                Description = "独孤抓鬼骷髅怪原型（血量×1.8、高躲闪×2.5、受物法伤×1.2）",
                DuguBaseKind = "封系",
                HpMult = 1.8,
                DamageMult = 1.3,
                DefenseMult = 0.9,
                MagicDamageMult = 1.2,
                MagicDefenseMult = 0.9,
                SpeedMult = 1.12,
                DodgeMult = 2.5,
                PhysDamageTakenMultiplier = 1.20,
                MagDamageTakenMultiplier = 1.20,
                SealResPct = 10,
            },
        };

    /// <summary>The definitions Evaluate reads: the built-ins, overlaid by the last LoadSeedDefinitions.</summary>
    private static IReadOnlyDictionary<string, DuguArchetypeDefinition> ArchetypeDefs = BuiltInArchetypeDefs;

    /// <summary>
    /// Exposes the definitions in use as a read-only view.
    /// </summary>
    public static IReadOnlyDictionary<string, DuguArchetypeDefinition> AllArchetypes => ArchetypeDefs;

    /// <summary>
    /// Resolves an id against the active definitions. Null, blank and unknown ids all give the
    /// HighPhys entry. If a loaded file redefined high_phys, that loaded entry is the fallback
    /// instead.
    /// </summary>
    public static DuguArchetypeDefinition GetArchetypeDefinition(string? archetypeId)
    {
        if (string.IsNullOrWhiteSpace(archetypeId))
            return ArchetypeDefs[HighPhys];

        // The id is trimmed, and the lookup ignores case because both the built-in and the merged
        // dictionaries use OrdinalIgnoreCase, so " AOE_MAGE " resolves to aoe_mage.
        return ArchetypeDefs.TryGetValue(archetypeId.Trim(), out var def)
            ? def
            : ArchetypeDefs[HighPhys];
    }

    /// <summary>
    /// Resolves the id with its high_phys fallback first, so an unknown id does not fail the lookup
    /// and yields high_phys stats.
    /// </summary>
    public static DuguArchetypeStatPoint Evaluate(string? archetypeId, int level)
        => Evaluate(GetArchetypeDefinition(archetypeId), level);

    /// <summary>
    /// Computes the stats in three stages: raw values from the anchor table, derived bases from the
    /// level and raw values, then archetype multipliers, each result floored and held at least 1.
    /// Worked example for high_phys at level 14: anchors 9 and 19 of "物理" give t = 0.5, so hp 150,
    /// damage 70, speed 30.5 and spirit 22.5. That yields defense base floor(16.8 + 24.5) = 41,
    /// damage floor(70 × 1.15) = 80, hit floor(80 × 1.1) = 88, speed 30 and magic damage 22.
    /// </summary>
    public static DuguArchetypeStatPoint Evaluate(DuguArchetypeDefinition def, int level)
    {
        ArgumentNullException.ThrowIfNull(def);
        // Levels are clamped to 1..175, the span of every raw table, so level 0 evaluates as 1 and
        // level 200 as 175. The clamped value is the one reported in Level.
        var lv = Math.Clamp(level, 1, 175);
        // The base kind must equal a table key exactly. Any other kind, including one loaded from
        // a file, silently uses the "物法" table.
        var brackets = RawTables.TryGetValue(def.DuguBaseKind, out var raw) ? raw : RawTables["物法"];
        var (hp, dmg, spd, spirit) = InterpolateRaw(brackets, lv);

        // Physical defense grows with level and raw damage, and magical defense grows with raw
        // spirit and level. In the level 14 example, the magic defense base is floor(22.5 × 0.35 +
        // 14 × 0.8) = floor(19.075) = 19.
        var physDefBase = (int)Math.Floor(lv * (120d / 100d) + dmg * (35d / 100d));
        var magDefBase = (int)Math.Floor(spirit * (35d / 100d) + lv * (80d / 100d));
        // Dodge base is twice the level with a floor of 10, so levels 1 to 5 all get 10 before
        // DodgeMult is applied.
        var dodgeBase = Math.Max(10, lv * 2);

        // Each multiplied stat is floored and then held at least 1, so even a very small
        // multiplier leaves a positive value.
        var maxHp = Math.Max(1, (int)Math.Floor(hp * def.HpMult));
        var damage = Math.Max(1, (int)Math.Floor(dmg * def.DamageMult));
        var defense = Math.Max(1, (int)Math.Floor(physDefBase * def.DefenseMult));
        var magicDamage = Math.Max(1, (int)Math.Floor(spirit * def.MagicDamageMult));
        var magicDefense = Math.Max(1, (int)Math.Floor(magDefBase * def.MagicDefenseMult));
        var speed = Math.Max(1, (int)Math.Floor(spd * def.SpeedMult));
        // Hit is derived from the already multiplied damage, not from raw damage, so DamageMult
        // raises hit as well.
        var hit = Math.Max(1, (int)Math.Floor(damage * (110d / 100d)));
        var dodge = Math.Max(1, (int)Math.Floor(dodgeBase * def.DodgeMult));

        // 特殊属性按原型动态生成
        var fixedDamage = def.DuguBaseKind == "固伤"
            ? (int)Math.Floor(lv * (250d / 100d) + spirit * (20d / 100d))
            : (int)Math.Floor(lv * (120d / 100d));
        // "辅助" kinds heal with three per level plus a quarter of spirit. Every other kind gets one
        // per level, for example 14 at level 14.
        var healingPower = def.DuguBaseKind == "辅助"
            ? (int)Math.Floor(lv * 3d + spirit * 0.25d)
            : (int)Math.Floor(lv * 1d);
        // Seal hit and the two crit levels favour the matching kind. "封系" gets twice the level for
        // seal hit and other kinds get half, using integer division, so level 15 gives 7. "物理" and
        // "法系" get the full level for their own crit, and other kinds get a third.
        var sealHitLevel = def.DuguBaseKind == "封系" ? lv * 2 : lv / 2;
        // Seal resist scales with SealResPct. A value of 0 gives half the level, 15 gives 0.8 ×
        // level, and 25 gives exactly the level (0.5 + 25 / 50 = 1.0), each floored; for
        // blood_boss at level 100 that is 100.
        var sealResistLevel = (int)Math.Floor(lv * (0.5 + def.SealResPct / 50.0));
        var physicalCritLevel = def.DuguBaseKind == "物理" ? lv : lv / 3;
        var spellCritLevel = def.DuguBaseKind == "法系" ? lv : lv / 3;

        // All four cultivations share one value that rises one step per seven levels: level 14
        // gives 2 and level 175 gives 25. The clamp's upper bound is therefore reached only at the
        // top level.
        var cult = Math.Clamp(lv / 7, 0, 25);

        // MaxMp depends only on the level and is 250 at level 1. The taken-damage multipliers and
        // SealResPct pass through from the definition unchanged.
        return new DuguArchetypeStatPoint
        {
            ArchetypeId = def.ArchetypeId,
            DisplayName = def.DisplayName,
            Level = lv,
            MaxHp = maxHp,
            MaxMp = Math.Max(100, lv * 50 + 200),
            Damage = damage,
            Defense = defense,
            MagicDamage = magicDamage,
            MagicDefense = magicDefense,
            Speed = speed,
            Hit = hit,
            Dodge = dodge,
            FixedDamage = fixedDamage,
            HealingPower = healingPower,
            SealHitLevel = sealHitLevel,
            SealResistLevel = sealResistLevel,
            PhysicalCritLevel = physicalCritLevel,
            SpellCritLevel = spellCritLevel,
            AttackCultivation = cult,
            DefenseCultivation = cult,
            MagicCultivation = cult,
            MagicDefenseCultivation = cult,
            PhysDamageTakenMultiplier = def.PhysDamageTakenMultiplier,
            MagDamageTakenMultiplier = def.MagDamageTakenMultiplier,
            SealResPct = def.SealResPct,
        };
    }

    /// <summary>
    /// Blends the two anchors that surround the level linearly. The brackets must be non-empty and
    /// ordered by ascending AnchorLevel, because the scan returns from the first pair that contains
    /// the level.
    /// </summary>
    private static (double Hp, double Dmg, double Speed, double Spirit) InterpolateRaw(
        RawDuguBracket[] brackets,
        int level)
    {
        // Levels at or below the first anchor take the first row unchanged; there is no
        // extrapolation.
        if (level <= brackets[0].AnchorLevel)
            return (brackets[0].Hp, brackets[0].Damage, brackets[0].Speed, brackets[0].Spirit);

        for (var i = 0; i < brackets.Length - 1; i++)
        {
            var lo = brackets[i];
            var hi = brackets[i + 1];
            // Exact anchor hits return the row's integers directly, so anchor levels never pick up
            // floating-point error from t.
            if (level == lo.AnchorLevel)
                return (lo.Hp, lo.Damage, lo.Speed, lo.Spirit);
            if (level == hi.AnchorLevel)
                return (hi.Hp, hi.Damage, hi.Speed, hi.Spirit);
            if (level > lo.AnchorLevel && level < hi.AnchorLevel)
            {
                // t is the fraction of the way from lo to hi: level 14 between anchors 9 and 19
                // gives 5 / 10 = 0.5. The values stay double here, and Evaluate floors them only
                // after applying the multipliers.
                var t = (double)(level - lo.AnchorLevel) / (hi.AnchorLevel - lo.AnchorLevel);
                return (
                    lo.Hp + (hi.Hp - lo.Hp) * t,
                    lo.Damage + (hi.Damage - lo.Damage) * t,
                    lo.Speed + (hi.Speed - lo.Speed) * t,
                    lo.Spirit + (hi.Spirit - lo.Spirit) * t);
            }
        }

        // Only levels beyond the last anchor reach this line, and they take the last row.
        // Evaluate's clamp keeps its levels within the tables, so for its calls the loop has
        // already returned at 175.
        var last = brackets[^1];
        return (last.Hp, last.Damage, last.Speed, last.Spirit);
    }

    /// <summary>常用多等级预览（30/69/89/109/175）。</summary>
    public static IReadOnlyList<DuguArchetypeStatPoint> SamplePreviewLevels(
        string? archetypeId,
        int[]? previewLevels = null)
    {
        // A null or empty array falls back to the default levels. Evaluate clamps entries outside
        // 1..175, so 0 and 300 come back as level 1 and level 175 rows.
        var levels = previewLevels is { Length: > 0 }
            ? previewLevels
            : [30, 69, 89, 109, 175];
        // ToArray evaluates every level at once, so the preview reflects the definitions active at
        // call time and is unaffected by a later LoadSeedDefinitions.
        return levels.Select(lv => Evaluate(archetypeId, lv)).ToArray();
    }

    /// <summary>
    /// Reads definitions from a JSON file holding an "archetypes" array. The loaded entries replace
    /// the built-ins of the same id for Evaluate and GetArchetypeDefinition; without a usable file
    /// the built-ins alone stay in use.
    /// </summary>
    public static IReadOnlyList<DuguArchetypeDefinition> LoadSeedDefinitions(string? relativePath = null)
    {
        var path = string.IsNullOrWhiteSpace(relativePath)
            ? "data/json/encounters_v2/dugu_archetype_curves.json"
            : relativePath;
        // The path is first tried as given. Only when it does not exist is it passed to
        // DataPathResolver, and the resolver's result is checked again with File.Exists below.
        var resolved = File.Exists(path) ? path : DataPathResolver.ResolveExistingDataFile(path, null);
        // Resetting to the built-ins before reading makes each call start fresh. Entries from an
        // earlier load are dropped, and if this call finds nothing usable, only the built-ins
        // remain.
        ArchetypeDefs = BuiltInArchetypeDefs;
        // On these early exits the return value is the built-in definitions, whereas a successful
        // load returns only the file's entries.
        if (!File.Exists(resolved))
            return ArchetypeDefs.Values.ToArray();

        // Invalid JSON makes Parse throw, and by that point ArchetypeDefs has already been reset
        // to the built-ins.
        using var doc = JsonDocument.Parse(File.ReadAllText(resolved));
        if (!doc.RootElement.TryGetProperty("archetypes", out var arr) || arr.ValueKind != JsonValueKind.Array)
            return ArchetypeDefs.Values.ToArray();

        var list = new List<DuguArchetypeDefinition>();
        foreach (var item in arr.EnumerateArray())
        {
            // Property names in the file are the snake_case names of the JsonPropertyName
            // attributes, matched case-sensitively.
            var def = JsonSerializer.Deserialize<DuguArchetypeDefinition>(item.GetRawText());
            // Entries that deserialize to null or have a blank id are skipped without error.
            if (def is not null && !string.IsNullOrWhiteSpace(def.ArchetypeId))
                list.Add(def);
        }

        // A file whose archetypes array holds no usable entries behaves like a missing file.
        if (list.Count == 0) return ArchetypeDefs.Values.ToArray();
        // Built-ins go in first, then loaded entries by trimmed id, so a file can override or add
        // archetypes but cannot remove one. When the file has duplicate ids the later entry wins,
        // though both stay in the returned list.
        var merged = new Dictionary<string, DuguArchetypeDefinition>(BuiltInArchetypeDefs, StringComparer.OrdinalIgnoreCase);
        foreach (var def in list) merged[def.ArchetypeId.Trim()] = def;
        // The merged dictionary replaces the shared field in one assignment, and every later
        // Evaluate and GetArchetypeDefinition call reads it.
        ArchetypeDefs = merged;
        return list;
    }
}
