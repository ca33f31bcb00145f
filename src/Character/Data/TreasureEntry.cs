/*
 * Mutable runtime state for one treasure that starts active, at level 1 and unequipped.
 */
using System;

namespace Lordemex.SharedLogic.Character.Data;

/// <summary>法宝数据条目（运行时状态）。</summary>
[Serializable]
public class TreasureEntry
{
    public string TreasureId = "";
    public bool   IsActive   = true;
    public int    Level      = 1;
    /// <summary>该法宝是否已被装备。</summary>
    public bool   Equipped   = false;
}
