/*
 * Keeps a fixed-length array of item slots in which null marks an empty slot. MergeStackable
 * changes item.Count in place, so a caller that then passes the same item to TryAddToEmptySlot
 * stores only the remainder that did not fit into existing stacks.
 */
using System;
using System.Linq;

namespace Lordemex.SharedLogic.Character.Data;

/// <summary>
/// 背包。
/// Slots 长度在构造时固定。
/// </summary>
[Serializable]
public class InventoryBag
{
    public const int SlotCount = 20;

    /// <summary>每格是一个独立物品实体，null = 空格。</summary>
    public ItemEntry[] Slots;

    // ── 构造 ─────────────────────────────────────────────────────

    /// <summary>默认构造：20 格。</summary>
    public InventoryBag() : this(SlotCount) { }

    /// <summary>
    /// The array is never resized after this, and a negative capacity makes the allocation throw.
    /// </summary>
    public InventoryBag(int capacity)
    {
        Slots = new ItemEntry[capacity];
    }

    // ── 属性 ─────────────────────────────────────────────────────

    public int     Capacity => Slots.Length;
    /// <summary>
    /// Full means no slot is null, so a bag built with capacity 0 always reports full.
    /// </summary>
    public bool    IsFull   => FindEmptySlot() == -1;

    // ── 操作 ─────────────────────────────────────────────────────

    public ItemEntry? GetSlot(int index)              => Slots[index];
    /// <summary>
    /// These accessors do no bounds handling of their own, and an index outside 0..Capacity-1
    /// throws from the array.
    /// </summary>
    public void       SetSlot(int index, ItemEntry e) => Slots[index] = e;
    public void       ClearSlot(int index)            => Slots[index] = null;

    /// <summary>首个空格索引，没有返回 -1。</summary>
    public int FindEmptySlot()
    {
        for (int i = 0; i < Slots.Length; i++)
            if (Slots[i] == null) return i;
        return -1;
    }

    /// <summary>将 item 填入任意已有同 ID 格，直到 item.Count==0 或能堆叠的格子满。</summary>
    public void MergeStackable(ItemEntry item)
    {
        // Example: with a limit of 99, two same-id slots holding 95 and 99, and item.Count 10, the
        // first slot takes 4, the second has no space, and item.Count ends at 6. The Stackable
        // flag is not checked here.
        int limit = ItemStackPolicy.GetLimitByName(item.ItemId);
        for (int i = 0; i < Slots.Length && item.Count > 0; i++)
        {
            var slot = Slots[i];
            if (slot == null || slot.ItemId != item.ItemId) continue;
            int space = limit - slot.Count;
            if (space <= 0) continue;
            int move = Math.Min(space, item.Count);
            slot.Count += move;
            item.Count -= move;
        }
    }

    /// <summary>将 item 放入首个空格，成功返回 true。</summary>
    public bool TryAddToEmptySlot(ItemEntry item)
    {
        int slot = FindEmptySlot();
        // The item is stored by reference, so later changes to it show up in the slot.
        if (slot == -1) return false;
        Slots[slot] = item;
        return true;
    }
}
