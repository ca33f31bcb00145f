/*
 * Decides which page of an NPC profile applies to one account and builds the merged view sent to
 * the client. Resolve checks each page's condition with EvaluatePredicate and sorts the matches by
 * mode weight, then by priority. The first match supplies the appearance. Menu options are
 * gathered from the caller, from every matched page and from the base services, then filtered by
 * their own conditions, sorted by source kind and priority, and deduplicated. Facts are read only
 * through IPlayerFactProvider, and nothing is kept between calls.
 */
using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.WorldProcess;

/// <summary>
/// 三态 NPC 评估引擎
/// 支持 WorldProcess 在发包前的纯静态形态判定与菜单叠加
/// </summary>
public static class TriStateNpcEvaluator
{
    /// <summary>
    /// Used when a profile's InteractionDistance is zero or negative, and as the view's default.
    /// </summary>
    public const float DefaultInteractionDistance = 400f;

    /// <summary>
    /// 计算单个形态页面的谓词是否满足
    /// </summary>
    public static bool EvaluatePredicate(
        PlayerFactPredicate? predicate,
        long accountId,
        IPlayerFactProvider facts)
    {
        // A page or option without a condition always matches.
        if (predicate == null)
            return true;

        // 若首选事实键未命中，回退到备用键
        long avgLevel = GetIntFact(facts, accountId, "team.avg_level", "player.level", 10L);
        // Both level bounds are inclusive: with MinLevel 30 and MaxLevel 50, levels 30 and 50 pass
        // while 29 and 51 fail.
        if (predicate.MinLevel.HasValue && avgLevel < predicate.MinLevel.Value) return false;
        if (predicate.MaxLevel.HasValue && avgLevel > predicate.MaxLevel.Value) return false;

        if (predicate.RequiredFactionId.HasValue)
        {
            // A missing faction fact reads as 0, so any nonzero RequiredFactionId fails for that
            // account.
            long triggerFaction = GetIntFact(facts, accountId, "player.faction_id", "faction.id", 0L);
            if (triggerFaction != predicate.RequiredFactionId.Value) return false;
        }

        if (predicate.MinReincarnation.HasValue)
        {
            // A missing reincarnation fact reads as 0, so a MinReincarnation of 0 or less always
            // passes.
            long reincStage = GetIntFact(facts, accountId, "reincarnation.index", "player.reincarnation_count", 0L);
            if (reincStage < predicate.MinReincarnation.Value) return false;
        }

        // Flag 锁检查
        if (!string.IsNullOrWhiteSpace(predicate.RequiredFlag) && !GetBoolFact(facts, accountId, predicate.RequiredFlag))
            return false;
        // GetBoolFact returns false for a missing key, so a missing RequiredFlag fails the check
        // while a missing ForbidFlag passes it.
        if (!string.IsNullOrWhiteSpace(predicate.ForbidFlag) && GetBoolFact(facts, accountId, predicate.ForbidFlag))
            return false;

        // 任务锁检查
        if (!string.IsNullOrWhiteSpace(predicate.RequiredActiveQuest) && !GetBoolFact(facts, accountId, $"quest.active:{predicate.RequiredActiveQuest}"))
            return false;
        // Quest state is looked up under the prefixed keys "quest.active:" and "quest.completed:",
        // followed by the quest id.
        if (!string.IsNullOrWhiteSpace(predicate.RequiredCompletedQuest) && !GetBoolFact(facts, accountId, $"quest.completed:{predicate.RequiredCompletedQuest}"))
            return false;
        if (!string.IsNullOrWhiteSpace(predicate.ForbidCompletedQuest) && GetBoolFact(facts, accountId, $"quest.completed:{predicate.ForbidCompletedQuest}"))
            return false;

        // 物品持有量锁检查
        if (predicate.RequiredItemId.HasValue)
        {
            long itemCount = GetIntFact(facts, accountId, $"item.count:{predicate.RequiredItemId.Value}", $"item:{predicate.RequiredItemId.Value}", 0L);
            // RequiredItemCount values below 1 are raised to 1, so setting RequiredItemId always
            // demands at least one item; with a count of 3, holding 2 fails.
            if (itemCount < Math.Max(1, predicate.RequiredItemCount)) return false;
        }

        // 局部计数器锁检查
        if (!string.IsNullOrWhiteSpace(predicate.CounterKey))
        {
            // The counter has no fallback key, and a missing counter reads as 0, so a CounterMin
            // of 1 fails until the counter is set.
            long counterVal = facts.TryGetInt(accountId, predicate.CounterKey, out var val) ? val : 0L;
            if (predicate.CounterMin.HasValue && counterVal < predicate.CounterMin.Value) return false;
            if (predicate.CounterMax.HasValue && counterVal > predicate.CounterMax.Value) return false;
        }

        // 布尔表达式检查
        if (!string.IsNullOrWhiteSpace(predicate.Expression) && !facts.EvaluateCondition(accountId, predicate.Expression))
            return false;

        // All set conditions are combined with AND: the first failing check returns false and
        // later checks are skipped.
        return true;
    }

