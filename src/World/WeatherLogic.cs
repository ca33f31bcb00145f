namespace Lordemex.SharedLogic.World;

/// <summary>天气系统纯逻辑：
/// 在每个时辰索引 0(子)/7(卯)/11(巳) 的变化点重新摇晴雨风雪，
/// 其余时辰保持 current。</summary>
public static class WeatherLogic
{
    public const int Sunny = 0, Windy = 1, Rainy = 2, Snowy = 3;

    /// <summary>会重新摇天气的时辰索引：0=子, 7=卯, 11=巳。</summary>
    public static readonly int[] RollShichenIdx = { 0, 7, 11 };

    private static readonly string[] Names = { "晴", "风", "雨", "雪" };
    private static readonly string[] AnnounceTexts = { "现在开始天晴了", "现在开始起风了", "现在开始下雨了", "现在开始下雪了" };

    /// <summary>该时辰索引是否会重新摇天气（0/7/11）。</summary>
    public static bool ShouldRollAt(int shichenIdx) => shichenIdx is 0 or 7 or 11;

    /// <summary>摇天气：Random.Next(0,4)，返回 0..3。</summary>
    public static int Roll(Random rng) => rng.Next(0, 4);

    /// <summary>天气编号 0..3 → 中文名（广播用）。</summary>
    public static string Name(int weather) =>
        weather is >= 0 and < 4 ? Names[weather] : Names[Sunny];

    /// <summary>天气中文名(晴/风/雨/雪) → 编码值；未知名回退 Sunny(0)。</summary>
    public static int Value(string name)
    {
        // Unknown names, including null or empty, fall back to Sunny, just as out-of-range numbers
        // do in Name.
        for (int i = 0; i < Names.Length; i++)
            if (Names[i] == name) return i;
        return Sunny;
    }

    /// <summary>叫天气的广播台词：
    /// 天晴/起风/下雨/下雪 → 现在开始天晴了 / 现在开始起风了 / 现在开始下雨了 / 现在开始下雪了。</summary>
    public static string AnnounceText(int weather) =>
        weather is >= 0 and < 4 ? AnnounceTexts[weather] : AnnounceTexts[Sunny];

    /// <summary>原始一次判定：进入时辰变化时若命中 0/7/11 则重新 Roll（可能与 current 相同），
    /// 不命中则保持 current。返回 (newWeather, rolled)。</summary>
    public static (int Weather, bool Rolled) Transition(int lastIdx, int newIdx, int current, Random rng)
    {
        // Only a change of time slot can roll, so repeated ticks in the same slot keep the
        // weather.
        if (newIdx == lastIdx) return (current, false);          // 时段未变化 → 无转换
        // A roll may return the current weather. Rolled is still true, so callers can announce it.
        if (ShouldRollAt(newIdx)) return (Roll(rng), true);       // 命中：重新摇
        return (current, false);                                  // 未命中：保持
    }
}
