using System;

namespace Lordemex.SharedLogic.QuestProcess;

/// <summary>
/// Flag 命名空间硬拦截常量。
///
/// 核心原则：
///   - 任务 QuestFlagProcess 写入的每一个 flag（set/add/clear/consume） 必须以合法前缀开头。
///   - 任何未知 / 跨域 / 短前缀 flag 键一律硬拦截（return false + reason）。
///   - 合法前缀集合必须和原开发文档的状态命名空间保持一致；自由任务生成也只能沿用这些状态空间。
///
/// 合法前缀（全小写字面匹配）：
///   story.  — 主线推进节点（story.main.*、story.chapter* 等跨阶段状态）
///   side.   — 支线 / 日常 / 每日 / 周常 / 悬赏历练状态
///   atom.   — 探索、搜查、悬赏等原子完成态
///   daily.  — 日常循环进度与提交态
///   weekly. — 周常循环进度
///   ach:    — 成就状态
///   yingshentu. — 侠情图册
///   book.   — 技能书获取
///   ledger. — 各秘境 / 副本账本
///   memory_power. — 记忆领悟点
///   npc.    — NPC 好感 / 羁绊
///   sect.   — 门派系统
///   gate.   — 大门解锁
///   ring.   — 循环环层
///   service:— 服务状态
///   ach.    — 成就条目
///   title.  — 称号
///   buff.   — 增益状态
///   meridian. — 经脉
///   cutepet. — 萌宠状态
///   quest.  — 奇遇完成等技术性状态
///   world.  — 世界事件
///   karma.  — 因果值
///   ending. — 结局
///   unlock. — 解锁条件
///   loop.   — 轮回
///   activity. — 活动
///   reincarnation. — 转世
///   zodiac. — 生肖
///   companion. — 伙伴
///   tutorial. — 教学
///   shenqi. — 神器/神秘补面
/// </summary>
public static class QuestFlagNamespaces
{
    /// <summary>flag 键最大长度兜底（防超长）。</summary>
    public const int MaxFlagKeyLength = 64;

    /// <summary>合法前缀集合（全部小写，验证时区分大小写字面匹配）。</summary>
    public static readonly string[] AllowedPrefixes =
    [
        "story.",
        "side.",
        "atom.",
        "daily.",
        "weekly.",
        "ach:",
        "yingshentu.",
        "book.",
        "ledger.",
        "memory_power.",
        "npc.",
        "sect.",
        "gate.",
        "ring.",
        "service:",
        "ach.",
        "title.",
        "buff.",
        "meridian.",
        "cutepet.",
        "quest.",
        "world.",
        "karma.",
        "ending.",
        "unlock.",
        "loop.",
        "activity.",
        "reincarnation.",
        "zodiac.",
        "companion.",
        "tutorial.",
        "shenqi."
    ];

    /// <summary>
    /// 验证 flag 键前缀是否合法。
    /// </summary>
    /// <param name="rawKey">原始 flag 键（未 trim 的原始字符串）。</param>
    /// <param name="normalizedKey">trim 后的键（rawKey 为 null 时为空字符串）。</param>
    /// <param name="errorMessage">非法时填充错误信息；合法时清空字符串。</param>
    /// <returns>true=合法，false=非法（调用方应 return false 不落盘）。</returns>
    public static bool IsValidFlagKey(string rawKey, out string normalizedKey, out string errorMessage)
    {
        // A null key becomes an empty string, so the out value is never null. All checks below run
        // on the trimmed key, so surrounding spaces are accepted.
        normalizedKey = rawKey?.Trim() ?? string.Empty;
        if (string.IsNullOrEmpty(normalizedKey))
        {
            errorMessage = "flag_key 不能为空";
            return false;
        }

        // The 64 limit is measured in UTF-16 chars after trimming.
        if (normalizedKey.Length > MaxFlagKeyLength)
        {
            errorMessage = $"flag_key 长度不能超过 {MaxFlagKeyLength} 字符";
            return false;
        }

        // 空白字符防线：key 中不能包含任意空白字符（防接受不可见字符注入）
        for (var i = 0; i < normalizedKey.Length; i++)
        {
            // Spaces only at the ends were already trimmed away, so this loop rejects whitespace
            // inside the key, such as "story. x".
            var c = normalizedKey[i];
            if (char.IsWhiteSpace(c))
            {
                errorMessage = "flag_key 不能包含空白字符";
                return false;
            }
        }

        // 前缀白名单验证：必须以合法前缀开头（字面匹配，区分大小写以保证全小写约定）
        foreach (var prefix in AllowedPrefixes)
        {
            // Matching is ordinal and case-sensitive, so "Story.x" is rejected. The list is in no
            // particular order because any matching prefix is enough.
            if (normalizedKey.StartsWith(prefix, StringComparison.Ordinal))
            {
                // 裸前缀（如 "story." 本身）不允许作为有效 key
                if (normalizedKey.Length == prefix.Length)
                    continue;

                // Success clears the error message to empty rather than null, so callers can read
                // it without a null check.
                errorMessage = string.Empty;
                return true;
            }
        }

        // This is reached both for an unknown prefix and for a bare prefix such as "story." with
        // nothing after it.
        errorMessage = $"非法 Flag 命名空间前缀 '{normalizedKey}'，须以合法前缀开头（如 story./side./quest./yingshentu./world./npc. 等）";
        return false;
    }
}
