/*
 * Holds one battle side's characters and pets, with lookups that scan the lists in order and
 * return the first match, or null when none matches.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Entities;

/// <summary>
/// BattleParty · 战盘侧边包裹容器（角色/宠物）。
/// </summary>
public class BattleParty
{
    [JsonPropertyName("characters")]
    public List<BattleCharacter> Characters { get; set; } = new();

    [JsonPropertyName("pets")]
    public List<BattlePet> Pets { get; set; } = new();

    public BattleCharacter? GetCharacter(long charId)
        => Characters.FirstOrDefault(c => c.CharacterId == charId);

    public BattleCharacter? GetAnyCharacter()
        => Characters.FirstOrDefault();

    public BattlePet? GetPet(long petId)
        => Pets.FirstOrDefault(p => p.PetId == petId);

    /// <summary>
    /// Owner ids are stored as strings, so charId 42 matches only a pet whose owner text is exactly
    /// "42".
    /// </summary>
    public IEnumerable<BattlePet> GetPetsByOwner(long charId)
        => Pets.Where(p => p.OwnerCharacterInstanceId == charId.ToString());
}
