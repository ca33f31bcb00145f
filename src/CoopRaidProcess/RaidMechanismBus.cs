/*
 * Tracks one raid room's stage graph (lane nodes, an escort cart, twin sub-boss nodes and a grand
 * boss node) and a grand-boss hit-point pool that all squads share. The constructor seeds each
 * node as Available or Locked from its prerequisites and copies the template's aura flags. The
 * lane, twin-kill and grand-boss damage methods change node state under one lock and finish nodes
 * through CompleteNodeLocked, which builds an event that is published only after the lock is
 * released. Grand-boss hit points sit in a separate long that is updated outside the lock. Static
 * helpers check squad formation and merit tickets, resolve turn commands with an AI fallback, and
 * rate a clear against a weekly cap.
 */
using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.CoopRaidProcess;

// ========================================================================
// 团本多路分路、拉 Gambit AI 影子人机补位、跨小队协同机制总线
// ========================================================================
public sealed class RaidMechanismBus
{
    /// <summary>
    /// Source of the stage graph, initial auras, boss hit points, rating thresholds and reward
    /// tables; it is read but never changed here.
    /// </summary>
    private readonly RaidTemplateConfig _template;
    /// <summary>
    /// Default twin-kill window in seconds, used only when a node's own DualKillToleranceSeconds is
    /// zero or negative.
    /// </summary>
    private readonly int _dualKillToleranceSeconds;
    private readonly IDomainEventBus? _eventBus;
    /// <summary>
    /// Shared grand-boss pool, read through Interlocked and passed by ref to the CAS helper, so it
    /// is not guarded by _sync.
    /// </summary>
    private long _grandBossRemainingHp;
    /// <summary>
    /// Guards _nodes, _bossAuras and _supportBanners; every read or write of those three goes
    /// through this lock.
    /// </summary>
    private readonly object _sync = new();
    /// <summary>
    /// Keyed by NodeId with an ordinal comparer, so node ids are case-sensitive; a duplicate NodeId
    /// in the template overwrites the earlier entry.
    /// </summary>
    private readonly Dictionary<string, MutableNodeState> _nodes = new(StringComparer.Ordinal);
    /// <summary>
    /// Aura key to active flag; false means stripped, and the count of false entries raises
    /// grand-boss damage.
    /// </summary>
    private readonly Dictionary<string, bool> _bossAuras = new(StringComparer.Ordinal);
    /// <summary>
    /// Append-only log of banner text; nothing shown here removes entries.
    /// </summary>
    private readonly List<string> _supportBanners = new();

    public RaidMechanismBus(
        RaidTemplateConfig template,
        string roomId,
        int? overrideDualKillToleranceSeconds = null,
        IDomainEventBus? eventBus = null)
    {
        ArgumentNullException.ThrowIfNull(template);
        _template = template;
        // A blank room id becomes "raidroom_" plus the first 10 hex characters of a new GUID; any
        // other id is trimmed.
        RoomId = string.IsNullOrWhiteSpace(roomId) ? "raidroom_" + Guid.NewGuid().ToString("N")[..10] : roomId.Trim();
        // The override is clamped to 10–300 seconds, e.g. null → 60, 5 → 10, 600 → 300.
        _dualKillToleranceSeconds = Math.Clamp(overrideDualKillToleranceSeconds ?? 60, 10, 300);
        _eventBus = eventBus;
        // Starting pool has a floor of 100000, e.g. a template value of 50000 starts at 100000;
        // GrandBossTotalHp applies the same floor so messages show a matching denominator.
        _grandBossRemainingHp = Math.Max(100000L, template.GrandBossTotalHp);

        foreach ((string auraKey, bool auraActive) in template.InitialBossAuras)
        {
            _bossAuras[auraKey] = auraActive;
        }

        foreach (RaidStageNodeConfig cfg in template.StageGraph)
        {
            // 无前置依赖的三路阵眼初始即可挑战；依赖三路的中路车与总坛 BOSS 初始上锁。
            RaidStageNodeStatus initial = cfg.PrerequisiteNodeIds.Count == 0
                ? RaidStageNodeStatus.Available
                : RaidStageNodeStatus.Locked;
            // Every configured node gets a state entry, which is why GetStageNodesSnapshot can
            // index _nodes without a lookup check.
            _nodes[cfg.NodeId] = new MutableNodeState { Config = cfg, Status = initial };
        }
    }

