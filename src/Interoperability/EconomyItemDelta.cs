/*
 * Describes one item change as a template id and a count, plus optional per-instance details. The
 * constructor stores each argument as given, with no validation. Deconstruct hands the nine values
 * back in the constructor's order, so positional patterns and tuple deconstruction line up with
 * construction.
 */
using System.Collections.Generic;

namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// 统一物品增量描述（对外统一交易骨架）。
/// </summary>
public sealed record EconomyItemDelta
{
    /// <summary>
    /// The defaults give a minimal delta: new EconomyItemDelta(5, 1) is bound, sits in
    /// Pool1_CoreGrowthBound, and leaves every optional field null.
    /// </summary>
    public EconomyItemDelta(
        int ItemTemplateId,
        int DeltaCount,
        EconomyPoolTier PoolTier = EconomyPoolTier.Pool1_CoreGrowthBound,
        bool IsBound = true,
        string? TargetInstanceId = null,
        string? UnidentifiedLuckTier = null,
        int? GemLevel = null,
        string? EquipRollChannel = null,
        IReadOnlyDictionary<string, string>? InstanceMeta = null)
    {
        this.ItemTemplateId = ItemTemplateId;
        this.DeltaCount = DeltaCount;
        this.PoolTier = PoolTier;
        this.IsBound = IsBound;
        this.TargetInstanceId = TargetInstanceId;
        this.UnidentifiedLuckTier = UnidentifiedLuckTier;
        this.GemLevel = GemLevel;
        this.EquipRollChannel = EquipRollChannel;
        this.InstanceMeta = InstanceMeta;
    }

    public int ItemTemplateId { get; init; }

    public int DeltaCount { get; init; }

    public EconomyPoolTier PoolTier { get; init; }

    public bool IsBound { get; init; }

    public string? TargetInstanceId { get; init; }

    public string? UnidentifiedLuckTier { get; init; }

    public int? GemLevel { get; init; }

    public string? EquipRollChannel { get; init; }

    /// <summary>
    /// The dictionary reference is kept as passed. Record equality on this member uses the
    /// dictionary's own Equals, which for ordinary dictionaries compares references, not entries.
    /// </summary>
    public IReadOnlyDictionary<string, string>? InstanceMeta { get; init; }

    /// <summary>
    /// The out parameters must keep the constructor's order; adding a property means updating both
    /// lists together.
    /// </summary>
    public void Deconstruct(
        out int ItemTemplateId,
        out int DeltaCount,
        out EconomyPoolTier PoolTier,
        out bool IsBound,
        out string? TargetInstanceId,
        out string? UnidentifiedLuckTier,
        out int? GemLevel,
        out string? EquipRollChannel,
        out IReadOnlyDictionary<string, string>? InstanceMeta)
    {
        ItemTemplateId = this.ItemTemplateId;
        DeltaCount = this.DeltaCount;
        PoolTier = this.PoolTier;
        IsBound = this.IsBound;
        TargetInstanceId = this.TargetInstanceId;
        UnidentifiedLuckTier = this.UnidentifiedLuckTier;
        GemLevel = this.GemLevel;
        EquipRollChannel = this.EquipRollChannel;
        InstanceMeta = this.InstanceMeta;
    }
}
