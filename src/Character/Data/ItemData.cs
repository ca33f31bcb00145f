/*
 * Describes one item record read from JSON with System.Text.Json. Most properties map to
 * snake_case or Chinese keys, and loosely typed values are kept as raw JsonElement for callers to
 * inspect. The helper methods walk the use_effects array and the use_restriction.对象 object, and
 * return an empty string whenever a shape or value kind does not match instead of throwing.
 * HexOrUIntConverter reads the three category fields from numbers, decimal strings or 0x-prefixed
 * hex strings, and writes them back as plain numbers. Name is skipped by the serializer and stays
 * null until whoever loads the record sets it.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Character.Data;

/// <summary>
/// 单条物品元数据。数值字段（grade/hp_recover/level_limit/price）在源 JSON 里经常是
/// 空字符串或数值混用，用 JsonElement 捕获任意原始值，客户端自己判空/解析。
/// </summary>
public struct ItemData
{
    [JsonPropertyName("id")] public int Id { get; set; }
    // 物品原始名（不带策划前缀），JSON 不含此字段，由加载方带入
    [JsonIgnore] public string Name { get; set; }
    // 显示名（带策划前缀，如"常规-金创药"），非空时前端优先展示
    [JsonPropertyName("display_name")] public string DisplayName { get; set; }
    // 面向玩家展示的物品名：DisplayName 优先，没有则回退到原始名
    [JsonIgnore] public string ShownName => string.IsNullOrEmpty(DisplayName) ? Name : DisplayName;
    [JsonPropertyName("desc")] public string Desc { get; set; }
    // category/subCategory/subSubCategory：uint 序列化为十进制数字；反序列化兼容两种：
    // 纯数字、或十六进制字符串（如 "0x20604"）。
    [JsonPropertyName("category"), JsonConverter(typeof(HexOrUIntConverter))] public uint Category { get; set; }
    [JsonPropertyName("sub_category"), JsonConverter(typeof(HexOrUIntConverter))] public uint SubCategory { get; set; }
    [JsonPropertyName("sub_sub_category"), JsonConverter(typeof(HexOrUIntConverter))] public uint SubSubCategory { get; set; }
    // JSON 里 equip_slot 是中文字符串（如"幻化"）
    [JsonPropertyName("equip_slot")] public string EquipSlot { get; set; }
    [JsonPropertyName("effect")] public string Effect { get; set; }
    [JsonPropertyName("镶嵌部位_召唤兽")] public string InlaySlotPet { get; set; }
    // icon_wdf + icon_hash1/2：图标所在 wdf 文件及其哈希
    [JsonPropertyName("icon_wdf")] public string IconWdf { get; set; }
    /// <summary>
    /// Both hash fields keep whatever JSON value appears. If the key is absent, the value stays
    /// default with ValueKind Undefined, so callers should check the kind before reading.
    /// </summary>
    [JsonPropertyName("icon_hash1")] public JsonElement IconHash1 { get; set; }
    [JsonPropertyName("icon_hash2")] public JsonElement IconHash2 { get; set; }
    [JsonPropertyName("icon_ref_id")] public int IconRefId { get; set; }
    [JsonPropertyName("stackable")] public bool Stackable { get; set; }
    [JsonPropertyName("stack_limit")] public int StackLimit { get; set; }
    // grade是物品的使用限制（等级）：源JSON 里是数字或数字字符串，原样保留。
    [JsonPropertyName("grade")] public JsonElement Grade { get; set; }
    [JsonPropertyName("hp_recover")] public JsonElement HpRecover { get; set; }
    [JsonPropertyName("mp_recover")] public JsonElement MpRecover { get; set; }
    [JsonPropertyName("level_limit")] public JsonElement LevelLimit { get; set; }
    [JsonPropertyName("price")] public JsonElement Price { get; set; }
    [JsonPropertyName("desc2")] public string Desc2 { get; set; }
    [JsonPropertyName("color")] public string Color { get; set; }
    [JsonPropertyName("attrs")] public JsonElement Attrs { get; set; }
    [JsonPropertyName("tags")] public string[] Tags { get; set; }
    [JsonPropertyName("in_encyclopedia")] public bool InEncyclopedia { get; set; }
    [JsonPropertyName("hurt_recover")] public JsonElement HurtRecover { get; set; }
    // -- 物品详解字段（详细信息标签相关）--
    [JsonPropertyName("hp_formula")] public string HpFormula { get; set; }
    [JsonPropertyName("mp_formula")] public string MpFormula { get; set; }
    [JsonPropertyName("hurt_formula")] public string HurtFormula { get; set; }
    [JsonPropertyName("pet_life_formula")] public string PetLifeFormula { get; set; }
    [JsonPropertyName("pet_life_poison")] public int PetLifePoison { get; set; }
    [JsonPropertyName("rage_formula")] public string RageFormula { get; set; }
    [JsonPropertyName("use_restriction")] public JsonElement UseRestriction { get; set; }
    [JsonPropertyName("use_effects")] public JsonElement UseEffects { get; set; }
    [JsonPropertyName("is_quest_item")] public bool IsQuestItem { get; set; }
    [JsonPropertyName("bound_quest_id")] public string BoundQuestId { get; set; }

    // 取 use_effects 中第一个带字符串「类型」的条目的类型，无则空串
    public string FirstUseEffectType()
    {
        // A missing use_effects leaves a default element whose kind is Undefined, so this check
        // also guards EnumerateArray, which throws on anything but an array. For example, [{"类型":
        // 3}, {"类型": "A"}] returns "A" because the first entry's value is a number and is skipped.
        if (UseEffects.ValueKind == JsonValueKind.Array)
            foreach (var e in UseEffects.EnumerateArray())
                if (e.ValueKind == JsonValueKind.Object && e.TryGetProperty("类型", out var t) && t.ValueKind == JsonValueKind.String)
                    return t.GetString() ?? "";
        return "";
    }
    // 取 use_effects 中第一个带字符串「参数[key]」的条目的该参数，无则空串
    public string FirstUseEffectArg(string key)
    {
        // The first entry is used whose 参数 is an object holding key as a string. Entries lacking
        // 参数, or with a non-object 参数, or with a non-string value are skipped.
        if (UseEffects.ValueKind == JsonValueKind.Array)
            foreach (var e in UseEffects.EnumerateArray())
                if (e.ValueKind == JsonValueKind.Object && e.TryGetProperty("参数", out var p)
                    && p.ValueKind == JsonValueKind.Object && p.TryGetProperty(key, out var v)
                    && v.ValueKind == JsonValueKind.String)
                    return v.GetString() ?? "";
        return "";
    }
    // use_restriction.对象.类型/性别（字符串，无则空串）
    public string UseTargetType() => UseTargetObjStr("类型");
    public string UseTargetGender() => UseTargetObjStr("性别");
    // use_restriction.对象.造型（识别码列表，如 npc.g1_b）：拼成 / 分隔直接显示
    public string UseTargetModels()
    {
        // Non-string array items are dropped, so ["a", 1, "b"] becomes "a/b" and an empty array
        // gives "".
        if (TryUseTargetObj(out var obj) && obj.TryGetProperty("造型", out var m) && m.ValueKind == JsonValueKind.Array)
        {
            var parts = new System.Collections.Generic.List<string>();
            foreach (var v in m.EnumerateArray()) if (v.ValueKind == JsonValueKind.String) parts.Add(v.GetString());
            return string.Join("/", parts);
        }
        return "";
    }
    /// <summary>
    /// Returns true only when use_restriction is an object whose 对象 property is also an object. On
    /// false, obj is left default.
    /// </summary>
    bool TryUseTargetObj(out JsonElement obj)
    {
        obj = default;
        if (UseRestriction.ValueKind == JsonValueKind.Object
            && UseRestriction.TryGetProperty("对象", out var o) && o.ValueKind == JsonValueKind.Object)
        {
            obj = o;
            return true;
        }
        return false;
    }
    string UseTargetObjStr(string field) =>
        TryUseTargetObj(out var obj) && obj.TryGetProperty(field, out var v) && v.ValueKind == JsonValueKind.String
            ? v.GetString() ?? "" : "";
}

/// <summary>
/// JSON 数字、十进制字符串或十六进制字符串（"0x" 前缀）映射为 uint——分类字段在不同
/// JSON 源中编码不一致，统一收口这里，省得每处反序列化都判一次。
/// </summary>
public class HexOrUIntConverter : JsonConverter<uint>
{
    /// <summary>
    /// A null token maps to 0. Any token other than null, string or number falls through to
    /// TryGetUInt32, which throws for non-number tokens.
    /// </summary>
    public override uint Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType == JsonTokenType.Null) return 0;

        if (reader.TokenType == JsonTokenType.String)
        {
            var s = reader.GetString() ?? "0";
            // With base 16, Convert accepts the 0x prefix, so "0x20604" gives 132612. Invalid hex
            // digits make Convert throw rather than return 0.
            if (s.StartsWith("0x", StringComparison.OrdinalIgnoreCase) || s.StartsWith("0X", StringComparison.OrdinalIgnoreCase))
                return Convert.ToUInt32(s, 16);
            // Decimal strings that fail to parse, such as "" or "-1", give 0.
            return uint.TryParse(s, out var v) ? v : 0u;
        }

        // Negative or too-large integers fail TryGetUInt32 and are truncated by the cast, so -1
        // becomes 4294967295. Fractional numbers fail both calls and give 0.
        if (reader.TryGetUInt32(out var num)) return num;
        if (reader.TryGetInt64(out var n64)) return (uint)n64;
        return 0;
    }

    /// <summary>
    /// Values are always written as decimal numbers, even when they were read from hex strings.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, uint value, JsonSerializerOptions options)
        => writer.WriteNumberValue(value);
}
