/*
 * Holds the mutable per-run state and the snapshot records it carries between gameplay stages.
 * RunBlackboard is a plain property bag with three kinds of helper. A seed helper derives
 * repeatable sub-seeds from FixedSeed and RingIndex. Lookup helpers read string, bool and int
 * values from F2DebugOverrides. A JSON round trip serializes the whole board, and FromJson
 * rebuilds its dictionaries so their lookups stay case-insensitive after loading.
 */
namespace Lordemex.SharedLogic.GameplayProcess;

/// <summary>§2.2.3 跨零点前冻结快照（须透传至 battle-settle runtimeMeta）。</summary>
public sealed record BattleCrossMidnightSnapshot(
    string? BattleId,
    DateTimeOffset BattleStartedAtUtc,
    string? LockoutBucketKeyAtStart,
    int TodayCompletedCountAtStart,
    int RingIndexAtStart);

/// <summary>§1.1.6 十六盘转盘单格定义。</summary>
public sealed record GameplayWheel16SlotItem(
    int SlotIndex,
    string Label,
    bool IsRareBroadcast = false,
    int? ItemTemplateId = null,
    long Amount = 1);

/// <summary>转盘票据交付快照 · 与 super_showorhide Gameplay_Wheel16_n 契约对齐。</summary>
public sealed record GameplayWheel16SpinSnapshot(
    string TicketId,
    string WheelId,
    string TitleZh,
    int WinningSlotIndex,
    string WinningLabel,
    bool IsRareBroadcast,
    IReadOnlyList<GameplayWheel16SlotItem> Slots);

/// <summary>
/// Every public property is serialized by ToJson, so renaming or removing one changes the JSON
/// shape that FromJson reads back.
/// </summary>
public sealed class RunBlackboard
{
    public bool SafeWipeSettle { get; set; }
    public string? WaveRewardTierCode { get; set; }
    public DateTimeOffset? WaveBattleStartedUtc { get; set; }
    public bool BonusLootBag { get; set; }
    public bool ConcentratedMode { get; set; }

    /// <summary>远程收官标记 · 非本教学 SettleCore 路径。</summary>
    public bool RemoteFinalSettle { get; set; }

    /// <summary>远程共存版续挑战二次确认面板。</summary>
    public bool PendingRemoteContinuePrompt { get; set; }

    public string? RemoteContinuePromptZh { get; set; }

    /// <summary>profession-d 流程串行锁 · awaited 前置流程。</summary>
    public bool AwaitingContentFlow { get; set; }

    public string? PendingFlowId { get; set; }

    /// <summary>挂起时活动/runId · afterAccountCommitted 取回写 ref。</summary>
    public string? PendingFlowRunId { get; set; }

    public string? PendingFlowResumeStageId { get; set; }

    public int PendingFlowBlockIndex { get; set; }

    public string? PendingFlowHookKind { get; set; }

    /// <summary>挂起前行内 outputs.last_outcome。</summary>
    public string? LastFlowOutcome { get; set; }

    public string? SelectedBranchKey { get; set; }

