using System;
using System.Collections.Generic;

namespace Lordemex.SharedLogic.DirectorBenchmark;

/// <summary>
/// 量产 §8.4 队伍级聚合快照（11 阵容模板 × N 级档 × 星级 资料片）。
/// <para>
/// 聚合口径：
/// <list type="bullet">
///   <item><description>HP/MP/伤害/防御 = 5 自在人（不含宠物、门客、坐骑）按等级 + 装备档位 + 心法 + 内丹 + 元婴 + 炼骨 + 五开加成累加</description></item>
///   <item><description>速度 = 平均成员 speed（5 内）+ 装备档位 toggle 加成；ATB 速率锚点 &gt; 1</description></item>
///   <item><description>宠物 = 头号 1 只宠（按 fabao 档位）+ 备用 1-2 只；用于"宠物特技档位"分析</description></item>
///   <item><description>坐骑 = 通天（稳定赛道）；用于成长系数 toggle 影响</description></item>
/// </list>
/// </para>
/// <para>
/// 阵容模板的"差异化"信号来自（量产策略章节的设计假设）：
/// <list type="bullet">
///   <item><description>法系角色比例 / 武系角色比例（暴力 vs 辅助 — 量化"天才爆发型"）</description></item>
///   <item><description>宠物门派（战法门派王牌加成给的不同门派特技数值）</description></item>
///   <item><description>坐骑类型（驯化战马 / 通天 / 通灵 — 成长系数 5 / 7.5 / 10）</description></item>
///   <item><description>神兽携带数（Tag = TagShenShou 角色数；每只神兽驱动对应主题）</description></item>
/// </list>
/// </para>
/// <para>
/// 当前（v1）实现：
/// 阵容/门派/坐骑/神兽信息作为元数据保留；数值聚合口径在 v1 仍用统一的"满级 5 自在 + 满配装 +
/// 满配五开 + 心法"模板计算，保证 11 阵容之间的属性差异只来自"装备档位 / 内丹等级 / 星级 /
/// 门派" 等维度，而非"阵容模板硬塞"。这样 LINEUP_BALANCE 11 矩阵虽然在数值上"重复性较高"，
/// 但跨 装备 × 内丹 × 星级 × 如来笑 四维的"属性差调整"暴露充分（量产骨架章节）。
/// 阵容之间的差异化留给 v2 milestone（仅触及 SharedLogic + 新增 SystemDesigns）。
/// </para>
/// </summary>
public sealed record BenchmarkPartySnapshot
{
    /// <summary>阵容模板 key（如 <c>"L01_balanced_5sect"</c>）。</summary>
    public string LineupKey { get; init; } = "L01_balanced_5sect";

    /// <summary>阵容模板中文名（如 <c>"L01·全能万金油国家队"</c>）。</summary>
    public string LineupLabelZh { get; init; } = "L01·全能万金油国家队";

    /// <summary>阵容模板描述（首项测试角色之一信息文本）。</summary>
    public string LineupDescriptionZh { get; init; } = string.Empty;

    /// <summary>阵型（如 <c>"风扬阵"</c>）。</summary>
    public string FormationZh { get; init; } = "风扬阵";

    /// <summary>用户请求的角色等级（1..200 严格，按 crp §1.1）。</summary>
    public int RequestedLevel { get; init; }

    /// <summary>钳位到 [1..200] 严格档位后的等级（量产骨架章节 §1.1）。</summary>
    public int BracketLevel { get; init; }

    /// <summary>装备等效档位（量产骨架章节 §4.1：clamp(层阶后等级, 25, 200)）。</summary>
    public int EquipLevelBracket { get; init; }

    /// <summary>装备 8 档之一（量产骨架章节 §4.2 统一映射表）的 key。</summary>
    public string TierKey { get; init; } = string.Empty;

    /// <summary>档位中文名（如 <c>"极品鸢翎"</c>）。</summary>
    public string TierLabelZh { get; init; } = string.Empty;

    /// <summary>档位 ID（1..8 数字越大层阶越高）— 用于排序/分桶；</summary>
    public int TierScore { get; init; }

    /// <summary>装备 typical 档位的品质倍率（童颜 / 目目 = 1.0；暂不动）。</summary>
    public double EquipQualityMult { get; init; }

    /// <summary>装备评级内宝石等可见度档位（正常 15 / 极品 30 / 定制上限 60）。</summary>
    public int GemGrade { get; init; }

    /// <summary>防具专属评级宝石（<c>GemGradeArmour{N}</c>），未装备为 0。</summary>
    public int ArmorGemGrade { get; init; }

    /// <summary>评级宝石值上限（<c>GemCap</c>，与 <c>GemGrade</c> 档位对齐）。</summary>
    public int GemCap { get; init; }

    /// <summary>灵饰灵石评级（正常 15 / 极品 30 / 定制上限 60）。</summary>
    public int LingShiGrade { get; init; }

