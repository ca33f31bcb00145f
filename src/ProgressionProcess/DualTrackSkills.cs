/*
 * Prices the next level of a skill on one of two tracks, and derives two standalone values: a
 * sect-skill level gated on a comprehension count, and a capped drop-rate bonus.
 * EvaluateUpgradeQuote computes every cost first and then checks mentor unlock, level cap and
 * proficiency in that order, so a refused quote still carries full prices. It gets its proficiency
 * threshold from ComputeRequiredProficiencyForUpgrade. No method keeps state.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.ProgressionProcess;

/// <summary>
/// JSON shape of the skill config under snake_case keys; the calculator's parameter defaults come
/// from its own constants, not from this record.
/// </summary>
public sealed record DualTrackSkillConfigDocument(
    [property: JsonPropertyName("schema_version")] string SchemaVersion,
    [property: JsonPropertyName("default_shared_cost_multiplier")] double DefaultSharedCostMultiplier,
    [property: JsonPropertyName("min_shared_cost_multiplier")] double MinSharedCostMultiplier,
    [property: JsonPropertyName("max_shared_cost_multiplier")] double MaxSharedCostMultiplier,
    [property: JsonPropertyName("steal_card_drop_rate_per_level")] double StealCardDropRatePerLevel,
    [property: JsonPropertyName("skills")] IReadOnlyList<DualTrackSkillDefinition> Skills);

/// <summary>
/// 双轨技能升级计算器。
/// </summary>
public static class DualTrackSkillCalculator
{
    public const string StealSkillId    = "miao_shou_kong_kong";
    public const string CookingSkillId  = "peng_ren_ji_qiao";
    public const string AlchemySkillId  = "zhong_yao_yi_li";

    /// <summary>
    /// EvaluateUpgradeQuote clamps any passed multiplier into Min..Max for account-shared skills,
    /// so 9.5 becomes 8.0.
    /// </summary>
    public const double DefaultSharedMultiplier = 7.0;
    public const double MinSharedMultiplier     = 6.0;
    public const double MaxSharedMultiplier     = 8.0;
    public const double StealCardDropRatePerLevel = 0.0025;

    public static int ComputeSectSkillEffectiveLevel(
        int characterLevel,
        int comprehensionCount,
        int requiredComprehensionCount = 5)
    {
        // A non-positive requirement is raised to 1; with the default 5, a count of 4 returns 0
        // and a count of 5 returns the character level, at least 1.
        int needed = Math.Max(1, requiredComprehensionCount);
        if (comprehensionCount < needed)
            return 0;
        return Math.Max(1, characterLevel);
    }

    public static double ComputeStealCardDropRateBonus(
        int miaoShouLevel,
        double ratePerLevel = StealCardDropRatePerLevel,
        int maxLevel = 100)
    {
        // Level 150 with defaults clamps to 100, giving 100 × 0.0025 = 0.25, rounded to six
        // decimal places.
        int clamped = Math.Clamp(miaoShouLevel, 0, Math.Max(1, maxLevel));
        return Math.Round(clamped * ratePerLevel, 6, MidpointRounding.AwayFromZero);
    }

    public static int ComputeRequiredProficiencyForUpgrade(DualTrackSkillDefinition skill, int targetLevel)
    {
        // Character-independent skills and target level 1 need none; otherwise 50 per level at
        // target 3 gives 2 × 50 = 100.
        if (skill.Track != SkillTrackKind.TrackB_AccountShared || targetLevel <= 1)
            return 0;
        int perLevel = Math.Max(1, skill.BaseProficiencyPerLevel);
        return (targetLevel - 1) * perLevel;
    }

    public static SkillUpgradeQuote EvaluateUpgradeQuote(
        DualTrackSkillDefinition skill,
        int currentLevel,
        int currentProficiency,
        bool isMentorUnlocked,
        double sharedCostMultiplier = DefaultSharedMultiplier)
    {
        int targetLevel = currentLevel + 1;

        double multi = skill.Track == SkillTrackKind.TrackB_AccountShared
            ? Math.Clamp(sharedCostMultiplier, MinSharedMultiplier, MaxSharedMultiplier)
            : 1.0;

        // Base silver never drops below 100: 200 per level at target 3 gives 600.
        long silver = Math.Max(100, skill.BaseSilverCostPerLevel * Math.Max(1, targetLevel));
        int prof = ComputeRequiredProficiencyForUpgrade(skill, targetLevel);
        long exp;
        long sharedSilver;
        int guildContrib;

        if (skill.Track == SkillTrackKind.TrackA_CharacterIndependent)
        {
            exp = Math.Max(100, skill.BaseExpCostPerLevel * Math.Max(1, targetLevel));
            sharedSilver = silver;
            guildContrib = 0;
        }
        else
        {
            exp = 0;
            // Any track other than A pays no experience; shared silver here is 600 × 7 = 4200.
            sharedSilver = (long)Math.Round(silver * multi, MidpointRounding.AwayFromZero);
            // (targetLevel + 4) / 5 is the ceiling of targetLevel / 5, so targets 1–5 use one unit
            // and 6–10 use two; 10 per unit at multiplier 7 gives 70.
            int baseDevelop = Math.Max(1, skill.BaseGuildContribPerLevel * Math.Max(1, (targetLevel + 4) / 5));
            guildContrib = (int)Math.Round(baseDevelop * multi, MidpointRounding.AwayFromZero);
        }

        // Because this gate comes first, a locked mentor is reported even when the skill is also
        // at its cap.
        if (!isMentorUnlocked)
        {
            return new SkillUpgradeQuote(
                skill.SkillId, skill.NameZh, skill.Track, currentLevel, targetLevel,
                isMentorUnlocked, currentProficiency, prof, multi,
                silver, exp, sharedSilver, guildContrib,
                false, "MENTOR_NOT_UNLOCKED",
                $"尚未完成【{skill.MentorNameZh}】支线解锁（需标记：{skill.UnlockStoryFlag}）。");
        }

        if (targetLevel > skill.MaxLevel)
        {
            return new SkillUpgradeQuote(
                skill.SkillId, skill.NameZh, skill.Track, currentLevel, targetLevel,
                isMentorUnlocked, currentProficiency, prof, multi,
                silver, exp, sharedSilver, guildContrib,
                false, "MAX_LEVEL_REACHED",
                $"【{skill.NameZh}】已达最高等级 {skill.MaxLevel} 级。");
        }

        if (skill.Track == SkillTrackKind.TrackB_AccountShared && currentProficiency < prof)
        {
            return new SkillUpgradeQuote(
                skill.SkillId, skill.NameZh, skill.Track, currentLevel, targetLevel,
                isMentorUnlocked, currentProficiency, prof, multi,
                silver, exp, sharedSilver, guildContrib,
                false, "PROFICIENCY_INSUFFICIENT",
                $"共享生活技能【{skill.NameZh}】升至 {targetLevel} 级需劳动熟练度 {prof}，当前仅 {currentProficiency}。");
        }

        // Success is the only outcome with a null reason code.
        return new SkillUpgradeQuote(
            skill.SkillId, skill.NameZh, skill.Track, currentLevel, targetLevel,
            isMentorUnlocked, currentProficiency, prof, multi,
            silver, exp, sharedSilver, guildContrib,
            true, null, "可升级");
    }
}
