/*
 * Decides, one call at a time, which timed activity instances expire, ripen or spawn. ActivityDef
 * holds per-activity timing and caps, SpawnedEntity is one live instance, and ActivitySpawner.Tick
 * edits the caller's field list in place while recording each change in a SpawnDecision. Expiry
 * runs before spawning, so instances removed by TTL free room under WorldCap before the new wave
 * is checked against it.
 */
namespace Lordemex.SharedLogic.ContentProcess;

using System;
using System.Collections.Generic;
using System.Linq;
using Lordemex.SharedLogic.Network.Dto.Content;

public sealed class ActivityDef
{
    public string Id { get; set; } = "";
    public List<int> MapPool { get; set; } = new();
    public int PerWave { get; set; } = 1;
    public int PerWaveMax { get; set; }
    public int WorldCap { get; set; }
    public int IntervalSec { get; set; }
    public int TtlSec { get; set; }
    public int FixedX { get; set; }
    public int FixedY { get; set; }
    public int RipenSec { get; set; }
    public string FlowId { get; set; } = "";
    public string ClearGroup { get; set; } = "";
    public int PickBattleChance { get; set; }
    public List<ActivityNpcPrototype> NpcPool { get; set; } = new();
    public int X;
    public int Y;
    public long RipeAtSec { get; set; }
    public bool Ripe { get; set; }
    public string Kind { get; set; } = "npc";
    public bool Glimmer { get; set; }
    public int ReadBarMs { get; set; }
}

/// <summary>活动分身。每个活动有独立的空间（地图） + 独立的生成/退场循环 = 「活动分身」。
/// 终端不读 SpawnedEntity（它是服务端循环私有态），投影出独立的 MapChannelDto AreaChanged 下发。
/// 世界型共享邻图（频道），活动分身 = 同图异频道。</summary>
public sealed class SpawnedEntity
{
    public string SpawnId { get; set; } = "";      // 唯一实例 id（= game.entities 的 key）
    public string ActivityId { get; set; } = "";
    public string ContentInstanceId { get; set; } = "";
    public string OriginRunId { get; set; } = "";
    public string ClearGroup { get; set; } = "";
    public string PrototypeId { get; set; } = "";
    // AssetEditor 仍消费这套老地图幼苗字段；社区内容 npc 的 NPC_INI 身份由 ContentDocument.Id 单独承载。
    public string Name { get; set; } = "";
    public string Model { get; set; } = "";
    public string Kind { get; set; } = "npc";      // 复用 NpcEntity.Kind：npc | battle
    public string FlowId { get; set; } = "";
    public bool IsFollower { get; set; }
    public int FollowerOrder { get; set; }
    public NpcStateView? FollowerView { get; set; }
    public ContentCharacterAppearanceDto? FollowerAppearance { get; set; }
    public long OwnerAccountId { get; set; }
    public bool Glimmer { get; set; }              // GLIMMER 亮片：醒目高光，大小亮度由终端点感
    public int ReadBarMs { get; set; }             // READ_BAR：读条吟唱毫秒，0 = 瞬时点击
    public string? EventRef { get; set; }          // 来源 admitted event_binding inspect.target
    public double InteractionDistanceWorld { get; set; } // Content 读出的 tile 距离，服务端换世界像素
    public string? DistanceMetric { get; set; }
    public long InstanceOwnerId { get; set; }       // 0=全服；非0仅该身份可见
    public int MapId { get; set; }
    public int X;                                  // 世界像素
    public int Y;
    public long SpawnAtSec { get; set; }
    public long DespawnAtSec { get; set; }         // 活动窗：到点即隐（TTL）
    public long RipeAtSec { get; set; }            // 计时未熟 drop 表靶：RipeAfterSec 到点后变熟（0=本就熟）
    public bool Ripe { get; set; }                 // 已熟（服务端可见态；pick_between 表只 Take 这类）
}

public sealed class SpawnDecision
{
    public List<SpawnedEntity> Spawn { get; } = new();
    public List<string> Despawn { get; } = new();   // 到期而消失的实例 spawn_id（供 director→AreaChanged leave）
    public List<string> Ripen { get; } = new();     // 计时未熟 drop 表靶到期变熟的 spawn_id（供 director→RipeChanged 投影）
}

