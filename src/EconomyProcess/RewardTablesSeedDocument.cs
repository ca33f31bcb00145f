/*
 * Root of the reward table seed: schema version defaulting to "1.0", plus an initially empty table
 * list.
 */
using System.Collections.Generic;

namespace Lordemex.SharedLogic.EconomyProcess;

/// <summary>
/// 奖励表种子文档：版本号与若干奖励表定义
/// </summary>
public sealed class RewardTablesSeedDocument
{
    public string SchemaVersion { get; set; } = "1.0";
    public List<RewardTableDefinition> Tables { get; set; } = new();
}
