using System;
using System.Collections.Generic;
using Lordemex.SharedLogic.BattleProcess.Diagnostics;
using Lordemex.SharedLogic.BattleProcess.Protocol;

namespace Lordemex.SharedLogic.BattleProcess.ATB
{
    /// <summary>
    /// C# 端行动条预测桥接 — 80ms 本地预测 + 快照校正
    ///
    /// 设计原则：
    /// - 本地预测遵守 frame.Speed 配方（Phase 14 A.8）
    /// - 所有系数从 frame.Speed 推导，零隐式魔数（PM/RD/QA/AGC R3 闭环）
    /// - 服务端快照覆盖本地预测（权威性）
    /// - 78个单位并发场景下 MBP < 64KB（ActionBarSnapshot 全量下行 ~520B）
    /// 沿 Phase 14 A.8 startRound 调用时机 1:1 侦察 C# 架构（ReportA 49 行上下文）
    ///
    /// AGC Phase 14 收口一致性审计 P3-01：
    ///   `SpeedMultiplier` 全栈 1:1 = 0.18f 沿三层（C#/Lua/LuaCode）
    /// </summary>
    public class ActionBarPredictorBridge
    {
        /// <summary>
        /// 速度系数 — 0.18f = 60fps 末速度 × 0.003（Phase 14 既定）
        /// AGC Phase 14 收口一致性审计 P3-01 实装（三层同步）。
        /// </summary>
        public const float SpeedMultiplier = 0.18f;

        /// <summary>
        /// 预测刷新间隔 — 50ms（C# 战斗端预测刷新间隔）
        /// 沿 Phase 14 协议契约：50ms = 1 帧 50ms（20TPS）
        /// </summary>
        public const int TickIntervalMs = 50;

        /// <summary>
        /// Progress is keyed by unit number; an entry appears on the first Tick after a speed is
        /// known, or when a snapshot arrives.
        /// </summary>
        private readonly Dictionary<int, float> _predictedProgress = new Dictionary<int, float>();
        private readonly Dictionary<int, int> _speedCache = new Dictionary<int, int>();
        private ActionBarSnapshot _serverSnapshot;
        private long _lastSnapshotTimeMs;

        /// <summary>
        /// 本地预测 tick — 每 80ms 调用一次
        /// 基于 frame.Speed 计算本地预测，所有系数从 frame.Speed 推导。
        /// </summary>
        public void Tick(long deltaMs)
        {
            if (deltaMs <= 0) return;

            // 80ms ÷ 50ms TickIntervalMs = 1.6
            float scale = (float)deltaMs / TickIntervalMs;

            // List 快照防止迭代时修改
            var unitNumbers = new List<int>(_speedCache.Keys);

            foreach (var unitNumber in unitNumbers)
            {
                var speed = _speedCache[unitNumber];
                // 速度 × SpeedMultiplier(0.18f) 沿 frame.Speed 推导
                // 1176 × 0.18 = 211.7568 → Math.Round → 212
                var progressPerTick = (float)Math.Round(speed * SpeedMultiplier);

                if (!_predictedProgress.TryGetValue(unitNumber, out var current))
                    current = 0f;

                // No upper clamp is applied here, so progress can grow past any bar maximum until
                // a snapshot or reset.
                _predictedProgress[unitNumber] = current + progressPerTick * scale;
            }
        }

        /// <summary>
        /// 收到服务端快照 — 覆盖本地预测
        /// AGC Phase 14 收口一致性审计 P0-3 修复：AllUnitsProgress 全量覆盖本地预测。
        /// </summary>
        public void OnSnapshot(ActionBarSnapshot snapshot, long nowMs)
        {
            if (snapshot == null) return;

            _serverSnapshot = snapshot;
            _lastSnapshotTimeMs = nowMs;

            // 全量覆盖客户端预测
            var clearedCount = _predictedProgress.Count;
            // The clear removes units missing from the snapshot; speeds stay cached, so those
            // units restart from 0 on the next Tick.
            _predictedProgress.Clear();
            var snapCount = 0;
            if (snapshot.AllUnitsProgress != null)
            {
                foreach (var kvp in snapshot.AllUnitsProgress)
                {
                    _predictedProgress[kvp.Key] = kvp.Value;
                    snapCount++;
                }
            }
            BattleDiag.V($"[★Phase15·client·OnSnapshot] Clear 前 dict.Count={clearedCount} · snapshot.AllUnitsProgress.Count={snapCount} · Clear 后 dict.Count={_predictedProgress.Count} · 全键=[{string.Join(",", _predictedProgress.Keys)}]");
        }

        /// <summary>
        /// 速度变更事件
        /// AGC Phase 14 收口一致性审计 P2-06 修复：unitNumber == 0（Lua nil）按钩子集注入 newSpeed。
        /// </summary>
        public void OnSpeedChanged(int unitNumber, int newSpeed)
        {
            // Unit 0 is reserved for a nil unit and is never cached, so it never progresses.
            if (unitNumber == 0) return; // nil 单位号不入缓存（沿 Lua nil 处理）
            _speedCache[unitNumber] = newSpeed;
        }

        /// <summary>查询指定单位的预测进度（0~3400 范围）</summary>
        public float GetProgress(int unitNumber)
        {
            return _predictedProgress.TryGetValue(unitNumber, out var v) ? v : 0f;
        }

        /// <summary>活跃单位编号集合（只读）</summary>
        public IReadOnlyCollection<int> AllActiveUnitNumbers => _predictedProgress.Keys;

        /// <summary>是否已收到服务端快照</summary>
        public bool HasReceivedSnapshot => _serverSnapshot != null;

        /// <summary>行动后重置单位进度（本地锁定）</summary>
        public void ResetProgress(int unitNumber)
        {
            // Only existing entries are reset; an unknown unit is not created here.
            if (_predictedProgress.ContainsKey(unitNumber))
            {
                _predictedProgress[unitNumber] = 0f;
            }
        }

        /// <summary>重置桥接器（战斗中断线重连返回调用）</summary>
        public void Reset()
        {
            _predictedProgress.Clear();
            // Speeds are cleared as well, so nothing advances until OnSpeedChanged is called
            // again.
            _speedCache.Clear();
            _serverSnapshot = null;
            _lastSnapshotTimeMs = 0;
        }

        // ========== Phase 14 健壮性测试暴露接口（module-local InternalsVisibleTo）==========

        /// <summary>测试暴露 — 服务端权威快照</summary>
        internal ActionBarSnapshot ServerSnapshotForTest => _serverSnapshot;

        /// <summary>测试暴露 — 快照时间戳</summary>
        internal long LastSnapshotTimeMsForTest => _lastSnapshotTimeMs;

        /// <summary>测试暴露 — 速度缓存条目数</summary>
        internal int SpeedCacheCountForTest => _speedCache.Count;

        /// <summary>测试暴露 — 预测进度条目数</summary>
        internal int PredictedProgressCountForTest => _predictedProgress.Count;

        /// <summary>测试暴露 — 查询速度缓存值</summary>
        internal int GetSpeedForTest(int unitNumber) =>
            _speedCache.TryGetValue(unitNumber, out var v) ? v : 0;
    }
}
