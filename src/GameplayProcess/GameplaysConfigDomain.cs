using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Lordemex.SharedLogic.Battle.EncounterV2;
using Lordemex.SharedLogic.ConfigRelease;
using Lordemex.SharedLogic.EconomyProcess;

namespace Lordemex.SharedLogic.GameplayProcess;

/// <summary>
/// 玩法蓝图配置域：启动时读取 &lt;数据根&gt;/gameplays/*.json（每个文件一份 GameplayBlueprint），按 gameplay_id 索引。
/// 目录缺失时为空域；无法解析或缺 gameplay_id 的文件被跳过；重复 gameplay_id 保留先读到的一份（文件名序）。
/// 遭遇/经济/NPC 可达协作方是调用方的构造形状；读取蓝图不依赖它们（发布前体检由 GameplayHealthChecker 负责）。
/// </summary>
public sealed class GameplaysConfigDomain
{
    public const string DomainKeyConst = "gameplays";

    private static readonly JsonSerializerOptions JsonOpts = new()
    {
        ReadCommentHandling = JsonCommentHandling.Skip,
        AllowTrailingCommas = true
    };

    private readonly Dictionary<string, GameplayBlueprint> _blueprints = new(StringComparer.OrdinalIgnoreCase);

    public GameplaysConfigDomain(
        string? customDataRoot = null,
        EncounterConfigDomainV2? encounterDomain = null,
        EconomyRewardsConfigDomain? economyDomain = null,
        Func<int, int, bool>? npcReachableValidator = null)
    {
        var dir = DataPathResolver.ResolveExistingDataDirectory(DomainKeyConst, customDataRoot);
        if (string.IsNullOrWhiteSpace(dir) || !Directory.Exists(dir)) return;
        var files = Directory.GetFiles(dir, "*.json");
        // Directory.GetFiles gives no order guarantee. Sorting by ordinal name makes the
        // first-wins rule for duplicate ids give the same result on every machine.
        Array.Sort(files, StringComparer.Ordinal);
        foreach (var file in files)
        {
            try
            {
                // Only JsonException is caught, so a file read error still escapes the
                // constructor.
                var bp = JsonSerializer.Deserialize<GameplayBlueprint>(File.ReadAllText(file), JsonOpts);
                // Ids are trimmed and compared case-insensitively, so " Foo" and "foo" count as
                // duplicates and the later file is dropped.
                if (bp != null && !string.IsNullOrWhiteSpace(bp.GameplayId))
                    _blueprints.TryAdd(bp.GameplayId.Trim(), bp);
            }
            catch (JsonException)
            {
                // A broken file leaves the other blueprints usable.
            }
        }
    }

    public bool TryGetBlueprint(string gameplayId, out GameplayBlueprint blueprint)
    {
        if (!string.IsNullOrWhiteSpace(gameplayId) && _blueprints.TryGetValue(gameplayId.Trim(), out var bp))
        {
            blueprint = bp;
            return true;
        }
        // On a miss the out value is null despite its declared type, so callers must check the
        // return value first.
        blueprint = null!;
        return false;
    }
}
