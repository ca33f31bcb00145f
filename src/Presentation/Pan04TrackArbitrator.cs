/*
 * Turns timed motion and lingbao stage submissions into per-unit track records, then answers
 * queries about where each unit stands and how it should be drawn. Each Try* method checks its
 * payload, finds or creates the unit's record, computes the event ticks from the start tick and
 * the payload durations, and installs the new track over whatever was there before. AdvanceToTick
 * is the only method that moves time forward. It fires due boundary events, samples the active
 * planar track into the record's live fields, and clears finished tracks. Track ids come from one
 * counter shared by every track kind, and `_lastAdvancedTick` makes time monotonic across all
 * units.
 */
using System.Collections.Generic;
using Lordemex.SharedLogic.Network.Dto.Game;

namespace Lordemex.SharedLogic.Presentation;

/// <summary>
/// 平面轨道仲裁器：跳击 / 闪现 / 击退 / 战斗外招 / 灵宝共用的纯逻辑状态机。
/// <para>
/// 严禁依赖 UnityEngine（可在 net8.0 server 项目中直接 import）。合流算法、边界事件生成、首
/// 估 consumer 终态位置、活跃轨道查询，全部走这一个类。消费侧 <c>Pan045DemoRenderer</c>
/// 只读这里的 world-sim 输出去驱动 Transform / presenter，不再读 legacy
/// <c>Pan044PresentationTrackRuntime</c> 作为主真值。
/// </para>
/// </summary>
public sealed class Pan04TrackArbitrator
{
    /// <summary>纯逻辑预览场：登记的单位数。</summary>
    public int TrackedUnitCount => _units.Count;

