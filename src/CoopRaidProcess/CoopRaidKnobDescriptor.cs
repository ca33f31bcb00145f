namespace Lordemex.SharedLogic.CoopRaidProcess;

/// <summary>
/// 协作副本数值旋钮清单 DTO：单条旋钮的「帮助说明契约」
/// = key / 显示名 / 所属组 / 取值类型 / 当前值 / 默认值 / 合法上下限 / 单位 / 是否越线锁定 / 中文描述。
/// <para>
/// 所有字段均为字符串（<see cref="IsLockedRedline"/> 除外）。
/// </para>
/// <para>
/// <see cref="IsLockedRedline"/> = true 表示该旋钮为红线项，客户端 UI 据此禁用对应调节。
/// </para>
/// </summary>
public sealed record CoopRaidKnobDescriptor(
    string KnobKey,
    string DisplayName,
    string GroupName,
    string ValueType,
    string CurrentValue,
    string DefaultValue,
    string MinValue,
    string MaxValue,
    string Unit,
    bool IsLockedRedline,
    string Description
);