    public string GameplayId { get; set; } = string.Empty;
    public string CurrentStageId { get; set; } = string.Empty;
    public string ConfigVersion { get; set; } = "v1.0.0";
    public ulong RunId { get; set; }
    public PartySnapshot PartySnapshot { get; set; } = new(0, Array.Empty<long>(), 69, 69, 69, 0);
    public long AccountId { get; set; }
    public uint FixedSeed { get; set; }
    public string? LockedWishSlot { get; set; }
    /// <summary>
    /// RingIndex starts at 1 and feeds ComputeDeterministicSubSeed, so changing it changes every
    /// derived sub-seed.
    /// </summary>
    public int RingIndex { get; set; } = 1;
    public int MaxRings { get; set; } = 10;
    public int UrgentBonusPct { get; set; }
    public string SelectedTierOrMode { get; set; } = "normal";
    public string? ActiveSpawnGroupId { get; set; }
    public int RemainingTargets { get; set; }
    public string? TravelGuardToken { get; set; }
    public string? RescueContractInstanceId { get; set; }
    public GameplayBattleSnapshot? LastBattleResult { get; set; }
    public int ScorePoints { get; set; }
    public string? ActiveArchetypeId { get; set; }
    public string? ActiveTargetDisplayNameZh { get; set; }
    public string? ActiveEncounterId { get; set; }
    public bool AwaitingTargetBattle { get; set; }
    public string? ExpectedBattleEncounterId { get; set; }
    public string? ActiveModelId { get; set; }
    public string? ActiveActivityTitleZh { get; set; }
    public int TargetSceneId { get; set; }
    public int TargetX { get; set; }
    public int TargetY { get; set; }
    public int FuzzyCenterX { get; set; }
    public int FuzzyCenterY { get; set; }
    public bool ExactCoordRevealed { get; set; }
    public int CoordFuzzRadius { get; set; } = 50;
    public string? TrackerTextZh { get; set; }

    /// <summary>§2.9.6 当日完成轮数（大环首环首次必 0）。</summary>
    public int TodayCompletedCount { get; set; } = 0;

    public PreDeductedTicketSnapshot? PreDeductedTicket { get; set; }

    /// <summary>§2.2.3 跨零点快照（首扣确定性时冻结）。</summary>
    public BattleCrossMidnightSnapshot? CrossMidnightSnapshot { get; set; }

    /// <summary>
    /// These lists default to empty rather than null, so callers can add to them without a null
    /// check.
    /// </summary>
    public List<string> ActiveSpawnIds { get; set; } = [];
    public List<string> LastDefeatedSpawnIds { get; set; } = [];
    public int ClearedWaves { get; set; }
    public int TotalWavesTarget { get; set; }
    public int TotalRounds { get; set; }
    public int TowerFloor { get; set; } = 1;
    public double ElapsedSeconds { get; set; }
    public List<string> GrantedWheel16TicketIds { get; set; } = [];

    /// <summary>§1.1.6 十六盘结算交付转盘快照 · super_02 ResultShow 消费。</summary>
    public List<GameplayWheel16SpinSnapshot> PendingWheel16Spins { get; set; } = [];
    public List<string> SpawnedDerivativeIds { get; set; } = [];
    public GameplayDecayMultipliers DecayMultipliers { get; set; } = GameplayDecayMultipliers.Full;
    public double ConcentratedRewardMultiplier { get; set; } = 1.0;

    /// <summary>可复现种子：FixedSeed + RingIndex 稳定派生子种子（教学/单测）。</summary>
    public int ComputeDeterministicSubSeed(string? saltKey)
    {
        // RingIndex is widened to long before the multiply so it cannot overflow, and the uint
        // cast keeps only the low 32 bits. For example, with FixedSeed 1, RingIndex 1 and no salt:
        // 1 * 2654435761 = 2654435761, and 2654435761 ^ 1 = 2654435760.
        var hash = unchecked(FixedSeed ^ (uint)(RingIndex * 2654435761L));
        if (!string.IsNullOrEmpty(saltKey))
        {
            foreach (var ch in saltKey)
            {
                // Each character is XORed in and then multiplied by 16777619 with wraparound, so
                // the same salt always gives the same hash. Different salts in the same ring
                // usually give different sub-seeds.
                hash = unchecked((hash ^ ch) * 16777619u);
            }
        }

        // Clearing the top bit keeps the result non-negative. Continuing the example, 2654435760 &
        // 0x7FFFFFFF = 506952112.
        return unchecked((int)(hash & 0x7FFFFFFF));
    }

    /// <summary>F2 调试覆盖（schedule_fire_minutes / target_battle_ends）。</summary>
    public Dictionary<string, string> F2DebugOverrides { get; set; } =
        new(StringComparer.OrdinalIgnoreCase);

