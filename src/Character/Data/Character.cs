/*
 * Turns a character's base attributes, gear bonuses and cultivation levels into derived combat
 * stats, and defines the serializable records those calculations read: the character, its skills,
 * equipment slots and per-item stat blocks. AttributeCalculator.Calculate reads CharacterData's
 * five attributes plus its EquipBonus, picks a formula set by Race, layers flat gear bonuses on
 * top, and writes everything into the character's Derived object. GetExpForLevel is a separate
 * lookup into two fixed experience tables. CharacterData also offers lookups for the active pet
 * and for a skill by id.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Character.Data
{
    public static class AttributeCalculator
    {
        /// <summary>
        /// Recomputes every derived stat from scratch on each call. The race formulas assign Hit
        /// through MaxMp rather than add to them, so the gear bonuses applied afterwards never pile
        /// up across calls. CultivationLevels must have at least three entries. If Derived or
        /// EquipBonus is null, a new one is created and stored on the character, and gear then
        /// contributes zero.
        /// </summary>
        public static void Calculate(CharacterData character)
        {
            var d = character.Derived ?? (character.Derived = new DerivedStats());
            var eq = character.EquipBonus ?? (character.EquipBonus = new EquipBonus());
            // Gear attribute bonuses are added before the formulas run, so they scale through
            // every derived stat, unlike the flat stat bonuses added after the switch.
            int con = character.Constitution + eq.Constitution;
            int mana = character.Mana + eq.Mana;
            int str = character.Strength + eq.Strength;
            int end = character.Endurance + eq.Endurance;
            int agi = character.Agility + eq.Agility;
            // Index 0 scales MaxHp by a percentage and index 1 scales MaxMp the same way. Index 2
            // adds a flat 4 HP per point after the scaling. Index 3 is not read here.
            int hpLevel = character.CultivationLevels[0];
            int mpLevel = character.CultivationLevels[1];
            int tn = character.CultivationLevels[2];

            // Races 1 and 2 get their own formulas; 0 and any other value fall through to the
            // human set. Every result is rounded up, e.g. an elf with Endurance 8 gets Defense
            // ceil(8 × 214 / 153) = ceil(11.19) = 12.
            switch (character.Race)
            {
                case 1: // elf
                    d.Hit = CeilInt(str * 2.3 + 29);
                    d.Damage = CeilInt(str * 0.77 + 39);
                    d.Defense = CeilInt(end * 214.0 / 153);
                    d.Speed = (int)Math.Ceiling((double)agi);
                    d.Spirit = CeilInt(con * 0.3 + mana * 0.7 + end * 0.2 + str * 0.4 - 0.3);
                    d.Dodge = CeilInt(agi + 10);
                    // With Constitution 10, hpLevel 20 and tn 5: (60 + 100) × 1.2 + 20 = 212.
                    d.MaxHp = CeilInt((con * 6 + 100) * (1 + hpLevel / 100.0) + tn * 4);
                    d.MaxMp = CeilInt((mana * 2.5 + 80) * (1 + mpLevel / 100.0));
                    break;
                case 2: // dark elf
                    d.Hit = CeilInt(str * 1.7 + 30);
                    d.Damage = CeilInt(str * 0.57 + 39);
                    d.Defense = CeilInt(end * 1.6);
                    d.Speed = (int)Math.Ceiling((double)agi);
                    d.Spirit = CeilInt(con * 0.3 + mana * 0.7 + end * 0.2 + str * 0.4 - 0.3);
                    d.Dodge = CeilInt(agi + 10);
                    d.MaxHp = CeilInt((con * 4.5 + 100) * (1 + hpLevel / 100.0) + tn * 4);
                    d.MaxMp = CeilInt((mana * 3.5 + 80) * (1 + mpLevel / 100.0));
                    break;
                // With the human starting attributes (all 10), no gear and zero cultivation: Hit
                // 50, Damage ceil(45.7) = 46, Defense 15, Dodge 20, MaxHp 150, MaxMp 110.
                case 0: // human
                default:
                    d.Hit = CeilInt(str * 2.0 + 30);
                    d.Damage = CeilInt(str * 0.67 + 39);
                    d.Defense = CeilInt(end * 1.5);
                    d.Speed = (int)Math.Ceiling((double)agi);
                    d.Spirit = CeilInt(con * 0.3 + mana * 0.7 + end * 0.2 + str * 0.4);
                    d.Dodge = CeilInt(agi + 10);
                    d.MaxHp = CeilInt((con * 5 + 100) * (1 + hpLevel / 100.0) + tn * 4);
                    d.MaxMp = CeilInt((mana * 3 + 80) * (1 + mpLevel / 100.0));
                    break;
            }

            // Flat gear bonuses land after rounding, so they add exactly; a human MaxHp of 150
            // with eq.Hp 30 ends at 180.
            d.MaxHp += eq.Hp;
            d.MaxMp += eq.Mp;
            d.Hit += eq.Hit;
            d.Damage += eq.Damage;
            d.Defense += eq.Defense;
            d.Speed += eq.Speed;
            d.Dodge += eq.Dodge;
            d.Spirit += eq.Spirit;
            // These stats have no race formula; they come from gear alone, so a repeated call
            // gives the same values.
            d.MagicDamage = eq.MagicDamage;
            d.MagicDefense = eq.MagicDefense;
            d.CritRate = eq.CritRate;
            d.MagicCritRate = eq.MagicCritRate;
            d.Penetrate = eq.Penetrate;
            d.FixedDamage = eq.FixedDamage;
            d.Block = eq.Block;
            d.AntiCrit = eq.AntiCrit;
            d.SealHit = eq.SealHit;
            d.AntiSeal = eq.AntiSeal;
            d.HpRegen = eq.HpRegen;
            d.Heal = eq.Heal;
        }

        /// <summary>
        /// Rounds every fractional value upward before the cast, negatives included, so -2.5 gives
        /// -2.
        /// </summary>
        private static int CeilInt(double v) => (int)Math.Ceiling(v);

        /// <summary>
        /// Indexed by level minus one; its length sets the highest level GetExpForLevel accepts.
        /// </summary>
        private static readonly long[] ExpTable1 = { 40, 110, 237, 450, 779, 1252, 1898, 2745, 3822, 5159, 6784, 8726, 11013, 13674, 16739, 20236, 24194, 28641, 33606,
39119, 45208, 51902, 55229, 67218, 75899, 85300, 95450, 106377, 118110, 130679,144112, 158438, 173685, 189882, 207059, 225244, 244466, 264753, 286134, 308639, 332296, 357134,383181, 410466, 439019, 468868, 500042, 532569,566478, 601799, 638560, 676790, 716517, 757770,800579, 844972, 890978, 938625, 987942, 1038959,1091704, 1146206, 1202493, 1260594, 1320539, 1382356,1446074, 1511721, 1579326, 1648919, 1720528, 1794182,
1869909, 1947738, 2027699, 2109820, 2194130, 2280657, 2369431, 2460479, 2553832, 2649518,
2747565, 2848003, 2950859, 3056164, 3163946, 3274233, 3387055, 3502439, 3620416, 3741014, 3864261, 3990187,
4118819, 4250188, 4384322, 4521249, 4660999, 4803599, 4998571, 5199419, 5406260, 5619213, 5838397,
6063933, 6295941, 6534544, 6779867, 7032035, 7291172, 7557407, 7830869, 8111686, 8399990, 8695912, 8999586,
9311145, 9630726, 9958463, 10294496, 10638964, 10992005, 11353761, 11724374, 12103988, 12492748, 12890799,
13298287, 13715362, 14142172, 14578867, 15025600,15482522, 15949788, 16427552, 16915970, 17415202, 17925402,
18446732, 18979354, 19523428, 20079116, 20646584, 21225998, 43635044, 44842648, 46075148, 47332886, 48616200,
74888148, 76891401, 78934581, 81018219, 83142835, 85308969, 87977421, 89767944, 92061870, 146148764, 150094780,
154147340, 158309318, 162583669, 166973428, 171481711, 176111717, 180866734, 185780135, 240602904, 533679362,
819407100, 1118169947, 1430306664, 1756161225, 2096082853 };
        /// <summary>
        /// Read instead of ExpTable1 for any expTableId other than 1, also indexed by level minus
        /// one.
        /// </summary>
        private static readonly long[] ExpTable2 = { 50, 200, 450, 800, 1250, 1800, 2450, 3250, 4050, 5000, 6050, 7200, 8450, 9800, 11250, 12800, 14450, 16200, 18050, 20000, 22050, 24200, 26450, 28800, 31250, 33800, 36450, 39200, 42050, 45000,
48050, 51200, 54450, 57800, 61250, 64800, 68450, 72200, 76050, 80000, 84050, 88200, 92450, 96800, 101250, 105800, 110450, 115200, 120050, 125000, 130050, 135200, 140450, 145800, 151250, 156800, 162450, 168200, 174050, 180000,
186050, 192200, 198450, 204800, 211250, 217800, 224450, 231200, 238050, 245000, 252050, 259200, 266450, 273800, 281250, 288800, 296450, 304200, 312050, 320000, 328050, 336200, 344450, 352800, 361250, 369800, 378450, 387200,
396050, 405000, 414050, 423200, 432450, 441800, 451250, 460800, 470450, 480200, 490050, 500000, 510050, 520200, 530450, 540800, 551250, 561800, 572450, 583200, 594050, 605000, 616050, 627200, 638450, 649800, 661250, 672800,
684450, 696200, 708050, 720000, 732050, 744200, 756450, 768800, 781250, 793800, 806450, 819200, 832050, 845000, 858050, 871200, 884450, 897800, 911250, 924800, 938450, 952200, 966050, 980000, 994050, 1008200, 1022450, 1036800, 1051250, 1065800,
1080450, 1095200, 1110050, 1125000, 1140050, 1155200, 1170450, 1185800, 1201250, 1216800, 1232450, 1248200, 1264050, 1280000, 1300000, 1340000, 1380000, 1420000, 1460000, 1500000, 1540000, 1580000, 1700000, 1780000, 1820000, 1940000,
 2400000, 2880000, 3220000, 4020000, 4220000, 4420000, 4620000, 5220000, 5820000, 6220000, 7020000, 8020000, 9020000 };



        /// <summary>
        /// Level 1 reads the first entry (40 in ExpTable1). A level below 1 or past the end of
        /// ExpTable1 returns long.MaxValue, which no long experience total can exceed.
        /// </summary>
        public static long GetExpForLevel(int level, int expTableId = 1)
        {
            if (level < 1 || level > ExpTable1.Length) return long.MaxValue;
            return expTableId == 1 ? ExpTable1[level - 1] : ExpTable2[level - 1];
        }
    }

    /// <summary>
    /// Base attributes start at 10 with 5 free points, the same as the human set in the race
    /// constructor. Derived and EquipBonus are excluded from serialization and filled in by
    /// AttributeCalculator.Calculate.
    /// </summary>
    [Serializable]
    public class CharacterData
    {
        public int Id;
        public string Name = "";
        public int Level = 1;
        public long Exp = 0;
        public long ExpToNextLevel = 0;
        public int Race = 0;
        public string ModelKey = "";
        public string Sect = "";
        public int Hp = 0;
        public int Mp = 0;

        public int Constitution = 10;
        public int Mana = 10;
        public int Strength = 10;
        public int Endurance = 10;
        public int Agility = 10;
        public int FreePoints = 5;

        public int[] CultivationLevels = new int[4];
        public List<SkillEntry> Skills = new();
        /// <summary>
        /// Elements start as null rather than empty EquipSlot objects, unlike SoulJadeSlot and
        /// MountSlot, which are allocated up front.
        /// </summary>
        public EquipSlot[] EquipSlots = new EquipSlot[6];
        public EquipSlot[] SpiritSlots = new EquipSlot[4];
        public EquipSlot SoulJadeSlot = new();
        public EquipSlot MountSlot = new();
        public List<PetData> PetList = new();
        /// <summary>
        /// -1 means no active pet; GetActivePet treats any index outside PetList as none.
        /// </summary>
        public int ActivePetIndex = -1;

        [NonSerialized] public DerivedStats Derived = new();
        [NonSerialized] public EquipBonus EquipBonus = new();

        public CharacterData() { }

        /// <summary>
        /// Races 1 and 2 replace the default attributes. Race 0 restates them, and any other race
        /// keeps the field defaults of 10.
        /// </summary>
        public CharacterData(int id, string name, int race = 0)
        {
            Id = id;
            Name = name;
            Race = race;
            switch (race)
            {
                case 0: Constitution = 10; Mana = 10; Strength = 10; Endurance = 10; Agility = 10; break;
                case 1: Constitution = 12; Mana = 11; Strength = 11; Endurance = 8; Agility = 8; break;
                case 2: Constitution = 12; Mana = 5; Strength = 11; Endurance = 12; Agility = 10; break;
            }
        }

        /// <summary>
        /// Returns null for a negative or too-large index; otherwise it pairs the pet with its
        /// position.
        /// </summary>
        public ActivePetInfo? GetActivePet()
        {
            if (ActivePetIndex < 0 || ActivePetIndex >= PetList.Count) return null;
            return new ActivePetInfo { Pet = PetList[ActivePetIndex], Index = ActivePetIndex };
        }

        /// <summary>
        /// Linear search by exact, case-sensitive id; returns the first match, or null if none.
        /// </summary>
        public SkillEntry? GetSkill(string skillId)
        {
            foreach (var s in Skills)
                if (s.SkillId == skillId) return s;
            return null;
        }
    }

    [Serializable]
    public class SkillEntry
    {
        public string SkillId = "";
        public int SkillLevel = 1;
        public SkillCategory Category = SkillCategory.Sect;
    }

    [Serializable]
    public class EquipSlot
    {
        public EquipStats? Stats;
        public string ItemId = "";
        public int Enhance = 0;
    }

    [Serializable]
    public class EquipStats
    {
        /// <summary>
        /// MemberwiseClone yields a fully independent copy here because every field is an int.
        /// </summary>
        public EquipStats Clone() => (EquipStats)MemberwiseClone();

        public int Hp = 0;
        public int Mp = 0;
        public int Hit = 0;
        public int Damage = 0;
        public int Defense = 0;
        public int Speed = 0;
        public int Dodge = 0;
        public int Spirit = 0;

        public int Constitution = 0;
        public int Mana = 0;
        public int Strength = 0;
        public int Endurance = 0;
        public int Agility = 0;

        public int MagicDamage = 0;
        public int MagicDefense = 0;
        public int CritRate = 0;
        public int MagicCritRate = 0;
        public int Penetrate = 0;
        public int FixedDamage = 0;
        public int Block = 0;
        public int AntiCrit = 0;
        public int SealHit = 0;
        public int AntiSeal = 0;
        public int HpRegen = 0;
        public int Heal = 0;
    }
}
