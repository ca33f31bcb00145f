/*
 * Declares the JSON-mapped rule document for curio appraisal and the bagua furnace, plus the
 * record describing one appraisal's result. The document holds global return-ratio settings, a
 * nested codex rule and two lists of per-tier and per-trigram rules. Each property has a default
 * initializer, which System.Text.Json leaves in place when that key is absent from the input.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.MarketSinkProcess;

/// <summary>
/// 珍玩鉴定斋与八卦炼丹炉领域规则实体。
/// </summary>
public sealed class CurioAndBaguaFurnaceDocument
{
    [JsonPropertyName("schema_version")]
    public string SchemaVersion { get; set; } = "1.0.0";

    [JsonPropertyName("domain")]
    public string Domain { get; set; } = "curio_and_bagua_furnace";

    [JsonPropertyName("curio_expected_return_ratio")]
    public double CurioExpectedReturnRatio { get; set; } = 0.9000d;

    [JsonPropertyName("bagua_expected_return_ratio")]
    public double BaguaExpectedReturnRatio { get; set; } = 0.9100d;

    /// <summary>
    /// The default bounds of 0.88 to 0.94 enclose both default expected ratios, 0.90 and 0.91.
    /// </summary>
    [JsonPropertyName("min_allowed_return_ratio")]
    public double MinAllowedReturnRatio { get; set; } = 0.8800d;

    [JsonPropertyName("max_allowed_return_ratio")]
    public double MaxAllowedReturnRatio { get; set; } = 0.9400d;

    [JsonPropertyName("forbid_circulating_silver_payout")]
    public bool ForbidCirculatingSilverPayout { get; set; } = true;

    [JsonPropertyName("god_beast_codex_rule")]
    public GodBeastCodexRule GodBeastCodexRule { get; set; } = new();

    /// <summary>
    /// Both lists start empty, so a document without these keys deserializes to no tiers or
    /// trigrams rather than null.
    /// </summary>
    [JsonPropertyName("curio_tiers")]
    public List<CurioAppraisalTierRule> CurioTiers { get; set; } = new();

    [JsonPropertyName("bagua_trigrams")]
    public List<BaguaTrigramSlotRule> BaguaTrigrams { get; set; } = new();
}

/// <summary>
/// Holds the skill-slot limits: a base cap of 12, an expanded cap ranging by default from 13 to 24,
/// and a reserve silver cost per slot.
/// </summary>
public sealed class GodBeastCodexRule
{
    [JsonPropertyName("codex_item_id")]
    public string CodexItemId { get; set; } = "14035";

    [JsonPropertyName("base_skill_slot_cap")]
    public int BaseSkillSlotCap { get; set; } = 12;

    [JsonPropertyName("min_expanded_slot_cap")]
    public int MinExpandedSlotCap { get; set; } = 13;

    [JsonPropertyName("max_expanded_slot_cap")]
    public int MaxExpandedSlotCap { get; set; } = 24;

    [JsonPropertyName("reserve_silver_cost_per_slot")]
    public long ReserveSilverCostPerSlot { get; set; } = 500000L;
}

/// <summary>
/// One appraisal tier: its silver price, its chance of an authentic item, that item and its
/// valuation, and a consolation reserve silver amount.
/// </summary>
public sealed class CurioAppraisalTierRule
{
    [JsonPropertyName("tier_id")]
    public string TierId { get; set; } = string.Empty;

    [JsonPropertyName("title_zh")]
    public string TitleZh { get; set; } = string.Empty;

    [JsonPropertyName("silver_cost")]
    public long SilverCost { get; set; }

    [JsonPropertyName("authentic_prob")]
    public double AuthenticProb { get; set; }

    [JsonPropertyName("authentic_reward_item_id")]
    public string AuthenticRewardItemId { get; set; } = string.Empty;

    [JsonPropertyName("authentic_reward_item_name")]
    public string AuthenticRewardItemName { get; set; } = string.Empty;

    [JsonPropertyName("authentic_item_valuation_silver")]
    public long AuthenticItemValuationSilver { get; set; }

    [JsonPropertyName("consolation_reserve_silver")]
    public long ConsolationReserveSilver { get; set; }
}

/// <summary>
/// One trigram slot with its hit chance, jackpot multiplier, reward item and consolation reserve
/// ratio.
/// </summary>
public sealed class BaguaTrigramSlotRule
{
    [JsonPropertyName("trigram_key")]
    public string TrigramKey { get; set; } = string.Empty;

    [JsonPropertyName("title_zh")]
    public string TitleZh { get; set; } = string.Empty;

    [JsonPropertyName("hit_prob")]
    public double HitProb { get; set; } = 0.125d;

    /// <summary>
    /// Unlike the keys around it, this key is JackpotMultiplier rather than a snake_case name, so
    /// input documents must use that exact spelling.
    /// </summary>
    [JsonPropertyName("JackpotMultiplier")]
    public double JackpotMultiplier { get; set; } = 5.6d;

    [JsonPropertyName("reward_item_id")]
    public string RewardItemId { get; set; } = string.Empty;

    [JsonPropertyName("reward_item_name")]
    public string RewardItemName { get; set; } = string.Empty;

    [JsonPropertyName("consolation_reserve_ratio")]
    public double ConsolationReserveRatio { get; set; } = 0.2400d;
}

/// <summary>
/// 珍玩单次鉴定结果快照。
/// </summary>
public sealed record CurioAppraisalOutcome(
    bool IsSuccess,
    string TierId,
    bool IsAuthenticHit,
    long SilverSunk,
    long ExpectedReturnValueSilver,
    double EffectiveReturnRatio,
    long NetSilverSunkExpected,
    string? GrantedItemId,
    string? GrantedItemName,
    long GrantedReserveSilver,
    string? ErrorReason = null);
