/*
 * Describes per-map chest updates, listing the chests that spawned and the IDs that were removed,
 * and the result of opening a chest.
 */
using System.Collections.Generic;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>地图箱子快照同步</summary>
public sealed class MapChestSyncDto
{
    public int MapId { get; set; }

    /// <summary>新出现的箱子列表</summary>
    public List<MapChestDto> Spawned { get; set; } = new List<MapChestDto>();

    /// <summary>被移除的箱子 ID 列表</summary>
    public List<string> Removed { get; set; } = new List<string>();

    public bool Full { get; set; }

    public bool Revived { get; set; }
}

/// <summary>开箱响应包</summary>
public sealed class OpenChestResponseDto
{
    public bool Success { get; set; }

    public string Reason { get; set; }

    /// <summary>
    /// Defaults to "empty", and BoxName to an empty string, when the response does not set them.
    /// </summary>
    public string ResultType { get; set; } = "empty";

    public int Tier { get; set; }

    public string ItemName { get; set; }

    public int Qty { get; set; }

    public string InstanceDesc { get; set; }

    public long Amount { get; set; }

    public string BoxName { get; set; } = string.Empty;
}
