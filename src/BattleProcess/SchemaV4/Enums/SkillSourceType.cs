/*
 * Classifies skill sources into sixteen source codes and answers four independent questions about
 * a source: whether it is valid, whether it is usable in battle, which of five panel_* display
 * keys it belongs to, and where its numeric segment starts. Unknown or null sources fall to
 * defaults rather than failing: IsBattleUsable returns true, PanelGroup gives Panel_技能 and
 * SegmentBase gives 基础Base (10001). Only 人物装备特技, 法宝技能, 奇袭技能 and 神器技能 get their own panel key.
 */
namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Enums;

/// <summary>
/// technique metadata.json 的顶层分类码。
/// </summary>
public static class SkillSourceType
{
    /// <summary>
    /// Each source has one segment start in SegmentBase. For example, SegmentBase(经脉) returns 18001
    /// and SegmentBase(人物装备特技) returns 95001.
    /// </summary>
    public const string 召唤兽技能     = "召唤兽技能";
    public const string 内丹           = "内丹";
    public const string 坐骑统御技能   = "坐骑统御技能";
    public const string 召唤兽特性     = "召唤兽特性";
    public const string 师门           = "师门";
    public const string 人物装备套装   = "人物装备套装";
    public const string 召唤兽装备套装 = "召唤兽装备套装";
    public const string 经脉           = "经脉";
    public const string 人物装备特技   = "人物装备特技";
    public const string 人物装备特效   = "人物装备特效";
    public const string 奇袭技能       = "奇袭技能";
    public const string 法宝技能       = "法宝技能";
    public const string 神器技能       = "神器技能";
    public const string 生活技能       = "生活技能";
    public const string 剧情技能       = "剧情技能";
    public const string 修炼技能       = "修炼技能";
    // panel_* 是"技能面板"分组键，不是技能来源分类；
    // 未知 source 默认划入"技能面板"展示组。
    public const string Panel_特技 = "panel_特技";
    /// <summary>
    /// Panel keys are plain strings, separate from the source codes, and do not appear in All.
    /// </summary>
    public const string Panel_法宝 = "panel_法宝";
    public const string Panel_奇袭 = "panel_奇袭";
    public const string Panel_神器 = "panel_神器";
    public const string Panel_技能 = "panel_技能";

    /// <summary>基础技能（段起始值）。</summary>
    public const int 基础Base = 10001;

    /// <summary>
    /// Holds exactly the sixteen source constants and none of the panel_* keys, so
    /// IsValid("panel_技能") is false. A new source must be added here as well as declared, or it
    /// fails IsValid.
    /// </summary>
    private static readonly System.Collections.Generic.HashSet<string> All = new()
    {
        召唤兽技能, 内丹, 坐骑统御技能, 召唤兽特性, 师门,
        人物装备套装, 召唤兽装备套装, 经脉,
        人物装备特技, 人物装备特效,
        奇袭技能, 法宝技能, 神器技能, 生活技能, 剧情技能, 修炼技能,
    };

    /// <summary>生活技能 / 剧情技能 在战斗里禁用。</summary>
    private static readonly System.Collections.Generic.HashSet<string> NonBattle = new()
    {
        生活技能, 剧情技能,
    };

    /// <summary>
    /// Null and empty count as valid, so an entry with no source passes. Any other string must
    /// match one of the sixteen codes exactly.
    /// </summary>
    public static bool IsValid(string v) => string.IsNullOrEmpty(v) || All.Contains(v);

    /// <summary>技能来源是否可在战斗中使用（生活/剧情技能除外）。</summary>
    public static bool IsBattleUsable(string source) => !NonBattle.Contains(source ?? string.Empty);

    /// <summary>source 的"技能面板"展示组键（panel_*），未知 source 也归入技能面板组。</summary>
    public static string PanelGroup(string source) => source switch
    {
        人物装备特技 => Panel_特技,
        法宝技能 => Panel_法宝,
        奇袭技能 => Panel_奇袭,
        神器技能 => Panel_神器,
        _ => Panel_技能,
    };

    /// <summary>段起始值（如 召唤兽技能 → 11001）。</summary>
    public static int SegmentBase(string source) => source switch
    {
        召唤兽技能 => 11001,
        内丹 => 12001,
        坐骑统御技能 => 13001,
        召唤兽特性 => 14001,
        师门 => 15001,
        人物装备套装 => 16001,
        召唤兽装备套装 => 17001,
        经脉 => 18001,
        人物装备特技 => 95001,
        人物装备特效 => 20001,
        奇袭技能 => 21001,
        法宝技能 => 22001,
        神器技能 => 23001,
        生活技能 => 24001,
        剧情技能 => 25001,
        修炼技能 => 26001,
        _ => 基础Base,
    };
}
