/*
 * Defines the six volume keys and two helpers for volume text. Each helper accepts an English key
 * or a Chinese volume name. TitleZh turns it into a display title, and Normalize turns it into a
 * canonical key. The file also holds the entry DTO, the catalog request and the unlock
 * notification payload. The helpers disagree on unknown input: TitleZh returns 未归卷, while
 * Normalize returns the mortal key.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>影迹图六卷（权威与客户端对齐）。</summary>
public static class YingShenTuVolumes
{
    /// <summary>红尘卷（人间街巷与市井）。</summary>
    public const string Mortal = "mortal";

    /// <summary>同行卷（与你同路之人）。</summary>
    public const string Companion = "companion";

    /// <summary>宗门卷（剑法、戒律、坊市）。</summary>
    public const string Sect = "sect";

    /// <summary>世事卷（与人世交易、种药、谣传）。</summary>
    public const string World = "world";

    /// <summary>百妖卷（泾阴之下、残篇、讨伐）。</summary>
    public const string Demon = "demon";

    /// <summary>趣闻卷（寻路、烹饪统计、杂感）。</summary>
    public const string Anecdote = "anecdote";

    /// <summary>
    /// Lists the six keys in declaration order, which is the same set that both switch helpers
    /// recognize.
    /// </summary>
    public static readonly string[] All =
    [
        Mortal, Companion, Sect, World, Demon, Anecdote
    ];

    /// <summary>卷标题（展示用）。</summary>
    public static string TitleZh(string? volume)
    {
        // Trims and lowercases with the invariant culture, so " Sect " or "SECT" still match.
        // Lowercasing leaves Chinese names unchanged, and null stays null and falls to the default
        // arm.
        var v = volume?.Trim().ToLowerInvariant();
        // Example: "宗门卷" and "sect" both yield "宗门", while "foo" or null yields "未归卷".
        return v switch
        {
            Mortal or "红尘" or "红尘卷" => "红尘",
            Companion or "同行" or "同行卷" => "同行",
            Sect or "宗门" or "宗门卷" => "宗门",
            World or "世事" or "世事卷" => "世事",
            Demon or "百妖" or "百妖卷" => "百妖",
            Anecdote or "趣闻" or "趣闻卷" => "趣闻",
            _ => "未归卷"
        };
    }

    /// <summary>
    /// Maps any volume text to one of the six keys in All. It falls back to the mortal key, so the
    /// result is never outside that set.
    /// </summary>
    public static string Normalize(string? volume)
    {
        var v = volume?.Trim().ToLowerInvariant();
        // Example: " Demon " and "百妖卷" both become "demon", and null becomes "mortal".
        return v switch
        {
            Mortal or "红尘" or "红尘卷" => Mortal,
            Companion or "同行" or "同行卷" => Companion,
            Sect or "宗门" or "宗门卷" => Sect,
            World or "世事" or "世事卷" => World,
            Demon or "百妖" or "百妖卷" => Demon,
            Anecdote or "趣闻" or "趣闻卷" => Anecdote,
            _ => Mortal
        };
    }
}

/// <summary>影迹图条目（边端八页与唤灵册）。</summary>
public sealed class YingShenTuEntryDto
{
    [JsonPropertyName("entry_id")]
    public string EntryId { get; set; } = string.Empty;

    /// <summary>
    /// Defaults to the sect key, matching the default 宗门 title below. Setting one of the two
    /// without the other can leave them out of step.
    /// </summary>
    [JsonPropertyName("volume")]
    public string Volume { get; set; } = YingShenTuVolumes.Sect;

    [JsonPropertyName("volume_title_zh")]
    public string VolumeTitleZh { get; set; } = "宗门";

    [JsonPropertyName("title")]
    public string Title { get; set; } = string.Empty;

    [JsonPropertyName("subtitle")]
    public string Subtitle { get; set; } = string.Empty;

    [JsonPropertyName("portrait_model")]
    public string? PortraitModel { get; set; }

    [JsonPropertyName("jing_an_resident")]
    public bool JingAnResident { get; set; }

    [JsonPropertyName("unlock_stage")]
    public int UnlockStage { get; set; }

    [JsonPropertyName("is_triggered")]
    public bool IsTriggered { get; set; }

    /// <summary>云盏阳笔是否展开（解锁为真）。</summary>
    [JsonPropertyName("yang_unlocked")]
    public bool YangUnlocked { get; set; }

    [JsonPropertyName("unlocked")]
    public bool Unlocked { get; set; }

    /// <summary>太医署阴批是否已解锁。</summary>
    [JsonPropertyName("yin_annotation_unlocked")]
    public bool YinAnnotationUnlocked { get; set; }

    [JsonPropertyName("meridian_stream_badge")]
    public string MeridianStreamBadge { get; set; } = string.Empty;

    [JsonPropertyName("yang_official_text")]
    public string YangOfficialText { get; set; } = string.Empty;

    [JsonPropertyName("yin_annotation_text")]
    public string YinAnnotationText { get; set; } = string.Empty;

    [JsonPropertyName("unlock_hint")]
    public string UnlockHint { get; set; } = string.Empty;

    [JsonPropertyName("chapter_hint_zh")]
    public string ChapterHintZh { get; set; } = string.Empty;

    [JsonPropertyName("sort_order")]
    public int SortOrder { get; set; }

    /// <summary>模型预览（<c>REQUEST_ASSET</c> 拉清单后解析）。</summary>
    [JsonPropertyName("model_view")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public ModelEntityViewDto? ModelView { get; set; }
}

/// <summary>影迹图查询（可选卷与强制预览）。</summary>
public sealed class YingShenTuCatalogRequestDto
{
    /// <summary>
    /// Nullable, so a request may omit the volume entirely.
    /// </summary>
    [JsonPropertyName("volume")]
    public string? Volume { get; set; }

    /// <summary>新号全卷预览（测试）。</summary>
    [JsonPropertyName("force_admin_preview_all")]
    public bool ForceAdminPreviewAll { get; set; }
}

/// <summary>影迹图解锁通知载荷（W-07b）：写 NPC 好感三档、东林池等后，按契约附带，供边端 Toast 与 ENTRIES_QUERY 刷新。</summary>
public sealed class YingShenTuUnlockNotifyDto
{
    /// <summary>
    /// Starts as an empty entry, so a notification serializes with an entry object unless a caller
    /// assigns null.
    /// </summary>
    [JsonPropertyName("entry")]
    public YingShenTuEntryDto Entry { get; set; } = new();

    /// <summary>
    /// Together with the annotation flag below, this lets one notification report a fresh unlock, a
    /// newly unlocked annotation, or both.
    /// </summary>
    [JsonPropertyName("is_new_unlock")]
    public bool IsNewUnlock { get; set; }

    [JsonPropertyName("is_yin_annotation_new")]
    public bool IsYinAnnotationNew { get; set; }

    [JsonPropertyName("toast_text")]
    public string ToastText { get; set; } = string.Empty;

    /// <summary>
    /// Left out of outgoing JSON when null, like ModelView on the entry, so a missing key means no
    /// bindings were attached.
    /// </summary>
    [JsonPropertyName("model_bindings")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public List<ModelBindingDto>? ModelBindings { get; set; }
}
