using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Entities;

/// <summary>
/// 战斗召唤物
/// </summary>
public class BattleSummon : BattleUnit
{
    /// <summary>召唤模板键</summary>
    [JsonPropertyName("summon_template")]
    public string SummonTemplate { get; set; } = string.Empty;

    /// <summary>召唤者实例 ID</summary>
    [JsonPropertyName("summoner_instance_id")]
    public string SummonerInstanceId { get; set; } = string.Empty;

    /// <summary>召唤发生时战斗回合数</summary>
    [JsonPropertyName("summoned_at_turn")]
    public int SummonedAtTurn { get; set; }

    /// <summary>最大存活回合数（null = 不限）</summary>
    [JsonPropertyName("max_lifetime")]
    public int? MaxLifetime { get; set; }

    /// <summary>是否死亡召唤</summary>
    [JsonPropertyName("is_death_summon")]
    public bool IsDeathSummon { get; set; }
}
