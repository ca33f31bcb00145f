using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Data;

/// <summary>
/// `携带技能[]` 元素 typed record · 经**自定义 converter** 兼容字符串与对象两种形态。
///
/// JSON 形态:
/// - `"捕获率二倍"` → <see cref="Skill"/>="捕获率二倍", <see cref="MustHave"/>=false
/// - `{"技能":"飞天","必带":true}` → <see cref="Skill"/>="飞天", <see cref="MustHave"/>=true
/// - `{"技能":"极度虚弱"}` → <see cref="Skill"/>="极度虚弱", <see cref="MustHave"/>=false
///
/// `必带` 仅在 JSON bool token `true` 时为 true · 其余 token 全归 false。
/// </summary>
[JsonConverter(typeof(CarrySkillConverter))]
public sealed record CarrySkill
{
    [JsonPropertyName("技能")]
    public required string Skill { get; init; }

    [JsonPropertyName("必带")]
    public required bool MustHave { get; init; }
}

/// <summary><see cref="CarrySkill"/> 的 JSON 转换器 · 读取兼容字符串与对象两种形态。</summary>
public sealed class CarrySkillConverter : JsonConverter<CarrySkill>
{
    /// <inheritdoc/>
    public override CarrySkill Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // A bare string token is the short form: the whole string is the skill name and it is
        // never must-have.
        if (reader.TokenType == JsonTokenType.String)
        {
            return new CarrySkill { Skill = reader.GetString() ?? string.Empty, MustHave = false };
        }

        if (reader.TokenType == JsonTokenType.StartObject)
        {
            var skill = string.Empty;
            var must = false;
            // Reads tokens until the matching EndObject; unknown properties are skipped whole, so
            // nested values cannot desync the loop.
            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.EndObject) break;
                if (reader.TokenType != JsonTokenType.PropertyName) continue;
                var key = reader.GetString() ?? string.Empty;
                // Advances from the property name onto its value token before dispatching on the
                // key.
                reader.Read();
                if (key == "技能") skill = reader.GetString() ?? string.Empty;
                else if (key == "必带")
                {
                    // Only a JSON true literal counts; "true" as a string, 1 or null all give
                    // false.
                    must = reader.TokenType == JsonTokenType.True;
                }
                else reader.Skip();
            }
            return new CarrySkill { Skill = skill, MustHave = must };
        }

        // Numbers, arrays and null are rejected rather than mapped to an empty skill.
        throw new JsonException($"[CarrySkillConverter] 非预期 token: {reader.TokenType}");
    }

    /// <inheritdoc/>
    public override void Write(Utf8JsonWriter writer, CarrySkill value, JsonSerializerOptions options)
    {
        // Always writes the object form, even for entries read from the string form, so a round
        // trip changes the shape but not the meaning.
        writer.WriteStartObject();
        writer.WriteString("技能", value.Skill);
        writer.WriteBoolean("必带", value.MustHave);
        writer.WriteEndObject();
    }
}
