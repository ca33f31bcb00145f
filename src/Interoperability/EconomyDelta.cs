namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// 经济资源变更请求 (防双端写漂移时序收敛)
/// 核心死规矩：C++ 侧严禁单方面覆盖 (SETEX/HSET) 经济余额，所有的财政增删只能通过生成此 Delta 送达事务管理器合并。
/// 禁止暴露任何明文数学操作状态 (如 Multiply / AddAmount 等)，分流战术一律通过外部的 DoublePointIsolationMask 管控微过程并原子结算。
/// </summary>
public sealed record EconomyResourceDelta
(
    /// <summary>
    /// 财富货币变动增量或绝对重算值字典 (如: { "Gold": 5000, "WarMedal": -50 })
    /// </summary>
    IReadOnlyDictionary<string, long>? CurrencyDeltas = null,

    /// <summary>
    /// 资源实体发放或消耗明细列表 (如 DTrace 宝珠或加护美食)
    /// </summary>
    IReadOnlyList<EconomyItemDelta>? ItemDeltas = null,

    /// <summary>
    /// 双人形精灵变更明细 (哥布林 5 号池与道侣形精灵送达)
    /// </summary>
    IReadOnlyList<EconomyPetDelta>? PetDeltas = null,

    /// <summary>
    /// 宗门伙伴与纸娃娃婚恋解锁请求 (TAG 标识, 如 "Jarvis", "kivotos", "MaidTinyDora")
    /// </summary>
    IReadOnlyList<string>? UnlockPartnerRoleIds = null
)
{
    /// <summary>
    /// 生成一个无变动的空增量
    /// </summary>
    public static EconomyResourceDelta Empty { get; } = new
    (
        CurrencyDeltas: null,
        ItemDeltas: null,
        PetDeltas: null,
        UnlockPartnerRoleIds: null
    );
}

/// <summary>
/// 虚拟密钥交易请求 (防禁无痕隔离重放与幂等)
/// </summary>
public sealed record EconomyTransactionRequest
{
    /// <summary>
    /// 账号唯一标识
    /// </summary>
    public long AccountId { get; init; }

    /// <summary>
    /// 全局唯一幂等凭证 (防重放架构焊死基石)
    /// 引入幂等隔离防护前缀，防止跨业务幂等键碰撞
    /// </summary>
    public string IdempotencyKey { get; init; }

    /// <summary>
    /// 来源链路跟踪上下文
    /// </summary>
    public EconomySourceContext SourceContext { get; init; }

    /// <summary>
    /// 账本资源增量 Delta (单向身份同步)
    /// </summary>
    public EconomyResourceDelta Delta { get; init; }

    /// <summary>
    /// 双点隔离防护掩码: 强绑 Ring1/Ring2 原子预算, 零泄密不透明图纸
    /// </summary>
    public DoublePointIsolationMask IsolationMask { get; init; }

    /// <summary>
    /// 干跑试算模式
    /// </summary>
    public bool DryRun { get; init; }

    /// <summary>
    /// 发生载体的角色 ID (可选, 与 EconomyItemDelta.CharacterId 逻辑组合：
    /// 1. 当 Delta 中未指明 CharacterId 时强绑事务角色。
    /// 2. 当 Delta 存在显式 CharacterId 时，须与 RequestCharacterId 绝对对等核对，防止央行网关发包路由篡改与下标越界)
    /// </summary>
    public long? CharacterId { get; init; }

    /// <summary>
    /// 满包溢出策略
    /// </summary>
    public EconomyOverflowPolicy OverflowPolicy { get; init; }

    /// <summary>
    /// 降级发件人类型 (如: "MailNpc")
    /// </summary>
    public string? FallbackMailSenderType { get; init; }

    /// <summary>
    /// 降级发件人名称 (如: "repair_npc")
    /// </summary>
    public string? FallbackMailSenderName { get; init; }

    /// <summary>
    /// 降级邮件标题
    /// </summary>
    public string? FallbackMailTitle { get; init; }

    /// <summary>
    /// 降级邮件正文
    /// </summary>
    public string? FallbackMailBody { get; init; }

    /// <summary>
    /// 降级遥测任务键
    /// </summary>
    public string? FallbackTelemetryQuestKey { get; init; }

    /// <summary>
    /// Everything except the isolation mask comes through as given; the checks below cover only the
    /// key, source context and delta.
    /// </summary>
    public EconomyTransactionRequest
    (
        long AccountId,
        string IdempotencyKey,
        EconomySourceContext SourceContext,
        EconomyResourceDelta Delta,
        bool DryRun = false,
        DoublePointIsolationMask? IsolationMask = null,
        long? CharacterId = null,
        EconomyOverflowPolicy OverflowPolicy = EconomyOverflowPolicy.RejectOnFull,
        string? FallbackMailSenderType = null,
        string? FallbackMailSenderName = null,
        string? FallbackMailTitle = null,
        string? FallbackMailBody = null,
        string? FallbackTelemetryQuestKey = null
    )
    {
        // A null, empty or whitespace-only key is rejected before any field is set, so no request
        // can exist without an idempotency key.
        if (string.IsNullOrWhiteSpace(IdempotencyKey))
        {
            throw new ArgumentException("经济交易幂等键(IdempotencyKey)不能为空。", nameof(IdempotencyKey));
        }

        // The source context and delta must be non-null; use EconomyResourceDelta.Empty for a
        // request that changes nothing.
        ArgumentNullException.ThrowIfNull(SourceContext);
        ArgumentNullException.ThrowIfNull(Delta);

        this.AccountId = AccountId;
        // The key is trimmed before it is stored, so " abc " and "abc" become the same key. Any
        // duplicate check sees the trimmed value.
        this.IdempotencyKey = IdempotencyKey.Trim();
        this.SourceContext = SourceContext;
        this.Delta = Delta;
        // DryRun defaults to false, so a caller that omits it gets a real change rather than a
        // trial run.
        this.DryRun = DryRun;
        // 兜底使用默认掩码
        this.IsolationMask = IsolationMask ?? DoublePointIsolationMask.Default;
        // A null CharacterId stays null. This constructor does not compare it with any CharacterId
        // carried inside the delta.
        this.CharacterId = CharacterId;
        // If the caller does not pass a policy, it is RejectOnFull.
        this.OverflowPolicy = OverflowPolicy;
        // The fallback mail and telemetry fields are all optional and are stored as given, with no
        // trimming or null check.
        this.FallbackMailSenderType = FallbackMailSenderType;
        this.FallbackMailSenderName = FallbackMailSenderName;
        this.FallbackMailTitle = FallbackMailTitle;
        this.FallbackMailBody = FallbackMailBody;
        this.FallbackTelemetryQuestKey = FallbackTelemetryQuestKey;
    }
}
