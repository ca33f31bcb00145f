/*
 * Snapshot of one battle unit as a battle session carries it: numbering and ownership, appearance
 * flags, live resources such as Hp, Mp, Rage and ActionBar, and per-skill state. Only ModelView
 * has a JsonPropertyName, so the other properties serialize under their C# names unless the
 * serializer options supply a naming policy. Lists and dictionaries start empty through collection
 * expressions, so readers can iterate them without null checks; ResumeStatuses and ModelView are
 * the only nullable reference members.
 */
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.BattleProcess.Scene;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class BattleSessionUnitDto
{
    public bool IsHidden { get; set; }
    public int CutePetShapeId { get; set; }
    public bool CutePetVisible { get; set; }
    public int Number { get; set; }
    public int Side { get; set; }
    public int Position { get; set; }
    public int OwnerUnitNumber { get; set; }
    public bool IsPlayerSide { get; set; }
    public bool IsMutated { get; set; }
    public bool IsAdvanced { get; set; }
    public int VariantColorIndex { get; set; }
    public int MengyingThemeId { get; set; }
    public int ChildJinyiShapeId { get; set; }
    public bool HasAccessory { get; set; }
    public int AccessoryColorIndex { get; set; }
    public bool IsAlive { get; set; }
    public int Hp { get; set; }
    public int MaxHp { get; set; }
    public int TrueMaxHp { get; set; }
    public int Mp { get; set; }
    public int MaxMp { get; set; }
    public int Rage { get; set; }
    public int ActionBar { get; set; }
    public int Level { get; set; }
    /// <summary>
    /// Nullable, unlike StatusNames, so an unset list stays distinguishable from an empty one.
    /// </summary>
    public List<BattleSessionStatusDto>? ResumeStatuses { get; set; }
    public int MaxRage { get; set; }
    public int Type { get; set; }
    public bool IsEliteBoss { get; set; }
    public bool IsElf { get; set; }
    public bool IsChild { get; set; }
    public int FormationSlot { get; set; }
    public long CharacterId { get; set; }
    public long PetId { get; set; }
    public int WeaponSubClass { get; set; }
    public int WeaponLevel { get; set; }
    public int AttackStyle { get; set; }
    /// <summary>
    /// Shares the key name and omit-when-null rule with CharacterDto.ModelView.
    /// </summary>
    [JsonPropertyName("model_view")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public ModelEntityViewDto? ModelView { get; set; }
    public string OfficialWardrobeJson { get; set; } = "{}";
    public string OfficialWardrobeModel { get; set; } = "";
    public string CutePetName { get; set; } = string.Empty;
    public string InstanceId { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Model { get; set; } = string.Empty;
    public string AuthCode { get; set; } = string.Empty;
    public string Formation { get; set; } = "普通";
    public List<string> StatusNames { get; set; } = [];
    public List<string> OwnedSkillNames { get; set; } = [];
    /// <summary>
    /// The [] collection expression creates an empty Dictionary; it serializes as a JSON object of
    /// string keys to integer values.
    /// </summary>
    public Dictionary<string, int> Cooldowns { get; set; } = [];
    public string ModelKey { get; set; } = string.Empty;
    public string Kind { get; set; } = string.Empty;
    /// <summary>
    /// Starts at -1 rather than 0, so an unset value stays distinguishable from a real zero.
    /// </summary>
    public int CaptureRemaining { get; set; } = -1;
    public Dictionary<string, List<string>> SkillDisableReasons { get; set; } = [];
    /// <summary>
    /// SkillSummaryData comes from the BattleProcess.Scene namespace imported above.
    /// </summary>
    public List<SkillSummaryData> SkillSummaries { get; set; } = [];
    public List<SkillSummaryData> EquipSpecialSummaries { get; set; } = [];
}
