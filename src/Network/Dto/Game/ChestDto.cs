/*
 * Chest contracts: a per-map sync message listing spawned chests and removed chests by string key,
 * and the result of opening one chest.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game
{
    public sealed class MapChestSyncDto
    {
        public int MapId { get; set; }
        public bool Full { get; set; }
        public bool Revived { get; set; }
        public System.Collections.Generic.List<MapChestDto> Spawned { get; set; } = new();
        public System.Collections.Generic.List<string> Removed { get; set; } = new();
    }

    public sealed class OpenChestResponseDto
    {
        public bool Success { get; set; }
        public string? Reason { get; set; }
        /// <summary>
        /// Defaults to "empty"; ItemName and InstanceDesc stay null, and Qty and Amount stay zero,
        /// unless the sender sets them.
        /// </summary>
        public string ResultType { get; set; } = "empty";
        public int    Tier      { get; set; }
        public string BoxName   { get; set; } = string.Empty;
        public string? ItemName { get; set; }
        public int     Qty      { get; set; }
        public string? InstanceDesc { get; set; }
        public long    Amount   { get; set; }
    }
}
