namespace Lordemex.SharedLogic.WorldProcess;

/// <summary>
/// 押镖旅程域行为约束规格。
/// </summary>
public sealed class TravelGuardSpec
{
    /// <summary>实例护卫 ID。</summary>
    public string GuardId { get; set; } = string.Empty;

    /// <summary>约束原因短语。</summary>
    public string SourceReason { get; set; } = "押镖任务中";

    /// <summary>禁用传送。</summary>
    public bool ForbidTeleport { get; set; } = true;

    /// <summary>禁用飞行。</summary>
    public bool ForbidFly { get; set; } = true;

    /// <summary>禁用回师门。</summary>
    public bool ForbidReturnSchool { get; set; } = true;

    /// <summary>步数累积伏击阈值。</summary>
    public int AmbushEverySteps { get; set; }

    /// <summary>伏击遭遇组 ID。</summary>
    public string AmbushEncounterGroupId { get; set; } = string.Empty;

    /// <summary>拒绝文案。</summary>
    public string? BlockMessage { get; set; }
}