    public string RoomId { get; }
    public string RaidId => _template.RaidId;
    public long GrandBossTotalHp => Math.Max(100000L, _template.GrandBossTotalHp);
    /// <summary>
    /// Interlocked.Read gives a whole 64-bit value even while a CAS deduction runs on another
    /// thread.
    /// </summary>
    public long GrandBossRemainingHp => Interlocked.Read(ref _grandBossRemainingHp);
    public bool IsGrandBossUnlocked
    {
        get
        {
            lock (_sync)
            {
                // The grand boss is found by the fixed id "node_grand_boss"; a template without
                // that id reports false here and in IsRaidCleared.
                return _nodes.TryGetValue("node_grand_boss", out MutableNodeState? node)
                    && (node.Status == RaidStageNodeStatus.Available || node.Status == RaidStageNodeStatus.Cleared);
            }
        }
    }

    public bool IsRaidCleared
    {
        get
        {
            lock (_sync)
            {
                return _nodes.TryGetValue("node_grand_boss", out MutableNodeState? node) && node.Status == RaidStageNodeStatus.Cleared;
            }
        }
    }

    public IReadOnlyDictionary<string, bool> GetBossAurasSnapshot()
    {
        lock (_sync)
        {
            // Returns a copy taken under the lock so callers can iterate while other threads strip
            // auras.
            return new Dictionary<string, bool>(_bossAuras, StringComparer.Ordinal);
        }
    }

    public IReadOnlyList<string> GetSupportBannersSnapshot()
    {
        lock (_sync)
        {
            // Copy under the lock; later banners do not appear in a list that has already been
            // returned.
            return _supportBanners.ToList();
        }
    }

    public IReadOnlyList<RaidStageNodeSnapshot> GetStageNodesSnapshot()
    {
        lock (_sync)
        {
            // Output follows the template's StageGraph order, not dictionary order, and pairs each
            // config with its live state.
            return _template.StageGraph.Select(cfg =>
            {
                MutableNodeState state = _nodes[cfg.NodeId];
                return new RaidStageNodeSnapshot(
                    cfg.NodeId,
                    cfg.DisplayName,
                    cfg.Lane,
                    cfg.NodeType,
                    state.Status,
                    cfg.EncounterId,
                    cfg.SecondaryEncounterId,
                    state.EscortProgressPct,
                    state.FirstSubKillKey,
                    state.FirstSubKillAtUtc,
                    state.ClearedBySquadId,
                    state.ClearedAtUtc,
                    cfg.AuraKeyToStrip,
                    cfg.SupportBannerZh);
            }).ToList();
        }
    }

