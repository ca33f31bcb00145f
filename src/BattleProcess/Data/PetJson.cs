/*
 * Declares an immutable record that System.Text.Json fills from one large JSON object whose keys
 * are Chinese strings, each bound through a JsonPropertyName attribute. Nearly every member is
 * nullable, so a key missing from the file leaves its property null and readers must null-check
 * before use. Keys containing a dot are matched as literal flat key names, not as paths into
 * nested objects. Members typed as object carry untyped data whose shape has to be inspected at
 * runtime.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Data;

/// <summary>
/// 神兽编辑图纸的顶层记录（序列化后是一个大字典，包含多种字段）。
/// </summary>
public record PetJson
{
    /// <summary>
    /// Model is the only member with a non-null default, so an absent key yields string.Empty. An
    /// explicit JSON null is still assigned under default serializer options, because nullable
    /// annotations are not enforced unless the options ask for it.
    /// </summary>
    [JsonPropertyName("模型")] public string Model { get; init; } = string.Empty;
    [JsonPropertyName("_source")] public string? Source { get; init; }
    /// <summary>
    /// Under default options the int? fields reject fractional or quoted numbers with a
    /// JsonException; for example 1.5 or "10" here fails the whole deserialization rather than
    /// becoming null.
    /// </summary>
    [JsonPropertyName("参战等级")] public int? RequiredLevel { get; init; }
    [JsonPropertyName("攻击资质")] public int? AttackPotential { get; init; }
    [JsonPropertyName("防御资质")] public int? DefensePotential { get; init; }
    [JsonPropertyName("体力资质")] public int? HpPotential { get; init; }
    [JsonPropertyName("法力资质")] public int? MpPotential { get; init; }
    [JsonPropertyName("速度资质")] public int? SpeedPotential { get; init; }
    [JsonPropertyName("躲闪资质")] public int? DodgePotential { get; init; }
    /// <summary>
    /// The *Max group pairs by name with the six fields above, but nothing here checks the pairing,
    /// so AttackPotential 1500 with AttackPotentialMax 1400 is accepted as is.
    /// </summary>
    [JsonPropertyName("攻击资质上限")] public int? AttackPotentialMax { get; init; }
    [JsonPropertyName("防御资质上限")] public int? DefensePotentialMax { get; init; }
    [JsonPropertyName("体力资质上限")] public int? HpPotentialMax { get; init; }
    [JsonPropertyName("法力资质上限")] public int? MpPotentialMax { get; init; }
    [JsonPropertyName("速度资质上限")] public int? SpeedPotentialMax { get; init; }
    [JsonPropertyName("躲闪资质上限")] public int? DodgePotentialMax { get; init; }

    // 成长分布数组
    [JsonPropertyName("成长档分布")] public List<double>? GrowthDistribution { get; init; }

    // 技能
    [JsonPropertyName("携带技能表")] public List<CarrySkill>? Skills { get; init; }
    /// <summary>
    /// This list is bound to its own key, separate from Skills, so either list can be null while
    /// the other is set.
    /// </summary>
    [JsonPropertyName("携带技能表_法术")] public List<CarrySkill>? MagicFormSkills { get; init; }
    [JsonPropertyName("类别")] public string? Category { get; init; }
    /// <summary>
    /// Record equality compares collection members by reference, so two instances read from
    /// identical JSON are not equal. A with-expression copies these references, so the copy shares
    /// the same lists and dictionaries.
    /// </summary>
    [JsonPropertyName("获取方式")] public List<string>? AcquireScenes { get; init; }
    /// <summary>
    /// Each string key maps to a list of strings; nothing here checks that those names appear in
    /// Skills or MagicFormSkills.
    /// </summary>
    [JsonPropertyName("冲突技能")] public Dictionary<string, List<string>>? ConflictSkills { get; init; }

    // 图标
    [JsonPropertyName("小图标")] public string? IconSmall { get; init; }
    [JsonPropertyName("大图标")] public string? IconLarge { get; init; }
    [JsonPropertyName("对话头像")] public string? DialogPortrait { get; init; }

    // 染色/变异
    [JsonPropertyName("造型变异染色点表")] public List<object>? ColorMutationPoints { get; init; }
    /// <summary>
    /// Integer IDs only; a fractional value in this array fails deserialization.
    /// </summary>
    [JsonPropertyName("装饰品编号表")] public List<int>? AccessoryIds { get; init; }
    [JsonPropertyName("染色方案1")] public int? ColorScheme1 { get; init; }
    [JsonPropertyName("染色方案2")] public int? ColorScheme2 { get; init; }
    [JsonPropertyName("染色id")] public int? ColorId { get; init; }
    [JsonPropertyName("寿命")] public int? Lifespan { get; init; }

    // 元宵/进化
    [JsonPropertyName("元宵.可用")] public int? YuanXiao_Available { get; init; }
    [JsonPropertyName("元宵.炼兽真经")] public int? YuanXiao_LianShou { get; init; }
    [JsonPropertyName("元宵.水晶糕")] public int? YuanXiao_ShuiJingGao { get; init; }
    [JsonPropertyName("元宵.如意丹")] public int? YuanXiao_RuYiDan { get; init; }
    [JsonPropertyName("元宵.千金露")] public int? YuanXiao_QianJinLu { get; init; }
    [JsonPropertyName("元宵.千金露使用")] public int? YuanXiao_QianJinLuUsed { get; init; }
    /// <summary>
    /// The two timestamps are long, so values past int.MaxValue (2147483647) fit where an int field
    /// would throw.
    /// </summary>
    [JsonPropertyName("元宵.元宵时间")] public long? YuanXiao_TimeStamp { get; init; }
    [JsonPropertyName("元宵.真经时间")] public long? YuanXiao_LianShouTimeStamp { get; init; }
    [JsonPropertyName("元宵.进化次数")] public int? YuanXiao_EvolveCount { get; init; }

    // 进阶面板加成 (各项名称为加成字段)
    [JsonPropertyName("进阶.力破")] public Dictionary<string, double>? JinJie_LiPo { get; init; }
    /// <summary>
    /// Each JinJie dictionary has its own key, and its values are double, so an integer such as 5
    /// in the JSON reads back as 5.0.
    /// </summary>
    [JsonPropertyName("进阶.巧劲")] public Dictionary<string, double>? JinJie_QiaoJin { get; init; }
    [JsonPropertyName("进阶.识药")] public Dictionary<string, double>? JinJie_ShiYao { get; init; }
    [JsonPropertyName("进阶.抗物")] public Dictionary<string, double>? JinJie_KangWu { get; init; }
    [JsonPropertyName("进阶.抗法")] public Dictionary<string, double>? JinJie_KangFa { get; init; }
    [JsonPropertyName("进阶.复仇")] public Dictionary<string, double>? JinJie_FuChou { get; init; }
    [JsonPropertyName("进阶.自恋")] public Dictionary<string, double>? JinJie_ZiLian { get; init; }
    [JsonPropertyName("进阶.灵刃")] public Dictionary<string, double>? JinJie_LingRen { get; init; }
    [JsonPropertyName("进阶.灵法")] public Dictionary<string, double>? JinJie_LingFa { get; init; }
    [JsonPropertyName("进阶.预知")] public Dictionary<string, double>? JinJie_YuZhi { get; init; }
    [JsonPropertyName("进阶.灵动")] public Dictionary<string, double>? JinJie_LingDong { get; init; }
    [JsonPropertyName("进阶.瞬击")] public Dictionary<string, double>? JinJie_ShunJi { get; init; }
    [JsonPropertyName("进阶.瞬法")] public Dictionary<string, double>? JinJie_ShunFa { get; init; }
    [JsonPropertyName("进阶.阳护")] public Dictionary<string, double>? JinJie_YangHu { get; init; }
    [JsonPropertyName("进阶.识物")] public Dictionary<string, double>? JinJie_ShiWu { get; init; }
    [JsonPropertyName("进阶.护佑")] public Dictionary<string, double>? JinJie_HuYou { get; init; }
    [JsonPropertyName("进阶.洞察")] public Dictionary<string, double>? JinJie_DongCha { get; init; }
    [JsonPropertyName("进阶.弑神")] public Dictionary<string, double>? JinJie_ShiShen { get; init; }
    [JsonPropertyName("进阶.御风")] public Dictionary<string, double>? JinJie_YuFeng { get; init; }
    [JsonPropertyName("进阶.顺势")] public Dictionary<string, double>? JinJie_ShunShi { get; init; }
    [JsonPropertyName("进阶.怒吼")] public Dictionary<string, double>? JinJie_NuHou { get; init; }
    [JsonPropertyName("进阶.逆境")] public Dictionary<string, double>? JinJie_NiJing { get; init; }
    [JsonPropertyName("进阶.吮魔")] public Dictionary<string, double>? JinJie_ShunMo { get; init; }
    [JsonPropertyName("进阶.争锋")] public Dictionary<string, double>? JinJie_ZhengFeng { get; init; }
    [JsonPropertyName("进阶.灵断")] public Dictionary<string, double>? JinJie_LingDuan { get; init; }
    [JsonPropertyName("进阶.乖巧")] public Dictionary<string, double>? JinJie_GuaiQiao { get; init; }

    [JsonPropertyName("内丹.普通")] public List<string>? NeiDan_Normal { get; init; }
    [JsonPropertyName("内丹.高级")] public List<string>? NeiDan_Advance { get; init; }
    /// <summary>
    /// The slot count is a separate field; nothing relates it to the lengths of NeiDan_Normal or
    /// NeiDan_Advance.
    /// </summary>
    [JsonPropertyName("内丹格子数")] public int? NeiDan_Slots { get; init; }

    [JsonPropertyName("神兽默认.攻击")] public int? SS_Default_Attack { get; init; }
    [JsonPropertyName("神兽默认.防御")] public int? SS_Default_Defense { get; init; }
    [JsonPropertyName("神兽默认.体力")] public int? SS_Default_Hp { get; init; }
    [JsonPropertyName("神兽默认.法力")] public int? SS_Default_Mp { get; init; }
    [JsonPropertyName("神兽默认.速度")] public int? SS_Default_Speed { get; init; }
    [JsonPropertyName("神兽默认.躲闪")] public int? SS_Default_Dodge { get; init; }
    /// <summary>
    /// Unlike the other SS_Default values, growth is a list of doubles rather than a single number.
    /// </summary>
    [JsonPropertyName("神兽默认.成长")] public List<double>? SS_Default_Growth { get; init; }
    [JsonPropertyName("神兽默认.寿命")] public int? SS_Default_Lifespan { get; init; }

    /// <summary>
    /// The inner values are object, so with default options each one arrives as a JsonElement and
    /// callers must check its ValueKind before reading it.
    /// </summary>
    [JsonPropertyName("神兽段备份.Qubaobao")]
    public Dictionary<string, Dictionary<string, object>>? SS_DeadBackup_Qubaobao { get; init; }

    /// <summary>
    /// Each ShouJue list is read independently; a name may appear in several lists because nothing
    /// deduplicates across them.
    /// </summary>
    [JsonPropertyName("兽决.低级")] public List<string>? ShouJue_Low { get; init; }
    [JsonPropertyName("兽决.高级")] public List<string>? ShouJue_High { get; init; }
    [JsonPropertyName("兽决.法系高级")] public List<string>? ShouJue_LawHigh { get; init; }
    [JsonPropertyName("兽决.物理高级")] public List<string>? ShouJue_PhysHigh { get; init; }
    [JsonPropertyName("兽决.被动高级")] public List<string>? ShouJue_PassiveHigh { get; init; }
    [JsonPropertyName("兽决.特殊魔兽")] public List<string>? ShouJue_SpecialMon { get; init; }
    [JsonPropertyName("兽决.特殊")] public List<string>? ShouJue_Special { get; init; }
    [JsonPropertyName("兽决.碎片特殊")] public List<string>? ShouJue_FragSpecial { get; init; }
    [JsonPropertyName("兽决.兑换特殊")] public List<string>? ShouJue_ExchangeSpecial { get; init; }
    [JsonPropertyName("兽决.超级")] public List<string>? ShouJue_Super { get; init; }
    /// <summary>
    /// Key matching is exact and case-sensitive by default, so a key spelled with a capital U in
    /// the ASCII suffix would not bind and this property would stay null.
    /// </summary>
    [JsonPropertyName("兽决.超级unique")] public List<string>? ShouJue_SuperUnique { get; init; }

    // 饰品/进阶
    [JsonPropertyName("饰品表")] public List<string>? AccessoryTable { get; init; }
    /// <summary>
    /// AccessoryTable1 has its own key and is not merged with AccessoryTable.
    /// </summary>
    [JsonPropertyName("饰品表1")] public List<string>? AccessoryTable1 { get; init; }
    [JsonPropertyName("进阶表")] public List<string>? JinJieTable { get; init; }
    [JsonPropertyName("进阶子女表")] public List<string>? JinJieKidsTable { get; init; }
    [JsonPropertyName("进阶神兽表")] public List<string>? JinJieSsTable { get; init; }

    // 神兽列表表
    [JsonPropertyName("神兽表")] public List<string>? SsTable { get; init; }
    [JsonPropertyName("随机神兽池.全")] public List<string>? RandomSsPool_All { get; init; }

    // 技能池
    [JsonPropertyName("神兽技能.物理")]
    public Dictionary<string, List<string>>? SsSkill_Phys { get; init; }

    [JsonPropertyName("神兽技能.法术")]
    public Dictionary<string, List<string>>? SsSkill_Law { get; init; }

    /// <summary>
    /// The dingzhi variants are separate keys from SsSkill_Phys and SsSkill_Law, with the same
    /// string-to-list shape.
    /// </summary>
    [JsonPropertyName("神兽技能.物理dingzhi")]
    public Dictionary<string, List<string>>? SsSkill_PhysDingzhi { get; init; }

    [JsonPropertyName("神兽技能.法术dingzhi")]
    public Dictionary<string, List<string>>? SsSkill_LawDingzhi { get; init; }

    [JsonPropertyName("超级技能状态名称")] public List<string>? SuperSkillStatusNames { get; init; }

    // 资质道具与染色池
    [JsonPropertyName("资质道具.攻")] public Dictionary<string, double>? ZiZhiItem_Atk { get; init; }
    /// <summary>
    /// Like the other ZiZhiItem dictionaries, the values are double, so integral and fractional
    /// numbers are both accepted.
    /// </summary>
    [JsonPropertyName("资质道具.防")] public Dictionary<string, double>? ZiZhiItem_Def { get; init; }
    [JsonPropertyName("资质道具.速")] public Dictionary<string, double>? ZiZhiItem_Spd { get; init; }
    [JsonPropertyName("资质道具.躲")] public Dictionary<string, double>? ZiZhiItem_Dodge { get; init; }
    [JsonPropertyName("资质道具.体")] public Dictionary<string, double>? ZiZhiItem_Hp { get; init; }
    [JsonPropertyName("资质道具.法")] public Dictionary<string, double>? ZiZhiItem_Mp { get; init; }
    [JsonPropertyName("资质道具.成长")] public Dictionary<string, double>? ZiZhiItem_Growth { get; init; }

    /// <summary>
    /// Each entry maps a string to a list of ints; a fractional element fails deserialization.
    /// </summary>
    [JsonPropertyName("染色组.炫彩")]
    public Dictionary<string, List<int>>? ColorGroup_XuanCai { get; init; }

    /// <summary>
    /// The list is typed long, so values above int.MaxValue, such as 4294967295, deserialize here
    /// where an int list would throw.
    /// </summary>
    [JsonPropertyName("饰品染色ARGB池")] public List<long>? AccessoryColorPool_Argb { get; init; }
    /// <summary>
    /// The JSON key begins with a digit, which a C# identifier cannot, so the property name moves
    /// the digit after the prefix.
    /// </summary>
    [JsonPropertyName("6元宵种类")] public Dictionary<string, string>? YuanXiao_6Kinds { get; init; }

    /// <summary>
    /// The inner values are object? and may be null; non-null ones arrive as JsonElement under
    /// default options.
    /// </summary>
    [JsonPropertyName("资质道具表")]
    public Dictionary<string, Dictionary<string, object?>>? ZiZhiItem_Table { get; init; }

    /// <summary>
    /// The values are long, so each entry must be an integral JSON number that fits in 64 bits.
    /// </summary>
    [JsonPropertyName("元宵.炼兽真经字段dict")]
    public Dictionary<string, long>? YuanXiao_LianShouFieldDict { get; init; }

    /// <summary>
    /// No length is enforced here, so the array may hold any number of ints, including none.
    /// </summary>
    [JsonPropertyName("5档进化神兜兜数组")] public List<int>? EvolveDouDouArr5 { get; init; }
}
