namespace Lordemex.SharedLogic.MovieScript;

/// <summary>
/// 表情的视觉回退:中文名、动作资源名、帧数、气泡文字和本地化 key。
/// </summary>
public sealed record MovieEmoteFallbackSpec(
    MovieEmoteType Emote,
    string NameCn,
    string AnimStem,
    int Frames,
    string Bubble,
    string LocaleKey);
