/*
 * Declares the one timed overworld status. It lasts one hour by default and appends duration when
 * used again, warns the player before it ends, and names text keys for the apply, warn and expire
 * messages.
 */
namespace Lordemex.SharedLogic.OverworldStatus.Definitions;

// 摄妖香：以物导时·1h 限时·使用后不高于自身等级+10的场景内不遭遇暗雷妖怪
public sealed class SheYaoXiangStatus : IOverworldStatusDef
{
    /// <summary>
    /// 1001 equals OverworldStatusRegistry.IdSegmentMin, the lowest id that validation accepts.
    /// </summary>
    public const int Id = 1001;                                               // 大地图号段（装扮 10001+·防撞号）

    public int StatusId => Id;
    public string Name => "摄妖香";
    public string IconRef => "item:12008";                                   // 摄妖香道具图标
    public string Description => "不高于自身等级+10的场景中不遭遇暗雷妖怪 · 剩余 {剩余时间}";

    public StatusPolarity Polarity => StatusPolarity.Buff;
    public StatusDurationModel DurationModel => StatusDurationModel.Timed;   // 1h 限时
    /// <summary>
    /// 3600 seconds. Because DurationModel is Timed, registry validation would throw if this were 0
    /// or less.
    /// </summary>
    public int DefaultDurationSec => 3600;
    public StatusStacking Stacking => StatusStacking.AppendDuration;          // 叠时长
    public int MaxStacks => 0;                                                // 无层数上限
    public string[] DispelTags => new[] { "可驱怪" };                         // 可驱散
    public string? ExclusiveGroup => null;                                    // 独立
    public StatusSource Source => StatusSource.Item;
    public StatusScope Scope => StatusScope.Account;                         // 账号级

    // 到期前 180s（3 分钟）提醒
    public int WarnBeforeSec => 180;
    /// <summary>
    /// These keys are plain strings; the registry does not check that they exist anywhere.
    /// </summary>
    public string ApplyTextKey => "overworld_status.sheyaoxiang_apply_ok";
    public string WarnTextKey => "overworld_status.sheyaoxiang_warn";
    public string ExpireTextKey => "overworld_status.sheyaoxiang_expire";
}
