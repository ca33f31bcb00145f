namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// One enemy of a party battle, as EncounterSixLayerCalculator.ToPartyBattleEnemyDtos fills it.
/// No JsonPropertyName: the wire names come from the serializer's snake_case policy, and the
/// Chinese names go out unchanged.
/// </summary>
public sealed class PartyBattleEnemyDto
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Model { get; set; } = string.Empty;
    public string Element { get; set; } = string.Empty;
    public int Level { get; set; }
    public int Hp { get; set; }
    public int Mp { get; set; }
    public int Damage { get; set; }
    public int MagicDamage { get; set; }
    public int Defense { get; set; }
    public int MagicDefense { get; set; }
    public int Speed { get; set; }
    public int Hit { get; set; }
    public int Dodge { get; set; }
    public int PhysicalCritLevel { get; set; }
    public int MagicCritLevel { get; set; }
    public List<string> Skills { get; set; } = [];

    /// <summary>"头领" marks a boss; compared as data.</summary>
    public string Variant { get; set; } = string.Empty;
    public bool Catchable { get; set; }
    public bool IsHidden { get; set; }
    public bool IsMutated { get; set; }

    /// <summary>Formation name; set on the first enemy only, empty on the others.</summary>
    public string 附加阵法 { get; set; } = string.Empty;
    public double 物伤减少 { get; set; } = 1.0;
    public double 法伤减少 { get; set; } = 1.0;
    public int 攻击修炼 { get; set; }
    public int 防御修炼 { get; set; }
    public int 法术修炼 { get; set; }
    public int 抗法修炼 { get; set; }
    public int 固定伤害 { get; set; }
    public int 治疗能力 { get; set; }
    public int 封印命中等级 { get; set; }
    public int 抵抗封印等级 { get; set; }
}

/// <summary>
/// One skill of a party battle character. Source "装备特效" marks an equipment effect rather than a
/// skill (LineupBattleFixture).
/// </summary>
public sealed class PartyBattleSkillDto
{
    public string Name { get; set; } = string.Empty;
    public int Level { get; set; }
    public string Source { get; set; } = string.Empty;
}

/// <summary>
/// One pet of a party battle (fielded or carried on the bench). Zero stats mean "derive from the
/// level" on the reading side (LineupBattleFixture.BuildPlayerBattlePet).
/// </summary>
public sealed class PartyBattlePetDto
{
    public long Id { get; set; }
    public long AccountId { get; set; }
    public long OwnerCharacterId { get; set; }
    public string AuthCode { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Model { get; set; } = string.Empty;
    public string Kind { get; set; } = string.Empty;
    public string Element { get; set; } = string.Empty;
    public bool IsMutated { get; set; }
    public bool IsAdvanced { get; set; }
    public int Level { get; set; }
    public int Lifespan { get; set; }
    public int Loyalty { get; set; }
    public int Hp { get; set; }
    public int MaxHp { get; set; }
    public int Mp { get; set; }
    public int MaxMp { get; set; }
    public int Hit { get; set; }
    public int Damage { get; set; }
    public int MagicDamage { get; set; }
    public int MagicPower { get; set; }
    public int Defense { get; set; }
    public int MagicDefense { get; set; }
    public int Speed { get; set; }
    public double HitRateBonusPct { get; set; }
    public int OwnerAttackCultivation { get; set; }
    public int OwnerMagicCultivation { get; set; }
    public int OwnerPhysicalDefenseCultivation { get; set; }
    public int OwnerMagicDefenseCultivation { get; set; }
    public List<string> Skills { get; set; } = [];
}
