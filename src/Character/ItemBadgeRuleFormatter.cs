/*
 * Builds the short badge texts shown on an item from its name, id, category, tags and optional
 * JSON instance data: a stack count, a bottom label and a top-right label. Resolve, or
 * ResolveFromJson after parsing the JSON, first decides whether the item is equipment, and
 * equipment gets nothing but a possible quest marker. For any other item it sorts the item into a
 * family by id, name and tags. It then takes type, level and quality from the instance object or
 * the raw input fields and passes them to that family's formatter. The formatters share helpers
 * that read trimmed JSON strings or positive integers from ordered fallback keys and cut names to
 * a fixed length, using static lookup tables that the code only reads.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Lordemex.SharedLogic.Character;

public static class ItemBadgeRuleFormatter
{
    /// <summary>
    /// Matches 官服 plus digits inside ASCII or full-width brackets, with optional spaces inside; the
    /// two brackets need not match in width. StripDisambiguationSuffix removes every match, so
    /// "X（官服2）" becomes "X".
    /// </summary>
    private static readonly Regex DisambiguationSuffixRegex = new(
        @"[（(]\s*官服\d+\s*[)）]",
        RegexOptions.Compiled);

    /// <summary>
    /// Matches a whole string made of one of four element characters followed by 属性吸收. Group 1
    /// captures that character so FormatSkillBook can keep it and append 吸收.
    /// </summary>
    private static readonly Regex ElementAbsorbRegex = new(
        "^([土水火雷])属性吸收$",
        RegexOptions.Compiled);

    /// <summary>
    /// Exact full-name lookups that FormatDianHuaShi uses only after its bracket and length checks.
    /// Names not listed here fall back to the generic 高/超 prefix rule.
    /// </summary>
    private static readonly Dictionary<string, string> DianHuaShiHighShortMap =
        new(StringComparer.Ordinal)
        {
            ["高级神佑复生"] = "高神佑",
            ["高级魔之心"] = "高魔心",
            ["高级法术暴击"] = "高法暴",
            ["高级法术连击"] = "高法连",
            ["高级法术波动"] = "高法波",
            ["高级法术抵抗"] = "高法抗",
            ["高级精神集中"] = "高精神",
            ["高级土属性吸收"] = "高土吸",
            ["高级水属性吸收"] = "高水吸",
            ["高级火属性吸收"] = "高火吸",
            ["高级雷属性吸收"] = "高雷吸",
        };

    /// <summary>
    /// Exact-name abbreviations for FormatSceneShort; unlisted scenes fall back to their first two
    /// characters. Two spellings map to the same short form. Some longer names map to themselves so
    /// they are not cut to two characters.
    /// </summary>
    private static readonly Dictionary<string, string> SceneShortMap =
        new(StringComparer.Ordinal)
        {
            ["傲来国"] = "傲来",
            ["女儿村"] = "女儿",
            ["朱紫国"] = "朱紫",
            ["大唐国境"] = "国境",
            ["大唐境外"] = "境外",
            ["五庄观"] = "五庄",
            ["狮驼岭"] = "狮驼",
            ["建邺城"] = "建邺",
            ["建业城"] = "建邺",
            ["长寿郊外"] = "郊外",
            ["花果山"] = "花果",
            ["北俱芦洲"] = "北俱",
            ["东海湾"] = "东海",
            ["江南野外"] = "江南",
            ["普陀山"] = "普陀",
            ["墨家村"] = "墨家",
            ["麒麟山"] = "麒麟",
            ["蓬莱仙岛"] = "蓬莱",
            ["长安城"] = "长安",
            ["宝象国"] = "宝象",
            ["西梁女国"] = "西梁",
            ["长寿村"] = "长寿",
            ["方寸山"] = "方寸",
            ["大唐官府"] = "大唐",
            ["化生寺"] = "化生",
            ["盘丝岭"] = "盘丝",
            ["魔王寨"] = "魔王",
            ["阴曹地府"] = "地府",
            ["龙宫"] = "龙宫",
            ["天宫"] = "天宫",
            ["凌波城"] = "凌波",
            ["无底洞"] = "无底洞",
            ["神木林"] = "神木",
            ["天机城"] = "天机",
            ["女魃墓"] = "女魃",
            ["东海渊"] = "东海渊",
            ["九黎城"] = "九黎",
            ["丝绸之路"] = "丝绸",
            ["碗子山"] = "碗子",
            ["波月洞"] = "波月",
            ["柳林坡"] = "柳林",
            ["比丘国"] = "比丘",
            ["银华境"] = "银华",
            ["须弥东界"] = "须弥",
            ["小西天"] = "小西天",
            ["大雁塔"] = "大雁塔",
            ["龙窟"] = "龙窟",
            ["凤巢"] = "凤巢",
        };

    /// <summary>
    /// Exact base names whose bottom badge shows only a level. ClassifyFamily also catches variants
    /// by prefix, suffix or substring, so variant names need not be listed here.
    /// </summary>
    private static readonly HashSet<string> LevelOnlyItemNames =
        new(StringComparer.Ordinal)
        {
            "黑宝石", "光芒石", "月亮石", "舍利子", "太阳石", "红玛瑙", "翡翠石", "神秘石",
            "红宝石", "蓝宝石", "绿宝石", "黄宝石", "星辉石", "五色灵尘", "百炼精铁", "元灵晶石",
            "珍珠", "炼妖石", "附魔宝珠", "碎石锤", "超级碎石锤", "精致碎石锤",
            "神兵图鉴", "灵宝图鉴", "灵饰图鉴", "玄灵珠",
        };

    /// <summary>
    /// Exact names put in the QualityItem family, whose bottom badge is the quality number plus 品.
    /// Items missing from this set can still reach that family through their tags.
    /// </summary>
    private static readonly HashSet<string> QualityItemNames =
        new(StringComparer.Ordinal)
        {
            "九转金丹", "月华露", "金香玉", "九转回魂丹", "五龙丹", "定神香", "十香返生丸",
            "定心香", "小还丹", "黑玉断续膏", "红雪散", "推气过宫散", "千年保心丹", "蛇蝎美人",
            "长寿面", "豆斋果", "桂花丸", "佛跳墙", "烤鸭", "烤肉", "烤火鸡", "臭豆腐",
            "翡翠豆腐", "珍露酒", "蛇胆酒", "醉生梦死", "女儿红", "虎骨酒", "百味酒", "梅花酒",
            "玉露酒", "大红袍",
        };

    /// <summary>
    /// ClassifyFamily checks this item id before any name test, so an item with this id is always
    /// in the ZhongLingShi family, whatever its name.
    /// </summary>
    private const int ItemIdZhongLingShi = 14035;

    /// <summary>
    /// Trims the input and rewrites exactly two spellings to the forms on the right. Every other
    /// value passes through trimmed, and null comes back as an empty string.
    /// </summary>
    public static string NormalizeZhongLingShiTrait(string? raw)
    {
        string t = raw?.Trim() ?? string.Empty;
        return t switch
        {
            "血气方刚" => "气血方刚",
            "回若金汤" => "固若金汤",
            _ => t,
        };
    }

    /// <summary>
    /// Returns empty, not null, for null or blank input. Otherwise it trims, removes every suffix
    /// matched by DisambiguationSuffixRegex and trims again, so spaces left before the removed part
    /// also go. Callers below use the null-forgiving operator on the result because of this.
    /// </summary>
    public static string? StripDisambiguationSuffix(string? raw)
    {
        if (string.IsNullOrWhiteSpace(raw))
            return string.Empty;
        string t = raw.Trim();
        return DisambiguationSuffixRegex.Replace(t, string.Empty).Trim();
    }

    /// <summary>
    /// Tests the signals in order and returns true on the first hit: a positive worn part, one of
    /// three category codes, an equipment tag, an instance object holding any of three stat keys,
    /// and finally name patterns. Instance data that is not a JSON object is ignored rather than
    /// rejected.
    /// </summary>
    public static bool IsEquipment(
        string itemName,
        int category,
        string[]? tags,
        JsonElement? inst,
        int wornPart = 0)
    {
        if (wornPart > 0)
            return true;

        switch (category)
        {
            case 2:
            case 112:
            case 149:
                return true;
        }

        if (tags != null)
        {
            foreach (string tag in tags)
            {
                switch (tag)
                {
                    case "类别.装备":
                    case "类别.召唤兽饰品":
                    case "子类.坐骑装饰":
                    case "部位.玉魄":
                        return true;
                }
            }
        }

        if (inst is { ValueKind: JsonValueKind.Object } obj &&
            (obj.TryGetProperty("LevelRequire", out _) ||
             obj.TryGetProperty("DurabilityMax", out _) ||
             obj.TryGetProperty("OrnamentRealm", out _)))
        {
            return true;
        }

        if (!string.IsNullOrEmpty(itemName))
        {
            if (itemName.EndsWith("饰品", StringComparison.Ordinal))
                return true;
            // A name containing 上古玉魄 counts as equipment only when it contains none of the four
            // listed words.
            if (itemName.Contains("上古玉魄", StringComparison.Ordinal) &&
                !itemName.Contains("碎片", StringComparison.Ordinal) &&
                !itemName.Contains("自选", StringComparison.Ordinal) &&
                !itemName.Contains("礼包", StringComparison.Ordinal) &&
                !itemName.Contains("箱", StringComparison.Ordinal))
            {
                return true;
            }
        }

        return false;
    }

    public static FormattedBadges Resolve(ItemBadgeInput input)
    {
        // A true input.IsEquipment short-circuits the detector, so the tag, JSON and name checks
        // are skipped.
        bool isEquip = input.IsEquipment || IsEquipment(
            input.ItemName,
            input.Category,
            input.Tags,
            input.InstanceData,
            input.WornPart);
        // Equipment gets no stack, bottom or normalized fields. The quest marker in the top-right
        // slot is the only badge it can carry.
        if (isEquip)
        {
            return new FormattedBadges(
                Stack: null,
                BottomText: null,
                TopRightText: input.IsQuestItem ? "任务" : null,
                IsQuest: input.IsQuestItem,
                NormalizedType: null,
                NormalizedLevel: null,
                NormalizedQuality: null);
        }

        // The stack text depends only on the stack fields, not on the family, so it is computed
        // before classification.
        string? stackText = ResolveStack(input.RawStack, input.IsStackable, input.IsStockBadge);

        // Instance data that is not an object (an array, string or number) is dropped here, so the
        // extractors and formatters see only an object or null.
        JsonElement? obj = input.InstanceData is { ValueKind: JsonValueKind.Object } o ? o : null;
        ItemFamily family = ClassifyFamily(input.ItemName, input.ItemId, input.Tags);

        // Instance values win over the raw input fields. The raw level and quality go through the
        // positive-number normalizers, so "0", "-3" or "abc" become null and "12级" becomes "12".
        string? rawType = ExtractRawType(obj) ?? CleanNullable(input.RawType);
        string? rawLevel = ExtractRawLevel(obj) ?? NormalizePositiveLevelString(input.RawLevel);
        string? rawQuality = ExtractRawQuality(obj) ?? NormalizePositiveIntString(input.RawQuality);

        // qualityConsumed reports whether the bottom text already shows the quality. This happens
        // in the QualityItem branch and in the last fallback of the default branch.
        string? bottom = FormatBottomForFamily(family, obj, rawType, rawLevel, rawQuality, out bool qualityConsumed);

        string? qualityBadge = null;
        // A quest item gets 任务 in the top-right slot in place of any quality badge. Otherwise the
        // quality goes there only if the bottom text did not use it. A QualityItem with quality 85
        // gets bottom 85品 and no top-right text. A generic item of type X with quality 50 gets
        // bottom X and top-right 50品.
        if (input.IsQuestItem)
        {
            qualityBadge = "任务";
        }
        else if (!qualityConsumed && !string.IsNullOrEmpty(rawQuality))
        {
            qualityBadge = rawQuality + "品";
        }

        // Blank results are returned as null rather than as empty strings.
        return new FormattedBadges(
            Stack: stackText,
            BottomText: string.IsNullOrWhiteSpace(bottom) ? null : bottom,
            TopRightText: qualityBadge,
            IsQuest: input.IsQuestItem,
            NormalizedType: string.IsNullOrWhiteSpace(rawType) ? null : rawType,
            NormalizedLevel: string.IsNullOrWhiteSpace(rawLevel) ? null : rawLevel,
            NormalizedQuality: string.IsNullOrWhiteSpace(rawQuality) ? null : rawQuality);
    }

    public static FormattedBadges ResolveFromJson(
        string itemName,
        string? instanceJson,
        int itemId = 0,
        int category = 0,
        string[]? tags = null,
        bool isStackable = true,
        string? rawStack = null,
        bool isQuestItem = false,
        bool isStockBadge = false)
    {
        // Malformed JSON, or JSON whose root is not an object, becomes null. The item is then
        // classified by name, id and tags only, and no exception is thrown.
        JsonElement? inst = TryParseObject(instanceJson);
        // Worn part, the equipment flag and raw type, level and quality are set to their empty
        // values. Any type, level or quality must therefore come from the JSON.
        var input = new ItemBadgeInput(
            ItemName: itemName,
            ItemId: itemId,
            Category: category,
            Tags: tags,
            InstanceData: inst,
            WornPart: 0,
            IsEquipment: false,
            IsStackable: isStackable,
            RawStack: rawStack,
            RawType: null,
            RawLevel: null,
            RawQuality: null,
            IsQuestItem: isQuestItem,
            IsStockBadge: isStockBadge);
        return Resolve(input);
    }

    public static string? ExtractRawType(JsonElement? inst)
    {
        if (inst is not { ValueKind: JsonValueKind.Object } obj)
            return null;

        // Keys are tried in the listed order and the first non-blank string value wins, so an
        // earlier key outranks every later one. Values that are numbers are skipped.
        string? value = ReadString(obj,
            "灵饰部位",
            "部位",
            "属性类型",
            "阵法类型",
            "五行",
            "技能",
            "符石名称",
            "特性",
            "场景",
            "造型",
            "类型",
            "种类");
        if (!string.IsNullOrEmpty(value))
            return value;

        // The ASCII key Type is read only when none of the keys above has text, and its value goes
        // through the trait normalizer.
        string? type = ReadString(obj, "Type");
        return string.IsNullOrEmpty(type) ? null : NormalizeZhongLingShiTrait(type);
    }

    public static string? ExtractRawLevel(JsonElement? inst)
    {
        if (inst is not { ValueKind: JsonValueKind.Object } obj)
            return null;

        // Keys are tried in order, and a zero or non-numeric value moves on to the next key.
        // Within Resolve, an object that has LevelRequire is already classed as equipment, so that
        // last key matters only to callers of this method itself.
        int level = ReadPositiveInt(obj, "等级", "Level", "层数", "LevelRequire");
        return level > 0 ? level.ToString() : null;
    }

    public static string? ExtractRawQuality(JsonElement? inst)
    {
        if (inst is not { ValueKind: JsonValueKind.Object } obj)
            return null;

        // Only the 品质 key is read. The number is returned as canonical text, so 085 in a string
        // value comes back as "85".
        int quality = ReadPositiveInt(obj, "品质");
        return quality > 0 ? quality.ToString() : null;
    }

    public static string? FormatSkillBook(string? rawSkill)
    {
        string? skill = StripDisambiguationSuffix(rawSkill);
        if (string.IsNullOrEmpty(skill))
            return null;

        // Only one leading 高级 or 超级 is removed.
        if (skill!.StartsWith("高级", StringComparison.Ordinal) ||
            skill.StartsWith("超级", StringComparison.Ordinal))
        {
            skill = skill[2..].Trim();
        }

        if (string.IsNullOrEmpty(skill))
            return null;

        // For example, 高级土属性吸收 loses its prefix, becomes 土属性吸收, matches the element pattern and
        // yields 土吸收.
        var match = ElementAbsorbRegex.Match(skill);
        if (match.Success)
            return match.Groups[1].Value + "吸收";

        // Names still holding brackets of either width go to FormatParenthesizedName; all other
        // names are cut to four characters.
        if (skill.IndexOfAny(new[] { '（', '(', '）', ')' }) >= 0)
            return FormatParenthesizedName(skill);

        return TakePrefix(skill, 4);
    }

    public static string? FormatParenthesizedName(string? raw)
    {
        if (string.IsNullOrWhiteSpace(raw))
            return null;

        // Full-width brackets are turned into ASCII first, so one set of index searches covers
        // both widths.
        string t = raw.Trim()
            .Replace('（', '(')
            .Replace('）', ')');

        int open = t.IndexOf('(');
        // With no opening bracket, any stray closing brackets are dropped and the rest is cut to
        // four characters.
        if (open < 0)
        {
            string plain = t.Replace(")", string.Empty).Trim();
            return string.IsNullOrEmpty(plain) ? null : TakePrefix(plain, 4);
        }

        // The text before the first "(" is the base name. The inner part runs to the last ")", or
        // to the end if no ")" follows, and any nested brackets in it are deleted.
        string baseName = t[..open].Replace(")", string.Empty).Trim();
        int close = t.LastIndexOf(')');
        string inner = close > open
            ? t.Substring(open + 1, close - open - 1)
            : t[(open + 1)..];
        inner = inner.Replace("(", string.Empty).Replace(")", string.Empty).Trim();

        // Either part can be empty: an empty base keeps only the inner text and an empty inner
        // keeps only the base, each cut to four characters.
        if (string.IsNullOrEmpty(baseName))
            return string.IsNullOrEmpty(inner) ? null : TakePrefix(inner, 4);
        if (string.IsNullOrEmpty(inner))
            return TakePrefix(baseName, 4);

        // A composed form of four characters or fewer is kept whole, for example A(B). A longer
        // one keeps two base characters and one inner character, so Abc(De) becomes Ab(D).
        string composed = baseName + "(" + inner + ")";
        if (composed.Length <= 4)
            return composed;

        string namePart = TakePrefix(baseName, 2);
        string innerPart = inner[..1];
        return namePart + "(" + innerPart + ")";
    }

    public static string? FormatDianHuaShi(string? rawSkill)
    {
        string? raw = StripDisambiguationSuffix(rawSkill);
        if (string.IsNullOrEmpty(raw))
            return null;

        if (raw.IndexOfAny(new[] { '（', '(', '）', ')' }) >= 0)
            return FormatParenthesizedName(raw);

        // Any name of four characters or fewer is returned unchanged before the map is checked, so
        // map entries only take effect for longer names.
        if (raw.Length <= 4)
            return raw;

        if (DianHuaShiHighShortMap.TryGetValue(raw, out string? mapped))
            return mapped;

        // Names with 高级 or 超级 that are not in the map keep one marker character plus the next two
        // characters, so 超级ABCD becomes 超AB.
        if (raw.StartsWith("高级", StringComparison.Ordinal) && raw.Length > 2)
            return "高" + TakePrefix(raw[2..].Trim(), 2);
        if (raw.StartsWith("超级", StringComparison.Ordinal) && raw.Length > 2)
            return "超" + TakePrefix(raw[2..].Trim(), 2);

        return TakePrefix(raw, 4);
    }

    public static string? FormatSceneShort(string? rawScene)
    {
        string? scene = StripDisambiguationSuffix(rawScene);
        if (string.IsNullOrEmpty(scene))
            return null;

        // The exact-name map is checked first, then the name is cut to two characters, so an
        // unlisted name ABCD gives AB.
        if (SceneShortMap.TryGetValue(scene, out string? shortName))
            return shortName;

        return TakePrefix(scene, 2);
    }

    public static string? FormatYuanXiaoKind(string? rawKind)
    {
        string kind = rawKind?.Trim() ?? string.Empty;
        if (string.IsNullOrEmpty(kind))
            return null;

        // The characters are tested in this fixed order and the first hit wins, so a kind
        // containing both 攻 and 防 gives 攻资. Unmatched kinds are cut to two characters.
        if (kind.Contains('攻')) return "攻资";
        if (kind.Contains('防')) return "防资";
        if (kind.Contains('体')) return "体资";
        if (kind.Contains('法')) return "法资";
        if (kind.Contains('速')) return "速资";
        if (kind.Contains('躲')) return "躲资";

        return TakePrefix(kind, 2);
    }

    private static ItemFamily ClassifyFamily(string itemName, int itemId, string[]? tags)
    {
        // The id test runs before the name is even read, so it overrides every name rule.
        if (itemId == ItemIdZhongLingShi)
            return ItemFamily.ZhongLingShi;

        // Name rules run from top to bottom and the first match wins, so their order decides
        // overlaps. For example, a name containing both 内丹 and 点化石 becomes InnerPill.
        string name = itemName?.Trim() ?? string.Empty;
        if (name.Length > 0)
        {
            if (name.Contains("魔兽要诀", StringComparison.Ordinal))
                return ItemFamily.SkillBook;
            if (name.Contains("内丹", StringComparison.Ordinal))
                return ItemFamily.InnerPill;
            if (name.Contains("点化石", StringComparison.Ordinal))
                return ItemFamily.DianHuaShi;
            if (name.Contains("钟灵石", StringComparison.Ordinal))
                return ItemFamily.ZhongLingShi;
            if (name is "天眼珠" or "三眼天珠" or "九眼天珠")
                return ItemFamily.TianYanZhu;
            if (name == "元宵" || name.EndsWith("元宵", StringComparison.Ordinal))
                return ItemFamily.YuanXiao;
            // Scene items match either exact names or the two listed suffixes, so any name ending
            // in one of those suffixes also counts.
            if (name is "藏宝图" or "高级藏宝图" or "玲珑宝图" or "超级藏宝图" ||
                name is "导标旗" or "合成旗" or "超级合成旗" ||
                name.EndsWith("导标旗", StringComparison.Ordinal) ||
                name.EndsWith("合成旗", StringComparison.Ordinal))
                return ItemFamily.SceneItem;
            if (name is "制造指南书" or "灵饰指南书" or "上古锻造图策")
                return ItemFamily.BlueprintBook;
            if (name.StartsWith("精魄灵石", StringComparison.Ordinal))
                return ItemFamily.JingPoStone;
            if (name is "如意丹" or "人参果" or "超级人参果")
                return ItemFamily.FiveStatItem;
            if (name == "鬼谷子" || name.Contains("鬼谷子", StringComparison.Ordinal))
                return ItemFamily.GuiGuZi;
            if (name == "怪物卡片" || name.Contains("变身卡", StringComparison.Ordinal))
                return ItemFamily.TransformCard;
            if (name.EndsWith("符石", StringComparison.Ordinal))
                return ItemFamily.FuShi;
            if (name == "强化符" || name.EndsWith("强化符", StringComparison.Ordinal))
                return ItemFamily.EnhanceTalisman;
            if (name == "灵犀玉" || (name.Contains("灵犀玉", StringComparison.Ordinal) &&
                                     !name.Contains("礼包", StringComparison.Ordinal)))
                return ItemFamily.LingXiYu;
            // Besides the exact names in the set, prefix, suffix and substring tests catch graded
            // variants of the same items.
            if (LevelOnlyItemNames.Contains(name) ||
                name.StartsWith("玄灵珠", StringComparison.Ordinal) ||
                name.EndsWith("图鉴", StringComparison.Ordinal) ||
                name.Contains("碎石锤", StringComparison.Ordinal))
            {
                return ItemFamily.LevelOnly;
            }
            if (QualityItemNames.Contains(name))
                return ItemFamily.QualityItem;
        }

        // Tags are read only when no name rule matched or the name is blank, and they can lead
        // only to QualityItem.
        if (tags != null)
        {
            foreach (string tag in tags)
            {
                if (tag is "三级药品质" or "类别.药品" or "类别.烹饪")
                    return ItemFamily.QualityItem;
            }
        }

        return ItemFamily.Generic;
    }

    /// <summary>
    /// Each value selects one branch of FormatBottomForFamily; Generic falls to the default branch
    /// there.
    /// </summary>
    private enum ItemFamily
    {
        Generic,
        SkillBook,
        InnerPill,
        DianHuaShi,
        ZhongLingShi,
        TianYanZhu,
        YuanXiao,
        SceneItem,
        BlueprintBook,
        JingPoStone,
        LevelOnly,
        FiveStatItem,
        GuiGuZi,
        TransformCard,
        FuShi,
        EnhanceTalisman,
        LingXiYu,
        QualityItem,
    }

    private static string? FormatBottomForFamily(
        ItemFamily family,
        JsonElement? obj,
        string? rawType,
        string? rawLevel,
        string? rawQuality,
        out bool qualityConsumed)
    {
        // Set before the switch because every branch returns directly; only QualityItem and the
        // last fallback of the default branch set it to true.
        qualityConsumed = false;

        switch (family)
        {
            case ItemFamily.SkillBook:
            {
                // Each branch reads its own key list from the instance object and falls back to
                // rawType, which Resolve took from the wider ExtractRawType key list or from the
                // input.
                string? skill = ReadString(obj, "技能", "类型", "种类") ?? rawType;
                return FormatSkillBook(skill);
            }
            case ItemFamily.InnerPill:
            {
                string? skill = ReadString(obj, "技能", "类型", "种类", "名称") ?? rawType;
                skill = StripDisambiguationSuffix(skill);
                // A single 高级 or 低级 prefix is removed before the name is cut to four characters.
                if (skill!.StartsWith("高级", StringComparison.Ordinal) ||
                    skill.StartsWith("低级", StringComparison.Ordinal))
                {
                    skill = skill[2..].Trim();
                }
                return string.IsNullOrEmpty(skill) ? null : TakePrefix(skill, 4);
            }
            case ItemFamily.DianHuaShi:
            {
                string? skill = ReadString(obj, "技能", "类型", "种类") ?? rawType;
                return FormatDianHuaShi(skill);
            }
            case ItemFamily.ZhongLingShi:
            {
                string? trait = ReadString(obj, "Type", "类型", "特性", "种类") ?? rawType;
                string? name = NormalizeZhongLingShiTrait(StripDisambiguationSuffix(trait));
                // The level comes from the object first and falls back to the normalized rawLevel
                // only when the object has no positive value. The branches below repeat this rule.
                int level = ReadPositiveInt(obj, "Level", "等级");
                if (level <= 0 && int.TryParse(rawLevel, out int lv) && lv > 0)
                    level = lv;
                // A name made only of digits gets a · separator so it stays apart from the level:
                // name 3 with level 5 gives 3·5 rather than 35. A text name is joined to the level
                // directly.
                if (!string.IsNullOrEmpty(name) && level > 0)
                    return IsAllAsciiDigits(name) ? $"{name}·{level}" : $"{name}{level}";
                if (!string.IsNullOrEmpty(name))
                    return TakePrefix(name, 4);
                return level > 0 ? $"{level}级" : null;
            }
            case ItemFamily.TianYanZhu:
            {
                int level = ReadPositiveInt(obj, "等级", "Level");
                if (level <= 0 && int.TryParse(rawLevel, out int lv) && lv > 0)
                    level = lv;
                int spirit = ReadPositiveInt(obj, "灵气");
                // Level 3 with spirit 120 gives 3/120灵. Either value alone gives its own short
                // form, and neither gives null.
                if (level > 0 && spirit > 0)
                    return $"{level}/{spirit}灵";
                if (level > 0)
                    return $"{level}级";
                if (spirit > 0)
                    return $"{spirit}灵";
                return null;
            }
            case ItemFamily.YuanXiao:
            {
                string? kind = ReadString(obj, "种类", "类型", "属性类型") ?? rawType;
                return FormatYuanXiaoKind(kind);
            }
            case ItemFamily.SceneItem:
            {
                string? scene = ReadString(obj, "场景", "地图", "类型", "种类") ?? rawType;
                return FormatSceneShort(scene);
            }
            case ItemFamily.BlueprintBook:
            {
                string? part = ReadString(obj, "灵饰部位", "部位", "类型", "种类") ?? rawType;
                string partName = NormalizeBlueprintPart(part);
                int level = ReadPositiveInt(obj, "等级", "Level");
                if (level <= 0 && int.TryParse(rawLevel, out int lv) && lv > 0)
                    level = lv;
                // The order of preference is part plus level, then the part alone, then the level
                // alone.
                if (!string.IsNullOrEmpty(partName) && level > 0)
                    return $"{partName}{level}";
                if (!string.IsNullOrEmpty(partName))
                    return partName;
                return level > 0 ? $"{level}级" : null;
            }
            case ItemFamily.JingPoStone:
            {
                string? attr = ReadString(obj, "属性类型", "类型", "种类") ?? rawType;
                string? attrName = TakePrefix(StripDisambiguationSuffix(attr), 2);
                int level = ReadPositiveInt(obj, "等级", "Level");
                if (level <= 0 && int.TryParse(rawLevel, out int lv) && lv > 0)
                    level = lv;
                // Unlike the blueprint branch, the level alone is preferred over the attribute
                // alone.
                if (!string.IsNullOrEmpty(attrName) && level > 0)
                    return $"{attrName}{level}";
                if (level > 0)
                    return $"{level}级";
                return string.IsNullOrEmpty(attrName) ? null : attrName;
            }
            case ItemFamily.LevelOnly:
            {
                int level = ReadPositiveInt(obj, "等级", "Level");
                if (level <= 0 && int.TryParse(rawLevel, out int lv) && lv > 0)
                    level = lv;
                return level > 0 ? $"{level}级" : null;
            }
            case ItemFamily.FiveStatItem:
                return FormatFiveStatItem(obj, rawType);
            case ItemFamily.GuiGuZi:
            {
                string? formation = ReadString(obj, "阵法类型", "类型", "种类") ?? rawType;
                string? name = StripDisambiguationSuffix(formation);
                return string.IsNullOrEmpty(name) ? null : TakePrefix(name, 4);
            }
            case ItemFamily.TransformCard:
            {
                string? form = ReadString(obj, "造型", "怪物", "类型", "种类") ?? rawType;
                string? name = StripDisambiguationSuffix(form);
                // The trailing card words are tried from longest to shortest. The single character
                // 卡 is removed only from names of three or more characters, so a two-character
                // name ending in it stays whole.
                if (name!.EndsWith("变身卡", StringComparison.Ordinal))
                    name = name[..^3];
                else if (name.EndsWith("卡片", StringComparison.Ordinal))
                    name = name[..^2];
                else if (name.Length >= 3 && name.EndsWith("卡", StringComparison.Ordinal))
                    name = name[..^1];
                name = name.Trim();
                return string.IsNullOrEmpty(name) ? null : TakePrefix(name, 4);
            }
            case ItemFamily.FuShi:
            {
                string? fu = ReadString(obj, "符石名称", "属性", "属性类型", "类型", "种类") ?? rawType;
                string? name = StripDisambiguationSuffix(fu);
                // A non-empty name always wins; the level is read only when there is no name.
                if (!string.IsNullOrEmpty(name))
                    return TakePrefix(name, 4);
                int level = ReadPositiveInt(obj, "等级", "Level");
                if (level <= 0 && int.TryParse(rawLevel, out int lv) && lv > 0)
                    level = lv;
                return level > 0 ? $"{level}级" : null;
            }
            case ItemFamily.EnhanceTalisman:
            {
                string? skill = ReadString(obj, "技能", "属性类型", "类型", "种类") ?? rawType;
                // The attribute is cut to two characters. As in the JingPoStone branch, attribute
                // plus level comes first, then the level alone, then the attribute alone.
                string? attr = TakePrefix(StripDisambiguationSuffix(skill), 2);
                int level = ReadPositiveInt(obj, "等级", "Level");
                if (level <= 0 && int.TryParse(rawLevel, out int lv) && lv > 0)
                    level = lv;
                if (!string.IsNullOrEmpty(attr) && level > 0)
                    return $"{attr}{level}";
                if (level > 0)
                    return $"{level}级";
                return string.IsNullOrEmpty(attr) ? null : attr;
            }
            case ItemFamily.LingXiYu:
            {
                string? trait = ReadString(obj, "特性", "类型", "种类") ?? rawType;
                // The trait keeps three characters, unlike the two kept in the neighbouring
                // branches.
                string? traitName = TakePrefix(StripDisambiguationSuffix(trait), 3);
                int level = ReadPositiveInt(obj, "等级", "Level");
                if (level <= 0 && int.TryParse(rawLevel, out int lv) && lv > 0)
                    level = lv;
                if (!string.IsNullOrEmpty(traitName) && level > 0)
                    return $"{traitName}{level}";
                if (level > 0)
                    return $"{level}级";
                return string.IsNullOrEmpty(traitName) ? null : traitName;
            }
            case ItemFamily.QualityItem:
            {
                if (!string.IsNullOrEmpty(rawQuality))
                {
                    qualityConsumed = true;
                    return rawQuality + "品";
                }
                return null;
            }
            default:
            {
                // Up to four type characters are joined with the level. The quality appears here
                // only when both type and level are missing, and then it is kept out of the
                // top-right slot.
                string? typeName = StripDisambiguationSuffix(rawType);
                int level = ReadPositiveInt(obj, "等级", "Level", "层数");
                if (level <= 0 && int.TryParse(rawLevel, out int lv) && lv > 0)
                    level = lv;
                if (!string.IsNullOrEmpty(typeName) && level > 0)
                    return $"{TakePrefix(typeName, 4)}{level}";
                if (!string.IsNullOrEmpty(typeName))
                    return TakePrefix(typeName, 4);
                if (level > 0)
                    return $"{level}级";
                if (!string.IsNullOrEmpty(rawQuality))
                {
                    qualityConsumed = true;
                    return rawQuality + "品";
                }
                return null;
            }
        }
    }

    private static string NormalizeBlueprintPart(string? raw)
    {
        string? part = StripDisambiguationSuffix(raw);
        if (string.IsNullOrEmpty(part))
            return string.Empty;

        // A leading 召唤兽 is dropped, two specific names get fixed short forms, and all other names
        // keep two characters. The result is empty rather than null.
        if (part.StartsWith("召唤兽", StringComparison.Ordinal))
            part = part[3..].Trim();
        if (part == "靴子") return "靴";
        if (part == "双短剑") return "双剑";
        return TakePrefix(part, 2);
    }

    private static string? FormatFiveStatItem(JsonElement? obj, string? rawType)
    {
        string? element = ReadString(obj, "五行");
        string? type = ReadString(obj, "类型", "属性类型", "种类");
        // When both 五行 and a type are present, the result is one element character, a ·, and two
        // type characters.
        if (!string.IsNullOrEmpty(element) && !string.IsNullOrEmpty(type))
            return TakePrefix(element, 1) + "·" + TakePrefix(type, 2);

        string raw = !string.IsNullOrEmpty(element) ? element : !string.IsNullOrEmpty(type) ? type : rawType ?? string.Empty;
        raw = StripDisambiguationSuffix(raw) ?? string.Empty;
        if (string.IsNullOrEmpty(raw))
            return null;

        // Otherwise one source string is split on spaces (including the ideographic space),
        // dashes, slashes, · and colons. Two or more parts combine the same way, so A-BCD gives
        // A·BC, and a single part is cut to four characters.
        string[] parts = raw.Split(new[] { ' ', '\t', '\u3000', '-', '/', '·', ':' }, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length >= 2)
            return TakePrefix(parts[0], 1) + "·" + TakePrefix(parts[1], 2);
        return TakePrefix(raw, 4);
    }

    private static string? ResolveStack(string? rawStack, bool isStackable, bool isStockBadge)
    {
        if (!isStackable || string.IsNullOrWhiteSpace(rawStack))
            return null;

        string trimmed = rawStack.Trim();
        if (int.TryParse(trimmed, out int n))
        {
            // Stock badges show any count of zero or more. Normal stacks show only counts above
            // one, so a single item shows no number.
            bool show = isStockBadge ? n >= 0 : n > 1;
            if (!show)
                return null;
            // Counts of 10000 and above are shown in units of 万 with at most one decimal, using
            // the current culture's decimal separator: 12345 gives 1.2万 and 100000 gives 10万.
            return n >= 10000 ? $"{n / 10000d:0.#}万" : n.ToString();
        }
        // Text that does not parse as an integer is shown as given, apart from trimming.
        return trimmed;
    }

    /// <summary>
    /// Returns the first key whose value is a JSON string with non-blank text. Numbers, booleans
    /// and blank strings are skipped, and null or non-object input gives null.
    /// </summary>
    private static string? ReadString(JsonElement? obj, params string[] keys)
    {
        if (obj is not { ValueKind: JsonValueKind.Object } element)
            return null;

        foreach (string key in keys)
        {
            if (element.TryGetProperty(key, out JsonElement value) &&
                value.ValueKind == JsonValueKind.String)
            {
                string? text = value.GetString()?.Trim();
                if (!string.IsNullOrEmpty(text))
                    return text;
            }
        }
        return null;
    }

    private static int ReadPositiveInt(JsonElement? obj, params string[] keys)
    {
        if (obj is not { ValueKind: JsonValueKind.Object } element)
            return 0;

        foreach (string key in keys)
        {
            if (!element.TryGetProperty(key, out JsonElement value))
                continue;

            // Each key is tried as a 32-bit integer, then as a larger or fractional number cut
            // toward zero (3.7 gives 3), then as a string that may end in 级, such as "12级". A key
            // that fails all three checks falls through to the next key.
            if (value.ValueKind == JsonValueKind.Number &&
                value.TryGetInt32(out int n) && n > 0)
                return n;

            // The upper bound keeps the cast to int within range for very large numbers.
            if (value.ValueKind == JsonValueKind.Number &&
                value.TryGetDouble(out double d) && d > 0 && d <= int.MaxValue)
                return (int)d;

            if (value.ValueKind == JsonValueKind.String)
            {
                string? normalized = NormalizePositiveLevelString(value.GetString());
                if (normalized != null &&
                    int.TryParse(normalized, out int s) && s > 0)
                    return s;
            }
        }
        return 0;
    }

    private static string? NormalizePositiveIntString(string? raw)
    {
        if (string.IsNullOrWhiteSpace(raw))
            return null;
        string t = raw.Trim();
        // Parsing and reprinting gives canonical text, so " 07 " becomes "7". Zero or negative
        // values give null.
        return int.TryParse(t, out int q) && q > 0 ? q.ToString() : null;
    }

    private static string? NormalizePositiveLevelString(string? raw)
    {
        if (string.IsNullOrWhiteSpace(raw))
            return null;
        string t = raw.Trim();
        // A trailing 级 is removed only when something comes before it, so "级" alone is left as it
        // is and then fails to parse.
        if (t.EndsWith("级", StringComparison.Ordinal) && t.Length > 1)
            t = t[..^1].Trim();
        return int.TryParse(t, out int n) && n > 0 ? n.ToString() : null;
    }

    private static string? CleanNullable(string? raw)
    {
        if (string.IsNullOrWhiteSpace(raw))
            return null;
        return raw.Trim();
    }

    /// <summary>
    /// Counts UTF-16 code units. Null or empty input gives an empty string, and shorter strings are
    /// returned whole.
    /// </summary>
    private static string TakePrefix(string s, int maxLen)
    {
        if (string.IsNullOrEmpty(s))
            return string.Empty;
        return s.Length > maxLen ? s[..maxLen] : s;
    }

    private static bool IsAllAsciiDigits(string s)
    {
        if (string.IsNullOrEmpty(s))
            return false;
        foreach (char c in s)
        {
            // Only the ASCII digits 0 to 9 pass, so full-width digits or a minus sign make the
            // result false.
            if (c < '0' || c > '9')
                return false;
        }
        return true;
    }

    private static JsonElement? TryParseObject(string? json)
    {
        if (string.IsNullOrWhiteSpace(json))
            return null;
        try
        {
            using JsonDocument doc = JsonDocument.Parse(json);
            if (doc.RootElement.ValueKind != JsonValueKind.Object)
                return null;
            // Clone copies the root into a standalone element because the document is disposed
            // when the using scope ends.
            return doc.RootElement.Clone();
        }
        catch
        {
            // Any parse failure gives null instead of passing the exception to the caller.
            return null;
        }
    }
}