    /// <summary>
    /// Unknown or Locked nodes fail; an already Cleared node returns success with no event; an
    /// escort cart adds progress until it reaches its target; any other node type clears on the
    /// first call.
    /// </summary>
    public (bool Success, string Message, RaidMechanismTriggeredEvent? Event) AdvanceOrClearLaneNode(
        string nodeId,
        string squadId,
        int escortProgressDelta = 100,
        DateTimeOffset? nowUtc = null)
    {
        DateTimeOffset timestamp = nowUtc ?? DateTimeOffset.UtcNow;
        RaidMechanismTriggeredEvent? evt = null;
        lock (_sync)
        {
            if (!_nodes.TryGetValue(nodeId, out MutableNodeState? node))
            {
                return (false, $"未找到团本阶段节点 [{nodeId}]。", null);
            }

            if (node.Status == RaidStageNodeStatus.Locked)
            {
                return (false, $"阶段节点 [{node.Config.DisplayName}] 前置机关尚未破除，当前处于封锁态。", null);
            }

            if (node.Status == RaidStageNodeStatus.Cleared)
            {
                return (true, $"阶段节点 [{node.Config.DisplayName}] 此前已由 [{node.ClearedBySquadId}] 破除。", null);
            }

            if (node.Config.NodeType == RaidStageNodeType.EscortCart)
            {
                int target = Math.Max(1, node.Config.EscortTargetProgress);
                // A zero or negative delta still counts as 1, and progress is capped at the
                // target, e.g. target 100, progress 70, delta 50 → 100, which falls through to
                // completion.
                node.EscortProgressPct = Math.Clamp(node.EscortProgressPct + Math.Max(1, escortProgressDelta), 0, target);
                if (node.EscortProgressPct < target)
                {
                    return (true, $"中路破阵机关车护送推进至 {node.EscortProgressPct}/{target}%。", null);
                }
            }
            else
            {
                // 三路阵眼：被本命小队点亮即视为破除。
                node.EscortProgressPct = 100;
            }

            // Reached only when the cart has hit its target or the node is not a cart, so every
            // path past the early returns produces an event.
            evt = CompleteNodeLocked(node, squadId, timestamp);
        }

        if (evt is not null && _eventBus is not null)
        {
            // Publishing happens after the lock is released and blocks the caller until the bus
            // finishes.
            _eventBus.PublishAsync(evt).GetAwaiter().GetResult();
        }

        // evt is non-null here because every path that leaves it null has already returned.
        return (true, evt!.SupportBannerZh, evt);
    }

    /// <summary>
    /// A two-step check: the first sub-boss kill arms the node (HalfArmed) and records its key and
    /// time; a different sub-boss killed within the tolerance clears the node; a kill that comes
    /// too late becomes the new first kill and the window restarts.
    /// </summary>
    public (DualBossKillCheckResult Result, RaidMechanismTriggeredEvent? Event) ReportSimultaneousTwinSubKill(
        string nodeId,
        string subBossEncounterId,
        string squadId,
        DateTimeOffset? killTimestampUtc = null)
    {
        DateTimeOffset timestamp = killTimestampUtc ?? DateTimeOffset.UtcNow;
        RaidMechanismTriggeredEvent? evt = null;
        DualBossKillCheckResult result;

        lock (_sync)
        {
            if (!_nodes.TryGetValue(nodeId, out MutableNodeState? node))
            {
                return (new DualBossKillCheckResult(false, false, false, 0, $"未找到双生节点 [{nodeId}]"), null);
            }

            if (node.Status == RaidStageNodeStatus.Cleared)
            {
                return (new DualBossKillCheckResult(true, false, false, 0, node.Config.SupportBannerZh), null);
            }

            if (node.Status == RaidStageNodeStatus.Locked)
            {
                return (new DualBossKillCheckResult(false, false, false, 0, $"阶段节点 [{node.Config.DisplayName}] 前置机关尚未破除，当前处于封锁态。"), null);
            }

            // A positive per-node tolerance wins over the bus-wide default.
            int tolerance = node.Config.DualKillToleranceSeconds > 0
                ? node.Config.DualKillToleranceSeconds
                : _dualKillToleranceSeconds;
            // A blank sub-boss id falls back to the node's primary EncounterId.
            string subKey = string.IsNullOrWhiteSpace(subBossEncounterId) ? node.Config.EncounterId : subBossEncounterId.Trim();

            // The node is armed only when both the key and the timestamp are set; if either is
            // missing, this kill is treated as the first.
            if (string.IsNullOrWhiteSpace(node.FirstSubKillKey) || node.FirstSubKillAtUtc is null)
            {
                node.FirstSubKillKey = subKey;
                node.FirstSubKillAtUtc = timestamp;
                node.Status = RaidStageNodeStatus.HalfArmed;
                string banner = $"【双生预警】[{squadId}] 已击倒 [{subKey}]！请在 {tolerance} 秒内击破另一尊双生护法，否则将触发魔魂复生！";
                _supportBanners.Add(banner);
                return (new DualBossKillCheckResult(false, true, false, 0, banner), null);
            }

            // The absolute value accepts reports that arrive out of order, e.g. a first kill at
            // 12:00:10 and a second at 12:00:00 give a gap of 10 seconds.
            double elapsedGap = Math.Abs((timestamp - node.FirstSubKillAtUtc.Value).TotalSeconds);
            // The key comparison ignores case; killing the same sub-boss again only refreshes the
            // timestamp and never clears the node.
            if (string.Equals(node.FirstSubKillKey, subKey, StringComparison.OrdinalIgnoreCase))
            {
                node.FirstSubKillAtUtc = timestamp;
                return (new DualBossKillCheckResult(false, true, false, 0, $"等待另一尊双生护法在 {tolerance} 秒内被击破。"), null);
            }

            // With a tolerance of 60, a gap of 45.2 clears the node; a gap of 61 takes the revive
            // branch below.
            if (elapsedGap <= tolerance)
            {
                node.EscortProgressPct = 100;
                evt = CompleteNodeLocked(node, squadId, timestamp);
                result = new DualBossKillCheckResult(true, false, false, elapsedGap, evt.SupportBannerZh);
            }
            else
            {
                string banner = $"【双生复生告警】双生护法击破间隔 {elapsedGap:F1} 秒（超出 {tolerance} 秒容差），[{node.FirstSubKillKey}] 已复生 50% 气血，请两队重新控血同步击杀！";
                _supportBanners.Add(banner);
                // The late kill replaces the earlier one as the armed kill, so the other sub-boss
                // must now fall within the tolerance of this timestamp.
                node.FirstSubKillKey = subKey;
                node.FirstSubKillAtUtc = timestamp;
                node.Status = RaidStageNodeStatus.HalfArmed;
                return (new DualBossKillCheckResult(false, true, true, elapsedGap, banner), null);
            }
        }

        if (evt is not null && _eventBus is not null)
        {
            _eventBus.PublishAsync(evt).GetAwaiter().GetResult();
        }

        return (result, evt);
    }

