/*
 * Validates dotted content IDs against a lowercase pattern and a closed set of top-level kinds,
 * hashes an instance ID and key into a state key, and defines the immutable records passed to
 * content steps. TryValidate runs its checks in a fixed order: blank input, then the pattern, then
 * kind registration. It stops at the first failure and reports its reason. KindOf does no checking
 * and relies on the caller having validated first. StateKey joins instanceId and key with a colon,
 * hashes with SHA-256 and returns 64 lowercase hex characters, so the same pair always yields the
 * same key. ContentInvocation gathers the trigger, owner and run identifiers, plus an optional
 * world target and an optional battle record.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Lordemex.SharedLogic.ContentProcess
{
    /// <summary>点分稳定 ID（单一权威；eval 当量校验、工厂生成、运行时解析同口径）。须小写、顶层 kind 闭集；各类策划可见 ID 止于被内容引用的那一层级（规定只指定只能指定的，引擎自动父子级联）。</summary>
    public static class ContentIds
    {
        /// <summary>顶层 kind 闭集，与 LiteDB 集合名 1:1；上线口径裁剪，新增先在此登记。不得按功能域堆平行 kind；原语表各项亦非 kind。</summary>
        public static readonly IReadOnlySet<string> Kinds = new HashSet<string> {
            "flow", "quest", "dialogue", "cutscene", "encounter", "activity", "reward", "character", "world", "layout" };

        /// <summary>
        /// The first segment must start with a letter and may hold only lowercase letters and
        /// digits. One or more dotted segments must follow, and these may also contain underscores
        /// and hyphens. So "quest.main_1" passes, while "quest" alone, "Quest.a" and "quest_x.a"
        /// fail.
        /// </summary>
        private static readonly Regex IdPattern = new Regex(@"^[a-z][a-z0-9]*(\.[a-z0-9][a-z0-9_-]*)+$", RegexOptions.Compiled);

        /// <summary>id 校验（id 属性 ⟺ json 首字段同值恒等式的守卫侧）；非法返回 false 与原因，eval 即止，绝不静默吞。</summary>
        public static bool TryValidate(string id, out string error)
        {
            // Whitespace-only input is rejected here before the regex runs.
            if (string.IsNullOrWhiteSpace(id)) { error = "ID 为空"; return false; }
            if (!IdPattern.IsMatch(id)) { error = $"ID 格式非法（须小写点分）: {id}"; return false; }

            // Indexing is sound because a regex match guarantees a dot and a non-empty first
            // segment.
            string kind = id.Split('.')[0];
            if (!Kinds.Contains(kind)) { error = $"未注册的 kind: {kind}（id={id}）"; return false; }

            // Success leaves error as an empty string rather than null.
            error = string.Empty;
            return true;
        }

        /// <summary>ID 所属顶层 kind；调用方已 TryValidate。</summary>
        public static string KindOf(string id) => id.Split('.')[0];
    }

    /// <summary>内容参与者侧播状态与内容指定 fact 的协议映射（InstanceScopedState.1 / FactProjectionKey）；玩家自滚钱等参与者 fact 不经此域。</summary>
    public static class ContentInstanceScope
    {
        /// <summary>内容状态投影为访问者 fact 的键前缀（与 ParticipantFactKeys 并存）。</summary>
        public const string FactPrefix = "instance.";

        /// <summary>playerStateKey = hex(SHA256(utf8(instanceId+":"+key)))。</summary>
        public static string StateKey(string instanceId, string key) =>
            Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(instanceId + ":" + key))).ToLowerInvariant();
    }

    /// <summary>内容调用发起方从世界交互、场景区域、界面项或 UI 交互携带的操作目标身份；该对象表达“对谁发起”，不等于条件视角；距离度量只归世界目标。</summary>
    public sealed record ContentWorldTarget
    {
        public string Kind { get; init; } = "";
        public int SceneId { get; init; }
        public long InstanceOwnerId { get; init; }
        public string EntityId { get; init; } = "";
        public string BindingId { get; init; } = "";
        public string SessionId { get; init; } = "";
        public string ScopeToken { get; init; } = "";
        public double InteractionDistanceWorld { get; init; }
        public string DistanceMetric { get; init; } = "";
    }

    /// <summary>战斗结果回灌激活的调用侧派生值；RootRunId/RootActivationId 必须由运行时同一战斗边界单向派生，不作为玩家输入。</summary>
    public sealed record ContentBattleInvocation
    {
        public string BattleId { get; init; } = "";
        public string RootRunId { get; init; } = "";
        public string RootActivationId { get; init; } = "";
        public string PageId { get; init; } = "";
        public int SourceRound { get; init; }
        public int CompletedRounds { get; init; }
        public string Phase { get; init; } = "";
        public string BoundaryId { get; init; } = "";
    }

    /// <summary>脚本安装派生并由运行时传入内容步骤的调用语境；step.vars 只保存作者选择的 value_source，不保存该派生对象。</summary>
    public sealed record ContentInvocation
    {
        public FlowTriggerContext Trigger { get; init; }
        public long OwnerAccountId { get; init; }
        public string ContentInstanceId { get; init; } = "";
        public string ActivityInstanceId { get; init; } = "";
        public string GameplayRunId { get; init; } = "";
        public string GameplayId { get; init; } = "";
        /// <summary>
        /// Target and Battle are the only nullable members; every string member defaults to empty
        /// instead.
        /// </summary>
        public ContentWorldTarget? Target { get; init; }
        public ContentBattleInvocation? Battle { get; init; }
    }
}
