/*
 * Strongly typed equipment bonuses for a battle pet, with one integer per stat, serialized under
 * the snake_case keys given by the attributes.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Entities;

/// <summary>
/// 战斗宠物扩展项 · 战盘内部装备属性（强类型化）
/// 原 Dictionary(string,int) EquipmentAttrs 编译期暴露字段。
/// </summary>
public sealed class PetEquipmentAttrs
{
    /// <summary>
    /// Nothing in this type reads the pet's string-keyed EquipmentAttrs dictionary, so every field
    /// stays zero until a caller sets it.
    /// </summary>
    [JsonPropertyName("hp")]
    public int Hp { get; set; }
    [JsonPropertyName("mp")]
    public int Mp { get; set; }
    [JsonPropertyName("hit")]
    public int Hit { get; set; }
    [JsonPropertyName("damage")]
    public int Damage { get; set; }
    [JsonPropertyName("defense")]
    public int Defense { get; set; }
    [JsonPropertyName("speed")]
    public int Speed { get; set; }
    [JsonPropertyName("dodge")]
    public int Dodge { get; set; }
    [JsonPropertyName("magic_power")]
    public int MagicPower { get; set; }
    [JsonPropertyName("constitution")]
    public int Constitution { get; set; }
    [JsonPropertyName("magic")]
    public int Magic { get; set; }
    [JsonPropertyName("strength")]
    public int Strength { get; set; }
    [JsonPropertyName("stamina")]
    public int Stamina { get; set; }
    [JsonPropertyName("agility")]
    public int Agility { get; set; }
}