    public bool TryGetF2Override(string key, out string? value)
    {
        // The out value is an empty string, not null, whenever the method returns false.
        value = string.Empty;
        if (string.IsNullOrWhiteSpace(key) || F2DebugOverrides is null)
        {
            return false;
        }

        // The key is trimmed before lookup. An entry whose value is null counts as missing.
        if (F2DebugOverrides.TryGetValue(key.Trim(), out var direct) && direct is not null)
        {
            value = direct;
            return true;
        }

        // This linear scan covers a dictionary assigned through the setter with a case-sensitive
        // comparer, where the direct lookup misses keys that differ only in case.
        foreach (var pair in F2DebugOverrides)
        {
            if (string.Equals(pair.Key, key.Trim(), StringComparison.OrdinalIgnoreCase) &&
                pair.Value is not null)
            {
                value = pair.Value;
                return true;
            }
        }

        return false;
    }

    public bool HasF2BoolOverride(string key)
    {
        // Only "true" in any case or the exact string "1" counts as set. Values such as "yes" or
        // "on" return false.
        return TryGetF2Override(key, out var v) &&
               (string.Equals(v, "true", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(v, "1", StringComparison.Ordinal));
    }

    public bool TryGetF2IntOverride(string key, out int value)
    {
        value = 0;
        // The value is 0 when the key is missing or does not parse. Parsing uses the invariant
        // culture, so the result does not depend on the machine's locale.
        return TryGetF2Override(key, out var raw) &&
               int.TryParse(raw, System.Globalization.NumberStyles.Integer,
                   System.Globalization.CultureInfo.InvariantCulture, out value);
    }

    /// <summary>
    /// Property names are matched case-insensitively when reading, and output is written on a
    /// single line.
    /// </summary>
    private static readonly System.Text.Json.JsonSerializerOptions BlackboardJsonOptions =
        new()
        {
            PropertyNameCaseInsensitive = true,
            WriteIndented = false,
        };

    public string ToJson() =>
        System.Text.Json.JsonSerializer.Serialize(this, BlackboardJsonOptions);

    public static RunBlackboard FromJson(string json)
    {
        // Null, empty or whitespace input gives a board with all defaults and does not throw.
        if (string.IsNullOrWhiteSpace(json))
        {
            return new RunBlackboard();
        }

        // A JSON literal null deserializes to null, and that case also falls back to a fresh
        // board.
        var board =
            System.Text.Json.JsonSerializer.Deserialize<RunBlackboard>(json, BlackboardJsonOptions)
            ?? new RunBlackboard();
        // Both dictionaries are copied into new ones with the case-insensitive comparer, whatever
        // comparer the deserializer gave them. A missing or null entry in the JSON becomes an
        // empty dictionary.
        board.F2DebugOverrides = board.F2DebugOverrides is not null
            ? new Dictionary<string, string>(board.F2DebugOverrides, StringComparer.OrdinalIgnoreCase)
            : new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        board.LastFlowOutputs = board.LastFlowOutputs is not null
            ? new Dictionary<string, string>(board.LastFlowOutputs, StringComparer.OrdinalIgnoreCase)
            : new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        // A null ActivityInstanceId in the JSON is turned back into an empty string, so the
        // property is never null after loading.
        board.ActivityInstanceId ??= string.Empty;
        return board;
    }

    /// <summary>
    /// LastFlowOutputs is also rebuilt in FromJson, so key lookups on it stay case-insensitive
    /// after a round trip.
    /// </summary>
    public Dictionary<string, string> LastFlowOutputs { get; set; } =
        new(StringComparer.OrdinalIgnoreCase);

    /// <summary>dungeon/runtime-v1.2 §1 ActivityInstanceId · 诚实 full 线主键。</summary>
    public string ActivityInstanceId { get; set; } = string.Empty;
}
