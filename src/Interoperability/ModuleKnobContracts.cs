using System;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Interoperability;

// KnobValueType is built from VersionedConfigHotReloadContracts.cs (Int/Float/Percent/Boolean/String/...),
// the set every caller uses.

/// <summary>单个增益开关的只读元数据.</summary>
/// <param name="Key">开关唯一标识(去重键).</param>
/// <param name="LabelZh">中文标题(不可空).</param>
/// <param name="DescriptionZh">中文一句话说明(不可空).</param>
/// <param name="ValueType">值类型.</param>
/// <param name="DefaultValue">默认值(null 视为元数据不完好).</param>
/// <param name="Min">Number 型可选下界.</param>
/// <param name="Max">Number 型可选上界.</param>
/// <param name="IronLawLocked">是否被铁律锁定(默认 false).</param>
/// <param name="GroupTitleZh">可选分组标题.</param>
/// <param name="UnitZh">可选单位标签.</param>
/// <param name="LockedReasonZh">锁定的中文解释文案.</param>
public sealed record KnobDescriptor(
    string Key,
    string LabelZh,
    string DescriptionZh,
    KnobValueType ValueType,
    object DefaultValue,
    double? Min = null,
    double? Max = null,
    bool IronLawLocked = false,
    string? GroupTitleZh = null,
    string? UnitZh = null,
    string? LockedReasonZh = null)
{
    /// <summary>该 knob 的元数据是否完好.</summary>
    public bool IsValidMetadata =>
        !string.IsNullOrWhiteSpace(Key) &&
        !string.IsNullOrWhiteSpace(LabelZh) &&
        !string.IsNullOrWhiteSpace(DescriptionZh) &&
        DefaultValue != null &&
        (!Min.HasValue || !Max.HasValue || Min.Value <= Max.Value);
}