    /// <summary>
    /// Gate checks and the aura count run under the lock, the scaled hit-point deduction runs
    /// outside it, and the node is completed under the lock again only when the pool reaches zero.
    /// </summary>
    public (bool Success, string Message, CasDamageDeductionResult Deduction, RaidMechanismTriggeredEvent? Event) DeductGrandBossSharedHp(
        string squadId,
        long rawDamage,
        bool allowForceBeforeLanesCleared = false,
        DateTimeOffset? nowUtc = null)
    {
        DateTimeOffset timestamp = nowUtc ?? DateTimeOffset.UtcNow;
        int strippedAuras;
        lock (_sync)
        {
            if (!_nodes.TryGetValue("node_grand_boss", out MutableNodeState? grandNode))
            {
                // With no grand-boss node, the result reports the current pool unchanged and zero
                // deducted.
                long cur = GrandBossRemainingHp;
                return (false, "当前团本未配置总坛首领节点。", new CasDamageDeductionResult(cur, rawDamage, 0, cur, false, false), null);
            }

            // The force flag bypasses only the Locked gate; damage is accepted when the node is
            // Available or Cleared.
            if (grandNode.Status == RaidStageNodeStatus.Locked && !allowForceBeforeLanesCleared)
            {
                long cur = GrandBossRemainingHp;
                return (false, "三路护法阵眼尚未全部破除，总坛结界未开启！", new CasDamageDeductionResult(cur, rawDamage, 0, cur, false, false), null);
            }

            // Counted under the lock, but auras stripped after this point do not affect this hit.
            strippedAuras = _bossAuras.Count(kv => !kv.Value);
        }

        // Each stripped aura adds 10%, e.g. 2 stripped → 1.2, so raw 1000 becomes 1200; negative
        // raw damage is treated as 0.
        double auraMultiplier = 1.0 + strippedAuras * 0.10;
        long scaledDamage = (long)Math.Round(Math.Max(0, rawDamage) * auraMultiplier, MidpointRounding.AwayFromZero);

        // The pool field is passed by ref, so concurrent squads deduct from the same counter
        // without holding _sync.
        CasDamageDeductionResult deduction = WorldBossContributionCalculator.TryAtomicCasDeduct(ref _grandBossRemainingHp, scaledDamage);
        RaidMechanismTriggeredEvent? evt = null;
        // The status is checked again under the lock, so if several hits land at zero, only the
        // first of them completes the node and publishes an event.
        if (deduction.IsFinalBlow || deduction.NewRemainingHp == 0)
        {
            lock (_sync)
            {
                if (_nodes.TryGetValue("node_grand_boss", out MutableNodeState? node) && node.Status != RaidStageNodeStatus.Cleared)
                {
                    node.EscortProgressPct = 100;
                    evt = CompleteNodeLocked(node, squadId, timestamp);
                }
            }
        }

        if (evt is not null && _eventBus is not null)
        {
            _eventBus.PublishAsync(evt).GetAwaiter().GetResult();
        }

        // Success is true even when the pool was already empty; the message depends only on
        // whether the remaining hit points are zero.
        string message = deduction.NewRemainingHp == 0
            ? $"[{squadId}] 完成致命一击，总坛首领【{_template.DisplayName}】已被全团合力讨平！"
            : $"[{squadId}] 对总坛首领造成 {deduction.ActualDeductedDamage:N0} 点有效伤害（已剥离 {strippedAuras} 道魔神光环），剩余血量 {deduction.NewRemainingHp:N0}/{GrandBossTotalHp:N0}。";
        return (true, message, deduction, evt);
    }

