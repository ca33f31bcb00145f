using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Protocol;

/// <summary>
/// Server snapshot of every unit's action-bar progress, keyed by unit number; the client
/// predictor (ActionBarPredictorBridge.OnSnapshot) replaces its predictions with these values.
/// </summary>
public sealed class ActionBarSnapshot
{
    [JsonPropertyName("all_units_progress")]
    public Dictionary<int, float>? AllUnitsProgress { get; set; } = new();
}