    /// <summary>是否存在任何非 idle 的活跃状态（平面轨道 / 灵宝 / 本地掩蔽 / 待触发灵宝闭合事件等）。</summary>
    public bool HasAnyActiveState
    {
        get
        {
            foreach (var rec in _units.Values)
            {
                // A unit counts as active if it has any track or pending close event, or if any
                // live visual field differs from its neutral value (height 0, opacity 1, not
                // hidden, no horizontal offset); the 1e-6 tolerance absorbs float noise left by
                // sampling.
                if (rec.ActivePlanar != null
                    || rec.ActiveLingBao != null
                    || rec.PendingLingBaoCloseEvents.Count > 0
                    || rec.IsHidden
                    || System.Math.Abs(rec.HeightOffset) > 1e-6
                    || System.Math.Abs(rec.OpacityMultiplier - 1f) > 1e-6
                    || System.Math.Abs(rec.HorizontalOffsetX) > 1e-6)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>设置/覆盖某一 unit 的纯逻辑 home（由 Demo shell 在队伍布局后单向投射；后续不再依赖 legacy runtime 自行存储）。</summary>
    public void SetHome(int unit, Pan04Point homePos)
    {
        // Invalid units and non-finite coordinates are dropped silently, so a bad home never
        // reaches the record.
        if (!Pan04TimelineMath.IsValidUnit(unit)
            || !Pan04TimelineMath.IsFinite(homePos.X)
            || !Pan04TimelineMath.IsFinite(homePos.Y))
        {
            return;
        }

        // For a known unit only HomePos changes; EffectiveStandingPos and CurrentGroundPos keep
        // their current values until a ForceMove completes or an idle sync runs.
        if (_units.TryGetValue(unit, out var record))
        {
            record.HomePos = homePos;
        }
        else
        {
            _units[unit] = new UnitRecord
            {
                Unit = unit,
                HomePos = homePos,
                EffectiveStandingPos = homePos,
                CurrentGroundPos = homePos
            };
        }
    }

    /// <summary>读取某单位的纯逻辑 home（用于 ForceMove 自动 <c>ReturnPosOverride = HomePos</c> 的决策）。</summary>
    public Pan04Point GetHome(int unit, Pan04Point fallback = default)
    {
        return _units.TryGetValue(unit, out var record) ? record.HomePos : fallback;
    }

    /// <summary>
    /// 读取某单位当前/终态应站立位置（<see cref="UnitRecord.EffectiveStandingPos"/>）；未登记时返回 <paramref name="fallback"/>。
    /// <para>
    /// 语义：反映最近一次 Force 结算写入的 <see cref="UnitRecord.EffectiveStandingPos"/>，未经结算时即为 home。
    /// 纯只读，不推进时间线、不触发状态变更。
    /// </para>
    /// </summary>
    public Pan04Point GetEffectiveStandingPos(int unit, Pan04Point fallback = default)
    {
        return _units.TryGetValue(unit, out var record) ? record.EffectiveStandingPos : fallback;
    }

    /// <summary>仅用于测试/调试：查询某 track 是否仍为当前活跃（最新提交者）。</summary>
    public bool IsTrackStillActive(int unit, long trackId)
    {
        // The id check covers both slots, so an id stays active until its track is replaced,
        // cancelled or completed in AdvanceToTick.
        return _units.TryGetValue(unit, out var record)
               && ((record.ActivePlanar != null && record.ActivePlanar.TrackId == trackId)
                   || (record.ActiveLingBao != null && record.ActiveLingBao.TrackId == trackId));
    }

    /// <summary>查询某个单位当前的纯逻辑渲染态（consumer 只应用这一份解析结果）。</summary>
    public Pan04UnitRenderState GetRenderState(int unit, Pan04Point fallbackHome = default)
    {
        // An unregistered unit gets a neutral state built on the fallback: idle, no track,
        // PlanarTrackId 0 (real ids start at 1), and no visual override.
        if (!_units.TryGetValue(unit, out var rec))
        {
            return new Pan04UnitRenderState(
                Unit: unit,
                HomePos: fallbackHome,
                EffectiveStandingPos: fallbackHome,
                CurrentGroundPos: fallbackHome,
                HeightOffset: 0.0,
                OpacityMultiplier: 1f,
                IsHidden: false,
                HorizontalOffsetX: 0.0,
                PlanarKind: Pan04PlanarTrackKind.None,
                Phase: Pan04MotionPhase.Idle,
                PlanarTrackId: 0L,
                IsLingBaoActive: false,
                LingBaoStage: null,
                LingBaoAborted: false,
                HasAnyVisualOverride: false);
        }

        // Same test as HasAnyActiveState, applied to this unit only, so consumers can skip units
        // that need no override.
        var hasOverride = rec.ActivePlanar != null
                          || rec.ActiveLingBao != null
                          || rec.PendingLingBaoCloseEvents.Count > 0
                          || rec.IsHidden
                          || System.Math.Abs(rec.HeightOffset) > 1e-6
                          || System.Math.Abs(rec.OpacityMultiplier - 1f) > 1e-6
                          || System.Math.Abs(rec.HorizontalOffsetX) > 1e-6;

        return new Pan04UnitRenderState(
            Unit: rec.Unit,
            HomePos: rec.HomePos,
            EffectiveStandingPos: rec.EffectiveStandingPos,
            CurrentGroundPos: rec.CurrentGroundPos,
            HeightOffset: rec.HeightOffset,
            OpacityMultiplier: rec.OpacityMultiplier,
            IsHidden: rec.IsHidden,
            HorizontalOffsetX: rec.HorizontalOffsetX,
            PlanarKind: rec.ActivePlanar?.Kind ?? Pan04PlanarTrackKind.None,
            Phase: rec.Phase,
            PlanarTrackId: rec.ActivePlanar?.TrackId ?? 0L,
            IsLingBaoActive: rec.ActiveLingBao != null,
            LingBaoStage: rec.ActiveLingBao?.Stage,
            LingBaoAborted: rec.LingBaoAborted,
            HasAnyVisualOverride: hasOverride);
    }

    /// <summary>
    /// 以起始 tick 提交一条灵宝阶段轨道（pre/main/post）。自动按旧 Apply 顺序生成边界事件。
    /// 同一个 unit 重复提交会被最新 track 覆盖（"最后有效输入"）。
    /// </summary>
    public bool TrySubmitLingBaoStage(
        int startTick,
        LingBaoStageOpPayload payload,
        Pan04Point homePos,
        out long trackId,
        out string? error)
    {
        trackId = 0L;
        // Validation runs before EnsureUnit, so a rejected payload never registers the unit.
        if (!Pan04TimelineMath.ValidateLingBaoStage(payload, out error))
        {
            return false;
        }

        var normalizedStage = Pan04TimelineMath.NormalizeLingBaoStage(payload.Stage);
        // Stage comparisons below use the normalized string, so "pre", "main" and "post" are the
        // only values that produce events.
        var record = EnsureUnit(payload.Unit, homePos);

        // pre 阶段会首次判定并锁存 LingBaoAborted；post 阶段若此前 pre 已短命中断则视为协议错误/重复，
        // 但保险起见仍允许纯逻辑侧忽略（不入队），避免生成错误的 post 边界事件。
        bool postAbortGuard = (normalizedStage == "main" || normalizedStage == "post") && record.LingBaoAborted;
        // Once a pre stage has latched an abort, main and post submissions fail with an error and
        // leave the unit's current lingbao track untouched.
        if (postAbortGuard)
        {
            error = $"lingbao sequence already short-aborted in pre; ignoring stage='{normalizedStage}'";
            return false;
        }

        if (normalizedStage == "pre")
        {
            // Only a pre stage rewrites the abort latch, so each new pre either starts a clean
            // sequence or latches a new abort.
            record.LingBaoAborted = Pan04TimelineMath.IsLingBaoShortAbortOutcome(payload.Outcome);
        }

        var shortAbortEnabled = normalizedStage == "pre" && record.LingBaoAborted;
        // Example: startTick 100 with DurationTicks 20 gives endTick 120, which is where Aborted
        // or Closed fire and where AdvanceToTick drops the track.
        var endTick = startTick + payload.DurationTicks;

        // The id is taken only after every rejection path has returned, so failed submissions
        // never consume an id.
        trackId = _nextTrackId++;
        var lingBaoTrack = new LingBaoTrackState
        {
            TrackId = trackId,
            Stage = normalizedStage,
            StartTick = startTick,
            EndTick = endTick,
            IsShortAbort = shortAbortEnabled
        };

        // 严格复刻 ApplyLingBaoStageOp 内的入队顺序：
        // pre: Start → (isShortAbort) Aborted
        // main: MainStart
        // post: PostStart → (lingYuanDelta) PostBadge → Closed
        if (normalizedStage == "pre")
        {
            // Stage-start events fire at startTick with Order 0, so they sort ahead of any
            // later-order event from the same track on the same tick.
            lingBaoTrack.Events.Add(new ScheduledBoundaryEvent
            {
                Event = new Pan04BoundaryEvent(
                    Unit: payload.Unit,
                    TrackId: trackId,
                    EventTick: startTick,
                    Order: 0,
                    Kind: Pan04BoundaryEventKind.LingBaoStart,
                    AssetId: payload.AssetId)
            });

            // The Aborted event is scheduled at the end of the pre duration, not at its start.
            if (shortAbortEnabled)
            {
                lingBaoTrack.Events.Add(new ScheduledBoundaryEvent
                {
                    Event = new Pan04BoundaryEvent(
                        Unit: payload.Unit,
                        TrackId: trackId,
                        EventTick: endTick,
                        Order: 1,
                        Kind: Pan04BoundaryEventKind.LingBaoAborted,
                        AssetId: payload.AssetId)
                });
            }
        }
        else if (normalizedStage == "main")
        {
            lingBaoTrack.Events.Add(new ScheduledBoundaryEvent
            {
                Event = new Pan04BoundaryEvent(
                    Unit: payload.Unit,
                    TrackId: trackId,
                    EventTick: startTick,
                    Order: 0,
                    Kind: Pan04BoundaryEventKind.LingBaoMainStart,
                    AssetId: payload.AssetId)
            });
        }
        else if (normalizedStage == "post")
        {
            lingBaoTrack.Events.Add(new ScheduledBoundaryEvent
            {
                Event = new Pan04BoundaryEvent(
                    Unit: payload.Unit,
                    TrackId: trackId,
                    EventTick: startTick,
                    Order: 0,
                    Kind: Pan04BoundaryEventKind.LingBaoPostStart,
                    AssetId: payload.AssetId)
            });

            // The badge is emitted only for a nonzero delta, at the same tick as PostStart but
            // with Order 1 so it follows it.
            if (payload.LingYuanDelta.HasValue && payload.LingYuanDelta.Value != 0)
            {
                lingBaoTrack.Events.Add(new ScheduledBoundaryEvent
                {
                    Event = new Pan04BoundaryEvent(
                        Unit: payload.Unit,
                        TrackId: trackId,
                        EventTick: startTick,
                        Order: 1,
                        Kind: Pan04BoundaryEventKind.LingBaoPostBadge,
                        AssetId: payload.AssetId,
                        LingYuanDelta: payload.LingYuanDelta)
                });
            }

            lingBaoTrack.Events.Add(new ScheduledBoundaryEvent
            {
                Event = new Pan04BoundaryEvent(
                    Unit: payload.Unit,
                    TrackId: trackId,
                    EventTick: endTick,
                    Order: 2,
                    Kind: Pan04BoundaryEventKind.LingBaoClosed,
                    AssetId: payload.AssetId)
            });
        }

        // post 阶段 PreemptLingBaoVisual=true（旧 Demo 约定）→ 覆盖同 Demo 中仍活跃的旧 lingbao 轨道并发兜底 Closed 事件。
        var previousLingBao = record.ActiveLingBao;
        // Any earlier lingbao track is replaced below without firing its remaining events; this
        // scan decides whether a substitute close event is queued for it.
        if (previousLingBao != null)
        {
            // 旧 lingbao 被抢占：若其结束事件尚未触发，登记一条兜底 Closed 事件，在下次推进时发出。
            var hasPendingClose = false;
            for (int i = 0; i < previousLingBao.Events.Count; i++)
            {
                if (!previousLingBao.Events[i].Fired
                    && previousLingBao.Events[i].Event.Kind == Pan04BoundaryEventKind.LingBaoEnd)
                {
                    hasPendingClose = true;
                    break;
                }
            }

            if (hasPendingClose)
            {
                // The substitute close carries the replaced track's id and Order -1, so it sorts
                // before the new track's Order 0 start event at the same tick.
                record.PendingLingBaoCloseEvents.Add(new Pan04BoundaryEvent(
                    Unit: payload.Unit,
                    TrackId: previousLingBao.TrackId,
                    EventTick: startTick,
                    Order: -1,
                    Kind: Pan04BoundaryEventKind.LingBaoClosed,
                    AssetId: null));
            }
        }

        // Replacement is unconditional: the latest valid submission becomes the unit's only
        // lingbao track.
        record.ActiveLingBao = lingBaoTrack;
        error = null;
        return true;
    }

    /// <summary>
    /// 以起始 tick 提交一条跳击平面轨道。自动按旧 Apply 顺序生成边界事件。
    /// 若该单位已有活跃平面轨道，则先在 <paramref name="currentTick"/> 采样其地面位置作为新轨道起点并取而代之。
    /// </summary>
    public bool TrySubmitJumpAttack(
        int startTick,
        JumpAttackOpPayload payload,
        Pan04Point homePos,
        double currentTick,
        out long trackId,
        out string? error)
    {
        trackId = 0L;
        if (!Pan04TimelineMath.ValidateJumpAttack(payload, out error))
        {
            return false;
        }

        var record = EnsureUnit(payload.Unit, homePos);
        // Sampling the replaced track at currentTick lets the new jump start where the unit
        // visibly is, not where the old track would have ended.
        var startPos = SampleCurrentGroundAndPreempt(record, currentTick);
        var targetPos = new Pan04Point(payload.ToX!.Value, payload.ToY!.Value);
        // The jump returns to the standing position that held before this submission, which a
        // settled ForceMove may have moved away from home.
        var returnPos = record.EffectiveStandingPos;
        // Example: startTick 10, OutTicks 4, HoldTicks 2, BackTicks 3 give the strike at 14, the
        // back start at 16 and the end at 19.
        var outEnd = startTick + payload.OutTicks;
        var backStart = outEnd + payload.HoldTicks;
        var backEnd = backStart + payload.BackTicks;

        trackId = _nextTrackId++;
        var track = new PlanarTrackState
        {
            TrackId = trackId,
            Kind = Pan04PlanarTrackKind.JumpAttack,
            StartTick = startTick,
            StartPos = startPos,
            TargetPos = targetPos,
            ReturnPos = returnPos,
            JumpPayload = payload
        };
        track.Events.Add(new ScheduledBoundaryEvent
        {
            Event = new Pan04BoundaryEvent(
                Unit: payload.Unit,
                TrackId: trackId,
                EventTick: outEnd,
                Order: 0,
                Kind: Pan04BoundaryEventKind.JumpAttackStrike,
                TargetPos: targetPos)
        });
        // With zero hold and zero back time the back phase would coincide with the strike, so no
        // BackStart event is queued.
        if (payload.HoldTicks > 0 || payload.BackTicks > 0)
        {
            track.Events.Add(new ScheduledBoundaryEvent
            {
                Event = new Pan04BoundaryEvent(
                    Unit: payload.Unit,
                    TrackId: trackId,
                    EventTick: backStart,
                    Order: 1,
                    Kind: Pan04BoundaryEventKind.JumpAttackBackStart,
                    ReturnPos: returnPos)
            });
        }
        track.Events.Add(new ScheduledBoundaryEvent
        {
            Event = new Pan04BoundaryEvent(
                Unit: payload.Unit,
                TrackId: trackId,
                EventTick: backEnd,
                Order: 2,
                Kind: Pan04BoundaryEventKind.JumpAttackEnd,
                ReturnPos: returnPos)
        });

        record.ActivePlanar = track;
        error = null;
        return true;
    }

    /// <summary>
    /// 以起始 tick 提交一条闪现平面轨道。自动按旧 Apply 顺序生成边界事件。
    /// 若该单位已有活跃平面轨道，则先在 <paramref name="currentTick"/> 采样其地面位置作为新轨道起点并取而代之。
    /// </summary>
    public bool TrySubmitFlashMove(
        int startTick,
        FlashMoveOpPayload payload,
        Pan04Point homePos,
        double currentTick,
        out long trackId,
        out string? error)
    {
        trackId = 0L;
        if (!Pan04TimelineMath.ValidateFlashMove(payload, out error))
        {
            return false;
        }

        var record = EnsureUnit(payload.Unit, homePos);
        var startPos = SampleCurrentGroundAndPreempt(record, currentTick);
        var targetPos = new Pan04Point(payload.ToX!.Value, payload.ToY!.Value);
        // Like the jump attack, the flash returns to the pre-submission standing position.
        var returnPos = record.EffectiveStandingPos;
        // Example: startTick 10, HideTicks 3, StrikeTicks 2, BackHideTicks 3 give the afterimage
        // at 13, the back start at 15 and the end at 18.
        var hideEnd = startTick + payload.HideTicks;
        var strikeEnd = hideEnd + payload.StrikeTicks;
        var backHideEnd = strikeEnd + payload.BackHideTicks;

        trackId = _nextTrackId++;
        var track = new PlanarTrackState
        {
            TrackId = trackId,
            Kind = Pan04PlanarTrackKind.FlashMove,
            StartTick = startTick,
            StartPos = startPos,
            TargetPos = targetPos,
            ReturnPos = returnPos,
            FlashPayload = payload
        };

        track.Events.Add(new ScheduledBoundaryEvent
        {
            Event = new Pan04BoundaryEvent(
                Unit: payload.Unit,
                TrackId: trackId,
                EventTick: hideEnd,
                Order: 0,
                Kind: Pan04BoundaryEventKind.FlashAfterimage,
                TargetPos: targetPos,
                AfterimageAssetId: payload.AfterimageAssetId)
        });
        track.Events.Add(new ScheduledBoundaryEvent
        {
            Event = new Pan04BoundaryEvent(
                Unit: payload.Unit,
                TrackId: trackId,
                EventTick: strikeEnd,
                Order: 1,
                Kind: Pan04BoundaryEventKind.FlashBackStart,
                TargetPos: targetPos,
                AfterimageAssetId: payload.AfterimageAssetId)
        });
        track.Events.Add(new ScheduledBoundaryEvent
        {
            Event = new Pan04BoundaryEvent(
                Unit: payload.Unit,
                TrackId: trackId,
                EventTick: backHideEnd,
                Order: 2,
                Kind: Pan04BoundaryEventKind.FlashEnd,
                ReturnPos: returnPos,
                AfterimageAssetId: payload.AfterimageAssetId)
        });

        record.ActivePlanar = track;
        error = null;
        return true;
    }

    /// <summary>
    /// 以起始 tick 提交一条击退平面轨道。自动按旧 Apply 顺序生成边界事件。
    /// <para>
    /// Finish=exit（默认）：登记 <see cref="Pan04BoundaryEventKind.ForceMoveStrike"/> + <see cref="Pan04BoundaryEventKind.ForceMoveReturnStart"/>
    /// （后者 tick 为 <c>startTick+MoveTicks+ReturnTicks</c>），单位终态会退回到 <c>HomePos</c>。
    /// </para>
    /// <para>
    /// Finish=settle：以 <see cref="Pan04BoundaryEventKind.ForceMoveSettled"/> 取代
    /// <see cref="Pan04BoundaryEventKind.ForceMoveReturnStart"/>（事件 tick 等于 <c>startTick+MoveTicks</c>，order=1），
    /// 并把 <c>track.ForceSettle=true</c>，让纯逻辑
    /// <see cref="Pan04TrackArbitrator.UnitRecord.EffectiveStandingPos"/> 在 track 完成时停留在 <c>TargetPos</c>。
    /// </para>
    /// </summary>
    public bool TrySubmitForceMove(
        int startTick,
        ForceMoveOpPayload payload,
        Pan04Point homePos,
        double currentTick,
        out long trackId,
        out string? error)
    {
        trackId = 0L;
        if (!Pan04TimelineMath.ValidateForceMove(payload, out error))
        {
            return false;
        }

        var record = EnsureUnit(payload.Unit, homePos);
        var startPos = SampleCurrentGroundAndPreempt(record, currentTick);
        var targetPos = new Pan04Point(payload.ToX!.Value, payload.ToY!.Value);
        // Only an exact normalized "settle" selects settling; every other finish value follows the
        // return-home path.
        var forceSettle = string.Equals(
            Pan04TimelineMath.NormalizeForceMoveFinish(payload.Finish),
            "settle",
            System.StringComparison.Ordinal);

        var forceEnd = startTick + payload.MoveTicks;
        // Example: startTick 10, MoveTicks 5. Settle puts both events at 15; exit with ReturnTicks
        // 4 puts the return event at 19.
        var returnEnd = forceSettle ? forceEnd : forceEnd + payload.ReturnTicks;

        trackId = _nextTrackId++;
        // Unlike jump and flash, ForceMove returns to HomePos, which discards any standing
        // position left by an earlier settle.
        var track = new PlanarTrackState
        {
            TrackId = trackId,
            Kind = Pan04PlanarTrackKind.ForceMove,
            StartTick = startTick,
            StartPos = startPos,
            TargetPos = targetPos,
            ReturnPos = record.HomePos,
            ForcePayload = payload,
            ForceSettle = forceSettle
        };

        track.Events.Add(new ScheduledBoundaryEvent
        {
            Event = new Pan04BoundaryEvent(
                Unit: payload.Unit,
                TrackId: trackId,
                EventTick: forceEnd,
                Order: 0,
                Kind: Pan04BoundaryEventKind.ForceMoveStrike,
                TargetPos: targetPos)
        });

        if (forceSettle)
        {
            track.Events.Add(new ScheduledBoundaryEvent
            {
                Event = new Pan04BoundaryEvent(
                    Unit: payload.Unit,
                    TrackId: trackId,
                    EventTick: forceEnd,
                    Order: 1,
                    Kind: Pan04BoundaryEventKind.ForceMoveSettled,
                    TargetPos: targetPos)
            });
        }
        else
        {
            track.Events.Add(new ScheduledBoundaryEvent
            {
                Event = new Pan04BoundaryEvent(
                    Unit: payload.Unit,
                    TrackId: trackId,
                    EventTick: returnEnd,
                    Order: 1,
                    Kind: Pan04BoundaryEventKind.ForceMoveReturnStart,
                    ReturnPos: record.HomePos)
            });
        }

        record.ActivePlanar = track;
        error = null;
        return true;
    }

    /// <summary>
    /// 以起始 tick 提交一条战斗外动作失败平面轨道。自动按旧 Apply 顺序生成边界事件（ShowTip + End）。
    /// 若该单位已有活跃平面轨道，则先在 <paramref name="currentTick"/> 采样其地面位置并取而代之。
    /// </summary>
    public bool TrySubmitActionFail(
        int startTick,
        ActionFailOpPayload payload,
        Pan04Point homePos,
        double currentTick,
        out long trackId,
        out string? error)
    {
        trackId = 0L;
        if (!Pan04TimelineMath.ValidateActionFail(payload, out error))
        {
            return false;
        }

        var record = EnsureUnit(payload.Unit, homePos);
        var startPos = SampleCurrentGroundAndPreempt(record, currentTick);
        var endTick = startTick + payload.DurationTicks;
        var tipText = Pan04TimelineMath.ResolveActionFailTipText(payload.TipText);

        trackId = _nextTrackId++;
        // Target and return both equal the start point, so sampling keeps the unit in place for
        // the whole tip duration.
        var track = new PlanarTrackState
        {
            TrackId = trackId,
            Kind = Pan04PlanarTrackKind.ActionFail,
            StartTick = startTick,
            StartPos = startPos,
            TargetPos = startPos,
            ReturnPos = startPos,
            FailPayload = payload
        };
        track.Events.Add(new ScheduledBoundaryEvent
        {
            Event = new Pan04BoundaryEvent(
                Unit: payload.Unit,
                TrackId: trackId,
                EventTick: startTick,
                Order: 0,
                Kind: Pan04BoundaryEventKind.ActionFailShowTip,
                TipText: tipText)
        });
        track.Events.Add(new ScheduledBoundaryEvent
        {
            Event = new Pan04BoundaryEvent(
                Unit: payload.Unit,
                TrackId: trackId,
                EventTick: endTick,
                Order: 1,
                Kind: Pan04BoundaryEventKind.ActionFailEnd,
                TipText: tipText)
        });

        record.ActivePlanar = track;
        error = null;
        return true;
    }

    /// <summary>
    /// 把"当前播放 tick"同步给 arbitrator，触发所有 <c>EventTick &lt;= tick</c> 且尚未 Fired 的
    /// 边界事件，并按 <c>(EventTick, Order, Unit, TrackId)</c> 排序返回。
    /// 同时按同一 tick 采样活跃平面轨道，写入 <see cref="UnitRecord.CurrentGroundPos"/> 等 live 状态；
    /// 轨道完成或 ForceMove 结算事件触发时写入 <see cref="UnitRecord.EffectiveStandingPos"/>。
    /// 同一单位在单个 tick 上多条边界事件按 <c>Order</c> 升序返回，consumer 可据此"先 Clear 再播下一段"。
    /// <para>
    /// 纯 boolean/列表操作；不调用 <see cref="Pan04TimelineMath"/> 之外的任何副作用函数；禁止依赖 Unity。
    /// 非有限值或小于上次推进的 tick 直接返回空列表。
    /// </para>
    /// </summary>
    public List<Pan04BoundaryEvent> AdvanceToTick(double currentTick)
    {
        var result = new List<Pan04BoundaryEvent>();
        // NaN and infinite ticks return an empty list without touching `_lastAdvancedTick`, so the
        // next finite call still works.
        if (!Pan04TimelineMath.IsFinite(currentTick)) return result;
        // rewind（拖拽/倒回）直接跳过，避免随机跳 tick 触发"过去"边界事件。
        if (currentTick < _lastAdvancedTick) return result;
        // Calling again at the same tick is accepted and re-samples the tracks, but Fired flags
        // keep events from being returned twice.
        _lastAdvancedTick = currentTick;

        foreach (var record in _units.Values)
        {
            // ---- 0) 处理延迟吊销的灵宝闭合事件（PreemptLingBaoVisual 旧 Apply=true 的兜底） ----
            if (record.PendingLingBaoCloseEvents.Count > 0)
            {
                // The reverse loop lets RemoveAt run during iteration without skipping entries;
                // the final sort restores the order.
                for (int i = record.PendingLingBaoCloseEvents.Count - 1; i >= 0; i--)
                {
                    var evt = record.PendingLingBaoCloseEvents[i];
                    if (currentTick >= evt.EventTick)
                    {
                        result.Add(evt);
                        record.PendingLingBaoCloseEvents.RemoveAt(i);
                    }
                }
            }

            // ---- 1) lingbao 阶段事件 ----
            var ling = record.ActiveLingBao;
            if (ling != null)
            {
                for (int i = 0; i < ling.Events.Count; i++)
                {
                    var scheduled = ling.Events[i];
                    if (!scheduled.Fired && currentTick >= scheduled.Event.EventTick)
                    {
                        scheduled.Fired = true;
                        result.Add(scheduled.Event);
                    }
                }

                // Events are fired before the end check, so events that fall exactly on EndTick
                // are still returned before the track is dropped.
                if (currentTick >= ling.EndTick)
                {
                    // pre/main/post 旧段通过 TrackId 隔离：pre 短命中断后 record.LingBaoAborted 始终保留到 sequence 结束。
                    if (ling.Stage == "post")
                    {
                        // Only a completed post stage clears the abort latch; a completed pre or
                        // main leaves it for the rest of the sequence.
                        record.LingBaoAborted = false;
                    }

                    record.ActiveLingBao = null;
                }
            }

            // ---- 2) planar 轨道事件 + 终态 ----
            var planar = record.ActivePlanar;
            if (planar != null)
            {
                for (int i = 0; i < planar.Events.Count; i++)
                {
                    var scheduled = planar.Events[i];
                    if (!scheduled.Fired && currentTick >= scheduled.Event.EventTick)
                    {
                        scheduled.Fired = true;
                        result.Add(scheduled.Event);

                        // ForceMoveSettled 在事件落点把 EffectiveStandingPos 切到 TargetPos（纯逻辑，不写 Unity Transform）。
                        // ForceMoveReturnedHome 则把 EffectiveStandingPos 切回 home。
                        if (scheduled.Event.Kind == Pan04BoundaryEventKind.ForceMoveSettled)
                        {
                            record.EffectiveStandingPos = planar.TargetPos;
                        }
                        else if (scheduled.Event.Kind == Pan04BoundaryEventKind.ForceMoveReturnedHome)
                        {
                            record.EffectiveStandingPos = record.HomePos;
                        }
                    }
                }

                // Sampling happens after events fire, so event handlers and the live fields
                // reflect the same tick.
                var sample = SampleTrack(planar, currentTick);

                // live 位置：无论轨道是否完成都写入（基于同一 tick）
                record.CurrentGroundPos = new Pan04Point(sample.GroundX, sample.GroundY);
                record.HeightOffset = sample.HeightOffset;
                record.OpacityMultiplier = sample.OpacityMultiplier;
                record.IsHidden = sample.IsHidden;
                record.HorizontalOffsetX = sample.HorizontalOffsetX;
                record.Phase = sample.Phase;

                // On completion the live fields are reset to neutral values, so the next query
                // shows an idle unit whatever the final sample contained.
                if (sample.IsCompleted)
                {
                    // 平面轨道完成即视为终态：ForceMove 把终态位置直接写回 EffectiveStandingPos（与旧 advancePresentationTrack 语义一致）。
                    if (planar.Kind == Pan04PlanarTrackKind.ForceMove)
                    {
                        // Example: a settled knockback to (5,2) leaves the unit standing at (5,2);
                        // an exit knockback sends EffectiveStandingPos and the ground position
                        // back to HomePos.
                        record.EffectiveStandingPos = planar.ForceSettle
                            ? planar.TargetPos
                            : record.HomePos;
                        record.CurrentGroundPos = record.EffectiveStandingPos;
                    }

                    record.HeightOffset = 0.0;
                    record.OpacityMultiplier = 1f;
                    record.IsHidden = false;
                    record.HorizontalOffsetX = 0.0;
                    record.ActivePlanar = null;
                    record.Phase = Pan04MotionPhase.Idle;
                }
            }
        }

        // 按 (EventTick, Order, Unit, TrackId) 排序，保证 consumer 可按顺序"先收起旧段再播新段"。
        if (result.Count > 1)
        {
            // Ties are broken all the way down to TrackId, so the order is fully determined even
            // though List.Sort is not stable.
            result.Sort(static (a, b) =>
            {
                var cmp = a.EventTick.CompareTo(b.EventTick);
                if (cmp != 0) return cmp;
                cmp = a.Order.CompareTo(b.Order);
                if (cmp != 0) return cmp;
                cmp = a.Unit.CompareTo(b.Unit);
                if (cmp != 0) return cmp;
                return a.TrackId.CompareTo(b.TrackId);
            });
        }

        return result;
    }

    /// <summary>
    /// 每帧用 consumer 提供的"当前真实地面 pos"去同步 <see cref="UnitRecord.CurrentGroundPos"/>（idle 状态下）。
    /// <para>
    /// state-ownership 兼容入口：旧宿主会把现有 Unity <c>Transform.position.xy</c> 回写到这里，
    /// 让 ForceMove 返回 home 的起点反映之前非 arbitrator 权威写入的漂移（例如 StartGame 之前手动推位置）。
    /// 旧宿主已迁到时间线后即使仍调用本方法，<c>ActivePlanar != null</c> 时不会覆盖 CurrentGroundPos（保护线性插值起点）。
    /// </para>
    /// </summary>
    public void SyncLiveGroundPosIfIdle(int unit, Pan04Point homePos, Pan04Point liveGroundPos)
    {
        if (!Pan04TimelineMath.IsValidUnit(unit)
            || !Pan04TimelineMath.IsFinite(liveGroundPos.X)
            || !Pan04TimelineMath.IsFinite(liveGroundPos.Y))
        {
            return;
        }

        var record = EnsureUnit(unit, homePos);
        // While a planar track runs, the sampled position owns CurrentGroundPos and external
        // writes are ignored.
        if (record.ActivePlanar == null)
        {
            record.CurrentGroundPos = liveGroundPos;
        }
    }

    /// <summary>清除某个 unit 当前活跃的平面轨道（silent destroy / SingleArtilleryPatrol clear 旧段使用）。</summary>
    public bool CancelPlanarTrack(int unit)
    {
        if (!_units.TryGetValue(unit, out var record) || record.ActivePlanar == null)
        {
            return false;
        }

        // Unfired events of the cancelled track are discarded, and EffectiveStandingPos and
        // CurrentGroundPos keep their last values.
        record.ActivePlanar = null;
        record.HeightOffset = 0.0;
        record.OpacityMultiplier = 1f;
        record.IsHidden = false;
        record.HorizontalOffsetX = 0.0;
        record.Phase = Pan04MotionPhase.Idle;
        return true;
    }

    /// <summary>清理纯逻辑状态机：用于测试隔离或 world reset。</summary>
    public bool ClearUnit(int unit)
    {
        return _units.Remove(unit);
    }

    /// <summary>清空全部（测试用）。</summary>
    public void ClearAll()
    {
        _units.Clear();
        // Resetting the watermark lets a fresh timeline start again from any tick after a full
        // clear.
        _lastAdvancedTick = double.NegativeInfinity;
    }

    private UnitRecord EnsureUnit(int unit, Pan04Point homePos)
    {
        if (_units.TryGetValue(unit, out var record))
        {
            // For an existing unit a non-finite home is ignored and the stored home kept;
            // submissions can therefore pass any placeholder without overwriting it.
            if (Pan04TimelineMath.IsFinite(homePos.X) && Pan04TimelineMath.IsFinite(homePos.Y))
            {
                record.HomePos = homePos;
            }

            return record;
        }

        record = new UnitRecord
        {
            Unit = unit,
            HomePos = homePos,
            EffectiveStandingPos = homePos,
            CurrentGroundPos = homePos
        };
        _units[unit] = record;
        return record;
    }

    /// <summary>
    /// Returns the start position for a new planar track and removes the old one as a side effect,
    /// so the caller must install its replacement.
    /// </summary>
    private static Pan04Point SampleCurrentGroundAndPreempt(UnitRecord rec, double currentTick)
    {
        var prior = rec.ActivePlanar;
        if (prior != null)
        {
            var sample = SampleTrack(prior, currentTick);
            rec.CurrentGroundPos = new Pan04Point(sample.GroundX, sample.GroundY);
            // The replaced track's unfired events are dropped here and never returned by
            // AdvanceToTick, including a ForceMove settle that had not fired yet.
            rec.ActivePlanar = null;
            rec.HeightOffset = 0.0;
            rec.OpacityMultiplier = 1f;
            rec.IsHidden = false;
            rec.HorizontalOffsetX = 0.0;
            rec.Phase = Pan04MotionPhase.Idle;
        }

        return rec.CurrentGroundPos;
    }

    /// <summary>
    /// Dispatches on track kind to the matching timeline sampler; an unknown kind yields an idle,
    /// already completed sample at the start position, so AdvanceToTick clears the track at once.
    /// </summary>
    private static Pan04MotionSample SampleTrack(PlanarTrackState track, double currentTick)
    {
        return track.Kind switch
        {
            Pan04PlanarTrackKind.JumpAttack => Pan04TimelineMath.SampleJumpAttack(track.StartPos, track.TargetPos, track.ReturnPos, track.StartTick, track.JumpPayload, currentTick),
            Pan04PlanarTrackKind.FlashMove => Pan04TimelineMath.SampleFlashMove(track.StartPos, track.TargetPos, track.ReturnPos, track.StartTick, track.FlashPayload, currentTick),
            Pan04PlanarTrackKind.ForceMove => Pan04TimelineMath.SampleForceMove(track.StartPos, track.TargetPos, track.ReturnPos, track.StartTick, track.ForcePayload, currentTick),
            Pan04PlanarTrackKind.ActionFail => Pan04TimelineMath.SampleActionFail(track.StartPos, track.StartTick, track.FailPayload, currentTick),
            _ => new Pan04MotionSample(track.StartPos.X, track.StartPos.Y, 0.0, 1f, false, 0.0, Pan04MotionPhase.Idle, IsCompleted: true)
        };
    }

    /// <summary>
    /// Per-unit state keyed by unit id; entries are created lazily by EnsureUnit and SetHome and
    /// removed only by ClearUnit and ClearAll.
    /// </summary>
    private readonly Dictionary<int, UnitRecord> _units = new();

    /// <summary>
    /// Shared by lingbao and planar tracks and starting at 1, so 0 can mean "no track" in render
    /// states.
    /// </summary>
    private long _nextTrackId = 1L;

    /// <summary>
    /// Highest tick passed to AdvanceToTick; ticks below it are rejected as rewinds.
    /// </summary>
    private double _lastAdvancedTick = double.NegativeInfinity;

    /// <summary>
    /// Pairs a precomputed boundary event with a flag that makes it fire at most once.
    /// </summary>
    private sealed class ScheduledBoundaryEvent
    {
        public required Pan04BoundaryEvent Event { get; init; }

        public bool Fired { get; set; }
    }

    /// <summary>
    /// A running planar track: start, target and return points plus the payload that matches Kind;
    /// the other payload slots stay null.
    /// </summary>
    private sealed class PlanarTrackState
    {
        public List<ScheduledBoundaryEvent> Events { get; } = new();

        public long TrackId { get; init; }

        public Pan04PlanarTrackKind Kind { get; init; }

        public int StartTick { get; init; }

        public Pan04Point StartPos { get; init; }

        public Pan04Point TargetPos { get; init; }

        public Pan04Point ReturnPos { get; init; }

        public JumpAttackOpPayload? JumpPayload { get; init; }

        public FlashMoveOpPayload? FlashPayload { get; init; }

        public ForceMoveOpPayload? ForcePayload { get; init; }

        public ActionFailOpPayload? FailPayload { get; init; }

        /// <summary>
        /// True only for ForceMove with the settle finish; it makes completion leave the unit at
        /// TargetPos instead of HomePos.
        /// </summary>
        public bool ForceSettle { get; init; }
    }

    /// <summary>
    /// A running lingbao stage, with its boundary events and the tick range after which
    /// AdvanceToTick drops it.
    /// </summary>
    private sealed class LingBaoTrackState
    {
        public List<ScheduledBoundaryEvent> Events { get; } = new();

        public long TrackId { get; init; }

        /// <summary>
        /// Holds the normalized stage name that the submission and advance logic compare against.
        /// </summary>
        public string Stage { get; init; } = "pre";

        public int StartTick { get; init; }

        public int EndTick { get; init; }

        public bool IsShortAbort { get; init; }
    }

    /// <summary>
    /// All state for one unit. A unit holds at most one planar track and at most one lingbao track
    /// at a time, each replaced by the latest submission.
    /// </summary>
    private sealed class UnitRecord
    {
        public int Unit { get; init; }

        public Pan04Point HomePos { get; set; }

        /// <summary>
        /// Where the unit should rest once it is idle; it changes only through ForceMove settle,
        /// return or completion, and on creation.
        /// </summary>
        public Pan04Point EffectiveStandingPos { get; set; }

        /// <summary>
        /// Live ground position, written by track sampling, preemption and idle sync; new planar
        /// tracks start from it.
        /// </summary>
        public Pan04Point CurrentGroundPos { get; set; }

        public Pan04MotionPhase Phase { get; set; } = Pan04MotionPhase.Idle;

        public double HeightOffset { get; set; }

        public float OpacityMultiplier { get; set; } = 1f;

        public bool IsHidden { get; set; }

        public double HorizontalOffsetX { get; set; }

        public PlanarTrackState? ActivePlanar { get; set; }

        public LingBaoTrackState? ActiveLingBao { get; set; }

        /// <summary>
        /// Set by a pre stage with a short-abort outcome; while set, main and post submissions are
        /// rejected until a post completes or a new pre resets it.
        /// </summary>
        public bool LingBaoAborted { get; set; }

        /// <summary>
        /// Substitute close events for replaced lingbao tracks, each fired once when its tick is
        /// reached and then removed.
        /// </summary>
        public List<Pan04BoundaryEvent> PendingLingBaoCloseEvents { get; } = new();
    }
}