/// <summary>活动生成/退场纯核心（无 I/O、可单测）：由每活动独立的计时决定「此刻该在世界里的实例集」。
/// origin 身份、周期推进与 TTL 淘汰决策；世界型显示归 Coop，不丢弃 origin。</summary>
public static class ActivitySpawner
{
    /// <summary>
    /// The caller owns lastWaveAtSec. Tick returns no updated value, so a non-empty Spawn list is
    /// the only sign that a wave fired, and the caller must store nowSec itself.
    /// </summary>
    public static SpawnDecision Tick(ActivityDef def, List<SpawnedEntity> field, long nowSec, long lastWaveAtSec)
    {
        // Expired matches are copied with ToList before removal, because removing from field while
        // enumerating the live query would throw. A TtlSec of 0 makes an instance expire on the
        // first call at or after its spawn second.
        var d = new SpawnDecision();
        // 1) 独立 TTL 退场：活动窗的 loot 幼苗到点隐身（到期即删除；Coop 重新同步观察面）
        foreach (var sp in field.Where(e => e.DespawnAtSec <= nowSec).ToList())
        { d.Despawn.Add(sp.SpawnId); field.Remove(sp); }
        // 2) 计时未熟 drop 表靶到期变熟（= 效果层「X 秒后该靶变了」；pick_between 表再 Take）
        foreach (var sp in field.Where(e => !e.Ripe && e.RipeAtSec > 0 && e.RipeAtSec <= nowSec))
        { sp.Ripe = true; d.Ripen.Add(sp.SpawnId); }
        // 3) 周期生成 + 全局上限（= 效果层，独立循环；无 Meta/MCP 旧投影）：
        //    本波条数 = wave_jitter（>per_wave_max→[per_wave,max]，同 per_wave 信号不变）
        int wave = def.PerWave;
        // Wave size comes from the interval bucket, not a random draw. Example: PerWave 2,
        // PerWaveMax 4, IntervalSec 60 and nowSec 600 give bucket 10, and 10 % 3 = 1, so wave = 3.
        // Math.Max keeps the division defined when IntervalSec is 0.
        if (def.PerWaveMax > def.PerWave)
            wave = def.PerWave + (int)(Math.Abs(nowSec / Math.Max(1, def.IntervalSec)) % (def.PerWaveMax - def.PerWave + 1));
        // A wave fires only when IntervalSec is positive, a full interval has passed since
        // lastWaveAtSec, and the whole wave fits under WorldCap. There are no partial waves: with
        // 3 live instances, cap 5 and wave 3, nothing spawns.
        if (def.IntervalSec > 0 && nowSec - lastWaveAtSec >= def.IntervalSec && field.Count + wave <= def.WorldCap)
        {
            for (int i = 0; i < wave; i++)
            {
                // The map rotates through MapPool by bucket and wave index. With three maps and
                // bucket 10, i = 0 gives 310 % 3 = 1 and i = 1 gives index 2. An empty pool yields
                // map 0.
                int map = def.MapPool.Count > 0 ? def.MapPool[(int)(Math.Abs((nowSec / def.IntervalSec * 31 + i) % def.MapPool.Count))] : 0;
                // A RipenSec of 0 or less makes the instance ripe at once with RipeAtSec 0, which
                // the ripen step skips. A non-positive FixedX or FixedY leaves that coordinate at
                // 0.
                field.Add(new SpawnedEntity
                {   // 唯一实例 id（= game.entities key）：同活动同波多实例须此不冲突
                    SpawnId = $"{def.Id}:{nowSec}:{i}", ActivityId = def.Id,
                    Kind = def.Kind, Glimmer = def.Glimmer, ReadBarMs = def.ReadBarMs, MapId = map,
                    SpawnAtSec = nowSec, DespawnAtSec = nowSec + def.TtlSec,
                    FlowId = def.FlowId,
                    RipeAtSec = def.RipenSec > 0 ? nowSec + def.RipenSec : 0, Ripe = def.RipenSec <= 0,
                    X = def.FixedX > 0 ? def.FixedX * 20 : 0,   // 规约派生幼苗世界像素
                    Y = def.FixedY > 0 ? def.FixedY * 20 : 0});
                d.Spawn.Add(field[^1]);
            }
        }
        return d;
    }
}
