/*
 * Describes the player side of a battle as received from the client: a party of characters, pets
 * and summons. Each character adds account, party, weapon and pet-carry data to the shared unit
 * fields. BattleParty finds members by linear scans over its lists, returning the first match or
 * null. Pets link to a character through a string owner id, not a numeric one, so GetPetsByOwner
 * only finds pets whose owner id has the "char_{id}" form, for example "char_42" for id 42.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Entities;

/// <summary>
/// The player's main battle character.
/// </summary>
public class BattleCharacter : BattleUnit
{
    // ---- Core Attributes ----
    [JsonPropertyName("account_id")]   public long AccountId { get; set; }
    [JsonPropertyName("class")]        public string Class { get; set; } = string.Empty;
    [JsonPropertyName("character_id")] public long CharacterId { get; set; }
    [JsonPropertyName("gender")]       public string Gender { get; set; } = string.Empty;
    [JsonPropertyName("faction")]      public string? Faction { get; set; }                  // nullable
    [JsonPropertyName("exp")]          public long Exp { get; set; }

    // ---- Party ----
    [JsonPropertyName("position_in_party")] public int? PositionInParty { get; set; }        // null if not in team
    [JsonPropertyName("is_leader")]         public bool IsLeader { get; set; }
    /// <summary>
    /// Null means no pet id was sent; nothing here checks it against the party's Pets list.
    /// </summary>
    [JsonPropertyName("active_pet_id")]     public long? ActivePetId { get; set; }

    // ---- Weapon Specifics ----
    [JsonPropertyName("weapon_sub_class")] public int WeaponSubClass { get; set; }
    [JsonPropertyName("weapon_level")]     public int WeaponLevel { get; set; }
    [JsonPropertyName("has_matched_dual_axe")] public bool HasMatchedDualAxe { get; set; }

    // ---- Pet (Seal) specific data ----
    [JsonPropertyName("pet_carry_free_slots")] public int PetCarryFreeSlots { get; set; } = 99;   // 默认 99

    // ---- Weapon Specific ----
    [JsonPropertyName("weapon_specific")] public WeaponSpecificData? WeaponSpecific { get; set; }
}

/// <summary>武器专属数据。</summary>
public sealed class WeaponSpecificData
{
    /// <summary>
    /// Only the JsonPropertyName keys matter on the wire, so the C# property names can change
    /// without affecting the JSON, but changing a key breaks existing data.
    /// </summary>
    [JsonPropertyName("门派")] public string Sect { get; set; } = string.Empty;
    [JsonPropertyName("类型")] public string Kind { get; set; } = string.Empty;
    [JsonPropertyName("数值")] public int Value { get; set; }
}

/// <summary>
/// Represents a player's entire party sent from the client.
/// </summary>
public class BattleParty
{
    [JsonPropertyName("account_id")]     public long AccountId { get; set; }
    [JsonPropertyName("formation_name")] public string FormationName { get; set; } = string.Empty;
    [JsonPropertyName("characters")]     public List<BattleCharacter> Characters { get; set; } = new();
    [JsonPropertyName("pets")]           public List<BattlePet> Pets { get; set; } = new();
    [JsonPropertyName("summons")]        public List<BattleSummon> Summons { get; set; } = new();

    /// <summary>
    /// Returns the first character with that id, so a duplicated id hides later entries; returns
    /// null when none matches or the list is empty.
    /// </summary>
    public BattleCharacter? GetCharacter(long charId)
        => Characters.FirstOrDefault(c => c.CharacterId == charId);

    /// <summary>
    /// Takes the first character in list order, with no check on leader flag or position; returns
    /// null for an empty party.
    /// </summary>
    public BattleCharacter? GetAnyCharacter()
        => Characters.FirstOrDefault();

    public BattlePet? GetPet(long petId)
        => Pets.FirstOrDefault(p => p.PetId == petId);

    /// <summary>
    /// Owner ids are stored as "char_{id}" (see LineupBattleFixture).
    /// </summary>
    public IEnumerable<BattlePet> GetPetsByOwner(long charId)
        => Pets.Where(p => p.OwnerCharacterInstanceId == $"char_{charId}");
}
