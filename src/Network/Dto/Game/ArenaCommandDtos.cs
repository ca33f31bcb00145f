namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// 角色视觉徽标指令载荷
/// - 对应 contracts v3.4.0 中的 SET_ROLE_BADGE
/// - 由服务器计算后通过 BATTLE_COMMAND 下发，客户端只解析并按单位 ID 映射到视图
/// </summary>
public sealed record RoleBadgeOpPayload
{
    /// <summary>
    /// 目标单位 ID（对齐 UnitState.id 与 BattleUnitView.Id，0 表示无效）
    /// </summary>
    [global::System.Text.Json.Serialization.JsonPropertyName("unit")]
    public int Unit { get; init; }

    /// <summary>
    /// 徽标类型键，对齐 RoleBadgeRegistry 的 badge_key（如 shaman / kill_king / mana_damage）
    /// </summary>
    [global::System.Text.Json.Serialization.JsonPropertyName("badge_key")]
    public string BadgeKey { get; init; } = string.Empty;

    /// <summary>
    /// 徽标展示文案（如 萨"神"/终"结"者/放伤王）
    /// </summary>
    [global::System.Text.Json.Serialization.JsonPropertyName("label")]
    public string Label { get; init; } = string.Empty;

    /// <summary>
    /// 徽标挂载槽位，使用 top_right 等统一槽位名
    /// </summary>
    [global::System.Text.Json.Serialization.JsonPropertyName("slot")]
    public string Slot { get; init; } = "top_right";

    /// <summary>
    /// 是否显示该徽标
    /// </summary>
    [global::System.Text.Json.Serialization.JsonPropertyName("visible")]
    public bool Visible { get; init; } = true;
}

/// <summary>
/// 战备气泡指令载荷
/// - 对应 contracts v3.4.0 中的 SHOW_BATTLE_BUBBLE_V2
/// - 由战役/战前推演模块计算后下发，客户端只负责显示和定时清理
/// </summary>
public sealed record BattleBubbleOpPayload
{
    /// <summary>
    /// 目标单位 ID
    /// </summary>
    [global::System.Text.Json.Serialization.JsonPropertyName("unit")]
    public int Unit { get; init; }

    /// <summary>
    /// 气泡文本（如 囤毒 / 快跑 / 别冲）
    /// </summary>
    [global::System.Text.Json.Serialization.JsonPropertyName("text")]
    public string Text { get; init; } = string.Empty;

    /// <summary>
    /// 气泡样式预设（如 dark_translucent / danger / support）
    /// </summary>
    [global::System.Text.Json.Serialization.JsonPropertyName("style")]
    public string Style { get; init; } = "dark_translucent";

    /// <summary>
    /// 显示时长（服务器 tick / 逻辑帧），0 表示持续到下一次清除
    /// </summary>
    [global::System.Text.Json.Serialization.JsonPropertyName("duration_ticks")]
    public int DurationTicks { get; init; } = 180;

    /// <summary>
    /// 是否清除当前气泡
    /// </summary>
    [global::System.Text.Json.Serialization.JsonPropertyName("clear")]
    public bool Clear { get; init; }
}

/// <summary>
/// 战术标记指令载荷
/// - 对应 contracts v3.4.0 中的 SET_TACTICS_MARK_V2
/// - 用于封印标记、冲刺坐标等有限 UI 信息，客户端不获得隐藏战报
/// </summary>
public sealed record TacticsMarkOpPayload
{
    /// <summary>
    /// 目标单位 ID
    /// </summary>
    [global::System.Text.Json.Serialization.JsonPropertyName("unit")]
    public int Unit { get; init; }

    /// <summary>
    /// 标记事件 ID，用于覆盖或清除同一条标记
    /// </summary>
    [global::System.Text.Json.Serialization.JsonPropertyName("mark_id")]
    public string MarkId { get; init; } = string.Empty;

    /// <summary>
    /// 标记文本（如 在图亡·霜咬）
    /// </summary>
    [global::System.Text.Json.Serialization.JsonPropertyName("text")]
    public string Text { get; init; } = string.Empty;

    /// <summary>
    /// 标记类型键，对齐战术标记允许值
    /// </summary>
    [global::System.Text.Json.Serialization.JsonPropertyName("kind")]
    public string Kind { get; init; } = "focus";

    /// <summary>
    /// 是否显示该标记
    /// </summary>
    [global::System.Text.Json.Serialization.JsonPropertyName("visible")]
    public bool Visible { get; init; } = true;
}

/// <summary>
/// 行动预告指令载荷
/// - 对应 contracts v3.4.0 中的 SET_INTENT_TELEGRAPH
/// - 只输出已公开的行动预告，不暴露隐藏概率或敌人真实目标
/// </summary>
public sealed record IntentTelegraphOpPayload
{
    /// <summary>
    /// 目标单位 ID
    /// </summary>
    [global::System.Text.Json.Serialization.JsonPropertyName("unit")]
    public int Unit { get; init; }

    /// <summary>
    /// 预告事件键（如 charge / retreat）
    /// </summary>
    [global::System.Text.Json.Serialization.JsonPropertyName("intent_key")]
    public string IntentKey { get; init; } = string.Empty;

    /// <summary>
    /// 预告显示标签
    /// </summary>
    [global::System.Text.Json.Serialization.JsonPropertyName("label")]
    public string Label { get; init; } = string.Empty;

    /// <summary>
    /// 预告严重度，使用 normal / warning / danger
    /// </summary>
    [global::System.Text.Json.Serialization.JsonPropertyName("severity")]
    public string Severity { get; init; } = "normal";

    /// <summary>
    /// 预告目标实体 ID，0 表示自身或区域
    /// </summary>
    [global::System.Text.Json.Serialization.JsonPropertyName("target_unit")]
    public int TargetUnit { get; init; }

    /// <summary>
    /// 是否显示该预告
    /// </summary>
    [global::System.Text.Json.Serialization.JsonPropertyName("visible")]
    public bool Visible { get; init; } = true;
}

/// <summary>
/// 阵营足底标识指令载荷
/// - 对应 contracts v3.4.0 中的 SET_FOOT_INDICATOR
/// - 客户端只渲染服务端公开给目标方的阵营信息
/// </summary>
public sealed record FootIndicatorOpPayload
{
    /// <summary>
    /// 目标单位 ID
    /// </summary>
    [global::System.Text.Json.Serialization.JsonPropertyName("unit")]
    public int Unit { get; init; }

    /// <summary>
    /// 阵营标识，使用 ally / enemy / neutral
    /// </summary>
    [global::System.Text.Json.Serialization.JsonPropertyName("camp")]
    public string Camp { get; init; } = "ally";

    /// <summary>
    /// 是否显示足底小圆环
    /// </summary>
    [global::System.Text.Json.Serialization.JsonPropertyName("show_ring")]
    public bool ShowRing { get; init; } = true;

    /// <summary>
    /// 是否显示冲刺/移动指向箭头
    /// </summary>
    [global::System.Text.Json.Serialization.JsonPropertyName("show_arrow")]
    public bool ShowArrow { get; init; }

    /// <summary>
    /// 箭头朝向角度，单位为度
    /// </summary>
    [global::System.Text.Json.Serialization.JsonPropertyName("arrow_angle_deg")]
    public float ArrowAngleDeg { get; init; }

    /// <summary>
    /// 是否显示该足底标识
    /// </summary>
    [global::System.Text.Json.Serialization.JsonPropertyName("visible")]
    public bool Visible { get; init; } = true;
}
