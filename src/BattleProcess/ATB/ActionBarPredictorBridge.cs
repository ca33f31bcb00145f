namespace Lordemex.SharedLogic.BattleProcess.ATB;

using System.ComponentModel;
using Lordemex.SharedLogic.BattleProcess.Protocol;

// 客户端动图预测桥 (纯逻辑 · 零 Godot 依赖)。
// 锚定跑道公式(速度→进度率 effectiveRate(speed)=BaseFloor+CurveSpan*(speed/(speed+SpeedAnchor)))替代旧固定倍率。
// 纯 C#,不依赖 Godot。Godot 侧适配器 IoBattleActionBarController 提供定时器和场景绑定。
//
// 设计原则:
//   - 服务器 PredictionService.Tick() 是真相
//   - 本桥只做客户端平滑动画(预测 + 修正)
//   - 新建单位首次 Tick 不动(限制A防护)
//
// 跑道参数镜像：与 PredictionService.SpeedAnchor/BaseFloor/CurveSpan/MinRatio/ActionBarMax
// 保持一致；值由 ConfigureRunway 从战报协议 RunwaySpeedAnchor/RunwayBaseFloor/RunwayCurveSpan/RunwayMinRatio/
// ActionBarMax 回填。缺省（旧战报/未配置 Runway）时锚定 <= 0，Tick 退回 SpeedMultiplier 线性模式 · 行为回归。
//
// 比例模式：服务端模式 A 写 BattleUnit.Gauge∈[0,ActionBarMax]（绝对量表），快照下发即客户端动图
// 进度；模式 B（比例）写 [-3,1]：ratioMode=true 时 Tick 按 ActionBarMax 归一化步进量。ActionBarMax<=0 时不归一化（旧逻辑）。
public class ActionBarPredictorBridge
{
    // 可配置参数
    public const float SpeedMultiplier = 0.18f; // 速度→进度/Tick 系数 (servertimer.txt 校准: 实际≈0.165-0.205·取中)
    /// <summary>
    /// Scale base for Tick: a deltaMs of 100 doubles the per-step increment, 25 halves it.
    /// </summary>
    public const int TickIntervalMs = 50; // 预测 Tick 间隔 (毫秒)
    public const double DefaultBaseFloor = 30.0; // 速度为零时的底速(行动槽/秒)·跑道 floor
    public const double DefaultCurveSpan = 140.0; // 高速增量渐近系数(行动槽/秒)·跑道 span
    public const double DefaultMinRatio = -1.0; // 服务端回退下界(clamp 兜底 · 查价表主判定在服务端预测桥)

    // 行动槽跑道(锚定公式 · 战报协议镜像)
    // SpeedAnchor/BaseFloor/CurveSpan/MinRatio/ActionBarMax 由战报协议回填(ConfigureRunway)·默认哨兵/兜底。
    // SpeedAnchor <= 0 ⇒ 旧倍率线性模式(测试/旧战报/未配置时退回 SpeedMultiplier)。
    public double SpeedAnchor { get; private set; } = 0.0;

    /// <summary>
    /// Clamped to [5, 500] by ConfigureRunway, so with an anchor set even speed 0 still advances
    /// the bar.
    /// </summary>
    public double BaseFloor { get; private set; } = DefaultBaseFloor;

    public double CurveSpan { get; private set; } = DefaultCurveSpan;

    public double MinRatio { get; private set; } = DefaultMinRatio;

    /// <summary>
    /// Zero disables ratio normalisation, automatic mode detection and ComputeMinProgress;
    /// ConfigureRunway clamps negatives to zero.
    /// </summary>
    public int ActionBarMax { get; private set; } = 10000;

    // 状态
    private readonly Dictionary<int, float> _predictedProgress = new();
    /// <summary>
    /// Tick iterates these keys, so a unit only advances once a speed has been reported for it.
    /// </summary>
    private readonly Dictionary<int, int> _speedCache = new();
    // 模式 A/B 是否已显式设定：true ⇒ OnSnapshot 不再自动判别。
    private bool _ratioModeExplicit = false;
    /// <summary>
    /// Non-null means at least one snapshot has arrived, which gates prediction for units the
    /// snapshot left out.
    /// </summary>
    private ActionBarSnapshot? _serverSnapshot;
    private long _lastSnapshotTimeMs;

