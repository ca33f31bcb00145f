/*
 * Defines the timeline wire format: a registry of op name strings grouped into four families with
 * ordinal set lookups, an ActionTimeline record carrying a list of ops plus defaults, and
 * TimelineOp, whose typed payload is stored flat in JSON extension data. Create turns a payload
 * object into those loose fields, and ReadPayload turns them back into a typed payload by
 * reserializing. Both use one shared options instance, so names read case-insensitively and NaN or
 * Infinity values survive the round trip.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public static class TimelineOpNames
{
    public const string UnitTint = "unit_tint";
    public const string UnitPose = "unit_pose";
    public const string UnitScale = "unit_scale";
    public const string BattleLink = "battle_link";
    public const string UnitAttach = "unit_attach";
    public const string RoleBadge = "role_badge";
    public const string BattleBubble = "battle_bubble";
    public const string TacticsMark = "tactics_mark";
    public const string IntentTelegraph = "intent_telegraph";
    public const string FootIndicator = "foot_indicator";
    public const string PhaseStep = "phase_step";
    public const string HpBarStyle = "hp_bar_style";
    public const string BuffLayerBadge = "buff_layer_badge";
    public const string SchoolGauge = "school_gauge";
    public const string QtePrompt = "qte_prompt";
    public const string BattleEnv = "battle_env";
    public const string CameraCue = "camera_cue";
    public const string LingBaoStage = "lingbao_stage";
    public const string JumpAttack = "jump_attack";
    public const string FlashMove = "flash_move";
    public const string ForceMove = "force_move";
    public const string ActionFail = "action_fail";
    public const string BattleMusic = "battle_music";
    public const string BattleVoice = "battle_voice";
    public const string WarAnimSpeedup = "war_anim_speedup";
    public const string HuanMo = "huanmo";
    public const string WarRide = "com_warride";
    public const string WarAvatarEffect = "war_avatar_effect";
    public const string PetBlessTrigger = "pet_bless_trigger";

    /// <summary>
    /// Public list for enumerating the family in declared order; the private set below mirrors it
    /// for lookups.
    /// </summary>
    public static readonly IReadOnlyList<string> AllPan01ExtendedOps = new[]
    {
        UnitTint, UnitPose, UnitScale, BattleLink, UnitAttach, RoleBadge,
        BattleBubble, TacticsMark, IntentTelegraph, FootIndicator, PhaseStep,
        HpBarStyle, BuffLayerBadge, SchoolGauge, QtePrompt, BattleEnv, CameraCue,
    };

    /// <summary>
    /// Ordinal comparison makes membership case-sensitive, so "Unit_Tint" is not a member.
    /// </summary>
    private static readonly HashSet<string> Pan01ExtendedOpSet = new(
        AllPan01ExtendedOps,
        StringComparer.Ordinal);

    public static readonly IReadOnlyList<string> AllPan04Ops = new[]
    {
        LingBaoStage, JumpAttack, FlashMove, ForceMove, ActionFail,
    };

    private static readonly HashSet<string> Pan04OpSet = new(
        AllPan04Ops,
        StringComparer.Ordinal);

    public static readonly IReadOnlyList<string> AllPan08Ops = new[]
    {
        BattleMusic, BattleVoice,
    };

    private static readonly HashSet<string> Pan08OpSet = new(
        AllPan08Ops,
        StringComparer.Ordinal);

    public static readonly IReadOnlyList<string> AllWave9AOps = new[]
    {
        WarAnimSpeedup, HuanMo, WarRide, WarAvatarEffect,
    };

    private static readonly HashSet<string> Wave9AOpSet = new(
        AllWave9AOps,
        StringComparer.Ordinal);

    /// <summary>
    /// Null or empty names short-circuit to false before the set is consulted.
    /// </summary>
    public static bool IsPan01ExtendedOp(string op) =>
        !string.IsNullOrEmpty(op) && Pan01ExtendedOpSet.Contains(op);

    public static bool IsPan04Op(string op) =>
        !string.IsNullOrEmpty(op) && Pan04OpSet.Contains(op);

    public static bool IsPan08Op(string op) =>
        !string.IsNullOrEmpty(op) && Pan08OpSet.Contains(op);

    public static bool IsWave9AOp(string op) =>
        !string.IsNullOrEmpty(op) && Wave9AOpSet.Contains(op);

    /// <summary>
    /// True when op belongs to any of the four families; a name declared above but placed in no
    /// list, such as PetBlessTrigger, yields false.
    /// </summary>
    public static bool IsExtendedOp(string op) =>
        IsPan01ExtendedOp(op) || IsPan04Op(op) || IsPan08Op(op) || IsWave9AOp(op);
}

public sealed record ActionTimeline
{
    /// <summary>
    /// Initializer defaults apply when the JSON omits the property, so a bare timeline reads as
    /// schema "timeline/1" at tick rate 60.
    /// </summary>
    [JsonPropertyName("schema")]
    public string Schema { get; init; } = "timeline/1";

    [JsonPropertyName("tick_rate")]
    public int TickRate { get; init; } = 60;

    [JsonPropertyName("action_seq")]
    public long ActionSeq { get; init; }

    [JsonPropertyName("duration")]
    public int Duration { get; init; }

    [JsonPropertyName("ops")]
    public List<Lordemex.SharedLogic.Network.Dto.Game.TimelineOp> Ops { get; init; } = new();

    /// <summary>
    /// When null, this and VisualSnapshot are left out of written JSON rather than written as null.
    /// </summary>
    [JsonPropertyName("protocol_version")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? ProtocolVersion { get; init; }

    [JsonPropertyName("visual_snapshot")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public BattleVisualSnapshotDto? VisualSnapshot { get; init; }
}

public sealed record TimelineOp
{
    /// <summary>
    /// Shared by Create and ReadPayload so payload property names match case-insensitively on read
    /// and named literals such as NaN are allowed for floating-point values.
    /// </summary>
    private static readonly JsonSerializerOptions PayloadSerializerOptions = new()
    {
        PropertyNameCaseInsensitive = true,
        NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
    };

    [JsonPropertyName("t")]
    public int T { get; init; }

    [JsonPropertyName("op")]
    public required string Op { get; init; }

    /// <summary>
    /// Every JSON property other than t and op lands here on read and is written back beside them,
    /// so payload fields sit at the op's top level.
    /// </summary>
    [JsonExtensionData]
    public Dictionary<string, JsonElement> Fields { get; init; } = new();

    public static TimelineOp Create<TPayload>(int t, string op, TPayload payload)
    {
        // Example: Create(12, "unit_tint", new { color = "red" }) yields Fields {"color":"red"},
        // written as {"t":12,"op":"unit_tint","color":"red"}.
        var fields = new Dictionary<string, JsonElement>(StringComparer.Ordinal);
        if (payload is not null)
        {
            var element = JsonSerializer.SerializeToElement(payload, PayloadSerializerOptions);
            // Only object payloads contribute fields; a scalar or array payload leaves Fields
            // empty.
            if (element.ValueKind == JsonValueKind.Object)
            {
                foreach (var property in element.EnumerateObject())
                {
                    // Clone detaches each value from the temporary serialized element so the
                    // stored fields stand on their own.
                    fields[property.Name] = property.Value.Clone();
                }
            }
        }

        return new TimelineOp { T = t, Op = op, Fields = fields };
    }

    public TPayload ReadPayload<TPayload>() where TPayload : new()
    {
        // With no fields, a default-constructed payload is returned without calling the
        // serializer.
        if (Fields is null || Fields.Count == 0)
        {
            return new TPayload();
        }

        // Serializing the dictionary rebuilds a JSON object from the flat fields, which is then
        // deserialized into the payload type, falling back to a new instance if that yields null.
        var json = JsonSerializer.Serialize(Fields, PayloadSerializerOptions);
        var result = JsonSerializer.Deserialize<TPayload>(json, PayloadSerializerOptions);
        return result ?? new TPayload();
    }
}
