using Lordemex.SharedLogic.Network.Dto.Save;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// 家具放置成功后返回的标准响应。
///
/// <para>除了把新的家具列表（<see cref="FurnitureJson"/>）下发给客户端之外，
/// 还需要把"是否清空了背包"这个标志一并回传，否则客户端会继续展示
/// 已经被移动到家具列表里、本应消失的空白行（见 [game/inventorydata.php] reset_bag）。</para>
/// </summary>
public sealed class FurnitureOpResponseDto
{
    /// <summary>
    /// Ok false with a Reason marks a rejected placement; the other fields then carry no guaranteed
    /// state.
    /// </summary>
    public bool Ok { get; set; }
    public string? Reason { get; set; }

    /// <summary>
    /// 放置/撤回是否触发了背包清空操作。
    /// true 时客户端必须立即清空本地的
    /// <c>inventoryPanel.myBagArray</c> / <c>myItemArray</c> / <c>myStorageArray</c>，
    /// 并以下面的 <see cref="Inventory"/> 字段中的 <c>current_page=-1</c> 调用一次
    /// <c>SetContentBag</c>，让 UI 呈现"清空背包"的状态。
    /// </summary>
    public bool BagChanged { get; set; }

    /// <summary>
    /// 若 <see cref="BagChanged"/> 为 true，则下发一份"已清空"的背包快照，
    /// 供客户端调用 <c>SetContentBag(obj)</c> 重置 UI 状态（与仓库物品管理
    /// 收纳背包的交互保持一致）。<see cref="BagChanged"/> 为 false 时通常为 null。
    /// </summary>
    public InventoryDto? Inventory { get; set; }

    /// <summary>
    /// 最新的家具列表，序列化后的 JSON 字符串（UTF-8 编码）。
    /// 客户端会对它再做一次 Base64 + MD5 校验，所以这里保持原始 JSON 字符串
    /// 以保证校验值与客户端本地计算的一致。
    /// </summary>
    public string FurnitureJson { get; set; } = "[]";
}
