/*
 * Defines a static registry of economy resources: each resource key maps to a ResourceMetadata
 * record holding its pool tier, holder scope, forced-binding flag and double-point flag, and keys
 * are looked up case-insensitively after trimming. Binding rules derive a bind flag from a pool
 * tier, and compliance checks reject unknown keys, forced unbinding in Pool1 or Pool2, and
 * AlwaysBound resources placed in Pool3. Item helpers classify templates by fixed id sets and
 * exact names, with an exclusion list that always beats the core gem allowlist. The merit helpers
 * chain together, daily cap into rollover cap into the watergate, which also applies an idle-decay
 * multiplier. The double-point helper folds character and pet experience into one key before
 * asking an isolation mask.
 */
using System;
using System.Collections.Generic;
using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.EconomyProcess
{
    /// <summary>
    /// 资源元数据（ResourceMetadata）定义结构
    /// </summary>
    /// <param name="ResourceKey">资源唯一键名，如 "exp"、"silver"、"item"</param>
    /// <param name="DisplayName">资源显示名称</param>
    /// <param name="DefaultPoolTier">资源默认所属的绑定池级 (Pool 1 / Pool 2 / Pool 3 / Pool 4)</param>
    /// <param name="Scope">持有者归属维度 (Account / Character / Pet 等)</param>
    /// <param name="AlwaysBound">是否始终强制绑定</param>
    /// <param name="SupportsDoublePoint">是否支持双倍点数事件乘区（如双倍经验、银两、宠物经验）</param>
    public sealed record ResourceMetadata(
        string ResourceKey,
        string DisplayName,
        EconomyPoolTier DefaultPoolTier,
        string Scope,
        bool AlwaysBound,
        bool SupportsDoublePoint
    );

    /// <summary>
    /// 资源目录注册表：登记各资源的池级、归属维度与绑定属性，
    /// 并提供绑定判定、核心宝石识别、功德值上限与双倍乘区隔离等计算。
    /// </summary>
    public static class ResourceCatalog
    {
        #region Resource Key Constants

        /// <summary>
        /// These strings are the catalog keys; because the catalog comparer ignores case, callers
        /// may pass them in any casing.
        /// </summary>
        public const string Exp = "exp";
        /// <summary>
        /// exp_character and exp_pet get their own catalog entries but are folded into Exp when
        /// double points are applied.
        /// </summary>
        public const string ExpCharacter = "exp_character";
        public const string ExpPet = "exp_pet";
        public const string Silver = "silver";
        public const string ReserveSilver = "reserve_silver";
        public const string Merit = "merit";
        public const string Xianyu = "xianyu";
        public const string HunYu = "hunyu";
        public const string Yuanbao = "yuanbao";
        public const string ActivityPoints = "activity_points";
        public const string GuildContrib = "guild_contrib";
        public const string Stamina = "stamina";
        public const string Vitality = "vitality";
        public const string Popularity = "popularity";
        public const string SectContrib = "sect_contrib";
        /// <summary>
        /// SectContrib and SectContribution are two distinct keys with identical metadata, so
        /// either spelling resolves.
        /// </summary>
        public const string SectContribution = "sect_contribution";
        public const string ChivalryPoints = "chivalry_points";
        public const string MasterPoint = "master_point";
        public const string GoodEvilPoints = "good_evil_points";
        public const string Item = "item";
        public const string Pet = "pet";

        #endregion

        #region Core Gem / Spirit Stone Allowlists & Identified Quality Luck Tiers

        /// <summary>
        /// 核心宝石白名单 TemplateId 集合
        /// </summary>
        public static readonly IReadOnlySet<int> CoreGemTemplateIds = new HashSet<int>
        {
            14022, 14023, 14024, 14025, 14026, 14027, 14028, 14036
        };

        /// <summary>
        /// 核心宝石白名单显示名称
        /// </summary>
        public static readonly IReadOnlySet<string> CoreGemNames = new HashSet<string>(StringComparer.Ordinal)
        {
            "太阳石", "月亮石", "光芒石", "黑宝石", "舍利子", "红玛瑙", "翡翠石", "神秘石"
        };

        /// <summary>
        /// 未鉴定装备幸运分档的合法取值
        /// </summary>
        public static readonly IReadOnlySet<string> ValidUnidentifiedLuckTiers = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "normal", "high_luck", "mythic_luck"
        };

        #endregion

        #region Catalog

        /// <summary>
        /// The indexer-style initializer means a repeated key would overwrite the earlier entry
        /// instead of throwing; every entry currently stores its own key as ResourceKey.
        /// </summary>
        private static readonly Dictionary<string, ResourceMetadata> _catalog = new Dictionary<string, ResourceMetadata>(StringComparer.OrdinalIgnoreCase)
        {
            [Exp] = new ResourceMetadata(Exp, "角色经验", EconomyPoolTier.Pool1_CoreGrowthBound, "Character", true, true),
            [ExpCharacter] = new ResourceMetadata(ExpCharacter, "角色经验", EconomyPoolTier.Pool1_CoreGrowthBound, "Character", true, true),
            [ExpPet] = new ResourceMetadata(ExpPet, "召唤兽经验", EconomyPoolTier.Pool1_CoreGrowthBound, "Pet", true, true),
            [Silver] = new ResourceMetadata(Silver, "流通银两", EconomyPoolTier.Pool3_CatchupSemiTradable, "Account", false, true),
            [ReserveSilver] = new ResourceMetadata(ReserveSilver, "储备金", EconomyPoolTier.Pool1_CoreGrowthBound, "Account", true, true),
            [Merit] = new ResourceMetadata(Merit, "功德值", EconomyPoolTier.Pool1_CoreGrowthBound, "Account", true, false),
            [Xianyu] = new ResourceMetadata(Xianyu, "仙玉", EconomyPoolTier.Pool2_EndgameBreakthroughBound, "Account", true, false),
            [HunYu] = new ResourceMetadata(HunYu, "魂玉", EconomyPoolTier.Pool2_EndgameBreakthroughBound, "Account", true, false),
            [Yuanbao] = new ResourceMetadata(Yuanbao, "元宝", EconomyPoolTier.Pool2_EndgameBreakthroughBound, "Account", true, false),
            [ActivityPoints] = new ResourceMetadata(ActivityPoints, "活跃度", EconomyPoolTier.Pool1_CoreGrowthBound, "Account", true, false),
            [GuildContrib] = new ResourceMetadata(GuildContrib, "帮派贡献", EconomyPoolTier.Pool1_CoreGrowthBound, "Character", true, false),
            [Stamina] = new ResourceMetadata(Stamina, "体力", EconomyPoolTier.Pool1_CoreGrowthBound, "Character", true, false),
            [Vitality] = new ResourceMetadata(Vitality, "活力", EconomyPoolTier.Pool1_CoreGrowthBound, "Character", true, false),
            [Popularity] = new ResourceMetadata(Popularity, "人气", EconomyPoolTier.Pool1_CoreGrowthBound, "Character", true, false),
            [SectContrib] = new ResourceMetadata(SectContrib, "门派贡献", EconomyPoolTier.Pool1_CoreGrowthBound, "Character", true, false),
            [SectContribution] = new ResourceMetadata(SectContribution, "门派贡献", EconomyPoolTier.Pool1_CoreGrowthBound, "Character", true, false),
            [ChivalryPoints] = new ResourceMetadata(ChivalryPoints, "侠义值", EconomyPoolTier.Pool1_CoreGrowthBound, "AccountCounter", true, false),
            [MasterPoint] = new ResourceMetadata(MasterPoint, "良师值", EconomyPoolTier.Pool1_CoreGrowthBound, "AccountCounter", true, false),
            [GoodEvilPoints] = new ResourceMetadata(GoodEvilPoints, "善恶点", EconomyPoolTier.Pool1_CoreGrowthBound, "AccountCounter", true, false),
            [Item] = new ResourceMetadata(Item, "物品实例", EconomyPoolTier.Pool2_EndgameBreakthroughBound, "AccountInventory", false, false),
            [Pet] = new ResourceMetadata(Pet, "召唤兽实例", EconomyPoolTier.Pool2_EndgameBreakthroughBound, "CharacterPet", false, false),
        };

        /// <summary>
        /// 获取资源目录的只读映射字典
        /// </summary>
        public static IReadOnlyDictionary<string, ResourceMetadata> All => _catalog;

        /// <summary>
        /// 按键名匹配资源并提取其元数据结构
        /// </summary>
        /// <param name="resourceKey">资源唯一键名</param>
        /// <param name="metadata">输出：匹配到的 ResourceMetadata 元数据定义</param>
        /// <returns>是否匹配并读取成功</returns>
        public static bool TryGetMetadata(string resourceKey, out ResourceMetadata? metadata)
        {
            // Null, empty or whitespace-only keys are rejected before Trim is called, so Trim
            // never runs on null.
            if (string.IsNullOrWhiteSpace(resourceKey))
            {
                metadata = null;
                return false;
            }
            // The key is trimmed and then matched ignoring case, so " SILVER " finds the silver
            // entry.
            return _catalog.TryGetValue(resourceKey.Trim(), out metadata);
        }

        /// <summary>
        /// 判断模板号或名称是否属于非核心宝石特例（模板号 14032、14047、14048、21392，或名称 珍珠、附魔宝珠、钨金、战魄）
        /// </summary>
        public static bool IsNonGemCategory5Sub6(int templateId, string? templateName = null)
        {
            // A template id in this exclusion set returns true whatever name is passed.
            if (templateId == 14032 || templateId == 14047 || templateId == 14048 || templateId == 21392)
            {
                return true;
            }
            if (!string.IsNullOrWhiteSpace(templateName))
            {
                // Names are compared exactly after trimming, so a name that only contains one of
                // these words does not match.
                var trimmed = templateName.Trim();
                if (trimmed == "珍珠" || trimmed == "附魔宝珠" || trimmed == "钨金" || trimmed == "战魄")
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 判断该物品是否为精魄灵石（模板号 14029–14031，或名称以「精魄灵石」开头）
        /// </summary>
        public static bool IsJingPoSpiritStone(int templateId, string? templateName = null)
        {
            if (templateId == 14029 || templateId == 14030 || templateId == 14031)
            {
                return true;
            }
            // Unlike the gem name checks, this is a prefix match, so any name that starts with the
            // stone name counts.
            if (!string.IsNullOrWhiteSpace(templateName) && templateName.Trim().StartsWith("精魄灵石", StringComparison.Ordinal))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 基于 TemplateId、名称或类别大类检测该物品是否属于核心宝石白名单
        /// </summary>
        public static bool IsCoreGemTemplate(int templateId, string? templateName = null, int? category = null, int? subCategory = null)
        {
            // The exclusion check runs first, so an excluded id or name returns false even when it
            // also carries category 5 and subcategory 6.
            if (IsNonGemCategory5Sub6(templateId, templateName)) return false;
            if (CoreGemTemplateIds.Contains(templateId)) return true;
            if (!string.IsNullOrWhiteSpace(templateName) && CoreGemNames.Contains(templateName.Trim())) return true;
            // The category fallback needs both values; a null category or subcategory never
            // matches.
            if (category == 5 && subCategory == 6) return true;
            return false;
        }

        /// <summary>
        /// 按池级计算最终的绑定状态 (BindFlag)。
        /// 池 1、池 2 始终绑定；池 3、池 4 仅在显式覆盖为 true 时绑定。
        /// </summary>
        /// <param name="poolTier">资源所属池级</param>
        /// <param name="explicitBoundOverride">显式绑定配置覆盖</param>
        /// <returns>最终绑定状态</returns>
        public static bool ResolveBoundFlag(EconomyPoolTier poolTier, bool? explicitBoundOverride = null)
        {
            // Pool1 and Pool2 ignore the override entirely, so even an override of false still
            // yields bound; for Pool3 and Pool4 both null and false yield unbound.
            return poolTier switch
            {
                // 池 1 & 池 2：强制绑定
                EconomyPoolTier.Pool1_CoreGrowthBound => true,
                EconomyPoolTier.Pool2_EndgameBreakthroughBound => true,

                // 池 3 & 池 4：按显式覆盖决定，若无显式覆盖则不绑定
                EconomyPoolTier.Pool3_CatchupSemiTradable => explicitBoundOverride == true,
                EconomyPoolTier.Pool4_ConsumableAndCosmetic => explicitBoundOverride == true,

                // 其他池级默认绑定
                _ => true
            };
        }

        /// <summary>
        /// 绑定合规校验：
        /// 验证给定资源的绑定要求是否与池级准入要求一致。
        /// </summary>
        /// <param name="resourceKey">资源键名</param>
        /// <param name="poolTier">资源池级</param>
        /// <param name="forceUnbound">是否强制尝试解绑</param>
        /// <param name="violationReason">输出：违规原因</param>
        /// <returns>是否完全合规</returns>
        public static bool ValidatePoolBindingCompliance(string resourceKey, EconomyPoolTier poolTier, bool? forceUnbound, out string? violationReason)
        {
            // Unknown keys fail before any pool rule runs, and the reason text embeds the key
            // exactly as passed.
            if (!TryGetMetadata(resourceKey, out var metadata))
            {
                violationReason = $"未知的 ResourceKey: '{resourceKey}'";
                return false;
            }

            // 池 1 & 池 2 严禁强制解绑
            if ((poolTier == EconomyPoolTier.Pool1_CoreGrowthBound || poolTier == EconomyPoolTier.Pool2_EndgameBreakthroughBound) && forceUnbound == true)
            {
                // Only an explicit true counts as forced unbinding; null or false passes this
                // rule.
                violationReason = $"{poolTier} 资源 '{resourceKey}' 严禁强制解绑 (ForceUnbound=true)";
                return false;
            }

            // 若目录中为 AlwaysBound=true，但池级被指派为半流通池，必须拒绝
            if (metadata!.AlwaysBound && poolTier == EconomyPoolTier.Pool3_CatchupSemiTradable)
            {
                violationReason = $"核心绑定成长资源 '{resourceKey}' 严禁挂入半流通池 Pool3_CatchupSemiTradable";
                return false;
            }

            violationReason = null;
            return true;
        }

        #endregion

        #region Daily Merit Watergate & Activity IdleDecay Gate (功德值 & 活跃度动态水龙头)
        /// <summary>
        /// The coefficient is also the fallback whenever a caller supplies a coefficient of zero or
        /// less.
        /// </summary>
        public const double DefaultDailyMeritCapCoeff = 15.0;
        public const int MaxMeritRolloverDays = 3;
        /// <summary>
        /// Idle multipliers: 3 to 6 idle days keep 70% of a merit grant, 7 or more keep 30%.
        /// </summary>
        public const double IdleDecay3DaysMultiplier = 0.7;
        public const double IdleDecay7DaysMultiplier = 0.3;

        /// <summary>
        /// 计算日常功德上限：DailyMeritCap = max(15, round(Level * DailyMeritCapCoeff))
        /// </summary>
        public static long ComputeDailyMeritCap(int characterLevel, double coeff = DefaultDailyMeritCapCoeff)
        {
            // Levels below 1 are treated as 1, so level 0 with coefficient 15 gives round(15) =
            // 15.
            int lv = Math.Max(1, characterLevel);
            double c = coeff > 0 ? coeff : DefaultDailyMeritCapCoeff;
            // Midpoints round away from zero: level 3 with coefficient 0.5 gives 1.5, rounded to
            // 2, then raised to the floor of 15.
            long cap = (long)Math.Round(lv * c, MidpointRounding.AwayFromZero);
            return Math.Max(15L, cap);
        }

        /// <summary>
        /// 计算滚存后的功德最大上限：RolloverMeritCap = DailyMeritCap * clamp(rolloverDays, 1, 3)
        /// </summary>
        public static long ComputeRolloverMeritCap(int characterLevel, int rolloverDays, double coeff = DefaultDailyMeritCapCoeff)
        {
            long dailyCap = ComputeDailyMeritCap(characterLevel, coeff);
            // Rollover days are clamped to 1..3: level 10 gives a daily cap of 150, so 5 days
            // yields 450 and 0 days yields 150.
            int days = Math.Clamp(rolloverDays, 1, MaxMeritRolloverDays);
            return dailyCap * days;
        }

        /// <summary>
        /// 根据不上线天数计算活跃度衰减乘数：
        /// - 0-2天: 1.0 (无衰减)
        /// - 3-6天: 0.7 (衰减30%)
        /// - >=7天: 0.3 (衰减70%)
        /// </summary>
        public static double ComputeIdleDecayMultiplier(int idleDays)
        {
            // Thresholds are checked from the highest down; negative idle days fall through to
            // 1.0.
            if (idleDays >= 7)
            {
                return IdleDecay7DaysMultiplier;
            }
            if (idleDays >= 3)
            {
                return IdleDecay3DaysMultiplier;
            }
            return 1.0;
        }

        /// <summary>
        /// 日常功德滚存 & 活跃度不上线水龙头拦截器：
        /// 对于申请增加的功德值 delta，依次经过活跃度衰减水龙头与日常功德滚存上限阀，
        /// 返回 (Accepted, Denied, IdleMultiplier, CapAfterRollover)
        /// </summary>
        public static (long Accepted, long Denied, double IdleMultiplier, long CapAfterRollover) EvaluateMeritWatergate(
            long requestedDelta,
            int characterLevel,
            long currentDailyEarned,
            int idleDays = 0,
            double coeff = DefaultDailyMeritCapCoeff,
            int rolloverDays = 1)
        {
            if (requestedDelta <= 0)
            {
                // A zero or negative delta comes back unchanged as Accepted with nothing denied,
                // and the reported cap is the single-day cap from ComputeDailyMeritCap, not the
                // rollover cap.
                return (requestedDelta, 0, 1.0, ComputeDailyMeritCap(characterLevel, coeff));
            }

            double idleMult = ComputeIdleDecayMultiplier(idleDays);
            // The decayed amount is floored; with 7+ idle days a request of 1 gives floor(0.3) =
            // 0, which the next check raises back to 1.
            long decayedDelta = (long)Math.Floor(requestedDelta * idleMult);
            if (decayedDelta <= 0 && requestedDelta > 0 && idleMult > 0)
            {
                decayedDelta = 1;
            }

            long cap = ComputeRolloverMeritCap(characterLevel, rolloverDays, coeff);
            // A negative earned total counts as 0, and an earned total already above the cap
            // leaves no room, so everything is denied.
            long remainingRoom = Math.Max(0L, cap - Math.Max(0L, currentDailyEarned));

            long accepted = Math.Min(decayedDelta, remainingRoom);
            // Denied is measured against the original request, so it includes both the idle-decay
            // loss and the cap overflow. Example: request 100, level 10, 4 idle days, 3 rollover
            // days, 400 already earned: decay gives 70, cap 450 leaves 50, so 50 is accepted and
            // 50 denied.
            long denied = requestedDelta - accepted;

            return (accepted, denied, idleMult, cap);
        }

        /// <summary>
        /// 双倍乘区隔离 (DoublePointIsolation)：
        /// 角色经验与召唤兽经验按 exp 判定，仅当隔离掩码允许时数值乘以 2，否则原样返回。
        /// </summary>
        public static long ApplyDoublePointIsolation(
            long baseAmount,
            string resourceKey,
            bool isDoublePointActive,
            DoublePointIsolationMask? isolationMask = null)
        {
            // Inactive events and zero or negative amounts return before the mask is consulted.
            if (!isDoublePointActive || baseAmount <= 0)
            {
                return baseAmount;
            }

            // Without a caller mask the Default mask decides which keys double.
            var mask = isolationMask ?? DoublePointIsolationMask.Default;
            // Both experience variants are matched ignoring case and mapped to Exp; every other
            // key reaches the mask exactly as passed, without trimming. The entry's
            // SupportsDoublePoint flag is not read here, so the mask alone decides.
            string targetKey = string.Equals(resourceKey, ExpCharacter, StringComparison.OrdinalIgnoreCase) ||
                               string.Equals(resourceKey, ExpPet, StringComparison.OrdinalIgnoreCase)
                               ? Exp
                               : resourceKey;

            if (mask.CanApplyDoubleToCurrency(targetKey))
            {
                // 掩码允许时乘以 2
                return baseAmount * 2;
            }

            // 其他资源不受双倍乘区影响
            return baseAmount;
        }

        #endregion
    }
}
