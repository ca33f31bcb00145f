/*
 * Fills a BattleRoom from a LineupSetupData in one pass. Player character placements become
 * Player1 characters, enemy placements become Player2 pets, and player pet placements become
 * Player1 pets, with each unit also appended to room.ActionBarOrder in that order. Each placement
 * is matched to its data record by entity id, and a missing record is logged and skipped. Stats
 * come from the data when positive and otherwise from level-based formulas, while monster
 * damage-reduction values become permanent statuses. Once every unit exists, Build calls
 * room.AssignNumbers and then applies the seed, initial HP percentages, formation names and
 * initial statuses in that order, since these later steps read the finished parties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lordemex.SharedLogic.BattleProcess.Entities;
using Lordemex.SharedLogic.BattleProcess.Status;
using Lordemex.SharedLogic.BattleProcess.Diagnostics;
using Lordemex.SharedLogic.BattleProcess.SchemaV4.Registry;
using Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;
using Lordemex.SharedLogic.BattleProcess.SchemaV4.StatusVisual;
using Lordemex.SharedLogic.Combat;

namespace Lordemex.SharedLogic.BattleProcess.Scene
{
    /// <summary>
    /// LineupSetupData → BattleRoom 注入器
    ///
    /// 派生：HasRealDerived 真值优先 / 推派生回退
    /// 槽位：player 角色最多 5 · player 宠物最多 5 · enemy 最多 10 · slot 0 = 主号位
    /// Skills 沿 LineupSkillData → BattleCharacter.AddSkill · 装备特效落 EquipEffects
    /// 阵法沿 LineupSetupData.FormationSide1/2 · 空则 "普通"
    /// Seed 沿 fixture.Seed 透传 room.Seed · MonsterCultivationDeriver 补怪物修炼
    /// </summary>
    public static class LineupBattleFixture
    {
        /// <summary>
        /// Caps the enemy placements read per build; placements beyond the first ten by SlotIndex
        /// are ignored.
        /// </summary>
        private const int MaxEnemiesPerSide = 10;
        /// <summary>
        /// Caps player characters and player pets at five each, counted over the sorted placements
        /// before missing data is skipped, so a skipped placement still uses up one of the five.
        /// </summary>
        private const int PlayerSlotCount = 5;

        /// <summary>沿 LineupSetupData → 灌 room（Side1=player · Side2=enemy）</summary>
        public static void Build(BattleRoom room, LineupSetupData data)
        {
            // Both arguments are required; a null throws before the room is touched.
            if (room == null) throw new ArgumentNullException(nameof(room));
            if (data == null) throw new ArgumentNullException(nameof(data));

            // Only placements whose Side and EntityType both equal these exact literals are taken;
            // OrderBy keeps input order among equal SlotIndex values, so duplicates are built in
            // the order given.
            var playerSlots = data.Placements
                .Where(p => p.Side == "player" && p.EntityType == "character")
                .OrderBy(p => p.SlotIndex)
                .ToList();
            // Counts only characters actually added and drives Number, FormationSlot, SlotIndex,
            // PositionInParty and IsLeader, so these stay compact when a placement is skipped.
            // Example: placements at SlotIndex 0, 1 and 3 with slot 1 missing give FormationSlot 1
            // and 2 and SlotIndex 0 and 1, while InstanceId keeps the raw 0 and 3.
            int playerCount = 0;
            foreach (var slot in playerSlots.Take(PlayerSlotCount))
            {
                // Matches by Id; with duplicate ids the first record wins.
                var ch = data.PlayerCharacters.FirstOrDefault(c => c.Id == slot.EntityId);
                if (ch == null)
                {
                    // Missing data is only written to the console; the placement is dropped and
                    // playerCount is not advanced.
                    Console.WriteLine($"[LineupBattleFixture] WARNING · player slot {slot.SlotIndex} entityId={slot.EntityId} character 0 数据 · 跳");
                    continue;
                }
                // 派生 · HasRealDerived 真值优先 / 0 沿推派生 fallback
                int hp = ch.MaxHp > 0 ? ch.MaxHp : Math.Max(1000, ch.Constitution * 50 + ch.Level * 50);
                // TrueMaxHp falls back to the resolved max HP, not to the raw data value.
                int trueMaxHp = ch.TrueMaxHp > 0 ? ch.TrueMaxHp : hp;
                // MP follows the same pattern with Magic*30 + Level*20 and a floor of 500; Magic
                // 40 at Level 60 gives 1200 + 1200 = 2400.
                int mp = ch.MaxMp > 0 ? ch.MaxMp : Math.Max(500, ch.Magic * 30 + ch.Level * 20);
                // Current HP and MP of 0 or below are read as full, so the data alone cannot start
                // a unit at 0; a partial start needs a positive value here or a percentage applied
                // later.
                int curHp = ch.Hp > 0 ? ch.Hp : hp;
                int curMp = ch.Mp > 0 ? ch.Mp : mp;
                // ModelKey · 有武器时拼 model-weapon · 无武器只用 model
                string modelKeyResolved = string.IsNullOrEmpty(ch.WeaponModel)
                    ? ch.Model
                    : ch.Model + "-" + ch.WeaponModel;
                // Class takes Model as is, while ModelKey joins model and weapon with a hyphen.
                // When HasRealDerived is false, each combat stat below is computed from attributes
                // and level; for example, Level 60 with Strength 50 gives Damage 100 + 150 + 180 =
                // 430. The Ext values are copied either way. Rage is clamped to 0..150, so a Fury
                // of 200 becomes 150 and a negative one becomes 0. Only the first placed character
                // is leader.
                var bc = new BattleCharacter
                {
                    AccountId = 1, // 沿 fixture 临时
                    CharacterId = (int)ch.Id,
                    Class = ch.Model, // 沿 schoolCode 喂
                    ModelKey = modelKeyResolved,
                    Gender = "男",   // LineupCharacterData 无 Gender · 默男
                    InstanceId = $"P1_{slot.SlotIndex}_{modelKeyResolved}_{ch.Id}",
                    // 真装备 SubClass 优先 · 否则 WeaponModel 名映 SubClass · 否则 model 默认
                    WeaponSubClass = ResolveFinalWeaponSubClass(ch.WeaponSubClass, ch.WeaponModel, ch.Model),
                    WeaponLevel = ch.WeaponLevel,
                    HasMatchedDualAxe = ch.HasMatchedDualAxe,
                    Number = playerCount + 1,
                    Side = BattleSide.Player1,
                    Type = UnitType.Character,
                    Level = ch.Level,
                    Name = ch.Name,
                    Sect = ch.School,
                    Hp = curHp,
                    MaxHp = hp,
                    TrueMaxHp = trueMaxHp,
                    Mp = curMp,
                    MaxMp = mp,
                    Rage = Math.Clamp(ch.Fury, 0, 150), // 上限 150
                    ActionBarProgress = 0,
                    // slot 0=主号位 · FormationSlot 沿 1-based
                    FormationSlot = playerCount + 1,
                    SlotIndex = playerCount,
                    Derived = new DerivedStats
                    {
                        Constitution = ch.Constitution,
                        Mana = ch.Magic,
                        Strength = ch.Strength,
                        Endurance = ch.Stamina,
                        Agility = ch.Agility,
                        Hp = curHp, Mp = curMp, MaxHp = hp, MaxMp = mp,
                        Hit = ch.HasRealDerived ? ch.Hit : (800 + ch.Level * 10),
                        Damage = ch.HasRealDerived ? ch.Damage : (100 + ch.Strength * 3 + ch.Level * 3),
                        MagicDamage = ch.HasRealDerived ? ch.MagicDamage : (100 + ch.Magic * 3 + ch.Level * 3),
                        Defense = ch.HasRealDerived ? ch.Defense : (50 + ch.Stamina * 2 + ch.Level * 2),
                        MagicDefense = ch.HasRealDerived ? ch.MagicDefense : (50 + ch.Stamina + ch.Level * 2),
                        Speed = ch.HasRealDerived ? ch.Speed : (100 + ch.Agility),
                        PiercingLevel = ch.Ext.PiercingLevel,
                        FrenzyLevel = ch.Ext.FrenzyLevel,
                        PhysicalCritLevel = ch.Ext.PhysicalCritLevel,
                        SpellCritLevel = ch.Ext.SpellCritLevel,
                        AntiPhysicalCritLevel = ch.Ext.AntiPhysicalCritLevel,
                        AntiMagicCritLevel = ch.Ext.AntiMagicCritLevel,
                        BlockValue = ch.Ext.BlockValue,
                        FixedDamage = ch.Ext.FixedDamage,
                        SpellDamageResult = ch.Ext.SpellDamageResult,
                        SealHitLevel = ch.Ext.SealHitLevel,
                        SealResistLevel = ch.Ext.SealResistLevel,
                        HealingPower = ch.Ext.HealingPower,
                        HpRecoverEffect = ch.Ext.HpRecoverEffect,
                        WeaponDamage = ch.Ext.WeaponDamage,
                        AttackCultivation = ch.Ext.AttackCultivation,
                        MagicCultivation = ch.Ext.MagicCultivation,
                        PhysicalDefenseCultivation = ch.Ext.PhysicalDefenseCultivation,
                        MagicDefenseCultivation = ch.Ext.MagicDefenseCultivation
                    },
                    PositionInParty = playerCount,
                    IsLeader = playerCount == 0,
                    PetCarryFreeSlots = ch.PetCarryFreeSlots
                };
                // 沿 Skills 灌入 · 沿 LineupSkillData.Source 映射变 SkillInstance.Source 真值
                if (ch.Skills.Count > 0)
                {
                    // Each skill is routed by its Source: equipment-effect entries become names in
                    // EquipEffects and never reach AddSkill, and all others are added with a
                    // mapped source.
                    foreach (var sk in ch.Skills)
                    {
                        // Source="装备特效" 不作技能 · 落 BattleCharacter.EquipEffects
                        if (sk.Source == "装备特效")
                        {
                            bc.EquipEffects.Add(sk.Name);
                        }
                        else
                        {
                            // MapOwnedSourceToBattle turns unknown or null sources into "主动".
                            bc.AddSkill(sk.Name, sk.Level, MapOwnedSourceToBattle(sk.Source));
                        }
                    }
                    // Logged only when at least one equipment effect was found.
                    if (bc.EquipEffects.Count > 0)
                        BattleDiag.V($"[LineupBattleFixture] {bc.Name} 装备特效={bc.EquipEffects.Count}个 [{string.Join(",", bc.EquipEffects)}](接线铁证·效果由特效IC消费)");
                }
                // 经脉内力注入 · 沿 LineupCharacterData.MeridianJson 投影到单位派生
                MeridianRuntime.ApplyTo(bc, ch.MeridianJson);
                // Adding to room.Player1.Characters here lets the pet loop further down find each
                // pet's owner by CharacterId.
                room.Player1.Characters.Add(bc);
                room.ActionBarOrder.Add(bc);
                // Incremented only after a successful add, so the next character's Number and slot
                // values follow without gaps.
                playerCount++;
                BattleDiag.V($"[LineupBattleFixture] +player#{playerCount} {bc.Name} Lv{bc.Level} {bc.Sect} HP={bc.MaxHp} 伤害={bc.Derived.Damage} 防御={bc.Derived.Defense} 速度={bc.Derived.Speed} 真派生={ch.HasRealDerived} 技能={ch.Skills.Count}个 model={bc.Class}");
            }

            // Enemy placements need Side "enemy" and EntityType "enemy"; each becomes a BattlePet
            // on Player2, not a BattleCharacter.
            var enemySlots = data.Placements
                .Where(p => p.Side == "enemy" && p.EntityType == "enemy")
                .OrderBy(p => p.SlotIndex)
                .ToList();
            int enemyCount = 0;
            foreach (var slot in enemySlots.Take(MaxEnemiesPerSide))
            {
                // Matched by Id as for characters; a missing record is logged and skipped without
                // using up an enemy index.
                var enemy = data.Enemies.FirstOrDefault(e => e.Id == slot.EntityId);
                if (enemy == null)
                {
                    Console.WriteLine($"[LineupBattleFixture] WARNING · enemy slot {slot.SlotIndex} entityId={slot.EntityId} enemy 0 数据 · 跳");
                    continue;
                }
                // 倒推修炼 · 沿 Lv 反推 attack/magic/defense/magicDefense 4 项 · 数据有值时优先
                var (atkCult, defCult, magCult, mdCult) = MonsterCultivationDeriver.DeriveAll(enemy.Level);
                // Number continues after the placed characters, so three characters make the first
                // enemy 4. SlotIndex starts at 5 and FormationSlot at 1, counting only placed
                // enemies. Hp, MaxHp and TrueMaxHp all take the data Hp, so enemies start full.
                // Each skill name gets SkillId 0 when SkillCatalogTextRegistry has no id for it.
                var petU = new BattlePet
                {
                    ModelKey = enemy.Model,
                    InstanceId = $"P2_{slot.SlotIndex}_{enemy.Model}_{enemy.Id}",
                    Number = playerCount + enemyCount + 1,
                    Side = BattleSide.Player2,
                    Type = UnitType.Pet,
                    Level = enemy.Level,
                    Name = enemy.Name,
                    Sect = string.Empty,
                    Element = enemy.Element,
                    IsEliteBoss = enemy.Variant == "头领", // 沿 C# 默测试 行为常量
                    BattleSkills = enemy.Skills.Select(n => new SkillInstance
                    {
                        Name = n,
                        SkillId = SkillCatalogTextRegistry.TryGetId(n, out var nid) ? nid : 0,
                        Source = "天生" // 怪物技能默认天生
                    }).ToList(),
                    Hp = enemy.Hp,
                    MaxHp = enemy.Hp,
                    TrueMaxHp = enemy.Hp,
                    Mp = enemy.Mp,
                    MaxMp = enemy.Mp,
                    ActionBarProgress = 0,
                    FormationSlot = enemyCount + 1,
                    SlotIndex = 5 + enemyCount, // 沿 C# 默测试 行为常量（enemy 槽位偏移）
                    Derived = new DerivedStats
                    {
                        Hp = enemy.Hp, Mp = enemy.Mp, MaxHp = enemy.Hp, MaxMp = enemy.Mp,
                        Hit = enemy.Hit, Damage = enemy.Damage, MagicDamage = enemy.MagicDamage,
                        Defense = enemy.Defense, MagicDefense = enemy.MagicDefense, Speed = enemy.Speed,
                        // 物暴 + 4 项修炼 + 固定伤害 + 治疗能力 + 封印命中/抵抗封印等级
                        PhysicalCritLevel = enemy.PhysicalCritLevel,
                        AttackCultivation = enemy.攻击修炼 > 0 ? enemy.攻击修炼 : atkCult,
                        MagicCultivation = enemy.法术修炼 > 0 ? enemy.法术修炼 : magCult,
                        PhysicalDefenseCultivation = enemy.防御修炼 > 0 ? enemy.防御修炼 : defCult,
                        MagicDefenseCultivation = enemy.抗法修炼 > 0 ? enemy.抗法修炼 : mdCult,
                        FixedDamage = enemy.固定伤害,
                        HealingPower = enemy.治疗能力,
                        SealHitLevel = enemy.封印命中等级,
                        SealResistLevel = enemy.抵抗封印等级
                    },
                    // 喂 LineupEnemyData 捕捉相关值接 BattlePet
                    Catchable = enemy.Catchable,
                    IsHidden = enemy.IsHidden,
                    IsMutated = enemy.IsMutated
                };
                // The enemy joins the party and action bar before its reduction statuses are
                // attached.
                room.Player2.Pets.Add(petU);
                room.ActionBarOrder.Add(petU);
                // 怪物减伤态（物伤减少/法伤减少）灌初始态 · fields["减伤系数百分"] = floor(coef*100)
                AttachCategoryDamageReduction(petU, "物伤减少态", enemy.物伤减少);
                // Each category is attached separately; a coefficient of 1 or more, or one that
                // floors to 0 percent, adds no status.
                AttachCategoryDamageReduction(petU, "法伤减少态", enemy.法伤减少);
                enemyCount++;
                // The enemy's own formation value appears only in this log line; the side's
                // formation comes from FormationSide2 further down.
                BattleDiag.V($"[LineupBattleFixture] +enemy#{enemyCount} {petU.Name} Lv{petU.Level} HP={petU.MaxHp} model={petU.Name} 物伤减少={enemy.物伤减少} 法伤减少={enemy.法伤减少} 阵法={(string.IsNullOrEmpty(enemy.附加阵法)?"普通":enemy.附加阵法)}");
            }

            // 灌入玩家宠物（加入 ActionBarOrder）
            var petSlots = data.Placements
                .Where(p => p.Side == "player" && p.EntityType == "pet")
                .OrderBy(p => p.SlotIndex)
                .ToList();
            // Player pets are built after enemies, so their provisional Number, playerCount +
            // petCount + 1, can equal an enemy Number; room.AssignNumbers runs only after all
            // three loops.
            int petCount = 0;
            foreach (var slot in petSlots.Take(PlayerSlotCount))
            {
                // As with characters, a missing pet record is logged and skipped without advancing
                // petCount.
                var petData = data.PlayerPets.FirstOrDefault(p => p.Id == slot.EntityId);
                if (petData == null)
                {
                    Console.WriteLine($"[LineupBattleFixture] WARNING · player pet slot {slot.SlotIndex} entityId={slot.EntityId} pet 0 数据 · 跳");
                    continue;
                }
                // The owner lookup compares CharacterId with the owner id cast to int. It depends
                // on the character loop having finished, and it yields null when no placed
                // character matches.
                var ownerCh = room.Player1.Characters.FirstOrDefault(c => c.CharacterId == (int)petData.OwnerCharacterId);
                // The pet's formation slot is the owner's slot plus 5, so an owner in slot 2 gives
                // 7. Without an owner it becomes petCount + 6, so the first such pet gets 6.
                int petFormationSlot = (ownerCh?.FormationSlot ?? (1 + petCount)) + 5;
                // 诊断 · 主人匹配与宠号位
                Diagnostics.BattleLog.Info($"[宠号位诊断] pet={petData.Name} OwnerCharacterId={petData.OwnerCharacterId} · 已装角色=[{string.Join(",", room.Player1.Characters.Select(c => $"{c.Name}(CharId={c.CharacterId}@号位{c.FormationSlot})"))}] → ownerCh={(ownerCh == null ? "NULL!匹配失败→走兜底" : $"{ownerCh.Name}@号位{ownerCh.FormationSlot}")} → 宠号位={petFormationSlot}");
                // SlotIndex for player pets starts at 10, while InstanceId keeps the raw placement
                // SlotIndex.
                var pet = BuildPlayerBattlePet(petData, ownerCh, petFormationSlot,
                    10 + petCount, playerCount + petCount + 1, $"P1_PET_{slot.SlotIndex}_{petData.Model}_{petData.Id}");
                // Lists the skill names from the data, which BuildPlayerBattlePet turns into
                // BattleSkills with source "天生".
                BattleDiag.V($"[LineupBattleFixture] player·pet BattleSkills 灌入(来源=天生)· {pet.Name} 技能={petData.Skills.Count}个 [{string.Join(",", petData.Skills)}]");
                room.Player1.Pets.Add(pet);
                room.ActionBarOrder.Add(pet);
                petCount++;
                BattleDiag.V($"[LineupBattleFixture] +player·pet#{petCount} {pet.Name} Lv{pet.Level} 认证码={pet.AuthCode} HP={pet.MaxHp}/{pet.MaxHp} 寿命={pet.Lifespan} 忠诚={pet.Loyalty}");
            }

            // Runs once every unit is in the room; each step after this reads the finished
            // parties.
            room.AssignNumbers();

            // Seed 沿 fixture.Seed 透传 room.Seed
            if (data.Seed != 0)
            {
                // A Seed of 0 leaves room.Seed unchanged, so 0 cannot be passed through as a seed.
                room.Seed = data.Seed;
                BattleDiag.V($"[LineupBattleFixture·4b·Seed] 沿 fixture.Seed={data.Seed} → room.Seed");
            }

            // hp% 真注 BattleCharacter.Hp/Pet.Hp
            ApplyInitialHpPercent(room.Player1, data.InitialHpPercentSide1, "side1");
            // Side1 and Side2 are scaled independently, each by its own percentage.
            ApplyInitialHpPercent(room.Player2, data.InitialHpPercentSide2, "side2");

            // 阵法喂值 · 沿 fixture.FormationSide1/2 · 空则 "普通"
            room.Player1.FormationName = string.IsNullOrEmpty(data.FormationSide1) ? "普通" : data.FormationSide1;
            // A null or empty name falls back to the literal "普通".
            room.Player2.FormationName = string.IsNullOrEmpty(data.FormationSide2) ? "普通" : data.FormationSide2;

            // 全单位 Formation 镜像 Party.FormationName
            foreach (var c in room.Player1.Characters) c.Formation = room.Player1.FormationName;
            // Each unit copies the party's name once here, so a later change to FormationName does
            // not reach units already set.
            foreach (var p in room.Player1.Pets) p.Formation = room.Player1.FormationName;
            foreach (var c in room.Player2.Characters) c.Formation = room.Player2.FormationName;
            foreach (var p in room.Player2.Pets) p.Formation = room.Player2.FormationName;
            BattleDiag.V($"[LineupBattleFixture·4b·Formation] 阵法喂值 · side1={room.Player1.FormationName} side2={room.Player2.FormationName} · 全单位 Formation 已 set");

            // 初始态 status 灌入（沿 fixture.InitialStatuses · 单位沿 side+slotIndex 寻址）
            if (data.InitialStatuses.Count > 0)
            {
                // Runs last, so slot addressing sees the final party lists, including player pets
                // and scaled HP.
                ApplyInitialStatuses(room, data.InitialStatuses);
            }

            BattleDiag.V($"[LineupBattleFixture] Build 完成 · players={playerCount} player_pets={petCount} enemies={enemyCount} actionBarOrder={room.ActionBarOrder.Count} · seed={room.Seed} hp%(s1/s2)={data.InitialHpPercentSide1}/{data.InitialHpPercentSide2} initial_statuses={data.InitialStatuses.Count}");
        }

        /// <summary>沿 LineupPetData → BattlePet · AccountId/PetId/AuthCode/InstanceId 链 + 派生字段</summary>
        public static BattlePet BuildPlayerBattlePet(
            LineupPetData petData,
            BattleCharacter? ownerCh,
            int formationSlot,
            int slotIndex,
            int provisionalNumber,
            string instanceId)
        {
            // Same fallback rule as characters, but from level alone: Level 50 gives max HP
            // max(500, 1500) = 1500 and max MP max(200, 500) = 500. Current values of 0 or below
            // mean full.
            int hp = petData.MaxHp > 0 ? petData.MaxHp : Math.Max(500, petData.Level * 30);
            int mp = petData.MaxMp > 0 ? petData.MaxMp : Math.Max(200, petData.Level * 10);
            int curHp = petData.Hp > 0 ? petData.Hp : hp;
            int curMp = petData.Mp > 0 ? petData.Mp : mp;
            // OwnerUnitNumber reads the owner's Number as it stands when the pet is built, or 0
            // with no owner, while OwnerCharacterInstanceId is built from the owner id even when
            // no owner was found. MagicDamage falls back first to MagicPower and then to 100 +
            // Level*3, so Level 50 with no power gives 250. Cultivation comes from the owner
            // fields in the pet data, not from the owner unit.
            return new BattlePet
            {
                AccountId = petData.AccountId,
                OwnerUnitNumber = ownerCh?.Number ?? 0,
                PetId = petData.Id,
                AuthCode = petData.AuthCode,
                OwnerCharacterInstanceId = $"char_{petData.OwnerCharacterId}",
                ModelKey = petData.Model,
                InstanceId = instanceId,
                Number = provisionalNumber,
                Side = BattleSide.Player1,
                Type = UnitType.Pet,
                Level = petData.Level,
                Name = petData.Name,
                Kind = petData.Kind, Element = petData.Element, IsMutated = petData.IsMutated, IsAdvanced = petData.IsAdvanced, Lifespan = petData.Lifespan, Loyalty = petData.Loyalty,
                Hp = curHp, MaxHp = hp, TrueMaxHp = hp, Mp = curMp, MaxMp = mp,
                ActionBarProgress = 0,
                FormationSlot = formationSlot,
                SlotIndex = slotIndex,
                ActiveStatus = 1, // 1=召唤中
                Derived = new DerivedStats
                {
                    // 派生值 · petData 有值优先 · 否则按等级推派生
                    Hp = curHp, Mp = curMp, MaxHp = hp, MaxMp = mp,
                    Hit = petData.Hit > 0 ? petData.Hit : (800 + petData.Level * 10),
                    Damage = petData.Damage > 0 ? petData.Damage : (100 + petData.Level * 3),
                    MagicDamage = petData.MagicDamage > 0 ? petData.MagicDamage : (petData.MagicPower > 0 ? petData.MagicPower : (100 + petData.Level * 3)),
                    Defense = petData.Defense > 0 ? petData.Defense : (50 + petData.Level * 2),
                    MagicDefense = petData.MagicDefense > 0 ? petData.MagicDefense : (50 + petData.Level * 2),
                    SpellPower = petData.MagicPower,
                    Speed = petData.Speed > 0 ? petData.Speed : (100 + petData.Level),
                    PhysicalCritLevel = 0,
                    // 修炼 4 项 · 沿 LineupPetData 主人修炼值
                    MagicCultivation = petData.OwnerMagicCultivation,
                    AttackCultivation = petData.OwnerAttackCultivation,
                    PhysicalDefenseCultivation = petData.OwnerPhysicalDefenseCultivation,
                    MagicDefenseCultivation = petData.OwnerMagicDefenseCultivation
                },
                BattleSkills = petData.Skills.Select(n => new SkillInstance { Name = n, SkillId = SkillCatalogTextRegistry.TryGetId(n, out var nid) ? nid : 0, Source = "天生" }).ToList(), // 宠物技能来源=天生
                HitRateBonusPct = petData.HitRateBonusPct
            };
        }

        /// <summary>hp% 真注 unit.Hp 与 Derived.Hp · 100 或 &lt;=0 时保持满血</summary>
        private static void ApplyInitialHpPercent(BattleParty party, int hpPercent, string sideLabel)
        {
            // 100 and any value at or below 0 leave every Hp untouched, so units keep the current
            // HP they were built with.
            if (hpPercent == 100 || hpPercent <= 0)
            {
                BattleDiag.V($"[LineupBattleFixture·4b·HpPct] {sideLabel} hp%={hpPercent} · 默满血 · 跳");
                return;
            }
            // Values above 100 are clamped, which sets every unit to its MaxHp.
            if (hpPercent > 100) hpPercent = 100;
            foreach (var c in party.Characters)
            {
                if (c == null) continue;
                // Integer division floors the result, and the floor of 1 keeps each unit alive:
                // MaxHp 3000 at 35% gives 1050, and MaxHp 1 at 50% gives 0, which becomes 1.
                int newHp = Math.Max(1, c.MaxHp * hpPercent / 100);
                BattleDiag.V($"[LineupBattleFixture·4b·HpPct] {sideLabel} char #{c.Number} {c.Name} Hp {c.Hp}→{newHp} (沿 {hpPercent}%)");
                c.Hp = newHp;
                // Derived is replaced by a with-expression copy so Derived.Hp matches the unit's
                // Hp; the other Derived fields, including MaxHp, keep their values.
                c.Derived = c.Derived with { Hp = newHp };
            }
            foreach (var pet in party.Pets)
            {
                if (pet == null) continue;
                // Pets use the same formula, and on side2 this scales the HP taken from enemy
                // data.
                int newHp = Math.Max(1, pet.MaxHp * hpPercent / 100);
                BattleDiag.V($"[LineupBattleFixture·4b·HpPct] {sideLabel} pet #{pet.Number} {pet.Name} Hp {pet.Hp}→{newHp} (沿 {hpPercent}%)");
                pet.Hp = newHp;
                pet.Derived = pet.Derived with { Hp = newHp };
            }
        }

        /// <summary>初始态 status 灌入（沿 fixture.InitialStatuses）· 沿 SlotIndex 寻址单位 · slotIndex&lt;0 为全员 · StatusEffect.Fields["level"] 记等级</summary>
        private static void ApplyInitialStatuses(BattleRoom room, IReadOnlyList<InitialStatusData> statuses)
        {
            // Entries are applied in order and independently. A null entry, an empty name or an
            // unknown side is skipped, and nothing is deduplicated, so two entries with the same
            // name add two statuses.
            foreach (var s in statuses)
            {
                if (s == null || string.IsNullOrEmpty(s.StatusName)) continue;
                // Side must be exactly "side1" or "side2", which name the room parties rather than
                // the "player" and "enemy" placement sides.
                var party = s.Side == "side1" ? room.Player1 :
                            s.Side == "side2" ? room.Player2 :
                            (BattleParty?)null;
                if (party == null)
                {
                    Console.WriteLine("[LineupBattleFixture·4b·Status] WARN side='" + s.Side + "' 非 side1/side2 · 跳");
                    continue;
                }
                var targets = new List<BattleUnit>();
                // A negative slot targets every character and pet of the side, characters first.
                if (s.SlotIndex < 0)
                {
                    // slotIndex=-1 · 全员 character+pet
                    foreach (var c in party.Characters)
                        if (c != null) targets.Add(c);
                    foreach (var p in party.Pets)
                        if (p != null) targets.Add(p);
                }
                else
                {
                    // A non-negative slot is a list index, not the units' SlotIndex property, and
                    // reaches both the character and the pet at that index. An out-of-range index
                    // matches nothing and adds no status. Example: slot 1 on side1 hits the second
                    // character and the second player pet.
                    if (s.SlotIndex < party.Characters.Count && party.Characters[s.SlotIndex] != null)
                        targets.Add(party.Characters[s.SlotIndex]!);
                    if (s.SlotIndex < party.Pets.Count && party.Pets[s.SlotIndex] != null)
                        targets.Add(party.Pets[s.SlotIndex]!);
                }
                foreach (var unit in targets)
                {
                    // A level of 0 or below takes the target unit's own level.
                    int lv = s.Level > 0 ? s.Level : unit.Level;
                    // InstanceId keeps the first 32 characters of prefix, name, unit number and a
                    // 32-digit GUID, and the GUID makes the string always long enough to cut. A
                    // Duration of 0 or below gives 999, and an unknown name gives StatusId 0.
                    var inst = new StatusEffect
                    {
                        InstanceId = $"init_{s.StatusName}_{unit.Number}_{Guid.NewGuid():N}".Substring(0, 32),
                        Name = s.StatusName,
                        StatusId = StatusIds.TryGetId(s.StatusName, out var sid) ? sid : 0,
                        RemainingDuration = s.Duration > 0 ? s.Duration : 999 // 未给持续期时默认 999
                    };
                    inst.Fields["level"] = lv;
                    // The source value marks the status as coming from the lineup's initial list,
                    // apart from the monster reduction statuses.
                    inst.Fields["source"] = "fixture_initial";
                    unit.Statuses.Add(inst);
                    BattleDiag.V($"[LineupBattleFixture·4b·Status] 注 unit #{unit.Number} {unit.Name} ← {s.StatusName} Lv{lv} Dur={inst.RemainingDuration}");
                }
            }
        }

        /// <summary>挂怪物减伤态（物伤减少 / 法伤减少）· 将 coef 换为百分整数 floor(coef*100) 投 StatusEffect.Fields["减伤系数百分"] · coef&gt;=1（无减伤）/ 百分&lt;=0 / 百分&gt;=100 不投</summary>
        private static void AttachCategoryDamageReduction(BattleUnit? unit, string statusName, double coef)
        {
            // Null units are ignored.
            if (unit == null) return;
            // A coefficient of 1 or above means no reduction.
            if (coef >= 1.0) return; // 无减伤 · 不投
            // Flooring the percentage turns 0.75 into 75 and 0.999 into 99, while 0.005 gives 0
            // and is dropped by the next check, as is any negative coefficient.
            int pct = (int)Math.Floor(coef * 100.0);
            if (pct <= 0) return;
            if (pct >= 100) return;
            // RemainingDuration is 999, and the source differs from that of fixture statuses.
            var inst = new StatusEffect
            {
                InstanceId = $"data01_{statusName}_{unit.Number}_{Guid.NewGuid():N}".Substring(0, 32),
                Name = statusName,
                StatusId = StatusIds.TryGetId(statusName, out var sid) ? sid : 0,
                RemainingDuration = 999 // 永久（怪物 spawn 态· 不过期）
            };
            // Stored as long so readers of this field get a whole-number percentage.
            inst.Fields["减伤系数百分"] = (long)pct; // 整数 long 存
            inst.Fields["source"] = "data01_monster_innate";
            unit.Statuses.Add(inst);
            BattleDiag.V($"[LineupBattleFixture·IC-DATA-01·减伤] unit #{unit.Number} {unit.Name} ← {statusName} 系数{coef}→百分{pct}(受该类伤害×{coef:F2})");
        }

        /// <summary>沿 LineupSkillData.Source（师门 / 装备 / 天生 / 临时 / 其他）映射 BattleCharacter.AddSkill 的 source</summary>
        private static string MapOwnedSourceToBattle(string ownedSource)
        {
            // Only "临时" is renamed. The three other listed sources pass through unchanged, and
            // anything else, including null, becomes "主动".
            return ownedSource switch
            {
                "师门" => "师门",
                "装备" => "装备",
                "天生" => "天生",
                "临时" => "附加状态",
                _ => "主动"
            };
        }

        /// <summary>装备 SubClass&gt;0 优先 · 否则按 weaponModel 名映 · 否则 model 默认</summary>
        private static int ResolveFinalWeaponSubClass(int equippedSubClass, string weaponModel, string model)
        {
            // Priority is a positive equipped subclass, then the weapon-name table, then the model
            // default, which is 0 for every model but one.
            if (equippedSubClass > 0) return equippedSubClass;
            int fromName = ResolveWeaponSubClass(weaponModel);
            // A missing and an unknown weapon name both give 0 here and fall through to the model
            // default.
            return fromName > 0 ? fromName : ModelDefaultWeaponSubClass(model);
        }

        /// <summary>model 级专属武器默认（杀破狼=14 · 其他 0）</summary>
        private static int ModelDefaultWeaponSubClass(string model)
        {
            return model switch
            {
                "杀破狼" => 14,
                _ => 0
            };
        }

        /// <summary>武器名 → WeaponSubClass · 未知名记 WARN 并返回 0</summary>
        private static int ResolveWeaponSubClass(string weaponModel)
        {
            // An empty or null name returns 0 without a warning; only a non-empty unknown name is
            // logged.
            if (string.IsNullOrEmpty(weaponModel)) return 0;
            // The -1 default keeps unknown names apart from the listed entries, which are all
            // positive; the last entry jumps from 18 to 26.
            int mapped = weaponModel switch
            {
                "枪"   => 1,
                "斧"   => 2,
                "剑"   => 3,
                "双剑" => 4,
                "飘带" => 5,
                "爪"   => 6,
                "扇"   => 7,
                "棒"   => 8,
                "锤"   => 9,
                "鞭"   => 10,
                "环圈" => 11,
                "刀"   => 12,
                "杖"   => 13,
                "弓"   => 14,
                "珠"   => 15,
                "巨剑" => 16,
                "伞"   => 17,
                "灯笼" => 18,
                "双斧" => 26,
                _      => -1
            };
            if (mapped >= 0) return mapped;
            Console.WriteLine("[LineupBattleFixture·ResolveWeaponSubClass] WARN · weaponModel='" + weaponModel + "' 0 沿泡泡 26 类映射 · 默 0");
            return 0;
        }
    }
}
