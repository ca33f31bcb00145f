/*
 * A mutable record for one item instance; the bag's merge logic changes Count directly on entries
 * already stored in slots.
 */
using System;

namespace Lordemex.SharedLogic.Character.Data;

[Serializable]
public class ItemEntry
{
    public string       InstanceId    = "";    // GUID，物品唯一标识
    public string  ItemId        = "";    // 引用装备模板
    public int     Count         = 1;     // 持有数量
    public bool    Bound         = false; // 已绑定（不可交易）
    public int     Enhance       = 0;     // 强化等级
    public bool    Stackable     = false; // 可堆叠道具（消耗品/任务道具/材料），装备恒为 false
    public bool    Locked        = false; // 挑战保护：绑定锁定状态（绑定红血/蓝魔/灰攻等），普通道具为 false
    public EquipStats? EquipStats = null; // 运行时生成的随机词条
}
