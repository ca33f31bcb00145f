/*
 * Snapshot shape for one unit in a battle session, covering identity, side and position, vitals,
 * appearance flags, statuses, skills and cooldowns, plus a compact record for a battle bag item.
 * These are plain serializable properties. Several of them start with non-empty values, so a
 * partly filled snapshot still reads sensibly.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.BattleProcess.Scene;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class BattleSessionUnitDto
{
    public string InstanceId { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Model { get; set; } = string.Empty;
    public bool IsHidden { get; set; }
    public string CutePetName { get; set; } = string.Empty;
    public int CutePetShapeId { get; set; }
    public bool CutePetVisible { get; set; }
    public int Number { get; set; }
    public int Side { get; set; }
    public int Position { get; set; }
    /// <summary>
    /// Holds another unit's Number value, not an instance id.
    /// </summary>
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
    /// <summary>Server initiative bar 0..1000 for the client UI gauge.</summary>
    public int ActionBar { get; set; }
    public int Level { get; set; }
    /// <summary>Server <c>battleformation_level</c> (0..3). Preset lane; visual alpha uses client table.</summary>
    public int FormationLevel { get; set; }
    public string AuthCode { get; set; } = string.Empty;
    /// <summary>
    /// Defaults to the literal 普通 rather than empty.
    /// </summary>
    public string Formation { get; set; } = "普通";
    public List<BattleSessionStatusDto> ResumeStatuses { get; set; } = [];
    public List<string> StatusNames { get; set; } = [];
    public List<string> OwnedSkillNames { get; set; } = [];
    /// <summary>
    /// Keyed by a string name. The int value is whatever count the producer stores.
    /// </summary>
    public Dictionary<string, int> Cooldowns { get; set; } = [];
    public int MaxRage { get; set; }
    public string ModelKey { get; set; } = string.Empty;
    public int Type { get; set; }
    public string Kind { get; set; } = string.Empty;
    /// <summary>
    /// Starts at -1, not 0, so a snapshot that never sets it stays distinguishable from one that
    /// reports zero.
    /// </summary>
    public int CaptureRemaining { get; set; } = -1;
    public bool IsEliteBoss { get; set; }
    public bool IsElf { get; set; }
    public bool IsChild { get; set; }
    /// <summary>
    /// Starts as the text of an empty JSON object, so parsing it on a default instance yields an
    /// object instead of failing on an empty string.
    /// </summary>
    public string OfficialWardrobeJson { get; set; } = "{}";
    public string OfficialWardrobeModel { get; set; } = "";
    public int FormationSlot { get; set; }
    /// <summary>
    /// Maps a string key to a list of reason strings. An absent key simply has no entry.
    /// </summary>
    public Dictionary<string, List<string>> SkillDisableReasons { get; set; } = [];
    public List<SkillSummaryData> SkillSummaries { get; set; } = [];
    /// <summary>长期附加在人物上的「装备特技」（如「愤击」），与法附加技能同等待遇。实时体现在战斗详情「附加技能」页。</summary>
    public List<SkillSummaryData> EquipSpecialSummaries { get; set; } = [];
    public long CharacterId { get; set; }
    public long PetId { get; set; }
    public int WeaponSubClass { get; set; }
    public int WeaponLevel { get; set; }
    public int AttackStyle { get; set; }

    /// <summary>
    /// Serialized as model_view and dropped from the output entirely when null.
    /// </summary>
    [JsonPropertyName("model_view")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public ModelEntityViewDto? ModelView { get; set; }
}

/// <summary>
/// Page and Slot default to 0 and BattleUsable to true when a caller passes only id, name and
/// count.
/// </summary>
public sealed record BattleBagItemDto(string Id, string Name, int Count, int Page = 0, int Slot = 0, bool BattleUsable = true);
