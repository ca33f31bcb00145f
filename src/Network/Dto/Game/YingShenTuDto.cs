/*
 * Defines the six YingShenTu volume keys, with helpers that map an English key or a Chinese name
 * to a display title or to a canonical key. It also defines the catalog request, entry and
 * unlock-notification DTOs. Both helpers trim and lowercase the input before matching, so English
 * keys match in any letter case. Entries default to the sect volume with its matching Chinese
 * title. Optional model data is left out of the serialized JSON when it is null.
 */
using System.Collections.Generic;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>影神图六卷顺序与归一（权威服与测视一致）。</summary>
public static class YingShenTuVolumes
{
    public const string Mortal = "mortal";
    public const string Companion = "companion";
    public const string Sect = "sect";
    public const string World = "world";
    public const string Demon = "demon";
    public const string Anecdote = "anecdote";

    /// <summary>
    /// All holds the same six keys that Normalize can return, in the order declared above.
    /// </summary>
    public static readonly string[] All = new[]
    {
        Mortal,
        Companion,
        Sect,
        World,
        Demon,
        Anecdote
    };

    /// <summary>
    /// Accepts the English key, the bare Chinese name, or the name with the 卷 suffix. For example,
    /// " Demon " becomes "demon" and yields 百妖, and 百妖卷 also yields 百妖. Null, empty or unknown
    /// input gives 未归卷.
    /// </summary>
    public static string TitleZh(string volume)
    {
        var v = volume?.Trim().ToLowerInvariant();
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
    /// Uses the same matching as TitleZh but returns the canonical English key, and it falls back
    /// to mortal instead of 未归卷. So "xyz" normalizes to mortal, while TitleZh("xyz") returns 未归卷.
    /// </summary>
    public static string Normalize(string? volume)
    {
        var v = volume?.Trim().ToLowerInvariant();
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

public sealed class YingShenTuCatalogRequestDto
{
    /// <summary>
    /// The attributes in this file are fully qualified because only System.Collections.Generic is
    /// imported.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("volume")]
    public string? Volume { get; set; }

    /// <summary>
    /// 仅平台方 QA「全解锁」或后台已调解锁进度，与
    /// <see cref="Lordemex.SharedLogic.Dialog.YingShenTuCatalogService.FetchCatalogAsync"/> 配合。
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("force_admin_preview_all")]
    public bool ForceAdminPreviewAll { get; set; }
}

public sealed class YingShenTuEntryDto
{
    [System.Text.Json.Serialization.JsonPropertyName("entry_id")]
    public string EntryId { get; set; } = string.Empty;

    /// <summary>
    /// The default volume and its Chinese title agree with TitleZh(Sect), which returns 宗门.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("volume")]
    public string Volume { get; set; } = YingShenTuVolumes.Sect;

    [System.Text.Json.Serialization.JsonPropertyName("volume_title_zh")]
    public string VolumeTitleZh { get; set; } = "宗门";

    [System.Text.Json.Serialization.JsonPropertyName("title")]
    public string Title { get; set; } = string.Empty;

    [System.Text.Json.Serialization.JsonPropertyName("subtitle")]
    public string Subtitle { get; set; } = string.Empty;

    [System.Text.Json.Serialization.JsonPropertyName("meridian_stream_badge")]
    public string MeridianStreamBadge { get; set; } = string.Empty;

    [System.Text.Json.Serialization.JsonPropertyName("yang_official_text")]
    public string YangOfficialText { get; set; } = string.Empty;

    [System.Text.Json.Serialization.JsonPropertyName("yin_annotation_text")]
    public string YinAnnotationText { get; set; } = string.Empty;

    [System.Text.Json.Serialization.JsonPropertyName("unlock_hint")]
    public string UnlockHint { get; set; } = string.Empty;

    [System.Text.Json.Serialization.JsonPropertyName("chapter_hint_zh")]
    public string ChapterHintZh { get; set; } = string.Empty;

    [System.Text.Json.Serialization.JsonPropertyName("portrait_model")]
    public string PortraitModel { get; set; } = string.Empty;

    [System.Text.Json.Serialization.JsonPropertyName("jing_an_resident")]
    public bool JingAnResident { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("unlock_stage")]
    public int UnlockStage { get; set; }

    /// <summary>
    /// The trigger and unlock flags are separate booleans, and nothing in this class keeps them
    /// consistent with each other or with UnlockStage.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("is_triggered")]
    public bool IsTriggered { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("yang_unlocked")]
    public bool YangUnlocked { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("unlocked")]
    public bool Unlocked { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("yin_annotation_unlocked")]
    public bool YinAnnotationUnlocked { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("sort_order")]
    public int SortOrder { get; set; }

    /// <summary>
    /// WhenWritingNull drops model_view from the serialized JSON when no model view is set.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("model_view")]
    [System.Text.Json.Serialization.JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull)]
    public ModelEntityViewDto? ModelView { get; set; }
}

public sealed class YingShenTuUnlockNotifyDto
{
    [System.Text.Json.Serialization.JsonPropertyName("is_new_unlock")]
    public bool IsNewUnlock { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("is_yin_annotation_new")]
    public bool IsYinAnnotationNew { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("toast_text")]
    public string ToastText { get; set; } = string.Empty;

    /// <summary>
    /// Entry starts as a new entry, so it is not null on a freshly created notification.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("entry")]
    public YingShenTuEntryDto Entry { get; set; } = new();

    /// <summary>
    /// Like model_view, model_bindings is left out of the JSON when it is null.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("model_bindings")]
    [System.Text.Json.Serialization.JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull)]
    public List<ModelBindingDto>? ModelBindings { get; set; }
}
