using System.Text.Json;
using System.Text.Json.Serialization;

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
/// One skill of a party battle character ("skills" of a player entry). Nothing in the library reads a
/// field of it: the peer's fields are kept as they come (by name, unchanged) and written back on serialization.
/// </summary>
public sealed class PartyBattleSkillDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One pet of a party battle ("pets", "carried_bench_pets"). Nothing in the library reads a field of it:
/// the peer's fields are kept as they come (by name, unchanged) and written back on serialization.
/// </summary>
public sealed class PartyBattlePetDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}
