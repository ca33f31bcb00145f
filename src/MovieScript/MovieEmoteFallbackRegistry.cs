/*
 * Maps each emote type to a fixed fallback spec and answers lookups from that table, either by
 * enum value or by a raw integer from script data. Both lookup paths end at the Stand entry when
 * nothing better matches. The table is the only shared state; it is built once at type
 * initialization and not changed afterwards.
 */
namespace Lordemex.SharedLogic.MovieScript;

/// <summary>
/// 官方 MovieEmoteManager.createEmote 的 DisplayObject 视觉回退表。
/// </summary>
public static class MovieEmoteFallbackRegistry
{
    public static IReadOnlyDictionary<MovieEmoteType, MovieEmoteFallbackSpec> All => Specs;

    /// <summary>
    /// A type with no entry in the table gets the Stand spec instead of an exception.
    /// </summary>
    public static MovieEmoteFallbackSpec Get(MovieEmoteType emote) =>
        Specs.TryGetValue(emote, out var spec) ? spec : Specs[MovieEmoteType.Stand];

    /// <summary>
    /// A raw value that names no enum member goes straight to Stand, while a defined member without
    /// an entry reaches Stand through Get.
    /// </summary>
    public static MovieEmoteFallbackSpec GetByRawType(int rawType) =>
        Enum.IsDefined(typeof(MovieEmoteType), rawType)
            ? Get((MovieEmoteType)rawType)
            : Specs[MovieEmoteType.Stand];

    /// <summary>
    /// The Stand entry must stay, since both lookups index it directly and would throw
    /// KeyNotFoundException without it. Each key is repeated as the first constructor argument, so
    /// keep the two equal when editing.
    /// </summary>
    private static readonly IReadOnlyDictionary<MovieEmoteType, MovieEmoteFallbackSpec> Specs =
        new Dictionary<MovieEmoteType, MovieEmoteFallbackSpec>
        {
            [MovieEmoteType.Stand] = new(MovieEmoteType.Stand, "站立", "stand", 8, "……", "movie.emote.stand"),
            [MovieEmoteType.Greet] = new(MovieEmoteType.Greet, "招呼", "招呼", 3, "（招手示意）", "movie.emote.greet"),
            [MovieEmoteType.Bow] = new(MovieEmoteType.Bow, "行礼", "行礼", 8, "（拱手行礼）", "movie.emote.bow"),
            [MovieEmoteType.Dance] = new(MovieEmoteType.Dance, "舞蹈", "舞蹈", 3, "（起舞助兴）", "movie.emote.dance"),
            [MovieEmoteType.Run] = new(MovieEmoteType.Run, "跑步", "walk", 3, "（快步赶来）", "movie.emote.run"),
            [MovieEmoteType.Surprise] = new(MovieEmoteType.Surprise, "吃惊", "hit", 1, "！", "movie.emote.surprise"),
            [MovieEmoteType.Faint] = new(MovieEmoteType.Faint, "晕倒", "die", 10, "（昏迷倒地）", "movie.emote.faint"),
            [MovieEmoteType.Sad] = new(MovieEmoteType.Sad, "悲伤", "悲伤", 7, "（神情黯然）", "movie.emote.sad"),
            [MovieEmoteType.Attack] = new(MovieEmoteType.Attack, "攻击", "attack", 5, "（出手！）", "movie.emote.attack"),
            [MovieEmoteType.Angry] = new(MovieEmoteType.Angry, "发怒", "发怒", 5, "（怒目而视）", "movie.emote.angry"),
            [MovieEmoteType.Cast] = new(MovieEmoteType.Cast, "释放", "magic", 9, "（催动法诀）", "movie.emote.cast"),
            [MovieEmoteType.Rest] = new(MovieEmoteType.Rest, "休息", "休息", 10, "（稍作歇息）", "movie.emote.rest"),
            [MovieEmoteType.Appear] = new(MovieEmoteType.Appear, "出场", "appear_a", 1, "（现身登场）", "movie.emote.appear"),
            [MovieEmoteType.Embrace] = new(MovieEmoteType.Embrace, "拥抱", "亲近", 4, "（上前相拥）", "movie.emote.embrace"),
        };
}
