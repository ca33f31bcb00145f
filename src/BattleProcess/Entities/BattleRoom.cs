/*
 * Holds the state of one battle between two parties, with the acting units kept in a single
 * ActionBarOrder list that every query here scans. Unit numbers are 1-based positions in that
 * list, set by AssignNumbers, and the owner lookups match OwnerUnitNumber against those numbers,
 * so AssignNumbers must run after the list changes order. Fields marked JsonIgnore, such as kill
 * counts and skills used this turn, are dropped when the room is serialized.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Entities;

/// <summary>
/// 战斗房间 · 类型化的战斗上下文容器。
/// </summary>
public class BattleRoom
{
    [JsonPropertyName("room_id")]
    public string RoomId { get; set; } = string.Empty;

    [JsonPropertyName("state")]
    public BattleState State { get; set; }

    [JsonPropertyName("player1")]
    public BattleParty Player1 { get; set; } = new();

    [JsonPropertyName("player2")]
    public BattleParty Player2 { get; set; } = new();

    /// <summary>行动顺序 · 合并 Characters + Pets 的统一序列</summary>
    [JsonPropertyName("action_bar_order")]
    public List<BattleUnit> ActionBarOrder { get; set; } = new();

    [JsonPropertyName("action_bar_max")]
    public int ActionBarMax { get; set; }

    [JsonPropertyName("current_actor")]
    public string CurrentActor { get; set; } = string.Empty;

    [JsonPropertyName("current_round")]
    public int CurrentRound { get; set; }

    [JsonPropertyName("tick_count")]
    public int TickCount { get; set; }

    /// <summary>当前回合数（等于 CurrentRound）</summary>
    [JsonIgnore]
    public int CurrentTurn => CurrentRound;

    [JsonPropertyName("result_log")]
    public List<BattleAction> ResultLog { get; set; } = new();

    /// <summary>每 Pet 击杀计数</summary>
    [JsonIgnore]
    public Dictionary<long, int> PetKillCounts { get; set; } = new();

    /// <summary>当前回合已使用技能名集合 · key=BattleSide（敌我）</summary>
    [JsonIgnore]
    public Dictionary<BattleSide, HashSet<string>> UsedSkillsThisTurn { get; set; } = new();

    /// <summary>最近输出时间戳</summary>
    [JsonIgnore]
    public long LastOutput { get; set; }

    /// <summary>当前战速</summary>
    [JsonPropertyName("current_speed")]
    public BattleSpeed CurrentSpeed { get; set; }

    /// <summary>ATB 速度锚点</summary>
    [JsonIgnore]
    public double AtbSpeedAnchor { get; set; } = 0;

    /// <summary>战斗类型</summary>
    [JsonPropertyName("battle_type")]
    public int BattleType { get; set; }

    /// <summary>是否夜战</summary>
    [JsonPropertyName("is_night")]
    public bool IsNight { get; set; } = false;

    /// <summary>天气效果（如 "冰雪天气"|"狂风天气"）</summary>
    [JsonPropertyName("weather")]
    public string Weather { get; set; } = string.Empty;

    /// <summary>随机种子</summary>
    [JsonPropertyName("seed")]
    public int Seed { get; set; } = 0;

    public IEnumerable<BattleUnit> AllAliveUnits() =>
        ActionBarOrder.Where(u => u.IsAlive && !u.IsRemoved && !u.IsHidden);

    /// <summary>
    /// Unlike AllAliveUnits, this keeps dead units; only removed and hidden ones are skipped.
    /// </summary>
    public IEnumerable<BattleUnit> AllEligibleForReadyUnits() =>
        ActionBarOrder.Where(u => !u.IsRemoved && !u.IsHidden);

    public void AssignNumbers()
    {
        // Numbers follow list order, so three units become 1, 2 and 3; reordering the list makes
        // earlier numbers stale.
        for (int i = 0; i < ActionBarOrder.Count; i++)
            ActionBarOrder[i].Number = i + 1;
    }

    /// <summary>输入队 X 内同门派存活 · 用于连环术"同门派有人在场"判定</summary>
    public int GetSectCount(int team, string sect)
    {
        // An empty sect counts nothing, so units without a sect never match one another; team is
        // compared with the Side enum's integer value.
        if (string.IsNullOrEmpty(sect)) return 0;
        int count = 0;
        foreach (var u in ActionBarOrder)
            if (u.IsAlive && !u.IsHidden && (int)u.Side == team && u.Sect == sect) count++;
        return count;
    }

    /// <summary>按召唤者查存活召唤物</summary>
    public List<BattleUnit> GetSummonsByOwner(int ownerUnitNumber)
    {
        var result = new List<BattleUnit>();
        // Numbers start at 1, so an owner number of zero or below means no owner and returns an
        // empty list.
        if (ownerUnitNumber <= 0) return result;
        foreach (var u in ActionBarOrder)
            if (u.OwnerUnitNumber == ownerUnitNumber && u.IsAlive && !u.IsHidden) result.Add(u);
        return result;
    }

    /// <summary>取 actor 的归属玩家 charId · 角色本身返自身 · 召唤物/宠物返召唤者</summary>
    public long GetActorOwnerCharId(BattleUnit? actor)
    {
        if (actor is BattleCharacter c) return c.CharacterId;
        // A non-character unit resolves one level only: if its OwnerUnitNumber is 3 and unit 3 is
        // a character with id 1001, the result is 1001; if unit 3 is not a character, or actor is
        // null, the result is 0.
        if (actor != null && actor.OwnerUnitNumber > 0)
        {
            foreach (var u in ActionBarOrder)
                if (u.Number == actor.OwnerUnitNumber && u is BattleCharacter oc)
                    return oc.CharacterId;
        }
        return 0L;
    }

    /// <summary>取 center 位置来自 range 内的所有活着的、有位置的单位</summary>
    public List<BattleUnit> GetUnitsInRange(int centerPosition, int rangeCells)
    {
        var result = new List<BattleUnit>();
        // A negative center or range returns an empty list; a unit with a negative Position has no
        // cell and is skipped.
        if (centerPosition < 0 || rangeCells < 0) return result;
        foreach (var u in ActionBarOrder)
        {
            if (u.Position < 0) continue;
            if (!u.IsAlive || u.IsHidden) continue;
            // Distance is measured along one line: center 5 with range 2 takes positions 3 to 7
            // inclusive.
            int dist = Math.Abs(u.Position - centerPosition);
            if (dist <= rangeCells) result.Add(u);
        }
        return result;
    }
}
