/*
 * Groups flags about how a skill use came about, each a bool serialized under its own key.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Skill;

public class SkillRelated
{
    [JsonPropertyName("暴击")]
    public bool Critical { get; set; }

    [JsonPropertyName("嗜血追击")]
    public bool BloodChase { get; set; }

    [JsonPropertyName("披坚执锐")]
    public bool HeavyArmor { get; set; }

    [JsonPropertyName("如意神通")]
    public bool Ruyi { get; set; }

    [JsonPropertyName("装备特技")]
    public bool EquipSkill { get; set; }

    /// <summary>
    /// This is an alias that shares EquipSkill's storage, and JsonIgnore stops the same value being
    /// written twice under a second key.
    /// </summary>
    [JsonIgnore]
    public bool EquipmentSkill
    {
        get => EquipSkill;
        set => EquipSkill = value;
    }

    [JsonPropertyName("IsExtraAction")]
    public bool IsExtraAction { get; set; }

    [JsonPropertyName("CalledByPassive")]
    public bool CalledByPassive { get; set; }
}
