/*
 * Holds a flat set of integer stat values as one immutable record that System.Text.Json reads and
 * writes under the snake_case keys given in the attributes. Every member is an init-only int, so a
 * value is fixed once an object initializer or the deserializer has set it. Changes are made by
 * copying with a with-expression. Any key missing from the JSON leaves its property at zero.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Entities
{
    /// <summary>
    /// As a record it compares by value across every property, so two instances with the same
    /// numbers are equal and hash alike. Adding a property therefore changes equality, hashing and
    /// the generated ToString output. Being sealed, no derived record can change how equality is
    /// decided.
    /// </summary>
    public sealed record DerivedStats
    {
        /// <summary>
        /// The attribute string, not the C# property name, is what a JSON key must match. Renaming
        /// the property is harmless to stored data, but editing the string stops existing JSON from
        /// filling this value, and it silently stays zero.
        /// </summary>
        [JsonPropertyName("constitution")]
        public int Constitution { get; init; }
        [JsonPropertyName("mana")]
        public int Mana { get; init; }
        [JsonPropertyName("strength")]
        public int Strength { get; init; }
        [JsonPropertyName("endurance")]
        public int Endurance { get; init; }
        [JsonPropertyName("agility")]
        public int Agility { get; init; }
        [JsonPropertyName("attack_cultivation")]
        public int AttackCultivation { get; init; }
        [JsonPropertyName("magic_cultivation")]
        public int MagicCultivation { get; init; }
        [JsonPropertyName("physical_defense_cultivation")]
        public int PhysicalDefenseCultivation { get; init; }
        [JsonPropertyName("magic_defense_cultivation")]
        public int MagicDefenseCultivation { get; init; }
        [JsonPropertyName("hunt_cultivation")]
        public int HuntCultivation { get; init; }
        /// <summary>
        /// Hp and MaxHp are separate values that nothing in this record ties together. Any rule
        /// that Hp stays within MaxHp must be kept wherever instances are built or copied. The same
        /// holds for Mp and MaxMp.
        /// </summary>
        [JsonPropertyName("hp")]
        public int Hp { get; init; }
        [JsonPropertyName("mp")]
        public int Mp { get; init; }
        [JsonPropertyName("hit")]
        public int Hit { get; init; }
        [JsonPropertyName("damage")]
        public int Damage { get; init; }
        [JsonPropertyName("magic_damage")]
        public int MagicDamage { get; init; }
        [JsonPropertyName("defense")]
        public int Defense { get; init; }
        [JsonPropertyName("magic_defense")]
        public int MagicDefense { get; init; }
        [JsonPropertyName("speed")]
        public int Speed { get; init; }
        [JsonPropertyName("max_hp")]
        public int MaxHp { get; init; }
        [JsonPropertyName("max_mp")]
        public int MaxMp { get; init; }
        [JsonPropertyName("hp_recover_effect")]
        public int HpRecoverEffect { get; init; }
        [JsonPropertyName("anti_magic_crit_level")]
        public int AntiMagicCritLevel { get; init; }
        [JsonPropertyName("block_value")]
        public int BlockValue { get; init; }
        [JsonPropertyName("spell_defense")]
        public int SpellDefense { get; init; }
        [JsonPropertyName("anti_physical_crit_level")]
        public int AntiPhysicalCritLevel { get; init; }
        [JsonPropertyName("seal_hit_level")]
        public int SealHitLevel { get; init; }
        [JsonPropertyName("seal_resist_level")]
        public int SealResistLevel { get; init; }
        [JsonPropertyName("fixed_damage")]
        public int FixedDamage { get; init; }
        [JsonPropertyName("spell_damage")]
        public int SpellDamage { get; init; }
        [JsonPropertyName("spell_crit_level")]
        public int SpellCritLevel { get; init; }
        [JsonPropertyName("physical_crit_level")]
        public int PhysicalCritLevel { get; init; }
        [JsonPropertyName("frenzy_level")]
        public int FrenzyLevel { get; init; }
        [JsonPropertyName("piercing_level")]
        public int PiercingLevel { get; init; }
        /// <summary>
        /// SpellDamageResult is stored as given, like every other member. The record computes
        /// nothing itself, so it cannot drift out of step with SpellDamage or SpellPower here;
        /// whatever fills it decides its value.
        /// </summary>
        [JsonPropertyName("spell_damage_result")]
        public int SpellDamageResult { get; init; }
        [JsonPropertyName("healing_power")]
        public int HealingPower { get; init; }
        [JsonPropertyName("spell_crit_chance")]
        public int SpellCritChance { get; init; }
        [JsonPropertyName("spell_power")]
        public int SpellPower { get; init; }
        [JsonPropertyName("equip_damage")]
        public int EquipDamage { get; init; }
        [JsonPropertyName("weapon_damage")]
        public int WeaponDamage { get; init; }
        [JsonPropertyName("fixed_crit_level")]
        public int FixedCritLevel { get; init; }
        [JsonPropertyName("anti_fixed_crit_level")]
        public int AntiFixedCritLevel { get; init; }
        [JsonPropertyName("summon_attack")]
        public int SummonAttack { get; init; }
        /// <summary>
        /// From here through Thunder5Resource each resource is a plain int with no bounds check. A
        /// JSON number with a fractional part, or one outside the Int32 range, makes
        /// deserialization fail rather than being rounded or clamped.
        /// </summary>
        [JsonPropertyName("crit_resource")]
        public int CritResource { get; init; }
        [JsonPropertyName("magic_crit_resource")]
        public int MagicCritResource { get; init; }
        [JsonPropertyName("magic_chain_resource")]
        public int MagicChainResource { get; init; }
        [JsonPropertyName("drive_beast_resource")]
        public int DriveBeastResource { get; init; }
        [JsonPropertyName("combo_resource")]
        public int ComboResource { get; init; }
        [JsonPropertyName("splash_resource")]
        public int SplashResource { get; init; }
        [JsonPropertyName("battle_will_resource")]
        public int BattleWillResource { get; init; }
        [JsonPropertyName("lion_soul_resource")]
        public int LionSoulResource { get; init; }
        [JsonPropertyName("wind_spirit_resource")]
        public int WindSpiritResource { get; init; }
        [JsonPropertyName("charm_resource")]
        public int CharmResource { get; init; }
        [JsonPropertyName("sword_intent_resource")]
        public int SwordIntentResource { get; init; }
        [JsonPropertyName("elixir_red_resource")]
        public int ElixirRedResource { get; init; }
        [JsonPropertyName("elixir_blue_resource")]
        public int ElixirBlueResource { get; init; }
        [JsonPropertyName("elixir_yellow_resource")]
        public int ElixirYellowResource { get; init; }
        [JsonPropertyName("five_element_gold_resource")]
        public int FiveElementGoldResource { get; init; }
        [JsonPropertyName("five_element_wood_resource")]
        public int FiveElementWoodResource { get; init; }
        [JsonPropertyName("five_element_water_resource")]
        public int FiveElementWaterResource { get; init; }
        [JsonPropertyName("five_element_fire_resource")]
        public int FiveElementFireResource { get; init; }
        [JsonPropertyName("five_element_earth_resource")]
        public int FiveElementEarthResource { get; init; }
        /// <summary>
        /// The five thunder values are distinct properties with their own keys rather than an
        /// array. A sixth would need both a new property and a new key, and code that walks them
        /// must name each one.
        /// </summary>
        [JsonPropertyName("thunder1_resource")]
        public int Thunder1Resource { get; init; }
        [JsonPropertyName("thunder2_resource")]
        public int Thunder2Resource { get; init; }
        [JsonPropertyName("thunder3_resource")]
        public int Thunder3Resource { get; init; }
        [JsonPropertyName("thunder4_resource")]
        public int Thunder4Resource { get; init; }
        [JsonPropertyName("thunder5_resource")]
        public int Thunder5Resource { get; init; }
        [JsonPropertyName("compassion_effect")]
        public int CompassionEffect { get; init; }
        /// <summary>
        /// Because every member is a non-nullable int, a JSON null for this or any other key makes
        /// deserialization throw instead of yielding zero. Only an absent key gives the default.
        /// </summary>
        [JsonPropertyName("hair_count")]
        public int HairCount { get; init; }
    }
}
