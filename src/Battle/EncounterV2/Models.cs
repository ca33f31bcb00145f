/*
 * Enumerations for encounter level scaling, slot roles, gambit actions and targeting, affix damage
 * categories and an adaptation state. None of them holds logic. The first five carry
 * JsonStringEnumConverter, so System.Text.Json reads and writes them by member name rather than by
 * number.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Battle.EncounterV2
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum EncounterLevelScalingMode
    {
        TeamAvg,
        TeamMax,
        FixedMap,
        TierCapped
    }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum SlotRole
    {
        Normal,
        Boss,
        NeutralProtected,
        SummonedAdd,
        BonusFragile
    }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum GambitActionType
    {
        Skill,
        NormalAttack,
        Defend,
        Summon
    }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum GambitTargetSide
    {
        Enemy,
        Ally,
        Self
    }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum GambitTargetPolicy
    {
        RandomAlive,
        LowestHp,
        LowestHpPct,
        HighestHp,
        FastestSpeed,
        LowestPhysDef,
        LowestMagDef,
        TeamFocusTarget,
        DeadBossFirstThenDeadAlly,
        DeadAlly,
        LowestHpAlly,
        SealedAlly,
        Self
    }

    /// <summary>
    /// This enum has no converter, so System.Text.Json writes it as a number. Its values start at
    /// 1, so 0, which is what default(AffixDamageCategory) yields, has no name.
    /// </summary>
    public enum AffixDamageCategory
    {
        Physical = 1,
        Magic = 2
    }

    /// <summary>
    /// No numbers are set, so Neutral is 0 and is the default, PhysicalImmune is 1 and MagicImmune
    /// is 2.
    /// </summary>
    public enum GuixuAdaptationState
    {
        Neutral,
        PhysicalImmune,
        MagicImmune
    }
}
