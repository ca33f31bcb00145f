/*
 * Lists 23 target-selector strings and collects all of them in AllValid. It answers two separate
 * questions: whether a string is a known selector, and whether it is one of the seven selectors
 * that IsGroup names. IsGroup does not check validity first, and validity does not imply grouping.
 * For example, enemy_group passes both checks, while random_enemy passes only IsValid.
 */
namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Enums;

/// <summary>
/// 目标 selector 值域。
/// </summary>
public static class TargetSelector
{
    /// <summary>
    /// Each value is lowercase snake_case and matching is exact, so Caster or PRIMARY_TARGET from
    /// data would not match.
    /// </summary>
    public const string Caster = "caster";
    public const string PrimaryTarget = "primary_target";
    public const string AllPrimaryTargets = "all_primary_targets";
    public const string AllEnemies = "all_enemies";
    public const string AllAllies = "all_allies";
    public const string EnemyGroup = "enemy_group";
    public const string AllyGroup = "ally_group";
    public const string RandomEnemy = "random_enemy";
    public const string RandomOtherEnemy = "random_other_enemy";
    public const string RandomAlly = "random_ally";
    public const string Self = "self";
    public const string LowestHpAlly = "lowest_hp_ally";
    public const string LowestHpEnemy = "lowest_hp_enemy";
    public const string HighestDamageAlly = "highest_damage_ally";
    public const string HighestDamageEnemy = "highest_damage_enemy";
    public const string AspectHolder = "aspect_holder";
    public const string AspectSource = "aspect_source";
    public const string Owner = "owner";
    public const string Master = "master";
    public const string CurrentTarget = "current_target";
    public const string StoredTarget = "stored_target";
    public const string AllFloatingEnemies = "all_floating_enemies";
    public const string SecondaryTargets = "secondary_targets";

    /// <summary>
    /// Contains all 23 constants. The "group 类" note inside it also sits above Owner, Master,
    /// CurrentTarget and StoredTarget, but IsGroup does not count those four.
    /// </summary>
    public static readonly System.Collections.Generic.HashSet<string> AllValid = new()
    {
        Caster, PrimaryTarget, AllPrimaryTargets,
        AllEnemies, AllAllies,
        RandomEnemy, RandomOtherEnemy, RandomAlly,
        Self,
        LowestHpAlly, LowestHpEnemy,
        HighestDamageAlly, HighestDamageEnemy,
        AspectHolder, AspectSource,
        // group 类
        EnemyGroup, AllyGroup,
        Owner, Master, CurrentTarget, StoredTarget,
        AllFloatingEnemies, SecondaryTargets,
    };

    /// <summary>
    /// Null and empty are rejected before the set lookup, unlike SkillSourceType.IsValid, which
    /// accepts them.
    /// </summary>
    public static bool IsValid(string? sel) => !string.IsNullOrEmpty(sel) && AllValid.Contains(sel);

    /// <summary>
    /// Compares by exact string equality against seven fixed values, so null or any other string,
    /// including self or caster, returns false.
    /// </summary>
    public static bool IsGroup(string sel) =>
        sel == EnemyGroup || sel == AllyGroup || sel == AllEnemies || sel == AllPrimaryTargets
        || sel == AllAllies || sel == AllFloatingEnemies || sel == SecondaryTargets;
}