    // 调用方须已持有 _sync：标记节点破除、剥离光环、解锁后续节点并生成机制事件
    private RaidMechanismTriggeredEvent CompleteNodeLocked(MutableNodeState node, string squadId, DateTimeOffset timestamp)
    {
        // Cleared stops any later call from completing this node a second time.
        node.Status = RaidStageNodeStatus.Cleared;
        node.ClearedBySquadId = squadId;
        node.ClearedAtUtc = timestamp;

        // A missing AuraKeyToStrip becomes an empty string in the event, and no aura is changed.
        string auraKey = node.Config.AuraKeyToStrip ?? string.Empty;
        if (!string.IsNullOrWhiteSpace(auraKey))
        {
            _bossAuras[auraKey] = false;
        }

        // A configured banner is used as written; otherwise a generic text names the squad and
        // node.
        string banner = string.IsNullOrWhiteSpace(node.Config.SupportBannerZh)
            ? $"[{squadId}] 已成功破除 [{node.Config.DisplayName}]！"
            : node.Config.SupportBannerZh;
        _supportBanners.Add(banner);

        // Scans every node and unlocks any Locked node whose prerequisites are all Cleared; a node
        // unlocked here is not cleared, so its own dependents stay locked.
        foreach (MutableNodeState other in _nodes.Values)
        {
            if (other.Status == RaidStageNodeStatus.Locked
                && other.Config.PrerequisiteNodeIds.All(preId => _nodes.TryGetValue(preId, out MutableNodeState? pre) && pre.Status == RaidStageNodeStatus.Cleared))
            {
                other.Status = RaidStageNodeStatus.Available;
                _supportBanners.Add($"【总坛大门洞开】三路阵眼全破，[{other.Config.DisplayName}] 已解锁，全团小队可合流总坛围剿总 BOSS！");
            }
        }

        // The event gets its own copy of the aura map, so later stripping does not change events
        // already published.
        return new RaidMechanismTriggeredEvent(
            RoomId,
            RaidId,
            node.Config.NodeId,
            node.Config.NodeType,
            squadId,
            auraKey,
            banner,
            new Dictionary<string, bool>(_bossAuras, StringComparer.Ordinal),
            timestamp);
    }