    // OnSnapshot 拿快照 ⇒ 阈值切模式(判别用)：仅 ActionBarMax>0 且未显式设定时判别。
    // 模式判别: 任一 |value|>3.5 ⇒ 模式 A(0-X 绝对量表)；否则存在非零且 |value|≤2 ⇒ 模式 B([-3,1] 比例)；其余不切换。
    // ConfigureRunway(ratioMode=)/SetRatioMode 显式给定时 ⇒ 完全覆盖自动判别(生产主路径·关卡主配置显式声明，IoBattle 启动传入)。
    public bool RatioMode { get; private set; } = false;

    /// <summary>
    /// 显式设定行动条是否使用比例模式(模式 B·[-3,1] Gauge)。
    /// IoBattle 启动期从关卡主配置 BaseStageData.IsRatioMode(musicNotes.txt id=28)读取并显式传入：
    /// true ⇒ 锁定比例模式(Tick 步进量按 ActionBarMax 归一化);
    /// false ⇒ 锁定绝对量表模式(0-X 直接显示·默认)。
    /// 设定后即覆盖快照的自动阈值判别(_ratioModeExplicit=true ⇒ OnSnapshot 不再自动切换),从根源消除跨关卡混用干扰。
    /// </summary>
    public void SetRatioMode(bool ratioMode)
    {
        this.RatioMode = ratioMode;
        // Locks the mode so later snapshots cannot flip it through the magnitude heuristic.
        this._ratioModeExplicit = true;
    }

    // 初始化（IoBattle/IoBattleActionBar 必须先调用·锚定速度跑道 — 服务端判定真相端至关重要）。
    // speedAnchor/baseFloor/curveSpan/minRatio/actionBarMax 由战报协议回填·锚定公式 ComputeEffectiveRate 据此决定实际预测 Tick 速度。
    // speedAnchor <= 0 或缺省 ⇒ 行动槽跑道未配置 ⇒ 退回 SpeedMultiplier 线性模式 · 行为回归。
    public void ConfigureRunway(double speedAnchor, int actionBarMax = 10000, double minRatio = DefaultMinRatio,
        double baseFloor = DefaultBaseFloor, double curveSpan = DefaultCurveSpan, bool? ratioMode = null)
    {
        // NaN or infinity falls back to 0, which selects the linear SpeedMultiplier path.
        this.SpeedAnchor = double.IsFinite(speedAnchor) ? Math.Max(0, speedAnchor) : 0;
        this.ActionBarMax = Math.Max(0, actionBarMax);
        // Kept within [-3, 0] so the lower bound never exceeds zero or the ratio range.
        this.MinRatio = double.IsFinite(minRatio) ? Math.Clamp(minRatio, -3.0, 0.0) : DefaultMinRatio;
        this.BaseFloor = double.IsFinite(baseFloor) ? Math.Clamp(baseFloor, 5.0, 500.0) : DefaultBaseFloor;
        // Zero span makes every unit advance at BaseFloor regardless of speed.
        this.CurveSpan = double.IsFinite(curveSpan) ? Math.Clamp(curveSpan, 0.0, 1000.0) : DefaultCurveSpan;
        // ratioMode 显式给定 ⇒ 完全覆盖自动阈值判别(生产主路径·IoBattle 启动传 IsRatioMode=musicNotes.txt id=28)
        if (ratioMode.HasValue)
        {
            this.RatioMode = ratioMode.Value;
            this._ratioModeExplicit = true;
        }
    }

    // ── 行动条跑道锚定（默认 speedAnchor→0 兜底=旧线性）──
    //   speedAnchor>0 时启用 锚定公式：effectiveRate(speedAnchor)=BaseFloor+CurveSpan/2=100
    //   （默认 BaseFloor=30/CurveSpan=140 ⇒ 速度=锚点即 100），
    //   Tick 每步基准递增量=max(round(rate×2), 1)（服务端 PredictionService 镜像）。
    //   speedAnchor<=0 ⇒ 退回旧 SpeedMultiplier 线性 · 单测兼容。

    /// <summary>
    /// 锚定跑道公式镜像（与服务端 PredictionService.ComputeEffectiveRate 一致 · 纯函数）：
    /// anchored = BaseFloor + CurveSpan × (speed / (speed + SpeedAnchor))。
    /// SpeedAnchor &lt;= 0 ⇒ 直接返回 Math.Max(0, speed)。
    /// </summary>
    public double ComputeEffectiveRate(double panelSpeed)
    {
        var speed = Math.Max(0.0, panelSpeed);
        // Linear mode returns the clamped speed itself; Tick then scales it by SpeedMultiplier
        // instead.
        if (this.SpeedAnchor <= 0.0) { return speed; }
        // Example with anchor 100, floor 30, span 140: speed 100 gives 30+70=100, speed 300 gives
        // 30+105=135; the rate approaches floor+span but never reaches it.
        return this.BaseFloor + (this.CurveSpan * (speed / (speed + this.SpeedAnchor)));
    }

