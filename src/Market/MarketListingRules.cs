/*
 * Decides whether an item or a summoned pet may be listed on the trading market, using a rule set
 * read from JSON. Parse goes through ParseStrict, which builds MarketItemRule entries with From
 * and reads the pet bans and listing caps. It falls back to the shared rules built from
 * DefaultJson when the input is blank or any exception occurs. IsItemAllowed rejects quest items
 * and ids at or above SelfIdMax, then allows the item as soon as one rule's Matches returns true.
 * IsPetAllowed checks three independent ban flags, and all properties can only be set inside the
 * class while parsing.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace Lordemex.SharedLogic.Market
{
    /// <summary>
    /// 交易市场上架规则（防止刷取版）。
    /// 商城(ID≥自研段上限)不可上架；物品按「类别受限 + 排除名单（可排除实例特效）」匹配；召唤兽禁进阶/神兽。
    /// </summary>
    public sealed class MarketListingRules
    {
        /// <summary>
        /// Exclusive upper bound on item ids: IsItemAllowed refuses any id equal to or above it.
        /// With 20000, an id of 19999 reaches the rules and 20000 does not.
        /// </summary>
        public int SelfIdMax { get; private init; } = 20000;
        /// <summary>
        /// Rules are tried in order and the first match allows the item. An empty list, such as
        /// from JSON with no 物品规则 array, means no item can be listed.
        /// </summary>
        public IReadOnlyList<MarketItemRule> ItemRules { get; private init; } = System.Array.Empty<MarketItemRule>();
        public bool BanAdvancedPet { get; private init; } = true;   // 禁进阶
        public bool BanShenShouPet { get; private init; } = true;   // 禁神兽
        public bool BanMutatedPet { get; private init; } = false;   // 禁变异
        /// <summary>
        /// The two caps are parsed and exposed here, but no method in this class enforces them.
        /// </summary>
        public int ItemListingCap { get; private init; } = 10;
        public int PetListingCap { get; private init; } = 10;

        /// <summary>
        /// 内置默认（规则为空或解析失败时的后备）。
        /// </summary>
        public const string DefaultJson = @"{
  ""自研段上限id"": 20000,
  ""物品规则"": [
    { ""类型"": ""按类别"", ""category"": 2, ""sub_category_min"": 1, ""sub_category_max"": 15, ""排除实例特效"": [""无级别限制""], ""备注"": ""装备(人物+宠装+灵饰+玉魄)"" },
    { ""类型"": ""按类别"", ""category"": 1, ""grade"": 3, ""排除名单"": [""金创药""], ""备注"": ""三级药"" },
    { ""类型"": ""按类别"", ""category"": 1, ""sub_category"": 4, ""排除名单"": [""包子""], ""备注"": ""烹饪"" },
    { ""类型"": ""按类别"", ""category"": 5, ""备注"": ""打造素材"" },
    { ""类型"": ""按名单"", ""名单"": [""魔兽要诀"", ""高级魔兽要诀"", ""金柳露"", ""超级金柳露"", ""净瓶玉露"", ""超级净瓶玉露"", ""吸附石"", ""点化石"", ""召唤兽内丹"", ""高级召唤兽内丹"", ""元宵"", ""宝宝开塞露"", ""如意丹"", ""炼兽真经"", ""异兽丹"", ""宝宝金水"", ""太虚玉液"", ""唤兽灵石"", ""神兽灵石"", ""宝宝蛋-初级"", ""宝宝蛋-中级"", ""宝宝蛋-高级""], ""备注"": ""召唤兽养成杂项"" }
  ],
  ""召唤兽规则"": { ""禁进阶"": true, ""禁神兽"": true, ""禁变异"": false },
  ""上架上限"": { ""道具"": 10, ""召唤兽"": 10 }
}";

        /// <summary>
        /// Lazily built cache of DefaultJson. Parse returns this same instance for every fallback,
        /// so all such callers share one object.
        /// </summary>
        private static MarketListingRules _default;
        public static MarketListingRules Default => _default ??= ParseStrict(DefaultJson);

        /// <summary>
        /// 解析规则 JSON；失败则返回内置默认。
        /// </summary>
        public static MarketListingRules Parse(string json)
        {
            // Blank input skips parsing entirely and yields the shared default.
            if (string.IsNullOrWhiteSpace(json)) return Default;
            // ParseStrict returns null on any failure. A malformed document therefore replaces the
            // whole configuration with the default rather than merging partial values.
            return ParseStrict(json) ?? Default;
        }

        /// <summary>
        /// Reads each top-level section independently. A section that is absent or of the wrong
        /// JSON kind leaves its hard-coded fallback in place, and those fallbacks mirror the values
        /// in DefaultJson.
        /// </summary>
        private static MarketListingRules ParseStrict(string json)
        {
            try
            {
                // JsonDocument.Parse throws on invalid JSON, which lands in the catch below.
                using var doc = JsonDocument.Parse(json);
                var root = doc.RootElement;
                var items = new List<MarketItemRule>();
                if (root.TryGetProperty("物品规则", out var rl) && rl.ValueKind == JsonValueKind.Array)
                {
                    foreach (var e in rl.EnumerateArray())
                    {
                        // From returns null for array entries that are not objects, and they are
                        // dropped here, so one stray value does not void the other rules.
                        var r = MarketItemRule.From(e);
                        if (r != null) items.Add(r);
                    }
                }
                // These fallbacks apply when 召唤兽规则 is missing or not an object. If the object is
                // present but lacks a key, GetBool still falls back for that key alone.
                bool banAdv = true, banSs = true, banMut = false;
                if (root.TryGetProperty("召唤兽规则", out var p) && p.ValueKind == JsonValueKind.Object)
                {
                    banAdv = GetBool(p, "禁进阶", true);
                    banSs = GetBool(p, "禁神兽", true);
                    banMut = GetBool(p, "禁变异", false);
                }
                int ic = 10, pc = 10;
                if (root.TryGetProperty("上架上限", out var cap) && cap.ValueKind == JsonValueKind.Object)
                {
                    ic = GetInt(cap, "道具", 10);
                    pc = GetInt(cap, "召唤兽", 10);
                }
                return new MarketListingRules
                {
                    SelfIdMax = GetInt(root, "自研段上限id", 20000),
                    ItemRules = items,
                    BanAdvancedPet = banAdv,
                    BanShenShouPet = banSs,
                    BanMutatedPet = banMut,
                    ItemListingCap = ic,
                    PetListingCap = pc,
                };
            }
            catch
            {
                // Also reached when GetInt32 throws for a fractional or out-of-range number, e.g.
                // "道具": 1.5, because GetInt and GetI only check the value kind.
                return null;
            }
        }

        /// <summary>
        /// Only JSON true or false count. A string such as "true", or a number, returns the
        /// fallback.
        /// </summary>
        internal static bool GetBool(JsonElement o, string k, bool fb) =>
            o.TryGetProperty(k, out var v) && (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False) ? v.GetBoolean() : fb;

        /// <summary>
        /// Accepts any JSON number kind, but GetInt32 throws for non-integers or values outside int
        /// range. ParseStrict's catch turns that into the default rules.
        /// </summary>
        internal static int GetInt(JsonElement o, string k, int fb) =>
            o.TryGetProperty(k, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : fb;

        /// <summary>
        /// 物品能否上架（服务器权威）：商城段不可上架；任一规则匹配且不在排除名单/排除特效里 → 允许。
        /// 任务物品（is_quest_item）禁止上架。
        /// </summary>
        public bool IsItemAllowed(int id, int category, int subCategory, int? grade, string name, IReadOnlyList<string> instanceEffects = null, bool isQuestItem = false)
        {
            // Quest items are refused before any rule is consulted, so no rule can re-allow them.
            if (isQuestItem) return false;
            if (id >= SelfIdMax) return false;
            // Exclusions are per rule, so an item excluded by one rule can still be allowed by a
            // later rule it matches. With the defaults, a category 2, sub category 3 item carrying
            // 无级别限制 fails the first rule and matches none of the rest unless its name is in the
            // last rule's 名单, so it is refused.
            foreach (var r in ItemRules)
                if (r.Matches(category, subCategory, grade, name, instanceEffects))
                    return true;
            return false;
        }

        /// <summary>
        /// 召唤兽能否上架（服务器权威）。
        /// </summary>
        public bool IsPetAllowed(bool isAdvanced, string shenShouRarity, bool isMutated)
        {
            // Each ban is checked on its own. Any non-empty rarity string counts for the
            // divine-beast ban, whatever its text.
            if (BanAdvancedPet && isAdvanced) return false;
            if (BanShenShouPet && !string.IsNullOrEmpty(shenShouRarity)) return false;
            if (BanMutatedPet && isMutated) return false;
            return true;
        }
    }

    /// <summary>
    /// 单条物品规则。kind="按类别"：匹配 category（+可选 sub_category/范围/三级药）；kind="按名单"：物品名在 名单 内即匹配。
    /// 命中规则后再检查 排除名单（名字）与 排除实例特效（级别限制/不可分解等）；命中则禁。
    /// </summary>
    public sealed class MarketItemRule
    {
        /// <summary>
        /// Anything other than exactly "按名单", including an unknown type string, is treated as a
        /// category rule.
        /// </summary>
        public string Kind { get; private init; } = "按类别";
        /// <summary>
        /// Null constraint fields are ignored when matching, so a category rule with none of them
        /// set matches every item.
        /// </summary>
        public int? Category { get; private init; }
        public int? SubCategory { get; private init; }
        public int? SubCategoryMin { get; private init; }
        public int? SubCategoryMax { get; private init; }
        public int? Grade { get; private init; }
        /// <summary>
        /// GetS fills these lists with non-empty strings only, so a null or empty name or effect
        /// never equals an entry.
        /// </summary>
        public IReadOnlyList<string> Names { get; private init; } = System.Array.Empty<string>();
        public IReadOnlyList<string> ExcludeNames { get; private init; } = System.Array.Empty<string>();
        public IReadOnlyList<string> ExcludeInstanceEffects { get; private init; } = System.Array.Empty<string>();
        public string Note { get; private init; } = "";

        /// <summary>
        /// Returns null for a non-object element. Absent or wrongly typed fields become null
        /// constraints or empty lists rather than errors, though a non-integer number makes GetI
        /// throw.
        /// </summary>
        internal static MarketItemRule From(JsonElement e)
        {
            if (e.ValueKind != JsonValueKind.Object) return null;
            return new MarketItemRule
            {
                Kind = e.TryGetProperty("类型", out var tk) && tk.ValueKind == JsonValueKind.String ? tk.GetString() ?? "按类别" : "按类别",
                Category = GetI(e, "category"),
                SubCategory = GetI(e, "sub_category"),
                SubCategoryMin = GetI(e, "sub_category_min"),
                SubCategoryMax = GetI(e, "sub_category_max"),
                Grade = GetI(e, "grade"),
                Names = GetS(e, "名单"),
                ExcludeNames = GetS(e, "排除名单"),
                ExcludeInstanceEffects = GetS(e, "排除实例特效"),
                Note = e.TryGetProperty("备注", out var nt) && nt.ValueKind == JsonValueKind.String ? nt.GetString() ?? "" : "",
            };
        }

        internal bool Matches(int category, int subCategory, int? grade, string name, IReadOnlyList<string> instanceEffects)
        {
            // Name-list rules ignore category, sub category and grade, and they need a non-null
            // name.
            if (Kind == "按名单")
            {
                if (name == null || !Contains(Names, name)) return false;
            }
            else
            {
                if (Category.HasValue && category != Category.Value) return false;
                if (SubCategory.HasValue && subCategory != SubCategory.Value) return false;
                // Min and max are inclusive and combine with SubCategory. With the default 1..15
                // range, sub category 15 passes and 16 fails.
                if (SubCategoryMin.HasValue && subCategory < SubCategoryMin.Value) return false;
                if (SubCategoryMax.HasValue && subCategory > SubCategoryMax.Value) return false;
                // A null grade never equals a set Grade, so an item without a grade fails a
                // grade-3 rule.
                if (Grade.HasValue && !(grade == Grade.Value)) return false;
            }
            // Exclusions apply only after the positive match, using exact, case-sensitive
            // comparison.
            if (name != null && Contains(ExcludeNames, name)) return false;
            // Skipped when the caller passes no effects or the rule lists none. One excluded
            // effect among many is enough to refuse the item under this rule.
            if (instanceEffects != null && ExcludeInstanceEffects.Count > 0)
            {
                foreach (var ef in instanceEffects)
                    if (Contains(ExcludeInstanceEffects, ef)) return false;
            }
            return true;
        }

        private static bool Contains(IReadOnlyList<string> list, string s)
        {
            // Uses ordinal string equality, so a null search value only matches a null entry, and
            // GetS never stores one.
            for (int i = 0; i < list.Count; i++) if (list[i] == s) return true;
            return false;
        }

        /// <summary>
        /// Returns null when the key is absent or not a number, which leaves that constraint
        /// unused.
        /// </summary>
        private static int? GetI(JsonElement e, string k) =>
            e.TryGetProperty(k, out var v) && v.ValueKind == JsonValueKind.Number ? (int?)v.GetInt32() : null;

        private static List<string> GetS(JsonElement e, string k)
        {
            var r = new List<string>();
            if (e.TryGetProperty(k, out var a) && a.ValueKind == JsonValueKind.Array)
                foreach (var v in a.EnumerateArray())
                    if (v.ValueKind == JsonValueKind.String && !string.IsNullOrEmpty(v.GetString())) r.Add(v.GetString());
            return r;
        }
    }
}
