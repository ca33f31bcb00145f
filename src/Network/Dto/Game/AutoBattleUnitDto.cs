/*
 * Holds one unit's auto-battle settings and picks the actions that unit uses in the current round.
 * GetEffectiveStageActions maps the count of successful acts to a stage, falls back from a
 * missing, empty or FollowConstant early stage to stage 2, then to the unit-level Actions list,
 * and finally to a single attack.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// Auto-battle unit DTO.
/// </summary>
public sealed class AutoBattleUnitDto
{
    [JsonPropertyName("slot")]
    public int Slot { get; set; }

    [JsonPropertyName("owner_id")]
    public long OwnerId { get; set; }

    [JsonPropertyName("is_pet")]
    public bool IsPet { get; set; }

    [JsonPropertyName("actions")]
    public List<AutoBattleActionDto> Actions { get; set; } = new();

    [JsonPropertyName("stages")]
    public List<AutoBattleStageDto> Stages { get; set; } = [];

    /// <summary>
    /// Returns stage plan actions for the current round.
    /// </summary>
    public List<AutoBattleActionDto> GetEffectiveStageActions(int successActCount)
    {
        // Counts of 0 or below map to bucket 0, a count of 1 maps to bucket 1, and 2 or more map
        // to bucket 2; for example, 5 gives bucket 2.
        int stageBucket;
        switch (successActCount)
        {
            case <= 0:
                stageBucket = 0;
                break;
            case 1:
                stageBucket = 1;
                break;
            default:
                stageBucket = 2;
                break;
        }

        if (Stages != null && Stages.Count > 0)
        {
            // Clamps to the last stage: with only two stages, bucket 2 reads index 1.
            var stageIndex = stageBucket < Stages.Count ? stageBucket : Stages.Count - 1;
            var stage = Stages[stageIndex];
            // Stage 2 is used only when at least three stages exist; otherwise the chosen early
            // stage stands, even if it is empty.
            if ((stageBucket == 0 || stageBucket == 1)
                && (stage == null || stage.FollowConstant || stage.Actions == null || stage.Actions.Count == 0)
                && Stages.Count >= 3)
                stage = Stages[2];
            if (stage?.Actions != null && stage.Actions.Count > 0)
            {
                var result = new List<AutoBattleActionDto>(stage.Actions.Count);
                // Drops null entries and entries with no Cmd; if none are left, the code goes on
                // to the unit-level Actions.
                foreach (var a in stage.Actions)
                    if (a != null && !string.IsNullOrEmpty(a.Cmd))
                        result.Add(a);

                if (result.Count > 0)
                    return result;
            }
        }

        if (Actions != null && Actions.Count > 0 && !string.IsNullOrEmpty(Actions[0]?.Cmd))
            return Actions;

        // Used as the last resort: an attack with an empty Param and Target 0.
        return [new() { Cmd = "attack", Param = "", Target = 0 }];
    }
}
