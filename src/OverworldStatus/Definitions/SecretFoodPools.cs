/*
 * Defines four stored-amount overworld statuses that share one abstract base, plus static helpers
 * that classify a status id. The base fixes every behavior field (buff polarity, until-removed
 * duration, appended stacking, item source, account scope, one dispel tag, empty text keys), so
 * each subclass supplies only its id, name, icon and description. Each concrete subclass has an
 * implicit parameterless constructor, so OverworldStatusRegistry creates and registers all four
 * and skips the abstract base. The helpers work only on id values and take the ids from the
 * subclasses' constants.
 */
namespace Lordemex.SharedLogic.OverworldStatus.Definitions;

/// <summary>秘制供食池态基类（4 态同构·仅标识与文本不同）。
/// 与摄妖香的区别：按储量计量·无时基·每场战斗结束自动补给，补满即停。</summary>
public abstract class SecretFoodPoolStatusBase : IOverworldStatusDef
{
    public abstract int StatusId { get; }
    public abstract string Name { get; }
    public abstract string IconRef { get; }
    public abstract string Description { get; }

    public StatusPolarity Polarity => StatusPolarity.Buff;
    /// <summary>按储量计量·无时基。</summary>
    public StatusDurationModel DurationModel => StatusDurationModel.UntilRemoved;
    /// <summary>
    /// Zero passes registry validation, which requires a positive default duration only for Timed
    /// definitions.
    /// </summary>
    public int DefaultDurationSec => 0;
    public StatusStacking Stacking => StatusStacking.AppendDuration;
    public int MaxStacks => 0;
    /// <summary>
    /// A new array is built on each read, so one caller changing it does not affect another. The
    /// registry rejects a null or empty array, so at least one tag must stay.
    /// </summary>
    public string[] DispelTags => new[] { "储值" };                      // 储值类
    public string? ExclusiveGroup => null;                              // 可共存(红蓝池共触发)
    public StatusSource Source => StatusSource.Item;
    public StatusScope Scope => StatusScope.Account;
    public int WarnBeforeSec => 0;                                      // 储量不外显

    /// <summary>
    /// The registry does not check text keys, so these empty strings pass validation.
    /// </summary>
    public string ApplyTextKey => "";
    public string WarnTextKey => "";
    public string ExpireTextKey => "";
}

public sealed class HongLuoGengPoolStatus : SecretFoodPoolStatusBase
{
    public const int Id = 1002;

    public override int StatusId => Id;
    public override string Name => "秘制红罗羹";
    public override string IconRef => "item:10081";
    /// <summary>
    /// The braced token is left in the text for the caller to replace; nothing in this file fills
    /// it in.
    /// </summary>
    public override string Description => "剩余储量:{储量}点气血\n每场战斗结束自动为全队补血疗伤,补满即停";
}

public sealed class LvLuGengPoolStatus : SecretFoodPoolStatusBase
{
    public const int Id = 1003;

    public override int StatusId => Id;
    public override string Name => "秘制绿芦羹";
    public override string IconRef => "item:10082";
    public override string Description => "剩余储量:{储量}点魔法\n每场战斗结束自动为全队回魔,补满即停";
}

public sealed class LingShouGanLuPoolStatus : SecretFoodPoolStatusBase
{
    public const int Id = 1004;

    public override int StatusId => Id;
    public override string Name => "灵兽甘露";
    public override string IconRef => "item:10083";
    public override string Description => "剩余储量:{储量}点气血\n每场战斗结束自动为出战召唤兽补血,补满即停";
}

public sealed class LingShouXianYinPoolStatus : SecretFoodPoolStatusBase
{
    public const int Id = 1005;

    public override int StatusId => Id;
    public override string Name => "灵兽仙饮";
    public override string IconRef => "item:10084";
    public override string Description => "剩余储量:{储量}点魔法\n每场战斗结束自动为出战召唤兽回魔,补满即停";
}

/// <summary>供食池态的查询辅助。</summary>
public static class SecretFoodPools
{
    /// <summary>
    /// Listed in id order. IsPool below does not read this array; it relies on the ids being
    /// contiguous.
    /// </summary>
    public static readonly int[] AllIds =
    {
        HongLuoGengPoolStatus.Id,
        LvLuGengPoolStatus.Id,
        LingShouGanLuPoolStatus.Id,
        LingShouXianYinPoolStatus.Id
    };

    /// <summary>
    /// An inclusive range check from 1002 to 1005. A new pool id outside this range, or an
    /// unrelated status given an id inside it, would be classified wrongly unless this line
    /// changes.
    /// </summary>
    public static bool IsPool(int statusId) => statusId >= HongLuoGengPoolStatus.Id && statusId <= LingShouXianYinPoolStatus.Id;

    /// <summary>池所补资源名：气血或魔法。</summary>
    public static string ResName(int statusId) => IsHp(statusId) ? "气血" : "魔法";

    /// <summary>是否作用于出战召唤兽（否则作用于全队）。</summary>
    public static bool TargetsPets(int statusId) => statusId is LingShouGanLuPoolStatus.Id or LingShouXianYinPoolStatus.Id;

    /// <summary>
    /// True only for 1002 and 1004. ResName depends on it, so any other id, including a status that
    /// is not a pool such as 1001, reports 魔法.
    /// </summary>
    public static bool IsHp(int statusId) => statusId is HongLuoGengPoolStatus.Id or LingShouGanLuPoolStatus.Id;
}
