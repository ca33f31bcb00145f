/*
 * Records serialized to JSON describe a battle preview, each mapped to snake_case keys. A HitNode
 * holds one target's result, with a list of StatusResult entries, an optional HitRedirect and a
 * list of EffectNode items.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Script;

public sealed record StatusResult
{
    [JsonPropertyName("op")]
    public required string Op { get; init; }

    [JsonPropertyName("status_id")]
    public required string StatusId { get; init; }

    [JsonPropertyName("stacks")]
    public int Stacks { get; init; }

    [JsonPropertyName("rounds")]
    public int Rounds { get; init; }
}

public sealed record HitRedirect
{
    [JsonPropertyName("to")]
    public int To { get; init; }

    [JsonPropertyName("kind")]
    public required string Kind { get; init; }
}

/// <summary>
/// Most properties have public setters, so a node can be created with only its target and filled in
/// later. The lists are init-only but start empty, so callers add to them rather than replace them.
/// </summary>
public sealed record HitNode
{
    [JsonPropertyName("target")]
    public int Target { get; init; }

    /// <summary>
    /// Unset nodes serialize as "hit", and DamageKind and Death as "none".
    /// </summary>
    [JsonPropertyName("outcome")]
    public string Outcome { get; set; } = "hit";

    /// <summary>
    /// Left out of the JSON when null, while MpAfter and Redirect are written as explicit nulls.
    /// </summary>
    [JsonPropertyName("absorb_source")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? AbsorbSource { get; set; }

    [JsonPropertyName("damage_kind")]
    public string DamageKind { get; set; } = "none";

    [JsonPropertyName("amount")]
    public long Amount { get; set; }

    [JsonPropertyName("crit")]
    public bool Crit { get; set; }

    [JsonPropertyName("hp_after")]
    public int HpAfter { get; set; }

    [JsonPropertyName("mp_after")]
    public int? MpAfter { get; set; }

    [JsonPropertyName("shield_absorbed")]
    public long ShieldAbsorbed { get; set; }

    [JsonPropertyName("statuses")]
    public List<StatusResult> Statuses { get; init; } = new();

    [JsonPropertyName("death")]
    public string Death { get; set; } = "none";

    [JsonPropertyName("removal_reason")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? RemovalReason { get; set; }

    [JsonPropertyName("redirect")]
    public HitRedirect? Redirect { get; set; }

    [JsonPropertyName("effects")]
    public List<EffectNode> Effects { get; init; } = new();
}