    /// <summary>速度最低进度(负数允许·模式 B Gauge 下界)·round(ActionBarMax × MinRatio) · 镜像服务端 PredictionService.ComputeMinProgress()。</summary>
    public int ComputeMinProgress() => this.ActionBarMax <= 0 ? 0 : (int)Math.Round(this.ActionBarMax * this.MinRatio);

    // Tick：由外部定时器调用
    // deltaMs: 距上一个 Tick 的毫秒数，由绑定层 IoBattleActionBarController 传入物理 elapsedMs。
    public void Tick(long deltaMs)
    {
        // Zero or negative elapsed time, such as a clock going backwards, is ignored rather than
        // rewinding progress.
        if (deltaMs <= 0) { return; }

        // 步长倍率（以 50ms 步长为基准的比例缩放）：mult = deltaMs ÷ TickIntervalMs。
        var mult = (float)deltaMs / TickIntervalMs;

        // Copies the keys because the loop writes into _predictedProgress; _speedCache itself is
        // not modified here.
        foreach (var number in this._speedCache.Keys.ToList())
        {
            // 已收到服务端快照但快照中无此单位(新建单位) ⇒ 不推进，等待服务端快照
            if (this.HasReceivedSnapshot && !this._predictedProgress.ContainsKey(number)) { continue; }
            // Negative speeds reach the linear branch unclamped and would move progress backwards
            // there.
            int speed = this._speedCache[number];
            float speedProgressRate;
            if (this.SpeedAnchor > 0.0)
            {
                // 锚定公式（与服务端 PredictionService.Tick 一致）：step = max(round(ComputeEffectiveRate(speed) × 2), 1)。
                speedProgressRate = Math.Max(1, (int)Math.Round(this.ComputeEffectiveRate(speed) * 2.0));
            }
            else
            {
                // 线性 fallback(默认 SpeedAnchor=0 = 旧现状 SpeedMultiplier)：step = round(SpeedMultiplier × speed)
                speedProgressRate = (float)Math.Round(speed * SpeedMultiplier);
            }
            // RatioMode 进度归一化:服务端模式 B 写 _gauge∈[minRatio,1],动图插值按比例推进。
            // ActionBarMax<=0 时不归一化(绝对量表)·防除 0。
            if (this.RatioMode && this.ActionBarMax > 0) speedProgressRate = speedProgressRate / this.ActionBarMax;
            // Before any snapshot, a missing unit starts from 0.
            this._predictedProgress.TryGetValue(number, out var current);
            // Progress is not clamped here; only the next snapshot corrects overshoot.
            this._predictedProgress[number] = current + (speedProgressRate * mult);
        }
    }

    // 服务端快照到达（权威修正）
    // 快照值原样覆盖预测值。
    // 模式判别(阈值切换):仅在未显式设定模式时进行。
    // ActionBarMax<=0 硬判定保护:Repository 加载缺省/非法 ⇒ ActionBarMax=0,勿误自动设模式 B。
    public void OnSnapshot(ActionBarSnapshot? snapshot, long nowMs)
    {
        // A null snapshot is ignored completely and does not count as received.
        if (snapshot is null) return;

        this._serverSnapshot = snapshot;
        // Stored only for inspection; Tick uses deltaMs, not this timestamp.
        this._lastSnapshotTimeMs = nowMs;
        // 用服务端数据覆盖预测值(权威修正)
        var count = this._predictedProgress.Count;
        // Units missing from the snapshot lose their prediction and, because a snapshot now
        // exists, stay frozen until a later snapshot includes them.
        this._predictedProgress.Clear();
        var snapCount = 0;
        if (snapshot.AllUnitsProgress != null)
        {
            // 模式判别(阈值切换):仅 ActionBarMax>0 时判别(降误判风险)。
            if (!this._ratioModeExplicit && this.ActionBarMax > 0 && snapshot.AllUnitsProgress.Count > 0)
            {
                bool seenIntMode = false, seenFloatMode = false;
                foreach (var v in snapshot.AllUnitsProgress.Values)
                {
                    // One large value settles absolute mode and stops the scan.
                    if (Math.Abs(v) > 3.5f) { seenIntMode = true; break; }
                    // Values in (2, 3.5] and zeros count for neither mode; if every value falls
                    // there the mode stays as it was.
                    if (v != 0f && Math.Abs(v) <= 2.0f) seenFloatMode = true;
                }
                if (seenIntMode) this.RatioMode = false;          // 模式 A: [0,X] |value|>3.5
                else if (seenFloatMode) this.RatioMode = true;    // 模式 B: [-3,1] |value|≤2
            }
            foreach (var kv in snapshot.AllUnitsProgress)
            {
                // Snapshot values replace predictions exactly, even in the middle of an animation
                // step.
                this._predictedProgress[kv.Key] = kv.Value;
                snapCount += 1;
            }
        }

        // ★客户端诊断· OnSnapshot 后状态 + 接收到的快照字段
        BattleProcess.Diagnostics.BattleDiag.V($"[★Phase15·client·OnSnapshot] Clear 前 dict.Count={count} · snapshot.AllUnitsProgress.Count={snapCount} · Clear 后 dict.Count={this._predictedProgress.Count} · 全键=[{string.Join(",", this._predictedProgress.Keys)}]");
    }

