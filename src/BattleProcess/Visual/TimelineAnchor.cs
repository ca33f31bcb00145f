/*
 * Represents a point on the render timeline as non-negative absolute seconds, together with the
 * text it was written as. Parse accepts forms such as "t=0.5s", "0.5s" or "0.5", refuses
 * frame-based anchors and keeps the original string as RawText. The JSON converter reads that text
 * and writes it back unchanged. Equality and hashing use only Seconds.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Globalization;

namespace Lordemex.SharedLogic.BattleProcess.Visual
{
    [JsonConverter(typeof(TimelineAnchorJsonConverter))]
    public readonly struct TimelineAnchor : IEquatable<TimelineAnchor>
    {
        public double Seconds { get; }
        public string RawText { get; }

        public TimelineAnchor(double seconds)
        {
            if (seconds < 0)
                throw new ArgumentException(
                    $"TimelineAnchor.Seconds={seconds} 必非负 · 沿 T15 纯绝对秒数模型");
            Seconds = seconds;
            // Builds the text with at most two decimals: 1.25 gives "t=1.25s", and 1.234 gives
            // "t=1.23s" while Seconds keeps 1.234.
            RawText = "t=" + seconds.ToString("0.##", CultureInfo.InvariantCulture) + "s";
        }

        public TimelineAnchor(double seconds, string rawText)
        {
            if (seconds < 0)
                throw new ArgumentException(
                    $"TimelineAnchor.Seconds={seconds} 必非负 · 沿 T15 纯绝对秒数模型");
            Seconds = seconds;
            RawText = rawText ?? string.Empty;
        }

        public static TimelineAnchor Zero => new TimelineAnchor(0.0, "t=0s");

        public static TimelineAnchor Parse(string anchor)
        {
            if (string.IsNullOrEmpty(anchor))
                throw new ArgumentException(
                    "TimelineAnchor 0 可空 · 沿 IC-RENDER-ARCH-T15 纯绝对秒数模型");

            // Any anchor that mentions frames is refused before numeric parsing.
            if (anchor.Contains("frame") || anchor.Contains("帧"))
                throw new ArgumentException(
                    $"TimelineAnchor='{anchor}' 含帧锚 · IC-RENDER-ARCH-T15 拒短期补丁 · "
                    + "沿 PM 字面拍方案 A 纯绝对秒数 · 必改 t=N.Ns 绝对秒数(dryrun 工具算关键帧)");

            // Strips one leading t= or T= and one trailing s or S: " t=1.5s " becomes "t=1.5s ",
            // then "1.5s ", then "1.5s", then "1.5".
            string body = anchor.TrimStart();
            if (body.StartsWith("t=") || body.StartsWith("T="))
                body = body.Substring(2);
            body = body.TrimEnd();
            if (body.EndsWith("s") || body.EndsWith("S"))
                body = body.Substring(0, body.Length - 1);

            // Uses the invariant culture, so a comma decimal separator fails; NumberStyles.Float
            // also allows exponents such as 5e-1.
            if (!double.TryParse(body, NumberStyles.Float,
                CultureInfo.InvariantCulture, out double sec))
                throw new ArgumentException(
                    $"TimelineAnchor='{anchor}' 0 合法秒数 · 沿 T15 必填 t=N.Ns");

            // Catches input such as "t=-1s" with its own message before it reaches the
            // constructor's check.
            if (sec < 0)
                throw new ArgumentException(
                    $"TimelineAnchor='{anchor}' 解出负秒数 · 沿 T15 必非负");

            return new TimelineAnchor(sec, anchor);
        }

        /// <summary>
        /// Compares Seconds within 1e-9 and ignores RawText, so "0.5" and "t=0.5s" compare equal.
        /// </summary>
        public bool Equals(TimelineAnchor other)
            => Math.Abs(Seconds - other.Seconds) < 1e-9;

        public override bool Equals(object obj)
            => obj is TimelineAnchor a && Equals(a);
        public override int GetHashCode() => Seconds.GetHashCode();
        public override string ToString() => RawText;

        public static bool operator ==(TimelineAnchor a, TimelineAnchor b) => a.Equals(b);
        public static bool operator !=(TimelineAnchor a, TimelineAnchor b) => !a.Equals(b);

        /// <summary>
        /// Null or empty text becomes Zero; any other string goes through Parse and can throw.
        /// </summary>
        public static implicit operator TimelineAnchor(string s)
            => string.IsNullOrEmpty(s) ? Zero : Parse(s);
    }

    public class TimelineAnchorJsonConverter : JsonConverter<TimelineAnchor>
    {
        public override TimelineAnchor Read(ref Utf8JsonReader reader,
            Type typeToConvert, JsonSerializerOptions options)
        {
            // A JSON null and an empty string both read as Zero; any non-string token, such as the
            // number 0.5, throws JsonException.
            if (reader.TokenType == JsonTokenType.Null)
                return TimelineAnchor.Zero;
            if (reader.TokenType != JsonTokenType.String)
                throw new JsonException(
                    $"TimelineAnchor 期望 string 字面(如 \"t=0.5s\")· 实际 token={reader.TokenType}");
            var s = reader.GetString();
            return string.IsNullOrEmpty(s) ? TimelineAnchor.Zero : TimelineAnchor.Parse(s);
        }
        public override void Write(Utf8JsonWriter writer, TimelineAnchor value,
            JsonSerializerOptions options)
        {
            // Writes RawText, so a parsed anchor is written back exactly as it was read.
            writer.WriteStringValue(value.RawText);
        }
    }
}
