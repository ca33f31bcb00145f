/*
 * Plain data-transfer types for game requests and responses: marketplace listing, retrieval, fee
 * preview and sell catalog; message listing and likes; map monster sync; and wild-monster
 * encounter and refresh. Most marketplace and message types pin each JSON key with
 * JsonPropertyName, while the map and encounter types leave names to the serializer options in
 * use. PreserveKeyDictionaryConverter reads and writes string-keyed dictionaries, keeping each key
 * exactly as written and passing every value back through the same JsonSerializerOptions.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game
{
    /// <summary>
    /// Request body for listing a pet on the marketplace.
    /// </summary>
    public class MarketListPetRequestDto
    {
        /// <summary>
        /// The explicit snake_case key holds no matter which naming policy the options set.
        /// </summary>
        [JsonPropertyName("character_id")]
        public long CharacterId { get; set; }

        [JsonPropertyName("pet_id")]
        public long PetId { get; set; }

        /// <summary>寄售币种。</summary>
        [JsonPropertyName("coin")]
        public int Coin { get; set; }

        /// <summary>
        /// Price is a long paired with the Coin currency code; this type applies no range rules.
        /// </summary>
        [JsonPropertyName("price")]
        public long Price { get; set; }
    }

    /// <summary>
    /// Request body for retrieving a marketplace listing.
    /// </summary>
    public class MarketRetrieveRequestDto
    {
        [JsonPropertyName("character_id")]
        public long CharacterId { get; set; }

        /// <summary>
        /// ListingId names the listing to act on for this CharacterId.
        /// </summary>
        [JsonPropertyName("listing_id")]
        public long ListingId { get; set; }
    }

    /// <summary>Request body for closing marketplace page.</summary>
    public class MarketClosedRequestDto
    {
    }

    /// <summary>Response for closing marketplace page.</summary>
    public class MarketClosedResponseDto
    {
        /// <summary>
        /// Defaults to true, so a fresh instance, or JSON that lacks the "success" key, reports
        /// success.
        /// </summary>
        [JsonPropertyName("success")]
        public bool Success { get; set; } = true;
    }

    /// <summary>S2C 推送：市场挂单变化。</summary>
    public class MarketUpdatePushDto
    {
        /// <summary>Listing category value.</summary>
        [JsonPropertyName("category")]
        public int Category { get; set; }
    }

    /// <summary>请求寄售上架手续费预览。</summary>
    public sealed class MarketFeePreviewRequestDto
    {
        [JsonPropertyName("coin")]
        public int Coin { get; set; }

        [JsonPropertyName("unit_price")]
        public long UnitPrice { get; set; }

        /// <summary>
        /// The sequence number is carried as a plain long; nothing in this type reads or checks it.
        /// </summary>
        [JsonPropertyName("request_seq")]
        public long RequestSeq { get; set; }

        /// <summary>
        /// Defaults to 1, so a request without "quantity" is priced as a single unit.
        /// </summary>
        [JsonPropertyName("quantity")]
        public int Quantity { get; set; } = 1;
    }

    /// <summary>请求寄售目录。</summary>
    public sealed class MarketSellCatalogRequestDto
    {
        [JsonPropertyName("character_id")]
        public long CharacterId { get; set; }
    }

    /// <summary>寄售目录响应。</summary>
    public sealed class MarketSellCatalogResponseDto
    {
        [JsonPropertyName("success")]
        public bool Success { get; set; }

        /// <summary>失败原因。</summary>
        [JsonPropertyName("reason")]
        public string Reason { get; set; }

        /// <summary>道具上架栏位上限。</summary>
        [JsonPropertyName("item_listing_cap")]
        public int ItemListingCap { get; set; }

        /// <summary>精灵上架栏位上限。</summary>
        [JsonPropertyName("pet_listing_cap")]
        public int PetListingCap { get; set; }

        /// <summary>
        /// Silver and xianyu each get a max price, a min price and a duration in days; nothing here
        /// checks that min does not exceed max.
        /// </summary>
        [JsonPropertyName("silver_max_price")]
        public long SilverMaxPrice { get; set; }

        [JsonPropertyName("silver_min_price")]
        public long SilverMinPrice { get; set; }

        [JsonPropertyName("silver_days")]
        public int SilverDurationDays { get; set; }

        [JsonPropertyName("xianyu_max_price")]
        public long XianyuMaxPrice { get; set; }

        [JsonPropertyName("xianyu_min_price")]
        public long XianyuMinPrice { get; set; }

        [JsonPropertyName("xianyu_days")]
        public int XianyuDurationDays { get; set; }

        /// <summary>
        /// The average is a double, but the MinPartyAvgLevel threshold below is an int.
        /// </summary>
        [JsonPropertyName("party_avg_level")]
        public double PartyAvgLevel { get; set; }

        [JsonPropertyName("level_gate_reason")]
        public string LevelGateReason { get; set; }

        /// <summary>
        /// Both rule lists start empty, so they are non-null when their keys are absent.
        /// </summary>
        [JsonPropertyName("slot_rules")]
        public List<MarketSellSlotRuleDto> SlotRules { get; set; } = new();

        [JsonPropertyName("pet_rules")]
        public List<MarketSellPetRuleDto> PetRules { get; set; } = new();

        /// <summary>队伍平均等级≥min_party_avg_level 才可寄售（默认 30）。</summary>
        [JsonPropertyName("can_list_by_level")]
        public bool CanListByLevel { get; set; } = true;

        [JsonPropertyName("min_party_avg_level")]
        public int MinPartyAvgLevel { get; set; } = 30;
    }

    /// <summary>
    /// Request body for listing messages.
    /// </summary>
    public class ListMessagesRequestDto
    {
        [JsonPropertyName("include_hidden")]
        public bool IncludeHidden { get; set; }

        /// <summary>
        /// Unless set, a request asks for category "all" sorted by "new".
        /// </summary>
        [JsonPropertyName("category")]
        public string Category { get; set; } = "all";

        [JsonPropertyName("sort")]
        public string Sort { get; set; } = "new";
    }

    /// <summary>
    /// Request body for liking a message.
    /// </summary>
    public class LikeMessageRequestDto
    {
        [JsonPropertyName("message_id")]
        public long MessageId { get; set; }
    }

    /// <summary>Server -> client map monster sync packet.</summary>
    public sealed class MapMonsterSyncDto
    {
        /// <summary>地图 ID。</summary>
        public int MapId { get; set; }
        /// <summary>Reset Visible, rebuild from this packet only.</summary>
        public bool Full { get; set; }
        /// <summary>模型引用目录。</summary>
        [JsonPropertyName("model_bindings")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public List<ModelBindingDto>? ModelBindings { get; set; }
        /// <summary>
        /// Spawned and Moved carry full entries, while Removed carries only long values; none of
        /// these has a JsonPropertyName.
        /// </summary>
        public List<MapMonsterDto> Spawned { get; set; } = new();
        public List<MapMonsterDto> Moved { get; set; } = new();
        public List<long> Removed { get; set; } = new();
    }

    /// <summary>米格里触碰野怪请求。</summary>
    public sealed class MingleiEncounterRequestDto
    {
        /// <summary>
        /// Without JsonPropertyName, these keys follow the serializer's naming policy.
        /// </summary>
        public int MapId { get; set; }
        public long MonsterId { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
    }

    /// <summary>
    /// 米格里触碰野怪响应。
    /// </summary>
    public sealed class MingleiEncounterResponseDto
    {
        public bool Success { get; set; }
        public string Reason { get; set; }
        /// <summary>
        /// The nested battle response sits alongside the lead monster's name and level.
        /// </summary>
        public StartPartyBattleResponseDto Battle { get; set; }
        public string LeadMonsterName { get; set; }
        public int LeadMonsterLevel { get; set; }
        /// <summary>遇敌 ID。</summary>
        public string EncounterId { get; set; }
        /// <summary>选定的遇敌阶梯。</summary>
        public int? ChosenTier { get; set; }
    }

    /// <summary>米格里刷新请求。</summary>
    public sealed class RefreshMingleiRequestDto
    {
        public int MapId { get; set; }
    }

    /// <summary>米格里刷新响应：count 用于 UI 播报。</summary>
    public sealed class RefreshMingleiResponseDto
    {
        /// <summary>
        /// Count is an int paired with Success and Reason.
        /// </summary>
        public bool Success { get; set; }
        public int Count { get; set; }
        public string Reason { get; set; }
    }

    /// <summary>
    /// 字符串键字典转换器：键名原样保留，值按强类型 <typeparamref name="TValue"/> 通过当前
    /// <see cref="JsonSerializerOptions"/> 逐项读写。
    /// </summary>
    public sealed class PreserveKeyDictionaryConverter<TValue> : System.Text.Json.Serialization.JsonConverter<Dictionary<string, TValue>?>
    {
        /// <summary>从 JSON 对象读取强类型字符串键字典（用 StringComparer.Ordinal 保持键名大小写原样）。</summary>
        public override Dictionary<string, TValue>? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // A JSON null token yields a null dictionary and not an empty one.
            if (reader.TokenType == JsonTokenType.Null)
                return null;
            if (reader.TokenType != JsonTokenType.StartObject)
                throw new System.Text.Json.JsonException("Expected StartObject for string-keyed dictionary.");

            // The ordinal comparer keeps "A" and "a" as separate keys, so {"A":1,"a":2} yields two
            // entries.
            var dict = new Dictionary<string, TValue>(StringComparer.Ordinal);
            // Each pass starts on a property name or on the closing brace.
            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.EndObject)
                    return dict;
                if (reader.TokenType != JsonTokenType.PropertyName)
                    throw new System.Text.Json.JsonException("Expected PropertyName in dictionary.");
                // A key that reads as null is stored under string.Empty.
                var key = reader.GetString() ?? string.Empty;
                // Moves the reader from the property name onto the first token of its value.
                reader.Read();
                // Deserialize consumes the whole value, nested objects included, and leaves the
                // reader on the value's last token, so the next Read lands on the next property or
                // the EndObject.
                var value = JsonSerializer.Deserialize<TValue>(ref reader, options);
                // The indexer overwrites duplicates, so {"k":1,"k":2} keeps k = 2. A null value is
                // stored without complaint.
                dict[key] = value!;
            }

            // The reader ran out before the closing brace.
            throw new System.Text.Json.JsonException("Unexpected end of JSON while reading dictionary.");
        }

        /// <summary>以原样键名写出强类型字典。</summary>
        public override void Write(Utf8JsonWriter writer, Dictionary<string, TValue>? value, JsonSerializerOptions options)
        {
            writer.WriteStartObject();
            foreach (var kv in value!)
            {
                // The key is written verbatim, with no key naming policy applied.
                writer.WritePropertyName(kv.Key);
                // Values go back through the same options, so converters and policies registered
                // there still apply to them.
                JsonSerializer.Serialize(writer, kv.Value, options);
            }
            writer.WriteEndObject();
        }
    }
}