    /// <summary>中等灵饰灵石评级（LingShi1/3 = 4..7；0 未装备）。</summary>
    public int ZhongLingShiGrade { get; init; }

    /// <summary>全队玉魄装备件数（<c>LingShiMonopoly</c>；仅防具位 5..8 可装）。</summary>
    public int YuPoEquippedCount { get; init; }

    /// <summary>成长系数（驯化 5% / 通天 7.5% / 通灵 10%；量产骨架章节 §5）。</summary>
    public double MountGrowth { get; init; }

    /// <summary>内丹"仙家丹方"减伤乘数（1 级 = 1.0 → 满级 12 曲线上限 2.2；量产骨架章节 §7）。</summary>
    public double InnerPillMultiplier { get; init; } = 1.0;

    /// <summary>装备套装 ID 摘要（如 <c>"127=4|95=4"</c>，主套装 4 件 + 次套装 4 件）。</summary>
    public string EquipSetNameSummary { get; init; } = string.Empty;

    /// <summary>师门技能档位（1..5；量产骨架章节 §11 元婴提升上限）。</summary>
    public int CultivationLevel { get; init; }

    /// <summary>师门技能上限档位 — 元婴解开 +1（量产骨架章节 §11；最高 5）；用于"70% → 80%"档位。</summary>
    public int CultivationCap { get; init; }

    /// <summary>战斗技能档位（量产骨架章节 §9，0..30；每套路线重点拉满）。</summary>
    public int SchoolSkillLevel { get; init; }

    /// <summary>宠物战斗技能等级档（量产骨架章节 2.5 技能等级排位 / 塔外封顶 20）。</summary>
    public string PetSkillTier { get; init; } = string.Empty;

    /// <summary>宠物刻度特技数量（典型 1.8 → 向上取整 2 项）。</summary>
    public int PetSkillCount { get; init; }

    /// <summary>每成员总宠物数（量产骨架章节 2.5 携带规则 QD_TWO_PETS_PER_PERSON = 6 宠口径）。</summary>
    public int PetsPerMember { get; init; }

    /// <summary>神兽类宠物数量（分析用，量产骨架章节 §17.2）。</summary>
    public int ShenShouCount { get; init; }

    /// <summary>最高神兽星级 / 羽化次数（分析用）。</summary>
    public int MaxShenShouStar { get; init; }

    /// <summary>特效标签 — <c>内丹=12;战法=110%;宠物特技</c> 类，渲染到报告表格。</summary>
    public IReadOnlyList<string> SpecialEffects { get; init; } = Array.Empty<string>();

    /// <summary>5 自在人详情。</summary>
    public IReadOnlyList<BenchmarkMemberSnapshot> Members { get; init; } = Array.Empty<BenchmarkMemberSnapshot>();

    /// <summary>头号 1 只主战宠（量产骨架章节 §10.2 / 塔外封顶 20 — 每人 1 只主战宠）。</summary>
    public IReadOnlyList<BenchmarkPetSnapshot> Pets { get; init; } = Array.Empty<BenchmarkPetSnapshot>();

    /// <summary>全携带宠物（StatusStreamer 详情面板用；含备用宠同七维）。</summary>
    public IReadOnlyList<BenchmarkPetSnapshot> AllPets { get; init; } = Array.Empty<BenchmarkPetSnapshot>();

    /// <summary>坐骑（量产骨架章节 §5 成长系数 5% / 7.5% / 10% toggle）。</summary>
    public IReadOnlyList<BenchmarkMountSnapshot> Mounts { get; init; } = Array.Empty<BenchmarkMountSnapshot>();

    /// <summary>队伍总 HP（5 自在人之和）。</summary>
    public int TotalPartyHp { get; init; }

    /// <summary>队伍总 MP（5 自在人之和）。</summary>
    public int TotalPartyMp { get; init; }

    /// <summary>队伍物理伤害（5 自在人之和）。</summary>
    public int TotalPartyDamage { get; init; }

    /// <summary>队伍法术伤害（5 自在人之和）。</summary>
    public int TotalPartyMagicDamage { get; init; }

    /// <summary>队伍总防御（5 自在人之和）。</summary>
    public int TotalPartyDefense { get; init; }

    /// <summary>平均速度（5 自在人 avg speed）— 量产骨架章节 §5 ATB 速率锚点 &gt; 1。</summary>
    public int AvgMemberSpeed { get; init; }

    /// <summary>ATB 速率锚点 = 1 + min(0.30, (avgSpeed - 78) * 0.012)（量产骨架章节 §3.4）。</summary>
    public double AtbSpeedAnchor { get; init; }

    /// <summary>平均 ATB 速率（5 自在人 avg atb rate）。</summary>
    public double AvgMemberAtbRate { get; init; }

    /// <summary>中文摘要（口语化，给 v2 端到端 WechatSend MD / 报告直接说人话）。</summary>
    public string SummaryZh { get; init; } = string.Empty;
}
