using System.Collections.Generic;
using Lordemex.SharedLogic.Network.Dto.Game;

namespace Lordemex.SharedLogic.BattleProcess.Scene
{
    /// <summary>
    /// A battle lineup that LineupBattleFixture.Build puts into a BattleRoom: placements by side
    /// ("player" / "enemy") and entity type ("character" / "pet" / "enemy"), the data of each
    /// entity, seed, initial HP percent and formation of each side, and initial statuses.
    /// </summary>
    public sealed class LineupSetupData
    {
        public List<LineupPlacementData> Placements { get; set; } = new();
        public List<LineupCharacterData> PlayerCharacters { get; set; } = new();
        public List<LineupPetData> PlayerPets { get; set; } = new();
        public List<LineupEnemyData> Enemies { get; set; } = new();
        /// <summary>0 keeps the room's own seed.</summary>
        public int Seed { get; set; }
        /// <summary>100 or less than 1 keeps HP as built.</summary>
        public int InitialHpPercentSide1 { get; set; } = 100;
        public int InitialHpPercentSide2 { get; set; } = 100;
        /// <summary>Empty means "普通".</summary>
        public string FormationSide1 { get; set; } = string.Empty;
        public string FormationSide2 { get; set; } = string.Empty;
        public List<InitialStatusData> InitialStatuses { get; set; } = new();
    }

    /// <summary>One slot of the lineup; EntityId is the Id of a character, pet or enemy entry.</summary>
    public sealed class LineupPlacementData
    {
        public string Side { get; set; } = string.Empty;
        public string EntityType { get; set; } = string.Empty;
        public int SlotIndex { get; set; }
        public long EntityId { get; set; }
    }

    /// <summary>A player character; stats of 0 are derived from level and attributes.</summary>
    public sealed class LineupCharacterData
    {
        public long Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public string School { get; set; } = string.Empty;
        public string Model { get; set; } = string.Empty;
        public string WeaponModel { get; set; } = string.Empty;
        public int WeaponSubClass { get; set; }
        public int WeaponLevel { get; set; }
        public bool HasMatchedDualAxe { get; set; }
        public int Level { get; set; }
        public int Constitution { get; set; }
        public int Magic { get; set; }
        public int Strength { get; set; }
        public int Stamina { get; set; }
        public int Agility { get; set; }
        public int Hp { get; set; }
        public int Mp { get; set; }
        public int MaxHp { get; set; }
        public int TrueMaxHp { get; set; }
        public int MaxMp { get; set; }
        public int Fury { get; set; }
        /// <summary>True when Hit..Speed below are real values, not to be derived.</summary>
        public bool HasRealDerived { get; set; }
        public int Hit { get; set; }
        public int Damage { get; set; }
        public int MagicDamage { get; set; }
        public int Defense { get; set; }
        public int MagicDefense { get; set; }
        public int Speed { get; set; }
        public ExtendedCombatStatsDto Ext { get; set; } = new();
        public int PetCarryFreeSlots { get; set; } = 99;
        public List<LineupSkillData> Skills { get; set; } = new();
        /// <summary>Meridian state read by MeridianRuntime.ApplyTo.</summary>
        public string MeridianJson { get; set; } = "{}";
    }

    /// <summary>A character skill; Source "装备特效" makes it an equipment effect.</summary>
    public sealed class LineupSkillData
    {
        public string Name { get; set; } = string.Empty;
        public int Level { get; set; }
        public string Source { get; set; } = string.Empty;
    }

    /// <summary>A player pet; stats of 0 are derived from level.</summary>
    public sealed class LineupPetData
    {
        public long Id { get; set; }
        public long AccountId { get; set; }
        public long OwnerCharacterId { get; set; }
        public string AuthCode { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Model { get; set; } = string.Empty;
        public string Kind { get; set; } = "宝宝";
        public string Element { get; set; } = string.Empty;
        public bool IsMutated { get; set; }
        public bool IsAdvanced { get; set; }
        public int Lifespan { get; set; } = 5000;
        public int Loyalty { get; set; } = 100;
        public int Level { get; set; }
        public int Hp { get; set; }
        public int Mp { get; set; }
        public int MaxHp { get; set; }
        public int MaxMp { get; set; }
        public int Hit { get; set; }
        public int Damage { get; set; }
        public int MagicDamage { get; set; }
        public int MagicPower { get; set; }
        public int Defense { get; set; }
        public int MagicDefense { get; set; }
        public int Speed { get; set; }
        public int OwnerAttackCultivation { get; set; }
        public int OwnerMagicCultivation { get; set; }
        public int OwnerPhysicalDefenseCultivation { get; set; }
        public int OwnerMagicDefenseCultivation { get; set; }
        public double HitRateBonusPct { get; set; }
        public List<string> Skills { get; set; } = new();
    }

    /// <summary>
    /// An enemy; a cultivation of 0 is derived from level (MonsterCultivationDeriver).
    /// 物伤减少 / 法伤减少 are damage-taken multipliers: 1 means no reduction.
    /// </summary>
    public sealed class LineupEnemyData
    {
        public long Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Model { get; set; } = string.Empty;
        public string Element { get; set; } = string.Empty;
        /// <summary>"头领" marks an elite boss.</summary>
        public string Variant { get; set; } = string.Empty;
        public int Level { get; set; }
        public int Hp { get; set; }
        public int Mp { get; set; }
        public int Hit { get; set; }
        public int Damage { get; set; }
        public int MagicDamage { get; set; }
        public int Defense { get; set; }
        public int MagicDefense { get; set; }
        public int Speed { get; set; }
        public int PhysicalCritLevel { get; set; }
        public List<string> Skills { get; set; } = new();
        public bool Catchable { get; set; }
        public bool IsHidden { get; set; }
        public bool IsMutated { get; set; }
        public double 物伤减少 { get; set; } = 1.0;
        public double 法伤减少 { get; set; } = 1.0;
        public string 附加阵法 { get; set; } = string.Empty;
        public int 攻击修炼 { get; set; }
        public int 法术修炼 { get; set; }
        public int 防御修炼 { get; set; }
        public int 抗法修炼 { get; set; }
        public int 固定伤害 { get; set; }
        public int 治疗能力 { get; set; }
        public int 封印命中等级 { get; set; }
        public int 抵抗封印等级 { get; set; }
    }

    /// <summary>A status put on side "side1" / "side2" at build; SlotIndex &lt; 0 means every unit.</summary>
    public sealed class InitialStatusData
    {
        public string Side { get; set; } = string.Empty;
        public int SlotIndex { get; set; }
        public string StatusName { get; set; } = string.Empty;
        /// <summary>0 takes the unit's level.</summary>
        public int Level { get; set; }
        /// <summary>0 means 999 rounds.</summary>
        public int Duration { get; set; }
    }
}
