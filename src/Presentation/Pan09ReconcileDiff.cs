/*
 * Holds, for five battle presentation groups, the keys to remove and the snapshots to upsert,
 * together with one battle environment snapshot.
 */
using System.Collections.Generic;
using Lordemex.SharedLogic.Network.Dto.Game;

namespace Lordemex.SharedLogic.Presentation;

/// <summary>
/// Unit stances and boss phases are removed by a plain int, while gauges, marks and badges use
/// their own key types.
/// </summary>
public sealed record Pan09ReconcileDiff(
    IReadOnlyList<int> RemovedUnitStances,
    IReadOnlyList<BattleUnitStanceSnapshotDto> UpsertedUnitStances,
    IReadOnlyList<Pan09SchoolGaugeKey> RemovedSchoolGauges,
    IReadOnlyList<BattleSchoolGaugeSnapshotDto> UpsertedSchoolGauges,
    IReadOnlyList<int> RemovedBossPhases,
    IReadOnlyList<BattleBossPhaseSnapshotDto> UpsertedBossPhases,
    IReadOnlyList<Pan09ActiveMarkKey> RemovedActiveMarks,
    IReadOnlyList<BattleActiveMarkSnapshotDto> UpsertedActiveMarks,
    IReadOnlyList<Pan09BuffBadgeKey> RemovedBuffBadges,
    IReadOnlyList<BattleBuffBadgeSnapshotDto> UpsertedBuffBadges,
    BattleEnvSnapshotDto BattleEnv);
