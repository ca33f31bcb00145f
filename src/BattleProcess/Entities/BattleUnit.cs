/*
 * Holds one combatant's whole battle state as a JSON-serializable object, with a "$type"
 * discriminator choosing among the character, pet and summon subclasses. Most members are plain
 * properties with snake_case JSON names. A few values are computed instead of stored: IsAlive
 * follows Hp and ActionBar follows ActionBarProgress. All skill queries read the single
 * BattleSkills list and split entries on whether Source equals "装备": the non-equipment queries
 * exclude that source and the equipment queries require it. The owner id is not a field of its own
 * but is read from a status in Statuses.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;
using Lordemex.SharedLogic.BattleProcess.Status;

namespace Lordemex.SharedLogic.BattleProcess.Entities
{
    /// <summary>
    /// The base class is abstract, so deserialization depends on the "$type" property to pick a
    /// concrete class; only the three values registered below are mapped to a type.
    /// </summary>
    [JsonPolymorphic(TypeDiscriminatorPropertyName = "$type")]
    [JsonDerivedType(typeof(BattleCharacter), "character")]
    [JsonDerivedType(typeof(BattlePet), "pet")]
    [JsonDerivedType(typeof(BattleSummon), "summon")]
    public abstract class BattleUnit
    {
        [JsonPropertyName("instance_id")]
        public string InstanceId { get; set; } = string.Empty;
        [JsonPropertyName("slot_index")]
        public int SlotIndex { get; set; }
        [JsonPropertyName("name")]
        public string Name { get; set; } = string.Empty;
        [JsonPropertyName("sect")]
        public string Sect { get; set; } = string.Empty;
        [JsonPropertyName("element")]
        public string Element { get; set; } = string.Empty;
        [JsonPropertyName("formation")]
        public string Formation { get; set; } = string.Empty;
        /// <summary>
        /// Defaults to 1, the neutral value for a multiplier, so an unset unit keeps its base magic
        /// costs.
        /// </summary>
        [JsonPropertyName("magic_cost_multiplier")]
        public float MagicCostMultiplier { get; set; } = 1f;
        /// <summary>
        /// Starts at -1 so a unit that has not been placed can be told apart from one at position
        /// 0.
        /// </summary>
        [JsonPropertyName("position")]
        public int Position { get; set; } = -1;
        [JsonPropertyName("formation_slot")]
        public int FormationSlot { get; set; }
        [JsonPropertyName("number")]
        public int Number { get; set; }
        [JsonPropertyName("speed_layer")]
        public int SpeedLayer { get; set; } = 0;
        [JsonPropertyName("side")]
        public BattleSide Side { get; set; }
        [JsonPropertyName("type")]
        public UnitType Type { get; set; }
        [JsonPropertyName("level")]
        public int Level { get; set; }
        /// <summary>
        /// Declared non-nullable, but the null-forgiving initializer leaves it null until it is
        /// assigned or deserialized, so reading it earlier can give null.
        /// </summary>
        [JsonPropertyName("model_key")]
        public string ModelKey { get; set; } = null!;
        [JsonPropertyName("hp")]
        public int Hp { get; set; }
        [JsonPropertyName("mp")]
        public int Mp { get; set; }
        [JsonPropertyName("max_hp")]
        public int MaxHp { get; set; }
        [JsonPropertyName("true_max_hp")]
        public int TrueMaxHp { get; set; }
        [JsonPropertyName("max_mp")]
        public int MaxMp { get; set; }
        [JsonPropertyName("action_bar_progress")]
        public int ActionBarProgress { get; set; }
        [JsonPropertyName("action_bar_frozen")]
        public bool ActionBarFrozen { get; set; }
        [JsonPropertyName("has_acted_this_round")]
        public bool HasActedThisRound { get; set; }
        [JsonPropertyName("has_ready_emitted")]
        public bool HasReadyEmitted { get; set; }
        [JsonPropertyName("pending_extra_action")]
        public bool PendingExtraAction { get; set; }
        [JsonPropertyName("next_action_is_extra")]
        public bool NextActionIsExtra { get; set; }
        [JsonPropertyName("is_removed")]
        public bool IsRemoved { get; set; }
        [JsonPropertyName("is_hidden")]
        public bool IsHidden { get; set; }
        /// <summary>
        /// Walks Statuses in order and returns the first status named "BB主人挂" that has a "主人ID"
        /// entry in its Fields, converted with ToString. A status with that name but without the
        /// field is skipped, and later matches are ignored. Returns null when there is no match or
        /// when the stored value is null.
        /// </summary>
        public string GetOwnerInstanceId()
        {
            // The initializer makes Statuses non-null, but the public setter and JSON input can
            // still assign null.
            if (Statuses == null) return null;
            foreach (var s in Statuses)
            {
                if (s.Name == "BB主人挂" && s.Fields != null && s.Fields.TryGetValue("主人ID", out var v))
                    return v?.ToString();
            }
            return null;
        }
        [JsonPropertyName("is_elf")]
        public bool IsElf { get; set; }
        [JsonPropertyName("is_elite_boss")]
        public bool IsEliteBoss { get; set; }
        [JsonPropertyName("catchable")]
        public bool Catchable { get; set; }
        #region 共通will字段
        [JsonPropertyName("hunt_cultivation")]
        public int HuntCultivation { get; set; }
        [JsonPropertyName("rune_combo_capture_bonus")]
        public int RuneComboCaptureBonus { get; set; }
        [JsonPropertyName("has_acted")]
        public bool HasActed { get; set; }
        [JsonPropertyName("action_count")]
        public int ActionCount { get; set; }
        [JsonPropertyName("linked_pet_instance_id")]
        public string LinkedPetInstanceId { get; set; }
        /// <summary>
        /// Nullable, and GetSkillLevel treats both null and 0 as "not a player", so 0 is not a
        /// usable player id.
        /// </summary>
        [JsonPropertyName("player_id")]
        public long? PlayerId { get; set; }
        #endregion
        [JsonPropertyName("first_hit_physical_count")]
        public int FirstHitPhysicalCount { get; set; }
        [JsonPropertyName("first_hit_physical_per_turn")]
        public int FirstHitPhysicalPerTurn { get; set; }

        /// <summary>
        /// 技能系统重构 2026-07-05：加技能走 SkillId 索引。
        /// 索引/枚举都通过 <see cref="SkillCatalogTextRegistry"/> 做文本桥接；
        /// 调用方应在服务器端解析后传 id；本类只做文本兜底。
        /// </summary>
        public void AddSkill(string name, int level, string source)
        {
            // A null or empty name is dropped without any signal, so the caller cannot tell that
            // nothing was added.
            if (string.IsNullOrEmpty(name)) return;
            // The boolean result is ignored, so a name the catalog does not know is still added
            // with whatever id the lookup left in skillId; HasSkillId and OwnedSkillIds only count
            // ids above 0.
            SkillCatalogTextRegistry.TryGetId(name, out var skillId);
            // Appends without checking for an existing entry, so the same skill can be listed more
            // than once; the Owned* and EquipSkillNames enumerators remove repeats.
            BattleSkills.Add(new SkillInstance
            {
                Name    = name,
                SkillId = skillId,
                Level   = level,
                Source  = source,
            });
        }

        /// <summary>是否有指定中文名的非装备技能（仅做名字兜底，服务器应走 <see cref="HasSkillId"/>）。</summary>
        public bool HasSkill(string name)   => !string.IsNullOrEmpty(name)
                                            && BattleSkills.Exists(s => s.Name == name && s.Source != "装备");

        /// <summary>端到端 id 化：是否有指定 SkillId 的非装备技能。0 视为未知，永远返回 false。</summary>
        public bool HasSkillId(int skillId) => skillId > 0
                                            && BattleSkills.Exists(s => s.SkillId == skillId && s.Source != "装备");
        /// <summary>端到端 id 化：遍历所有非装备技能的 SkillId（去重）。</summary>
        public System.Collections.Generic.IEnumerable<int> OwnedSkillIds()
        {
            // This is a lazy iterator, so a fresh set is built on every enumeration, and changing
            // BattleSkills during a foreach over the result makes the list enumerator throw.
            var seen = new System.Collections.Generic.HashSet<int>();
            foreach (var s in BattleSkills)
            {
                if (s.Source == "装备") continue;
                var id = s.SkillId;
                if (id <= 0) continue;   // 不再走 Name 兜底，脏数据丢弃
                // Yields ids in first-seen order; for example, entries with ids 5, 0, 5, 7 yield 5
                // and then 7.
                if (seen.Add(id)) yield return id;
            }
        }

        /// <summary>
        /// This is the counterpart of HasSkill for entries whose Source is "装备". It matches by name
        /// only, because no id-based equipment check exists.
        /// </summary>
        public bool HasEquipSkill(string name) => !string.IsNullOrEmpty(name)
                                               && BattleSkills.Exists(s => s.Name == name && s.Source == "装备");

        /// <summary>本单位拥有的非装备技能名（去重）。</summary>
        public System.Collections.Generic.IEnumerable<string> OwnedSkillNames()
        {
            // Names are de-duplicated with the default ordinal string comparison, and entries with
            // a null or empty name are skipped before they reach the set.
            var seen = new System.Collections.Generic.HashSet<string>();
            foreach (var s in BattleSkills)
            {
                if (s.Source == "装备" || string.IsNullOrEmpty(s.Name)) continue;
                if (seen.Add(s.Name)) yield return s.Name;
            }
        }

        /// <summary>本单位拥有的装备技能名（去重）。</summary>
        public System.Collections.Generic.IEnumerable<string> EquipSkillNames()
        {
            // Uses the same de-duplication as OwnedSkillNames but keeps only "装备" entries, so
            // together the two methods cover every named skill exactly once per source group.
            var seen = new System.Collections.Generic.HashSet<string>();
            foreach (var s in BattleSkills)
            {
                if (s.Source != "装备" || string.IsNullOrEmpty(s.Name)) continue;
                if (seen.Add(s.Name)) yield return s.Name;
            }
        }

        [JsonPropertyName("hit_rate_bonus_pct")]
        public double HitRateBonusPct { get; set; }
        [JsonPropertyName("blood_sweat")]
        public int? BloodSweat { get; set; }
        [JsonPropertyName("passive_regeneration")]
        public int PassiveRegeneration { get; set; }
        [JsonPropertyName("passive_meditation")]
        public int PassiveMeditation { get; set; }
        [JsonPropertyName("passive_deep_think")]
        public float? PassiveDeepThink { get; set; }
        [JsonPropertyName("hp_recovery_effect")]
        public int HpRecoveryEffect { get; set; }
        [JsonPropertyName("candle_bonus")]
        public int CandleBonus { get; set; }
        [JsonPropertyName("rage")]
        public int Rage { get; set; }
        /// <summary>
        /// The cap starts at 150 unless it is set or deserialized otherwise.
        /// </summary>
        [JsonPropertyName("max_rage")]
        public int MaxRage { get; set; } = 150;
        [JsonPropertyName("shield")]
        public int Shield { get; set; }
        [JsonPropertyName("max_shield")]
        public int MaxShield { get; set; }
        [JsonPropertyName("will_points")]
        public int WillPoints { get; set; }
        [JsonPropertyName("super_will_points")]
        public int SuperWillPoints { get; set; }
        [JsonPropertyName("attack_count")]
        public int AttackCount { get; set; }
        [JsonPropertyName("reflect_coef")]
        public float? Reflect { get; set; }
        [JsonPropertyName("counter_coef")]
        public float? Counter { get; set; }
        [JsonPropertyName("super_counter")]
        public bool? SuperCounter { get; set; }
        #region 战斗时生成属性
        /// <summary>
        /// Has no setter, so it is written to JSON but ignored when reading; after deserialization
        /// it follows the restored Hp. Any Hp of 0 or below counts as dead.
        /// </summary>
        [JsonPropertyName("is_alive")]
        public bool IsAlive => Hp > 0;
        [JsonPropertyName("derived")]
        public DerivedStats Derived { get; set; } = new DerivedStats();
        /// <summary>
        /// Scales the integer progress by 1000, for example 750 becomes 0.75. It is excluded from
        /// JSON because ActionBarProgress already carries the value.
        /// </summary>
        [JsonIgnore]
        public float ActionBar => ActionBarProgress / 1000f;
        [JsonPropertyName("current_command")]
        public BattleAction? CurrentCommand { get; set; }
        /// <summary>
        /// Defaults to 1, the neutral value for a multiplier, so the unit's threshold is unchanged
        /// unless something sets it.
        /// </summary>
        [JsonPropertyName("action_bar_threshold_multiplier")]
        public float ActionBarThresholdMultiplier { get; set; } = 1f;
        /// <summary>
        /// Unlike the other keys, this JSON key is not snake_case English, so payloads must use
        /// exactly this name or the list stays empty.
        /// </summary>
        [JsonPropertyName("战斗技能表")]
        public List<SkillInstance> BattleSkills { get; set; } = new();
        [JsonPropertyName("owner_unit_number")]
        public int OwnerUnitNumber { get; set; } = 0;
        [JsonPropertyName("cooldowns")]
        public Dictionary<string, int> Cooldowns { get; set; } = new();
        [JsonPropertyName("attribute_mods")]
        public Dictionary<string, int> AttributeMods { get; set; } = new();
        [JsonPropertyName("passive_contrib")]
        public Dictionary<string, int> PassiveContrib { get; set; } = new();
        [JsonPropertyName("named_modifiers")]
        public Dictionary<string, double> NamedModifiers { get; set; } = new();

        [JsonPropertyName("named_modifier_contrib")]
        public Dictionary<string, double> NamedModifierContrib { get; set; } = new();
        [JsonPropertyName("probability_contrib")]
        public Dictionary<string, int> ProbabilityContrib { get; set; } = new();
        [JsonPropertyName("probability_mods")]
        public Dictionary<string, int> ProbabilityMods { get; set; } = new();
        [JsonPropertyName("suppression_flags")]
        public Dictionary<string, bool> SuppressionFlags { get; set; } = new();
        [JsonPropertyName("enable_flags")]
        public Dictionary<string, bool> EnableFlags { get; set; } = new();
        [JsonPropertyName("meridians")]
        public Dictionary<string, int> Meridians { get; set; } = new();
        [JsonPropertyName("special_effects")]
        public Dictionary<string, int> SpecialEffects { get; set; } = new();
        [JsonPropertyName("meridian_stream")]
        public string MeridianStream { get; set; } = string.Empty;
        [JsonPropertyName("meridian_skill_level_bonus")]
        public Dictionary<string, int> MeridianSkillLevelBonus { get; set; } = new();
        [JsonPropertyName("shenqi_skill")]
        public Dictionary<string, int> ShenqiSkill { get; set; } = new();
        [JsonPropertyName("fushi_skills")]
        public Dictionary<string, int> FushiSkills { get; set; } = new();
        /// <summary>
        /// HasEquip reads only this set, so names in EquipEffects or equipment-source skills do not
        /// count for it.
        /// </summary>
        [JsonPropertyName("lingbao")]
        public HashSet<string> Lingbao { get; set; } = new();

        [JsonPropertyName("equip_effects")]
        public HashSet<string> EquipEffects { get; set; } = new();
        [JsonPropertyName("combat_blessing")]
        public Dictionary<string, int> CombatBlessing { get; set; } = new();
        [JsonPropertyName("shenhua_ci")]
        public Dictionary<string, int> ShenhuaCi { get; set; } = new();
        /// <summary>
        /// Starts as an empty list, yet GetOwnerInstanceId still checks for null because the setter
        /// can replace it.
        /// </summary>
        [JsonPropertyName("statuses")]
        public StatusList Statuses { get; set; } = new();
        [JsonPropertyName("skill_bonus")]
        public Dictionary<string, int> SkillBonus { get; set; } = new();
        [JsonPropertyName("extra_data")]
        public Dictionary<string, int> ExtraData { get; set; } = new();
        [JsonPropertyName("artifact_words")]
        public Dictionary<string, int> ArtifactWords { get; set; } = new();
        [JsonPropertyName("liupai")]
        public Dictionary<string, int> Liupai { get; set; } = new();
        #endregion
        /// <summary>
        /// This is an exact membership test on Lingbao only, so a case or spelling difference gives
        /// false.
        /// </summary>
        public bool HasEquip(string name)
        {
            return Lingbao.Contains(name);
        }
    }
}