    /// <summary>
    /// 给定 NPC 模板、当前账号与事实，动态计算并生成合并后的三态视图
    /// </summary>
    public static ResolvedNpcInteractionView Resolve(
        TriStateNpcProfile profile,
        long accountId,
        IPlayerFactProvider facts,
        IEnumerable<NpcMenuActionOption>? externalOptions = null)
    {
        ArgumentNullException.ThrowIfNull(profile);
        ArgumentNullException.ThrowIfNull(facts);

        // 1. 筛选符合当前所有形态条件的页面（支持条件叠加）
        var matchedPages = profile.Pages
            .Where(p => EvaluatePredicate(p.Condition, accountId, facts))
            .OrderByDescending(p => GetModeWeight(p.Mode))
            .ThenByDescending(p => p.Priority)
            .ToList();

        // Pages sort Conditional (300), then Quest (200), then Idle (100), then any other mode;
        // higher Priority wins within a mode, and the stable sort keeps profile order on ties. The
        // result is null when no page matched.
        var winningPage = matchedPages.FirstOrDefault();

        // 2. 装配最终 NPC 静态外观（底座继承 + 页面覆写）
        var mode = winningPage?.Mode ?? TriStateNpcMode.Idle;
        // With no matched page the view uses Idle mode, page id "default_idle", visible and
        // interactable, plus the profile defaults.
        var activePageId = winningPage?.PageId ?? "default_idle";
        var visible = winningPage?.Visible ?? true;
        var interactable = winningPage?.Interactable ?? true;

        // Name and model overrides count only when non-blank, while the title override counts
        // whenever it is non-null.
        var hasDispOverride = !string.IsNullOrWhiteSpace(winningPage?.DisplayNameOverride);
        var hasModelOverride = !string.IsNullOrWhiteSpace(winningPage?.ModelOverride);
        // An empty-string TitleOverride therefore replaces the default title with an empty one.
        var hasTitleOverride = winningPage?.TitleOverride != null;

        var finalDisplayName = hasDispOverride ? winningPage!.DisplayNameOverride! : profile.DefaultName;
        var finalModel = hasModelOverride ? winningPage!.ModelOverride! : profile.DefaultModel;
        var finalTitle = hasTitleOverride ? winningPage!.TitleOverride! : profile.DefaultTitle;
        // Only the winning page's greeting is used; if it is blank, the fixed default text is
        // shown.
        var greeting = !string.IsNullOrWhiteSpace(winningPage?.GreetingText) ? winningPage!.GreetingText! : "少侠找老夫有何贵干？";

        // 3. 菜单合并（外部菜单 + 匹配页面菜单 + 基础服务菜单）
        var allOptionsRaw = new List<NpcMenuActionOption>();

        // 优先添加外部菜单
        if (externalOptions != null)
        {
            // External options are added first, but their final position is set by the sort below.
            allOptionsRaw.AddRange(externalOptions);
        }

        // 添加所有匹配页面的专属菜单
        foreach (var page in matchedPages)
        {
            if (page.Options != null)
            {
                // Options come from every matched page, not only the winner, so a lower-ranked
                // page still contributes its menu.
                allOptionsRaw.AddRange(page.Options);
            }
        }

        // 底座基础服务菜单
        if (profile.BaseServiceOptions != null)
        {
            // Base service options are included whatever page wins, subject only to each option's
            // own condition.
            allOptionsRaw.AddRange(profile.BaseServiceOptions);
        }

        // 4. 细粒度 Option 去重与优先级排序
        var dedupedList = new List<NpcMenuActionOption>();
        // Keys are compared ignoring case, so "Shop" and "shop" count as one option.
        var seenKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        // The sort is stable, so ties keep gathering order: external, then pages in winner order,
        // then base services. The first option with a key is kept, so a "quest" option with id
        // "shop" displaces a "service" option with id "shop".
        foreach (var opt in allOptionsRaw
            .Where(o => EvaluatePredicate(o.Condition, accountId, facts))
            .OrderByDescending(o => GetSourceKindWeight(o.SourceKind))
            .ThenByDescending(o => o.Priority))
        {
            // Options with a blank OptionId are deduplicated by their Label instead.
            var uniqueKey = string.IsNullOrWhiteSpace(opt.OptionId) ? opt.Label : opt.OptionId;
            if (seenKeys.Add(uniqueKey))
            {
                dedupedList.Add(opt);
            }
        }

        // 打包输出合并视图
        return new ResolvedNpcInteractionView
        {
            NpcId = profile.NpcId,
            ActiveMode = mode,
            ActivePageId = activePageId,
            HasMatchedPage = winningPage != null,
            Visible = visible,
            Interactable = interactable,
            DisplayName = finalDisplayName,
            HasExplicitDisplayNameOverride = hasDispOverride,
            ModelId = finalModel,
            HasExplicitModelOverride = hasModelOverride,
            Title = finalTitle,
            HasExplicitTitleOverride = hasTitleOverride,
            XOverride = winningPage?.XOverride,
            YOverride = winningPage?.YOverride,
            DirectionOverride = winningPage?.DirectionOverride,
            HeadingOverride = winningPage?.HeadingOverride,
            InteractionDistance = (profile.InteractionDistance > 0f) ? profile.InteractionDistance : DefaultInteractionDistance,
            GreetingText = greeting,
            MergedOptions = dedupedList
        };
    }