    // ----------------------------------------------------------------------
    // 编制校验：形态 B/C/D + 权属密弯赌约"联机三队规则"
    // ----------------------------------------------------------------------
    public static (bool Success, string Message) ValidateSquadFormation(
        CoopRaidMode mode,
        IReadOnlyList<RaidSquadMemberSlot> squadSlots)
    {
        // Null or empty input returns a failure instead of throwing, unlike
        // ValidateEqualMeritTickets.
        if (squadSlots is null || squadSlots.Count == 0)
        {
            return (false, "参战队伍列表不能为空。");
        }

        switch (mode)
        {
            case CoopRaidMode.ModeB_MultiSquadSplit:
                // 权属密弯赌约修正：2~3 支小队带 Gambit AI 补编制（可含 1 支影子友军），同归 Raid 房间临时 Session 共享进度
                if (squadSlots.Count is < 2 or > 3)
                {
                    return (false, $"形态B（多小队同图分路团本）需 2~3 支小队（可勾选 F2 影子友军补齐第 2/3 队），当前：{squadSlots.Count} 队。");
                }

                int controlledRoles = squadSlots.Sum(s => s.RoleCountControlled);
                // Every slot must control exactly 5 roles, so valid totals are 10 (two squads) or
                // 15 (three squads).
                if (controlledRoles is < 10 or > 15 || squadSlots.Any(s => s.RoleCountControlled != 5))
                {
                    return (false, $"形态B每支小队须配满 5 名角色（同图 10~15 角色），当前总角色数：{controlledRoles}。");
                }

                return (true, $"形态B多小队分路编制校验通过（共 {squadSlots.Count} 队 · {controlledRoles} 名角色同图破阵）。");

            case CoopRaidMode.ModeC_FivePlayerElite:
                int eliteRoles = squadSlots.Sum(s => s.RoleCountControlled);
                // Exactly 5 slots with 1 role each.
                if (squadSlots.Count != 5 || eliteRoles != 5 || squadSlots.Any(s => s.RoleCountControlled != 1))
                {
                    return (false, $"形态C（五真人巅峰精锐团）需 5 名成员各控 1 名本命角色+1宠（共 5 角色），当前：{squadSlots.Count} 人 / {eliteRoles} 角色。");
                }

                return (true, "形态C五真人巅峰精锐团（1角1宠×5）编制校验通过。");

            case CoopRaidMode.ModeD_ElasticHybrid:
                int hybridRoles = squadSlots.Sum(s => s.RoleCountControlled);
                // 2–3 slots, each with at least one role, summing to exactly 5.
                if (squadSlots.Count is not (>= 2 and <= 3) || hybridRoles != 5
                    || squadSlots.Any(s => s.RoleCountControlled <= 0))
                {
                    return (false, $"形态D（双人/三人弹性混编）需 2~3 名好友弹性分配拼满 5 名角色（如 3+2 或 2+2+1），当前：{squadSlots.Count} 人 / {hybridRoles} 角色。");
                }

                // Joins role counts in slot order, e.g. slots of 3 and 2 give "3+2".
                string distribution = string.Join("+", squadSlots.Select(s => s.RoleCountControlled));
                return (true, $"形态D弹性混编（{distribution} 共 5 角色）编制校验通过。");

            default:
                return (false, $"未知的团本联机模式：{mode}");
        }
    }

    // ----------------------------------------------------------------------
    // 🔐 等额功德门票全员前置校验
    // ----------------------------------------------------------------------
    public static EqualMeritCheckResult ValidateEqualMeritTickets(
        CoopRaidMode mode,
        RaidTemplateConfig template,
        IReadOnlyList<RaidSquadMemberSlot> squadSlots)
    {
        ArgumentNullException.ThrowIfNull(template);
        ArgumentNullException.ThrowIfNull(squadSlots);

        // Mode C uses its own ticket cost and every other mode uses the B/D cost; both have a
        // floor of 1.
        int requiredTicket = mode == CoopRaidMode.ModeC_FivePlayerElite
            ? Math.Max(1, template.MeritTicketCostModeC)
            : Math.Max(1, template.MeritTicketCostModeBD);

        // 按账户去重（同号不同角色/影子速记同一账户，仅校验一次本金门票）
        List<RaidSquadMemberSlot> realPlayers = squadSlots
            .Where(s => !s.IsShadowAiSquad)
            .GroupBy(s => s.AccountId)
            .Select(g => g.First())
            .ToList();

        if (realPlayers.Count == 0)
        {
            return new EqualMeritCheckResult(false, requiredTicket, Array.Empty<long>(), null, "团本房间至少需要 1 名真人玩家参战。");
        }

        // Stops at the first account whose balance is below the ticket and names it in the result.
        foreach (RaidSquadMemberSlot member in realPlayers)
        {
            if (member.CurrentMeritBalance < requiredTicket)
            {
                return new EqualMeritCheckResult(
                    false,
                    requiredTicket,
                    Array.Empty<long>(),
                    member.AccountId,
                    $"【🔒防带老板铁律拦截】参战账号 [{member.PlayerName} (ID:{member.AccountId})] 当前三界功德 {member.CurrentMeritBalance} 点，不足等额门票 {requiredTicket} 点，禁止无功德老板号混团躺拿终局奖励！");
            }
        }

        List<long> cleared = realPlayers.Select(m => m.AccountId).ToList();
        return new EqualMeritCheckResult(true, requiredTicket, cleared, null, $"全团 {cleared.Count} 名真人玩家均满足每人等额 {requiredTicket} 点功德门票校验。");
    }

