/*
 * Keeps a bounded, in-order history of dialogue entries in a fixed-size ring array whose capacity
 * never drops below 200. Append writes at (_head + _count) % length until the array is full, then
 * overwrites the oldest slot at _head and advances _head, so the oldest entry is dropped.
 * RecordChoicePicked either stamps the picked label onto the newest entry or appends a new entry
 * through Append. Snapshot copies entries oldest-first starting at _head. The copies hold the same
 * entry objects, so a later label write is visible through snapshots already returned.
 */
using System;
using System.Collections.Generic;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>
/// 对话回溯：有界环形缓冲（容量至少 200；由 UI 或编排层传入 cap）。
/// 供 VN 回溯 hub 与单测使用。
/// </summary>
public sealed class DialogueBacklogEntry
{
    public string SpeakerName { get; set; } = string.Empty;

    /// <summary>已完成本地化与占位解析后的可读正文。</summary>
    public string FormattedBodyText { get; set; } = string.Empty;

    /// <summary>由脚本注入的注脚；与本体正文并排。</summary>
    public string RedAnnotation { get; set; } = string.Empty;

    /// <summary>选单节点中玩家实际选中的选项文案（加工期字面量）。</summary>
    public string ChoicePickedLabel { get; set; } = string.Empty;

    public string VoKey { get; set; } = string.Empty;

    /// <summary>本条台词写入回溯缓冲的 UTC 时刻。</summary>
    public DateTimeOffset TimestampUtc { get; set; } = DateTimeOffset.UtcNow;
}

public sealed class DialogueBacklogBuffer
{
    public const int MinCapacity = 200;

    /// <summary>
    /// _head indexes the oldest entry and _count the filled slots. Slots from _head onward,
    /// wrapping modulo the length, hold entries in time order.
    /// </summary>
    private readonly DialogueBacklogEntry[] _ring;
    private int _head;
    private int _count;

    public int Capacity => _ring.Length;

    /// <summary>当前内容条数（至多 <see cref="Capacity"/>）。</summary>
    public int Count => _count;

    public DialogueBacklogBuffer(int capacity = MinCapacity)
    {
        // Requests below the minimum are raised: a capacity of 50 gives 200 slots, while 500 gives
        // 500.
        var cap = Math.Max(MinCapacity, capacity);
        _ring = new DialogueBacklogEntry[cap];
    }

    public void Append(DialogueBacklogEntry entry)
    {
        // A null entry is ignored, so it never occupies a slot or changes Count.
        if (entry == null) return;
        if (_count < _ring.Length)
        {
            var idx = (_head + _count) % _ring.Length;
            _ring[idx] = entry;
            _count++;
        }
        else
        {
            // When full, the oldest entry is replaced. With 200 slots and _head 0, the new entry
            // goes to slot 0 and _head becomes 1, so the former second entry is now the oldest.
            _ring[_head] = entry;
            _head = (_head + 1) % _ring.Length;
        }
    }

    /// <summary>
    ///  记录玩家在 choice 节点实际选中的选项（写到上一条对话回溯 entry 的 ChoicePickedLabel）。
    ///  若上一条 entry 已有 ChoicePickedLabel，或其正文与 promptBody 不同，则追加新条。
    ///  典型调用：Runtime 在 flow.choice 选定后写回 backlog。
    /// </summary>
    public void RecordChoicePicked(
        string? speakerName,
        string? promptBody,
        string? choicePickedLabel,
        DateTimeOffset? nowUtc = null)
    {
        if (string.IsNullOrWhiteSpace(choicePickedLabel))
        {
            // 空标签不写（避免 backlog 出现 ""）
            return;
        }

        var picked = choicePickedLabel!.Trim();
        if (_count > 0)
        {
            // 拿到最近一条 backlog entry
            var lastIdx = (_head + _count - 1) % _ring.Length;
            var last = _ring[lastIdx];

            // The label goes onto the newest entry only if that entry has no label yet and the
            // prompt is blank or equal to its body (ordinal, case-sensitive). Otherwise execution
            // falls through and a new entry is appended.
            if (string.IsNullOrWhiteSpace(last.ChoicePickedLabel) &&
                (string.IsNullOrWhiteSpace(promptBody) ||
                 string.Equals(last.FormattedBodyText, promptBody, StringComparison.Ordinal)))
            {
                // 标记最近一条为已选择
                last.ChoicePickedLabel = picked;
                return;
            }
        }

        // 兜底：追加一条回溯项
        Append(new DialogueBacklogEntry
        {
            SpeakerName = speakerName ?? string.Empty,
            FormattedBodyText = promptBody ?? string.Empty,
            ChoicePickedLabel = picked,
            TimestampUtc = nowUtc ?? DateTimeOffset.UtcNow
        });
    }

    /// <summary>按时间顺序返回快照（最早 → 最新）。</summary>
    public IReadOnlyList<DialogueBacklogEntry> Snapshot()
    {
        if (_count == 0) return Array.Empty<DialogueBacklogEntry>();
        var arr = new DialogueBacklogEntry[_count];
        for (var i = 0; i < _count; i++)
        {
            arr[i] = _ring[(_head + i) % _ring.Length];
        }

        return arr;
    }

    public void Clear()
    {
        // Nulling every slot releases the old entries, and resetting _head and _count makes the
        // next Append start at slot 0.
        Array.Clear(_ring, 0, _ring.Length);
        _head = 0;
        _count = 0;
    }
}
