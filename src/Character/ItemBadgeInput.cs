using System.Text.Json;

namespace Lordemex.SharedLogic.Character;

/// <summary>
/// 物品角标呈现规则的输入形状。纯数据载体：名称、稳定 id、分类、标签、
/// 实例数据、装备口（WornPart/IsEquipment/IsStackable）与原始字段均为独立字段。
/// ItemName 之后的参数均为可选默认值。
/// </summary>
public readonly record struct ItemBadgeInput(
    string? ItemName,
    int ItemId = 0,
    int Category = 0,
    string[]? Tags = null,
    JsonElement? InstanceData = null,
    int WornPart = 0,
    bool IsEquipment = false,
    bool IsStackable = true,
    string? RawStack = null,
    string? RawType = null,
    string? RawLevel = null,
    string? RawQuality = null,
    bool IsQuestItem = false,
    bool IsStockBadge = false);
