/*
 * Turns gameplay blueprint JSON into mutable models: the root blueprint, its entry NPC reference,
 * its knob definitions, its F2 presets and its stages. Write-only alias properties take alternate
 * JSON keys and copy them into a canonical property, so each value is read from a single place. At
 * each level, JsonExtensionData keeps keys the model does not map, and ValidateUnknownFields
 * flattens them into dotted paths. A knob definition turns its type string into a KnobValueType,
 * converts its JSON default into a CLR value, and projects both into a KnobDescriptor.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.GameplayProcess;

/// <summary>
/// 玩法蓝图 JSON 反序列化模型
/// </summary>
public sealed class GameplayBlueprint
{
    [JsonPropertyName("gameplay_id")]
    public string GameplayId { get; set; } = string.Empty;

    [JsonPropertyName("title")]
    public string Title { get; set; } = string.Empty;

    /// <summary>
    /// Fills Title only while Title is still blank, so a non-blank "title" wins whatever the key
    /// order. If "title_zh" comes first, a later "title" simply overwrites it.
    /// </summary>
    [JsonPropertyName("title_zh")]
    public string? TitleZhAlias
    {
        // Reading any alias always yields null; the value lives only in the canonical property it
        // was copied into.
        get => null;
        set
        {
            if (!string.IsNullOrWhiteSpace(value) && string.IsNullOrWhiteSpace(Title))
            {
                Title = value;
            }
        }
    }

    /// <summary>
    /// These defaults apply only when the JSON omits the key.
    /// </summary>
    [JsonPropertyName("category")]
    public string Category { get; set; } = "daily";

    [JsonPropertyName("category_label_zh")]
    public string? CategoryLabelZh { get; set; }

    [JsonPropertyName("economy_layer")]
    public string EconomyLayer { get; set; } = "LayerA_DailyMint";

    [JsonPropertyName("version")]
    public string Version { get; set; } = "v1.0.0";

    [JsonPropertyName("description")]
    public string? Description { get; set; }

    [JsonPropertyName("activity_instance_id")]
    public string ActivityInstanceId { get; set; } = string.Empty;

    [JsonPropertyName("entry_npc")]
    public GameplayEntryNpcRef EntryNpc { get; set; } = new();

    /// <summary>
    /// The collections start empty, so an omitted array still gives ValidateUnknownFields an empty
    /// list to loop over.
    /// </summary>
    [JsonPropertyName("knobs")]
    public List<GameplayKnobDef> Knobs { get; set; } = [];

    [JsonPropertyName("f2_presets")]
    public List<GameplayF2PresetDef> F2Presets { get; set; } = [];

    [JsonPropertyName("stages")]
    public List<GameplayStageDef> Stages { get; set; } = [];

    /// <summary>未知字段保留（前向兼容）</summary>
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? UnknownFields { get; set; }

    /// <summary>
    /// 未知字段审计（列出各层级的未知键）
    /// </summary>
    public IReadOnlyList<string> ValidateUnknownFields()
    {
        var unknown = new List<string>();
        // UnknownFields stays null when the JSON had no unmapped keys, hence the null check before
        // enumerating.
        if (UnknownFields != null && UnknownFields.Count > 0)
        {
            foreach (var key in UnknownFields.Keys)
            {
                unknown.Add($"blueprint.{key}");
            }
        }
        // The null-conditional guards against an "entry_npc": null in the JSON, which replaces the
        // default instance.
        if (EntryNpc?.UnknownFields is { Count: > 0 } npcUnknown)
        {
            foreach (var key in npcUnknown.Keys)
            {
                unknown.Add($"entry_npc.{key}");
            }
        }
        // The index goes into each path, so the second knob's stray key "foo" is reported as
        // "knobs[1].foo".
        for (var i = 0; i < Knobs.Count; i++)
        {
            if (Knobs[i].UnknownFields is { Count: > 0 } kUnknown)
            {
                foreach (var key in kUnknown.Keys)
                {
                    unknown.Add($"knobs[{i}].{key}");
                }
            }
        }
        for (var i = 0; i < F2Presets.Count; i++)
        {
            if (F2Presets[i].UnknownFields is { Count: > 0 } pUnknown)
            {
                foreach (var key in pUnknown.Keys)
                {
                    unknown.Add($"f2_presets[{i}].{key}");
                }
            }
        }
        for (var i = 0; i < Stages.Count; i++)
        {
            if (Stages[i].UnknownFields is { Count: > 0 } sUnknown)
            {
                foreach (var key in sUnknown.Keys)
                {
                    unknown.Add($"stages[{i}].{key}");
                }
            }
        }
        return unknown;
    }
}

/// <summary>
/// Scene and NPC reference for the activity's entry point. Unlike the blueprint title, its name
/// aliases overwrite unconditionally.
/// </summary>
public sealed class GameplayEntryNpcRef
{
    [JsonPropertyName("scene_id")]
    public int SceneId { get; set; }

    [JsonPropertyName("scene_name")]
    public string? SceneName { get; set; }

    [JsonPropertyName("scene_name_zh")]
    public string? SceneNameZhAlias
    {
        get => null;
        set
        {
            // Any non-blank value replaces SceneName. If both keys are present, whichever comes
            // later in the JSON wins.
            if (!string.IsNullOrWhiteSpace(value))
            {
                SceneName = value;
            }
        }
    }

    [JsonPropertyName("npc_id")]
    public int NpcId { get; set; }

    [JsonPropertyName("npc_name")]
    public string? NpcName { get; set; }

    [JsonPropertyName("npc_name_zh")]
    public string? NpcNameZhAlias
    {
        get => null;
        set
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                NpcName = value;
            }
        }
    }

    /// <summary>
    /// These coordinates apply only when the JSON omits "x" or "y".
    /// </summary>
    [JsonPropertyName("x")]
    public int X { get; set; } = 47;

    [JsonPropertyName("y")]
    public int Y { get; set; } = 61;

    /// <summary>
    /// Nullable, so a missing teleport coordinate can be told apart from zero.
    /// </summary>
    [JsonPropertyName("teleport_x")]
    public int? TeleportX { get; set; }

    [JsonPropertyName("teleport_y")]
    public int? TeleportY { get; set; }

    [JsonPropertyName("menu_text")]
    public string MenuText { get; set; } = string.Empty;

    /// <summary>未知字段保留（前向兼容）</summary>
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? UnknownFields { get; set; }
}

/// <summary>
/// Definition of one tunable knob. It maps several legacy key spellings onto one set of properties
/// and converts its untyped JSON default on demand.
/// </summary>
public sealed class GameplayKnobDef
{
    /// <summary>旋钮键</summary>
    [JsonPropertyName("key")]
    public string Key { get; set; } = string.Empty;

    [JsonPropertyName("label")]
    public string Label { get; set; } = string.Empty;

    [JsonPropertyName("label_zh")]
    public string? LabelZhAlias
    {
        get => null;
        set
        {
            // Only blank labels are filled, so a non-blank "label" always takes precedence.
            if (!string.IsNullOrWhiteSpace(value) && string.IsNullOrWhiteSpace(Label))
            {
                Label = value;
            }
        }
    }

    /// <summary>数据类型短键（兼容 value_type），解析为 KnobValueType 枚举</summary>
    [JsonPropertyName("type")]
    public string Type { get; set; } = "float";

    [JsonPropertyName("description")]
    public string? Description { get; set; }

    [JsonPropertyName("description_zh")]
    public string? DescriptionZhAlias
    {
        get => null;
        set
        {
            if (!string.IsNullOrWhiteSpace(value) && string.IsNullOrWhiteSpace(Description))
            {
                Description = value;
            }
        }
    }

    [JsonPropertyName("value_type")]
    public string? ValueTypeAlias
    {
        get => null;
        set
        {
            // A non-blank "value_type" replaces Type outright, so it can overwrite an explicit
            // "type" that came earlier.
            if (!string.IsNullOrWhiteSpace(value))
            {
                Type = value;
            }
        }
    }

    /// <summary>
    /// A JsonElement that was never assigned has ValueKind Undefined. WhenWritingDefault drops it
    /// on serialization, and GetClrDefaultValue treats it as missing.
    /// </summary>
    [JsonPropertyName("default")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public JsonElement DefaultElement { get; set; }

    [JsonPropertyName("default_value")]
    public JsonElement? DefaultValueAlias
    {
        get => null;
        set
        {
            // Only a present, defined element replaces DefaultElement, so an empty alias never
            // erases a "default" that was already read.
            if (value.HasValue && value.Value.ValueKind != JsonValueKind.Undefined)
            {
                DefaultElement = value.Value;
            }
        }
    }

    [JsonPropertyName("min")]
    public double? Min { get; set; }

    [JsonPropertyName("max")]
    public double? Max { get; set; }

    [JsonPropertyName("locked")]
    public bool Locked { get; set; }

    [JsonPropertyName("iron_law_locked")]
    public bool? IronLawLockedAlias
    {
        get => null;
        set
        {
            // Any present value wins, including false. An "iron_law_locked": false read after
            // "locked": true unlocks the knob.
            if (value.HasValue)
            {
                Locked = value.Value;
            }
        }
    }

    [JsonPropertyName("group")]
    public string? GroupTitleZh { get; set; }

    [JsonPropertyName("group_title_zh")]
    public string? GroupTitleZhAlias
    {
        get => null;
        set
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                GroupTitleZh = value;
            }
        }
    }

    [JsonPropertyName("unit")]
    public string? UnitZh { get; set; }

    [JsonPropertyName("unit_zh")]
    public string? UnitZhAlias
    {
        get => null;
        set
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                UnitZh = value;
            }
        }
    }

    [JsonPropertyName("locked_reason")]
    public string? LockedReasonZh { get; set; }

    [JsonPropertyName("locked_reason_zh")]
    public string? LockedReasonZhAlias
    {
        get => null;
        set
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                LockedReasonZh = value;
            }
        }
    }

    /// <summary>未知字段保留（前向兼容）</summary>
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? UnknownFields { get; set; }

    /// <summary>解析旋钮数据类型</summary>
    public KnobValueType ResolveKnobValueType()
    {
        // Type can be null if the JSON set "type": null. Trimming and lowercasing let " Integer "
        // resolve to Int. Any unrecognised spelling falls back to Float rather than failing.
        var normalized = (Type ?? "float").Trim().ToLowerInvariant();
        return normalized switch
        {
            "int" or "integer" => KnobValueType.Int,
            "float" or "double" or "number" => KnobValueType.Float,
            "percent" or "pct" or "percentage" => KnobValueType.Percent,
            "bool" or "boolean" => KnobValueType.Boolean,
            "string" or "text" => KnobValueType.String,
            "weight_table" or "weighttable" or "weights" => KnobValueType.WeightTable,
            "encounter_ref" or "encounterref" => KnobValueType.EncounterRef,
            "reward_table_ref" or "rewardtableref" => KnobValueType.RewardTableRef,
            _ => KnobValueType.Float
        };
    }

    /// <summary>获取 CLR 默认值</summary>
    public object GetClrDefaultValue()
    {
        var vt = ResolveKnobValueType();
        // A missing or null default yields a per-type zero: 0, 0.0 or false. The table, reference
        // and string types get an empty string.
        if (DefaultElement.ValueKind == JsonValueKind.Undefined || DefaultElement.ValueKind == JsonValueKind.Null)
        {
            return vt switch
            {
                KnobValueType.Int => 0,
                KnobValueType.Float or KnobValueType.Percent => 0.0,
                KnobValueType.Boolean => false,
                _ => string.Empty
            };
        }
        return ConvertJsonElementToClr(DefaultElement, vt);
    }

    /// <summary>
    /// Converts by the element's JSON kind first and uses the knob type only to refine numbers and
    /// strings. A JSON boolean is therefore returned as bool even for an Int knob.
    /// </summary>
    public static object ConvertJsonElementToClr(JsonElement el, KnobValueType vt)
    {
        switch (el.ValueKind)
        {
            case JsonValueKind.True:
                return true;
            case JsonValueKind.False:
                return false;
            case JsonValueKind.Number:
                // An integral number for an Int knob is returned as int. Otherwise the value comes
                // back as a double.
                if (vt == KnobValueType.Int && el.TryGetInt32(out var intVal))
                {
                    return intVal;
                }
                if (el.TryGetDouble(out var dblVal))
                {
                    // Non-integral values for Int knobs are rounded with Math.Round's default
                    // banker's rounding, so 2.5 gives 2 and 3.5 gives 4.
                    return vt == KnobValueType.Int ? (object)(int)Math.Round(dblVal) : dblVal;
                }
                return 0;
            case JsonValueKind.String:
                var str = el.GetString() ?? string.Empty;
                // NumberStyles.Any with the invariant culture accepts forms such as "1,000", which
                // gives 1000 for an Int knob.
                if (vt == KnobValueType.Int && int.TryParse(str, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var sInt))
                {
                    return sInt;
                }
                if ((vt == KnobValueType.Float || vt == KnobValueType.Percent) && double.TryParse(str, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var sDbl))
                {
                    return sDbl;
                }
                // bool.TryParse ignores case, so "TRUE" and "false" both parse. A string that
                // fails every parse is returned unchanged.
                if (vt == KnobValueType.Boolean && bool.TryParse(str, out var sBool))
                {
                    return sBool;
                }
                return str;
            default:
                // Objects, arrays and null come back as their raw JSON text. A weight-table
                // object, for example, is returned as its serialized form.
                return el.GetRawText();
        }
    }

    /// <summary>
    /// 投影为只读旋钮描述符
    /// </summary>
    public KnobDescriptor ToKnobDescriptor(object? activeValueOverride = null)
    {
        // The caller's override takes precedence over the stored default. A null override falls
        // back to GetClrDefaultValue.
        var vt = ResolveKnobValueType();
        var currentVal = activeValueOverride ?? GetClrDefaultValue();
        var defaultDesc = string.IsNullOrWhiteSpace(Description)
            ? $"调节【{Label}】参数（实时联动白盒阶段卡与三档日产耗预览）"
            : Description;
        // The "%" fallback applies only when UnitZh is null. An empty-string unit is kept as it
        // is.
        var unit = UnitZh ?? (vt == KnobValueType.Percent ? "%" : null);
        var locked = Locked;
        // An unlocked knob passes LockedReasonZh through, even if null. A locked knob with a blank
        // reason gets the fixed explanatory text instead.
        var lockedReason = !locked || !string.IsNullOrWhiteSpace(LockedReasonZh)
            ? LockedReasonZh
            : "经济/安全铁律锁死项，禁止关闭或篡改";

        return new KnobDescriptor(
            Key: Key,
            LabelZh: string.IsNullOrWhiteSpace(Label) ? Key : Label,
            DescriptionZh: defaultDesc,
            ValueType: vt,
            DefaultValue: currentVal,
            Min: Min,
            Max: Max,
            IronLawLocked: locked,
            GroupTitleZh: string.IsNullOrWhiteSpace(GroupTitleZh) ? "玩法核心旋钮" : GroupTitleZh,
            UnitZh: unit,
            LockedReasonZh: lockedReason
        );
    }
}
