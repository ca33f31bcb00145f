/*
 * Holds a process-wide table of battle resource definitions, filled once by the static constructor
 * through RegisterBuiltins and open to further Register calls. Each definition is stored once in
 * _all, in registration order, and in _byKey under its Name and each non-empty alias. That lets
 * Get, IsKnown and ResolveSubKey accept any of those spellings with ordinal, case-sensitive
 * matching. Register refuses a null definition, an empty Name, or any name or alias already taken.
 * ResolveSubKey lets one entry carry several sub-counters, addressed as base name, then SubKeySep,
 * then sub key.
 */
using System;
using System.Collections.Generic;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Registry
{
    /// <summary>
    /// Consume effect carrying a status name; when omitted, Duration stays null and Target becomes
    /// "caster".
    /// </summary>
    public sealed record AddStatusOnConsume(
        string StatusName,
        string Duration = null,
        string Target = "caster") : ConsumeEffect;

    /// <summary>
    /// Consume effect carrying a rage amount and an optional gate flag; the 风灵 builtin passes 10
    /// and 奇经_星光.
    /// </summary>
    public sealed record AddRageOnConsume(
        int Amount,
        string GateMeridianFlag = null) : ConsumeEffect;

    /// <summary>
    /// SubKey may be null, as in the 人参娃娃 builtin, which pairs the Always condition with 0.3 per
    /// unit.
    /// </summary>
    public sealed record HeldResultCoefSpec(
        string SubKey,
        HeldResultCoefCondition Condition,
        double CoefPerUnit,
        bool ConsumeAfter = false);

    /// <summary>
    /// Every property is init-only, and unset ones keep the defaults below, so each builtin lists
    /// only what differs from them.
    /// </summary>
    public sealed class BattleResourceDef
    {
        /// <summary>
        /// Primary registry key; Register throws on an empty Name, so this empty default must be
        /// overwritten.
        /// </summary>
        public string Name { get; init; } = "";
        /// <summary>
        /// Defaults to an empty array so Register can enumerate it directly; empty entries are
        /// skipped there.
        /// </summary>
        public IReadOnlyList<string> Aliases { get; init; } = Array.Empty<string>();
        public int Cap { get; init; }
        public ResourceStorage Storage { get; init; } = ResourceStorage.ExtraData;
        public string EmitChannel { get; init; } = "resource_changed";
        public IReadOnlyList<ConsumeEffect> ConsumeEffects { get; init; }
            = Array.Empty<ConsumeEffect>();
        public string CompanionOnGain { get; init; }
        public int CompanionGainChancePercent { get; init; }
        public string CompanionGateMeridianFlag { get; init; }
        public ResourceLifecycle Lifecycle { get; init; } = ResourceLifecycle.PerBattle;
        public bool ConsumeAmountIsStrength { get; init; }
        public string UpgradeFlag { get; init; }
        public string PreGateFlag { get; init; }
        public ResourceClearTiming ClearTiming { get; init; } = ResourceClearTiming.None;
        public int CooldownTurns { get; init; }
        public string DisplayField { get; init; }
        public bool SyncOnEnter { get; init; }
        public ResourceLedgerSide LedgerSide { get; init; } = ResourceLedgerSide.Self;
        /// <summary>
        /// Stays null unless set; ResolveSubKey treats null as having no sub keys and rejects every
        /// composite key for such a definition.
        /// </summary>
        public IReadOnlyList<string> SubKeys { get; init; }
        public int SubKeyCap { get; init; }
        public IReadOnlyList<HeldResultCoefSpec> HeldResultCoef { get; init; }
            = Array.Empty<HeldResultCoefSpec>();
        public int RefreshTurnsOnGain { get; init; }
        public bool StrictGreaterConsume { get; init; }
        public string CapMeridianFlag { get; init; }
        public int CapWhenMeridian { get; init; }

        public int ConsumeSkipWhenAtMost { get; init; }
        public string ConsumeSkipGateFlag { get; init; }
        public int ConsumeSaveOneChancePercent { get; init; }
        public string ConsumeSaveGateFlag { get; init; }

        /// <summary>
        /// Joins base name and sub key in composite keys; ResolveSubKey slices by its Length, so
        /// the split does not depend on it being one character.
        /// </summary>
        public const string SubKeySep = "·";
    }

    public static class BattleResourceRegistry
    {
        /// <summary>
        /// Maps both primary names and aliases to the same definition, so AllKeys can hold more
        /// entries than _all.
        /// </summary>
        static readonly Dictionary<string, BattleResourceDef> _byKey =
            new Dictionary<string, BattleResourceDef>(StringComparer.Ordinal);
        /// <summary>
        /// One entry per definition, in registration order, with no alias duplicates; exposed
        /// through All.
        /// </summary>
        static readonly List<BattleResourceDef> _all = new List<BattleResourceDef>();

        /// <summary>
        /// Runs before the first use of any member, so the builtins are present before any lookup
        /// or outside Register call.
        /// </summary>
        static BattleResourceRegistry() { RegisterBuiltins(); }

        /// <summary>
        /// The order here fixes the order of All; a name or alias repeated across these entries
        /// would throw in Register and fail the type initializer.
        /// </summary>
        static void RegisterBuiltins()
        {
            // Only this entry and 超级战意 use dedicated storage fields instead of ExtraData. Its
            // consume effect is built from the HanZhanArtifact constants, so the keys it stacks
            // under match those CritLevelBonus reads.
            Register(new BattleResourceDef
            {
                Name = "战意",
                Aliases = new[] { "will_points", "WillPoints" },
                Cap = 6,
                Storage = ResourceStorage.WillPointsField,
                EmitChannel = "will_changed",
                CompanionOnGain = "超级战意",
                CompanionGainChancePercent = 20,
                CompanionGateMeridianFlag = "奇经_超级战意",
                ConsumeEffects = new ConsumeEffect[]
                {
                    new CritLevelStack(
                        HanZhanArtifact.Name,
                        HanZhanArtifact.DamagePerLevel,
                        HanZhanArtifact.MaxStacks,
                        HanZhanArtifact.AmountKey,
                        HanZhanArtifact.StackKey),
                },
                SyncOnEnter = true,
            });

            Register(new BattleResourceDef
            {
                Name = "超级战意",
                Aliases = new[] { "super_will_points", "SuperWillPoints" },
                Cap = 3,
                Storage = ResourceStorage.SuperWillPointsField,
                EmitChannel = "resource_changed",
                ConsumeEffects = new ConsumeEffect[]
                {
                    new ResultCoefPerPoint(0.2),
                },
                SyncOnEnter = true,
            });

            Register(new BattleResourceDef
            {
                Name = "风灵",
                Aliases = new[] { "wind_spirit" },
                Cap = 0,
                Storage = ResourceStorage.ExtraData,
                EmitChannel = "resource_changed",
                StrictGreaterConsume = true,
                ConsumeEffects = new ConsumeEffect[]
                {
                    new AddRageOnConsume(10, "奇经_星光"),
                },
            });

            // Has no aliases, so it is reachable only by its name, or through ResolveSubKey with
            // composite keys such as 灵药·红.
            Register(new BattleResourceDef
            {
                Name = "灵药",
                SubKeys = new[] { "红", "蓝", "黄" },
                SubKeyCap = 0,
                Storage = ResourceStorage.ExtraData,
                EmitChannel = "resource_changed",
                ConsumeSkipWhenAtMost = 2,
                ConsumeSkipGateFlag = "奇经_残余",
                ConsumeSaveOneChancePercent = 30,
                ConsumeSaveGateFlag = "奇经_灵精",
            });

            Register(new BattleResourceDef
            {
                Name = "乐韵",
                Aliases = new[] { "le_yun" },
                Cap = 0,
                Storage = ResourceStorage.ExtraData,
                EmitChannel = "resource_changed",
            });

            Register(new BattleResourceDef
            {
                Name = "漫天层数",
                Aliases = new[] { "man_tian" },
                Cap = 3,
                Storage = ResourceStorage.ExtraData,
                EmitChannel = "resource_changed",
            });

            Register(new BattleResourceDef
            {
                Name = "剑意",
                Aliases = new[] { "jian_yi" },
                Cap = 0,
                Storage = ResourceStorage.ExtraData,
                EmitChannel = "resource_changed",
            });

            // Uses the same sub-key scheme with five sub keys, but with SubKeyCap 1 where 灵药 has
            // 0.
            Register(new BattleResourceDef
            {
                Name = "五行珠",
                SubKeys = new[] { "金", "木", "水", "火", "土" },
                SubKeyCap = 1,
                Storage = ResourceStorage.ExtraData,
                EmitChannel = "resource_changed",
            });

            Register(new BattleResourceDef
            {
                Name = "人参娃娃",
                Aliases = new[] { "ren_shen_wa_wa" },
                Cap = 3,
                Storage = ResourceStorage.ExtraData,
                EmitChannel = "resource_changed",
                Lifecycle = ResourceLifecycle.PerTurnDecay,
                RefreshTurnsOnGain = 3,
                HeldResultCoef = new[]
                {
                    new HeldResultCoefSpec(
                        SubKey: null,
                        Condition: HeldResultCoefCondition.Always,
                        CoefPerUnit: 0.3,
                        ConsumeAfter: false),
                },
            });

            Register(new BattleResourceDef
            {
                Name = "九黎连击",
                Aliases = new[] { "九黎连击次数" },
                Cap = 0,
                Storage = ResourceStorage.ExtraData,
                EmitChannel = "combo_changed",
                Lifecycle = ResourceLifecycle.PerBattle,
            });

            // Sets a second cap of 5, paired with a meridian flag, alongside the base Cap of 3.
            Register(new BattleResourceDef
            {
                Name = "骤雨",
                Aliases = new[] { "zhou_yu" },
                Cap = 3,
                Storage = ResourceStorage.ExtraData,
                EmitChannel = "resource_changed",
                Lifecycle = ResourceLifecycle.PerTurnDecay,
                RefreshTurnsOnGain = 3,
                CapMeridianFlag = "奇经_滂沱",
                CapWhenMeridian = 5,
            });

            Register(new BattleResourceDef
            {
                Name = "狮魂",
                Aliases = new[] { "shi_hun" },
                Cap = 0,
                Storage = ResourceStorage.ExtraData,
                EmitChannel = "resource_changed",
            });

            Register(new BattleResourceDef
            {
                Name = "木精",
                Aliases = new[] { "mu_jing" },
                Cap = 0,
                Storage = ResourceStorage.ExtraData,
                EmitChannel = "resource_changed",
                Lifecycle = ResourceLifecycle.PerBattle,
            });

            Register(new BattleResourceDef
            {
                Name = "灵元",
                Aliases = new[] { "ling_yuan" },
                Cap = 0,
                Storage = ResourceStorage.ExtraData,
                EmitChannel = "resource_changed",
                Lifecycle = ResourceLifecycle.PerBattle,
            });

            Register(new BattleResourceDef
            {
                Name = "迅风",
                Aliases = new[] { "xun_feng" },
                Cap = 2,
                Storage = ResourceStorage.ExtraData,
                EmitChannel = "resource_changed",
                Lifecycle = ResourceLifecycle.PerBattle,
                SyncOnEnter = true,
            });
        }

        /// <summary>
        /// The duplicate check looks at primary names and aliases already in _byKey, so a new Name
        /// equal to an earlier alias is rejected too.
        /// </summary>
        public static void Register(BattleResourceDef def)
        {
            if (def == null) throw new ArgumentNullException(nameof(def));
            if (string.IsNullOrEmpty(def.Name))
                throw new ArgumentException("BattleResourceDef.Name 必填");

            if (_byKey.ContainsKey(def.Name))
                throw new InvalidOperationException("门派资源重名注册:'" + def.Name + "'");

            _all.Add(def);
            _byKey[def.Name] = def;
            foreach (var a in def.Aliases)
            {
                // Null or empty aliases are ignored rather than rejected.
                if (string.IsNullOrEmpty(a)) continue;
                // An alias equal to the definition's own Name also throws here, because the Name
                // was inserted just above.
                if (_byKey.ContainsKey(a))
                    throw new InvalidOperationException(
                        $"门派资源别名冲突:'{a}'(主名 '{def.Name}')");
                _byKey[a] = def;
            }
        }

        /// <summary>
        /// Returns null for null, empty or unknown keys instead of throwing; composite keys are not
        /// split here, which is what ResolveSubKey is for.
        /// </summary>
        public static BattleResourceDef Get(string key)
            => !string.IsNullOrEmpty(key) && _byKey.TryGetValue(key, out var d)
                ? d : null;

        public static bool IsKnown(string key)
            => !string.IsNullOrEmpty(key) && _byKey.ContainsKey(key);

        /// <summary>
        /// Example: "灵药·红" gives idx 2, baseName "灵药" and sub "红"; 灵药 lists 红 in its SubKeys, so
        /// the result is (that def, "红"). Every failure returns (null, null).
        /// </summary>
        public static (BattleResourceDef def, string sub) ResolveSubKey(string key)
        {
            if (string.IsNullOrEmpty(key)) return (null, null);
            int idx = key.IndexOf(BattleResourceDef.SubKeySep, StringComparison.Ordinal);
            // Rejects a separator at position 0, which leaves no base name, or with nothing after
            // it. For "灵药·", idx is 2 and the length is 3; 2 >= 3 - 1, so it fails.
            if (idx <= 0 || idx >= key.Length - BattleResourceDef.SubKeySep.Length)
                return (null, null);
            string baseName = key.Substring(0, idx);
            // Only the first separator splits the key: "灵药·红·x" yields sub "红·x", which matches no
            // sub key.
            string sub = key.Substring(idx + BattleResourceDef.SubKeySep.Length);
            // The base goes through Get, so an alias of a sub-keyed definition also works as the
            // base.
            var def = Get(baseName);
            if (def?.SubKeys == null) return (null, null);
            // Matching is exact and ordinal, through string ==.
            foreach (var s in def.SubKeys)
                if (s == sub) return (def, sub);
            return (null, null);
        }

        /// <summary>
        /// Exposes the live list, so readers also see definitions registered later.
        /// </summary>
        public static IReadOnlyList<BattleResourceDef> All => _all;
        /// <summary>
        /// Yields primary names and aliases alike.
        /// </summary>
        public static IEnumerable<string> AllKeys => _byKey.Keys;
    }
}