    // 速度变化
    public void OnSpeedChanged(int unitNumber, int newSpeed)
    {
        // Unit number 0 is reserved and never tracked.
        if (unitNumber == 0) { return; }

        // A speed change does not reset progress; only later Tick steps use the new rate.
        this._speedCache[unitNumber] = newSpeed;
    }

    // 获取单位当前预测进度(未知单位→0)
    public float GetProgress(int unitNumber) => this._predictedProgress.TryGetValue(unitNumber, out var p) ? p : 0.0f;

    // 获取所有有预测进度的单位
    public IReadOnlyCollection<int> AllActiveUnitNumbers => this._predictedProgress.Keys;

    // 是否已收到过服务端快照。
    // 预测不漂移门控: 服务端快照到达后新建单位须等快照才开始预测。
    public bool HasReceivedSnapshot => this._serverSnapshot != null;

    // 重置单位进度
    public void ResetProgress(int unitNumber)
    {
        // Unknown units are not added, so this cannot create a prediction entry.
        if (this._predictedProgress.ContainsKey(unitNumber))
        {
            this._predictedProgress[unitNumber] = 0.0f;
        }
    }

    // 清空所有状态
    public void Reset()
    {
        this._predictedProgress.Clear();
        this._speedCache.Clear();
        // Clearing the snapshot makes new units predictable again until the next snapshot arrives.
        this._serverSnapshot = null;
        this._lastSnapshotTimeMs = 0L;
        // 重置跑道参数(ActionBarMax 回退 10000 兜底)
        this.SpeedAnchor = 0.0;
        this.BaseFloor = DefaultBaseFloor;
        this.CurveSpan = DefaultCurveSpan;
        this.MinRatio = DefaultMinRatio;
        this.ActionBarMax = 10000;
        // 重置 RatioMode 自动阈值判别器(IoBattle 重新进入战斗时生效)
        this.RatioMode = false;
        // Releases the explicit lock so automatic detection works again in the next battle.
        this._ratioModeExplicit = false;
    }

    // ── 测试专用内部状态查询桥 ──
    //   暴露少量 EditorBrowsable(Never) 内部 API, 不污染生产 API(Intellisense/编辑器默认隐藏)。

    /// <summary>测试/生产内部:返回当前缓存的服务端快照(经 OnSnapshot 更新)。仅 EditorBrowsableState.Never 隐藏。</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public ActionBarSnapshot? ServerSnapshotForTest => this._serverSnapshot;

    /// <summary>测试/生产内部:返回最近一次快照时间戳(ms)。</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public long LastSnapshotTimeMsForTest => this._lastSnapshotTimeMs;

    /// <summary>测试/生产内部:已注册进行动条跟踪的单位数(_speedCache 条数 ⇒ 权威速度缓存数)。仅 EditorBrowsableState.Never 隐藏。</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public int SpeedCacheCountForTest => this._speedCache.Count;

    /// <summary>测试/生产内部:当前预测进度条数(_predictedProgress 条数)。仅 EditorBrowsableState.Never 隐藏。</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public int PredictedProgressCountForTest => this._predictedProgress.Count;

    /// <summary>测试/生产内部:查询单位当前缓存的速度(SpeedCache 查)。未知→0。仅 EditorBrowsableState.Never 隐藏。</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public int GetSpeedForTest(int unitNumber)
    {
        return this._speedCache.TryGetValue(unitNumber, out var v) ? v : 0;
    }
}
