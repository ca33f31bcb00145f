/*
 * Carries one battle command as deserialized from client JSON: the kind of action, the skill or
 * item used, single or batch targets, and flags that adjust targeting and damage. Every property
 * has a snake_case wire name and a default. A payload that omits keys therefore still yields an
 * action with damage ratio 1.0, one target, slot 0 and every flag false. CustomPosition is the one
 * member with custom handling: a nested converter maps the tuple to and from a JSON object with
 * Item1 and Item2 keys.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Entities;

/// <summary>
/// Player/pet/summon battle action submitted from client.
/// </summary>
public class BattleAction
{
    [JsonPropertyName("type")]                public BattleActionType Type { get; set; }
    [JsonPropertyName("skill_id")]            public string SkillId { get; set; } = string.Empty;   // 技能 id
    [JsonPropertyName("target_instance_id")]  public string TargetInstanceId { get; set; } = string.Empty; // single target
    /// <summary>
    /// Holds the batch targets next to TargetInstanceId; nothing in this class keeps the two in
    /// step, so a payload may fill either, both or neither.
    /// </summary>
    [JsonPropertyName("target_ids")]          public List<string> TargetIds { get; set; } = new();   // 群体 batch
    [JsonPropertyName("item_id")]             public string ItemId { get; set; } = string.Empty;    // 道具 id
    [JsonPropertyName("is_extra_action")]     public bool IsExtraAction { get; set; } = false;
    [JsonPropertyName("damage_ratio")]        public float DamageRatio { get; set; } = 1.0f;        // 伤害系数
    [JsonPropertyName("friendly_fire")]       public bool FriendlyFire { get; set; } = false;       // 可对队友投放
    [JsonPropertyName("is_point_select")]     public bool IsPointSelect { get; set; } = false;
    [JsonPropertyName("target_count")]        public int TargetCount { get; set; } = 1;             // 目标数量
    [JsonPropertyName("system_forced")]       public bool SystemForced { get; set; } = false;       // 系统强制
    [JsonPropertyName("skip_target_side_gate")] public bool SkipTargetSideGate { get; set; } = false; // 跳过 target-side gate
    [JsonPropertyName("target_slot")]         public int TargetSlot { get; set; } = 0; // 主选目标 slot;0 = 未指定
    [JsonPropertyName("is_auto")]             public bool IsAuto { get; set; } = false;

    /// <summary>
    /// Custom position pair (First, Second) · null when unset.
    /// </summary>
    [JsonPropertyName("custom_position")]
    [JsonConverter(typeof(CustomPositionConverter))]
    public (int First, int Second)? CustomPosition { get; set; }

    /// <summary>
    /// Reads a JSON object such as {"Item1":3,"Item2":5} into (3, 5). Keys may come in any order,
    /// any other key is skipped, and a missing key leaves that half at 0.
    /// </summary>
    private sealed class CustomPositionConverter : JsonConverter<(int First, int Second)?>
    {
        public override (int First, int Second)? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // A JSON null yields an unset position; any other token that is not an object, such as
            // an array or a number, is rejected with JsonException.
            if (reader.TokenType == JsonTokenType.Null) return null;
            if (reader.TokenType != JsonTokenType.StartObject) throw new JsonException();
            int first = 0, second = 0;
            while (reader.Read() && reader.TokenType != JsonTokenType.EndObject)
            {
                // Each pass starts on a property name; the next Read moves onto its value, which
                // GetInt32 requires to be a number that fits in an int.
                string? name = reader.GetString();
                reader.Read();
                if (name == "Item1") first = reader.GetInt32();
                else if (name == "Item2") second = reader.GetInt32();
                else reader.Skip();
            }
            return (first, second);
        }

        public override void Write(Utf8JsonWriter writer, (int First, int Second)? value, JsonSerializerOptions options)
        {
            // An unset position is written as JSON null and a set one always as both keys, so
            // output read back through Read gives the same pair.
            if (value is null) { writer.WriteNullValue(); return; }
            writer.WriteStartObject();
            writer.WriteNumber("Item1", value.Value.First);
            writer.WriteNumber("Item2", value.Value.Second);
            writer.WriteEndObject();
        }
    }
}