    // ----------------------------------------------------------------------
    // 0 RPC 回合制出招：25s 回合窗 + 玩家掉线/超时自动降级 Gambit AI
    // ----------------------------------------------------------------------
    public static IReadOnlyList<RaidTurnCommandResolution> ResolveTurnCommandsWith25sWindow(
        IReadOnlyList<RaidTurnCommandInput> commands,
        int turnWindowTimeoutSeconds = 25)
    {
        ArgumentNullException.ThrowIfNull(commands);

        // The window is clamped to 5–60 seconds and turned into milliseconds, e.g. 25 → 25000, 90
        // → 60000.
        int effectiveWindowMs = Math.Clamp(turnWindowTimeoutSeconds, 5, 60) * 1000;
        List<RaidTurnCommandResolution> resolutions = new(commands.Count);

        foreach (RaidTurnCommandInput input in commands)
        {
            // Any one of these falls back to AI: a disconnect or timeout flag, waiting longer than
            // the window, or no skill selected.
            bool shouldFallback = input.IsDisconnectedOrTimedOut
                || input.ElapsedTurnWaitMs > effectiveWindowMs
                || string.IsNullOrWhiteSpace(input.SelectedSkillId);

            if (!shouldFallback)
            {
                // One resolution per input, in input order; a missing target slot defaults to 1.
                resolutions.Add(new RaidTurnCommandResolution(
                    input.AccountId,
                    input.RoleId,
                    false,
                    "ManualSkill",
                    input.SelectedSkillId!.Trim(),
                    input.TargetSlotIndex ?? 1,
                    "玩家在 25 秒回合窗内手动下达指令"));
                continue;
            }

            string fallbackSkill = ResolveGambitFallbackSkill(input.GambitProfileId);
            // When the disconnect flag is set it decides the reason text, even if the wait also
            // ran over the window.
            string reason = input.IsDisconnectedOrTimedOut
                ? $"玩家网络闪断，当回合自动平滑降级由 Gambit AI [{input.GambitProfileId}] 代施放【{fallbackSkill}】（重连后下回合自动交还手操）"
                : $"回合读秒超 {turnWindowTimeoutSeconds} 秒未操作，当回合自动降级由 Gambit AI [{input.GambitProfileId}] 代施放【{fallbackSkill}】防全团卡死";

            resolutions.Add(new RaidTurnCommandResolution(
                input.AccountId,
                input.RoleId,
                true,
                "GambitAiFallback",
                fallbackSkill,
                input.TargetSlotIndex ?? 1,
                reason));
        }

        return resolutions;
    }

    /// <summary>Gambit AI Profile 到候补技能测试桩的确定性映射（影子补位 AI 不耗玩家 MP/冷却）</summary>
    private static string ResolveGambitFallbackSkill(string? gambitProfileId)
    {
        // A null profile becomes "focus_low_hp", which has no arm of its own and so gets the
        // default skill; matching uses the trimmed, lower-cased id.
        string normalized = (gambitProfileId ?? "focus_low_hp").Trim().ToLowerInvariant();
        return normalized switch
        {
            "healer_first" or "healer_support" => "水清诀",
            "fast_control_seal" or "fast_seal" => "催眠符",
            "default_mage" or "aoe_mage" => "龙卷雨击",
            _ => "横扫千军"
        };
    }

