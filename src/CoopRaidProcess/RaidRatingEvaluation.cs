/*
 * Immutable value record holding a raid clear rating and its weekly grant before and after the
 * pool cap.
 */
using System.Text.Json;

namespace Lordemex.SharedLogic.CoopRaidProcess;

public sealed record RaidRatingEvaluation(
    RaidClearRating Rating,
    string RewardTableId,
    int RawWeeklyXianyuGrant,
    int ActualGrantedXianyuAfterPoolCap,
    bool CappedByWeeklyPool,
    string SummaryZh);