    // ── 局部辅助方法 ──

    private static long GetIntFact(IPlayerFactProvider facts, long accountId, string primaryKey, string fallbackKey, long defaultVal)
    {
        // The primary key is tried first, then the fallback; the default applies only when both
        // miss.
        if (facts.TryGetInt(accountId, primaryKey, out long val)) return val;
        if (facts.TryGetInt(accountId, fallbackKey, out val)) return val;
        return defaultVal;
    }

    private static bool GetBoolFact(IPlayerFactProvider facts, long accountId, string key)
    {
        // Returns false both when the fact is absent and when it is stored as false.
        return facts.TryGetBool(accountId, key, out bool val) && val;
    }

    /// <summary>
    /// Unlisted modes weigh 0 and sort after Idle pages.
    /// </summary>
    private static int GetModeWeight(TriStateNpcMode mode) => mode switch
    {
        TriStateNpcMode.Conditional => 300,
        TriStateNpcMode.Quest => 200,
        TriStateNpcMode.Idle => 100,
        _ => 0
    };

    /// <summary>
    /// Source kinds are matched case-insensitively; null or unknown kinds weigh 0 and sort last.
    /// </summary>
    private static int GetSourceKindWeight(string? sourceKind) => sourceKind?.ToLowerInvariant() switch
    {
        "quest" => 300,
        "conditional" => 200,
        "service" => 100,
        "idle" => 50,
        _ => 0
    };
}

/// <summary>
/// NPC 交互解析视图（发给客户端前的合并结果）
/// </summary>
public sealed class ResolvedNpcInteractionView
{
    public string NpcId { get; init; } = string.Empty;
    public TriStateNpcMode ActiveMode { get; init; }
    public string ActivePageId { get; init; } = string.Empty;
    /// <summary>
    /// False when the view was built from the fallback defaults, not from a page.
    /// </summary>
    public bool HasMatchedPage { get; init; }
    public bool Visible { get; init; } = true;
    public bool Interactable { get; init; } = true;

    // 静态外观字段
    public string DisplayName { get; init; } = string.Empty;
    /// <summary>
    /// These flags show whether a value came from the winning page or from the profile default.
    /// </summary>
    public bool HasExplicitDisplayNameOverride { get; init; }
    public string ModelId { get; init; } = string.Empty;
    public bool HasExplicitModelOverride { get; init; }
    public string Title { get; init; } = string.Empty;
    public bool HasExplicitTitleOverride { get; init; }

    /// <summary>
    /// Position and facing values are copied from the winning page; they are null when no page
    /// matched or the page set none.
    /// </summary>
    public double? XOverride { get; init; }
    public double? YOverride { get; init; }
    public int? DirectionOverride { get; init; }
    public int? HeadingOverride { get; init; }
    /// <summary>
    /// Resolve always sets a positive value here.
    /// </summary>
    public float InteractionDistance { get; init; } = TriStateNpcEvaluator.DefaultInteractionDistance;

    // 问候语与合并后的菜单列表
    public string GreetingText { get; init; } = string.Empty;
    /// <summary>
    /// Holds only options whose conditions passed, deduplicated and in sorted order.
    /// </summary>
    public IReadOnlyList<NpcMenuActionOption> MergedOptions { get; init; } = Array.Empty<NpcMenuActionOption>();
}
