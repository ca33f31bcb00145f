namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill
{
    /// <summary>
    /// 技能 JSON <c>effects</c> 的<strong>作者级</strong>基类型：每种 effect 一个 <c>sealed record</c>
    /// 承载字段与默认值；须引用/比较「任意 effect」时用本 <c>abstract record</c>，例如
    ///   <c>SpawnSpliceStep(asset: "fx:flower", fps: 30, blend: "add", full_screen: false,
    ///      damage_frame: -1)</c>. 由 <see cref="ToStep"/> 输出为镜像的
    ///   <see cref="EffectStep"/>。
    /// </summary>
    public abstract record EffectAuthor
    {
        /// <summary>目标。</summary>
        public string Target { get; init; }
        /// <summary>注册生命周期。</summary>
        public string RegisterLifecycle { get; init; }
        /// <summary>绑定生命周期。</summary>
        public string BindToLifecycle { get; init; }

        /// <summary>把作者级步骤镜像为 JSON 级 <see cref="EffectStep"/>，并回填
        /// <c>RegisterLifecycle</c>/<c>BindToLifecycle</c>/<c>Target</c>。</summary>
        public abstract EffectStep ToStep();

        /// <summary>
        /// Serializes with default System.Text.Json options, so a null string becomes a JSON null
        /// element rather than being omitted.
        /// </summary>
        protected static System.Text.Json.JsonElement J(object o) =>
            System.Text.Json.JsonSerializer.SerializeToElement(o);

        /// <summary>
        /// Every concrete step goes through here so Target and both lifecycle fields are copied
        /// onto the EffectStep, and Author keeps a back reference to the record that produced it.
        /// </summary>
        protected EffectStep Step(string type, System.Collections.Generic.Dictionary<string, System.Text.Json.JsonElement> p = null) =>
            new EffectStep { Type = type, Target = Target, RegisterLifecycle = RegisterLifecycle, BindToLifecycle = BindToLifecycle, Params = p, Author = this };
    }

    // ---------------- 各 effect（params + optional 默认值，作者侧声明式构造） ----------------

    /// <summary>招式切换。
    /// 对应 JSON: <c>{ "type": "SwitchAction", "params": { "action": "walk", "loop": false } }</c></summary>
    public sealed record SwitchActionStep(string Action, bool Loop) : EffectAuthor
    {
        /// <summary>镜像为 <see cref="EffectStep"/>。</summary>
        public override EffectStep ToStep() => Step("SwitchAction", new() { ["action"] = J(Action), ["loop"] = J(Loop) });
    }

    /// <summary>播放 SFX 素材（对应 JSON <c>PlaySfx</c>）。
    /// 对应 JSON: <c>{ "type": "PlaySfx", "params": { "asset": "res://foo.ogg" } }</c></summary>
    public sealed record PlaySfxStep(string Asset) : EffectAuthor
    {
        /// <summary>镜像为 <see cref="EffectStep"/>。</summary>
        public override EffectStep ToStep() => Step("PlaySfx", new() { ["asset"] = J(Asset) });
    }

    /// <summary>动画特效拼花。
    ///
    /// 参数与 JSON: <c>{ "type": "SpawnSplice", "params": {
    ///     "asset": "fx:flower", "fps": 30,
    ///     "blend": "add", "full_screen": false, "damage_frame": -1,
    ///     "offset_x": 0, "offset_y": 0, "delay_sec": 0, "scale": 1.0,
    ///     "wait_full_play": false,
    ///     "sequential_delay_sec": 0.0, "speed_mul": 1.0, "start_frame": 0,
    ///     "recast_start_frame": 0, "full_play_lifecycle": ""
    /// } }</c></summary>
    public sealed record SpawnSpliceStep(
        string Asset, int Fps, string Blend, bool FullScreen, int DamageFrame,
        double OffsetX = 0, double OffsetY = 0, double DelaySec = 0, double Scale = 1.0,
        bool WaitFullPlay = false, double SequentialDelaySec = 0, double SpeedMul = 1.0,
        int StartFrame = 0, int RecastStartFrame = 0, string FullPlayLifecycle = null
    ) : EffectAuthor
    {
        /// <summary>镜像为 <see cref="EffectStep"/>。</summary>
        public override EffectStep ToStep() => Step("SpawnSplice", new()
        {
            ["asset"] = J(Asset), ["fps"] = J(Fps), ["blend"] = J(Blend), ["full_screen"] = J(FullScreen),
            ["damage_frame"] = J(DamageFrame), ["offset_x"] = J(OffsetX), ["offset_y"] = J(OffsetY),
            ["delay_sec"] = J(DelaySec), ["scale"] = J(Scale), ["wait_full_play"] = J(WaitFullPlay),
            ["sequential_delay_sec"] = J(SequentialDelaySec), ["speed_mul"] = J(SpeedMul),
            ["start_frame"] = J(StartFrame), ["recast_start_frame"] = J(RecastStartFrame),
            ["full_play_lifecycle"] = J(FullPlayLifecycle ?? ""),
        });
    }
}