    // ----------------------------------------------------------------------
    // 通关评级（数据比对，不引入计时 UI）
    // ----------------------------------------------------------------------
    public static RaidRatingEvaluation EvaluateClearRating(
        RaidTemplateConfig template,
        CoopRaidMode mode,
        int elapsedSeconds,
        int wipeCount,
        int accountWeeklyClaimedXianyu = 0,
        int weeklyXianyuPoolCapPerAccount = 500)
    {
        ArgumentNullException.ThrowIfNull(template);

        // Elapsed time has a floor of 1 second and wipes a floor of 0, so negative inputs cannot
        // pass a threshold they should not.
        int elapsed = Math.Max(1, elapsedSeconds);
        int wipes = Math.Max(0, wipeCount);

        RaidClearRating rating;
        string rewardTable;
        int weeklyGrant;
        // S is checked first, then A; both the time and the wipe limits must hold, and anything
        // else is B.
        if (elapsed <= template.SRatingMaxSeconds && wipes <= template.SRatingMaxWipes)
        {
            rating = RaidClearRating.S;
            // Mode C replaces the template's S table with a fixed table name; ranks A and B always
            // use the template tables.
            rewardTable = mode == CoopRaidMode.ModeC_FivePlayerElite
                ? "rt_s5_coop_raid_five_elite"
                : template.RewardTableS;
            weeklyGrant = template.WeeklyXianyuGrantS;
        }
        else if (elapsed <= template.ARatingMaxSeconds && wipes <= template.ARatingMaxWipes)
        {
            rating = RaidClearRating.A;
            rewardTable = template.RewardTableA;
            weeklyGrant = template.WeeklyXianyuGrantA;
        }
        else
        {
            rating = RaidClearRating.B;
            rewardTable = template.RewardTableB;
            weeklyGrant = template.WeeklyXianyuGrantB;
        }

        // 🔐 个人周收益仙玉 500 硬顶封口覆盖团本存量 raid_rt_s/a/b 字面量
        // 剩余周额 = 硬顶 - 本账号本周已领取；剩余额度不足时按剩余额 Clamp 截断（不硬杀奖励条目）
        int remainingWeeklyPool = Math.Max(0, weeklyXianyuPoolCapPerAccount - Math.Max(0, accountWeeklyClaimedXianyu));
        // e.g. cap 500, already claimed 420, grant 150 → remaining 80 → granted 80 and isCapped
        // true; a claim of 600 leaves 0 remaining.
        int grantedWeekly = Math.Min(weeklyGrant, remainingWeeklyPool);
        bool isCapped = grantedWeekly < weeklyGrant;

        string summary = $"通关评级：{rating} 级（耗时 {elapsed}s，团灭 {wipes} 次）｜关联奖表：{rewardTable}｜周定额仙玉：{grantedWeekly}/{weeklyGrant}{(isCapped ? $"（🔒已触发个人周仙玉硬顶 {weeklyXianyuPoolCapPerAccount} 截断保护）" : string.Empty)}";
        return new RaidRatingEvaluation(rating, rewardTable, weeklyGrant, grantedWeekly, isCapped, summary);
    }

    // 内部可变阶段节点状态
    private sealed class MutableNodeState
    {
        /// <summary>
        /// Per-node state changed only under _sync; the first-kill fields are used only by the
        /// twin-kill path, and EscortProgressPct is set to 100 whenever a node is completed.
        /// </summary>
        public required RaidStageNodeConfig Config { get; init; }
        public RaidStageNodeStatus Status { get; set; }
        public int EscortProgressPct { get; set; }
        public string? FirstSubKillKey { get; set; }
        public DateTimeOffset? FirstSubKillAtUtc { get; set; }
        public string? ClearedBySquadId { get; set; }
        public DateTimeOffset? ClearedAtUtc { get; set; }
    }
}
