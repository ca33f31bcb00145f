using Lordemex.SharedLogic.Network.Dto.Game;

namespace Lordemex.SharedLogic.Presentation;

/// <summary>
/// 战场：坐骑(WarRide) / 技能换肤(SkillSkin) / 头顶换肤特效(WarAvatarEffect)
/// 的真实客户端逻辑状态机。
///
/// 背景：JS 原版 pan12MarchIso 内部有这些视觉逻辑，但客户端 TargetMod 是
/// ObfuscatedDll（混淆 JS），运行时完全绕开。本类把这些视觉决策挪到 .NET，让
/// 客户端真跑逻辑：
/// <list type="number">
///   <item><description>解析 skill_skin 配置 (Pan12SkillSkinIndex)</description></item>
///   <item><description>解析"当前单位该用哪套皮肤"（robot.body + visual_spec + 动作阶段）</description></item>
///   <item><description>决定 FallbackSkinToBase / FallbackCurrentStatusToPhase1 分支</description></item>
///   <item><description>在帧切换时锁定本次播放使用的皮肤 recipe（防 mid/组件互换导致 null handleParam）</description></item>
///   <item><description>维护 WarRide / WarAvatarEffect 的装备状态、爆炸帧跟随</description></item>
/// </list>
/// 真正画图走的是已有链路；本类仅做"决策 + 状态"，
/// 不依赖任何渲染后端，可独立单元测试。
/// </summary>
public sealed class Pan12SkillSkinAndMountState
{
    /// <summary>每秒帧数（基准动画 60FPS）。</summary>
    public const double TicksPerSecond = 60;
    /// <summary>头顶换肤特效默认显示秒（durationTicks=0 且 loop=false 时回退）。</summary>
    public const double DefaultAvatarEffectDurationSeconds = 1.5;

    private Pan12SkillSkinIndex _skinIndex;

    /// <summary>头顶特效登记序号（每次登记递增）。</summary>
    private long _avatarSeq;

    /// <summary>按 (unit, ruleSkillId) → setId 的映射。一个单位同时装备两件不同 ruleSkillId 的皮肤时，
    /// 服务端 stance.SkillSkinSetId 是一串 CSV，客户端必须能按 ruleSkillId 区分，否则会按"单位 → 单一 setId"错把
    /// 摩托皮肤覆盖到步枪动作上。Key 顶层是 unit；二级是 ruleSkillId（大小写敏感，严格匹配官方 NXsx）。</summary>
    private readonly Dictionary<int, Dictionary<string, string>> _unitEquippedByRuleSkill = new();

    /// <summary>单位当前装备的默认皮肤 setId（用于 stance.SkillSkinSetId 单值回退/客户端无 ruleSkillId 的场景）。</summary>
    private readonly Dictionary<int, string> _unitDefaultSetId = new();

    /// <summary>锁定后的解析结果。一旦某单位 + robot.body + visual_spec 已决策，
    /// 后续帧不再重新决策，避免组件切换抖动。setId/单位换肤时一并清除。</summary>
    private readonly Dictionary<DecisionLockKey, Pan12SkinResolutionDecision> _lockedDecisions = new();

    /// <summary>单位 -> 当前正在骑乘的 WarRide 条目。</summary>
    private readonly Dictionary<int, Pan12WarRideEntry> _rides = new();

    /// <summary>(unit, effectId) -> 头顶特效条目；effectId 缺省时按 key 区分装备位。</summary>
    private readonly Dictionary<AvatarEffectKey, Pan12AvatarEffectEntry> _avatarEffects = new();

    /// <summary>新建一份全新的状态机（皮肤索引可延后注入）。</summary>
    public Pan12SkillSkinAndMountState(Pan12SkillSkinIndex? skinIndex = null)
    {
        _skinIndex = skinIndex ?? Pan12SkillSkinIndex.Empty;
    }

    /// <summary>当前皮肤索引（供渲染侧检查 recipe 是否齐全）。</summary>
    public Pan12SkillSkinIndex SkinIndex => _skinIndex;

    /// <summary>当前已记录的所有坐骑实例（只读）。</summary>
    public IReadOnlyDictionary<int, Pan12WarRideEntry> ActiveRides => _rides;

    /// <summary>当前已记录的所有头顶特效实例（只读）。</summary>
    public IReadOnlyCollection<Pan12AvatarEffectEntry> ActiveAvatarEffects => _avatarEffects.Values.ToArray();

    /// <summary>是否存在"会改变画面"的实例（有任意坐骑或头顶特效）。</summary>
    public bool HasAnyActiveVisual => _rides.Values.Any(r => r.IsMounted) || _avatarEffects.Count > 0;

    /// <summary>是否存在有限时长（会自动过期）的头顶特效。驱动 JS 侧常驻帧循环的依据。</summary>
    public bool HasAnyActiveTimer => _avatarEffects.Values.Any(e => !e.IsIndefinite);

    /// <summary>注入/更新 skill_skin 配置索引。</summary>
    public void SetSkinIndex(Pan12SkillSkinIndex skinIndex)
    {
        _skinIndex = skinIndex ?? Pan12SkillSkinIndex.Empty;
        // Every locked decision came from the old index, so all of them are dropped to force
        // re-resolution against the new one.
        _lockedDecisions.Clear();
    }

    /// <summary>整单位覆盖装备皮肤映射（典型场景：battle start / unit_created 时一次性下发）。</summary>
    public void SetUnitEquippedSkins(int unit, IReadOnlyDictionary<string, string>? ruleSkillToSetId, string? defaultSetId = null)
    {
        // Unit 0 is treated as no unit and ignored by every mutator.
        if (unit == 0) return;
        if (ruleSkillToSetId == null || ruleSkillToSetId.Count == 0)
        {
            // A null or empty map removes the unit's per-skill entries entirely rather than
            // storing an empty dictionary.
            _unitEquippedByRuleSkill.Remove(unit);
        }
        else
        {
            // Keys are matched ordinally (case-sensitive). Blank pairs are skipped, and two keys
            // that trim to the same text keep the later value.
            var map = new Dictionary<string, string>(StringComparer.Ordinal);
            foreach (var kv in ruleSkillToSetId)
            {
                if (!string.IsNullOrWhiteSpace(kv.Key) && !string.IsNullOrWhiteSpace(kv.Value))
                    map[kv.Key.Trim()] = kv.Value.Trim();
            }
            _unitEquippedByRuleSkill[unit] = map;
        }
        // The default set is always overwritten here; passing null removes an existing default.
        SetUnitDefaultSkinSet(unit, defaultSetId);
        // Any mapping change may alter the resolved set id, so stale locks for this unit are
        // discarded.
        ClearLockedDecisionsForUnit(unit);
    }

    /// <summary>整单位覆盖装备皮肤映射（直接传 CSV 串）。格式同官方 NXsx：<c>ruleSkillId1:setId1,ruleSkillId2:setId2</c>。</summary>
    public void SetUnitSkillSkinCsv(int unit, string? csv)
    {
        if (unit == 0) return;
        var parsed = Lordemex.SharedLogic.Wardrobe.OfficialSkillSkinSelection.Parse(csv);
        SetUnitEquippedSkins(unit, parsed, null);
    }

    /// <summary>更新单位的默认皮肤 setId（用于 resolve 兜底；不指定 ruleSkillId 时使用）。</summary>
    public void SetUnitDefaultSkinSet(int unit, string? setId)
    {
        if (unit == 0) return;
        if (string.IsNullOrWhiteSpace(setId)) _unitDefaultSetId.Remove(unit);
        else _unitDefaultSetId[unit] = setId.Trim();
        ClearLockedDecisionsForUnit(unit);
    }

    /// <summary>按 NXsx 规则查询当前单位该使用的 setId。
    ///
    /// 优先级：
    ///   1. <paramref name="explicitSetId"/>（演示 / QA / 回归）；
    ///   2. 单位已装备的 ruleSkillId → setId 精确匹配；
    ///   3. 单位的默认 setId；
    ///   4. null（fallback）。
    ///
    /// ruleSkillId 是技能/动作语义，robot.body 与 visual_spec.json 文件名只能作为兼容线索，
    /// 不应反向覆盖单位的 NXsx 装备结果。</summary>
    public string? ResolveUnitSkinSetId(int unit, string? ruleSkillId = null, string? explicitSetId = null)
    {
        // An explicit set id overrides all equipment, including for unit 0.
        if (!string.IsNullOrWhiteSpace(explicitSetId)) return explicitSetId!.Trim();
        if (unit != 0 && !string.IsNullOrWhiteSpace(ruleSkillId)
            && _unitEquippedByRuleSkill.TryGetValue(unit, out var map)
            && map.TryGetValue(ruleSkillId!.Trim(), out var byRule) && !string.IsNullOrWhiteSpace(byRule))
        {
            return byRule;
        }
        // Per-skill matches take precedence; the default applies only when the ruleSkillId is
        // blank or unmapped.
        if (unit != 0 && _unitDefaultSetId.TryGetValue(unit, out var def) && !string.IsNullOrWhiteSpace(def)) return def;
        return null;
    }

    /// <summary>是否存在装备中的单位且该单位命中皮肤（用于决策 fallback 与否）。
    ///
    /// 判断条件（必须全部成立才返回 use=true）：
    /// <list type="bullet">
    ///   <item><description>setId 解析成功（非空）。</description></item>
    ///   <item><description><b>candidateValidator</b> 校验每层候选资源存在 + 实际可解码；
    ///   格式 text/plain WDF、目标 sha256 缺失均被拦截。</description></item>
    /// </list>
    /// 任何一条层候选失败 → 整个 setId 决策 USE skin 直接 fallback；layer[0] 的
    /// recipe.OfficialBaseMid 或 RecipeId 仍用于 fallback 决策回填。
    /// <para><paramref name="requiredDirections"/>：当前角度需要 recipe 的 directionCount ≥ 该值才能复用。
    /// 短 recipe（如只有 override 层）只能用于具体 ISO 角度的 focus*.isodir 播放；
    /// 跨 ISO 角度的 embedded 播放不得降级使用。0 = 不检查方向数。</para>
    /// <para>多层 recipe 的兼容规则：layer[0] 是目标动作族，layer[1..n] 可用于 target-keyed primitive
    /// 或跨动作 effect/glow/shadow 合成；runtime 会按服务端最终播放 fid 限制 effect primitive，
    /// 避免 preview 循环等长素材逐帧重叠导致发光/放大。
    /// 决策侧 candidateValidator 返回 DirectionCount 时仍可用于 robot-base 兼容防护。</para>
    /// <para>
    ///  现有：<paramref name="requiredMinFrames"/> 决策结果写入 _lockedDecisions；
    ///  runtime 帧切换前调用 <see cref="DowngradeLockedSkinToFallback"/> 直接降级本帧。
    ///  当锁定键 (unit,baseMid,setId,baseAssetId) 已命中且非 fallback 时，
    ///  调用方仍可传入 candidateValidator 触发**强制复核**——任一 layer 候选 frameCount 不达标
    ///  即返回 fallback，并经 DowngradeLockedSkinToFallback 写回 lockedDecisions。
    ///  调用方可在每帧进入 selector 前合法地执行此操作（候选文件可能在 runtime 生命周期
    ///  内被替换或缩短）。
    /// </para></summary>
    /// <param name="unit">单位编号。</param>
    /// <param name="baseMid">播放帧的 mid（官方 fid 格式，形如 (body*65536 + action*256)）。</param>
    /// <param name="explicitSetId">演示/QA 显式指定的 setId（可空）。</param>
    /// <param name="baseAssetId">官方基础资产编号 hex（8 位，大小写不敏感）。</param>
    /// <param name="requiredDirections">当前角度需要 recipe 至少 N 方向（1 = ISO/normal 单方向；0 = 不检查）。</param>
    /// <param name="ruleSkillId">规则技能编号（decimal 字符串）；用于在 skinCatalog 没匹配上 (mid, setId) 候选时按 ruleSkillId 兜底匹配
    ///  skill_skin.json 中真正引用了该 setId 的 recipe。不传或留空时纯按 mid 路径。</param>
    /// <param name="candidateValidator">每层候选验证委托（必填场景建议传入）；
    ///  仅当 setId 命中时调用；返回 DecodeSucceeded=false / AssetExists=false → fallback；
    ///  返回 DirectionCount 不达标（大于 0 且小于 requiredDirections）→ DirectionMismatch；
    ///  返回 FrameCount 不达标 → FrameStructureMismatch；未传则无防护。
    ///  注意：validator 用于 raw recipe 后端构建时；mix component 后端构建时调用方传 null 委托
    ///  （或对 component recipe 包内触发的自选层传入永远返回 true 的 lambda），
    ///  避免二次解码错的 recipe 目录。</param>
    /// <param name="requiredMinFrames">当前播放 fid 至少需要的 frame 数（取 max(layer.maxRequired+1, requiredMinFrames)，负值按 0）。
    ///  lockedDecision.use=true 且调用方传入此参数 → 强制复核每层 frame 数；provider 抛异常 → 返回 DecodeFailed fallback
    ///  （与首次决策的候选校验路径同构）。0 = 不做锁定复核。</param>
    public Pan12SkinResolutionDecision ResolveSkinForPlayback(
        int unit,
        int baseMid,
        string? explicitSetId,
        string baseAssetId,
        int requiredDirections = 0,
        string? ruleSkillId = null,
        Func<Pan12SkillSkinLayer, Pan12SkinCandidateProbe>? candidateValidator = null,
        int requiredMinFrames = 0)
    {
        // Null inputs become empty strings so the lock key is always comparable. An unresolved set
        // id locks under the empty string.
        var baseId = (baseAssetId ?? string.Empty).Trim();
        var setId = (ResolveUnitSkinSetId(unit, ruleSkillId, explicitSetId) ?? string.Empty);

        // 同一锁定键直接复用，避免组件动态切换。
        var key = new DecisionLockKey(unit, baseMid, setId, baseId);
        // Negative minimums are clamped to 0, which disables the locked-path recheck.
        var minFrames = Math.Max(0, requiredMinFrames);

        // 当锁定键已命中且非 fallback 时，调用方仍可传入 candidateValidator
        // 触发"强制复核"：首次决策的候选校验只在未锁定路径触发，锁定后只能命中复用路径。
        // 本强制复核分支让调用方可在每帧进入 selector 前合法地重做"frame 数足够"探针；
        // 任一 layer 候选 frameCount < requiredMinFrames → fallback，
        // 经 DowngradeLockedSkinToFallback 降级并写回锁定缓存。
        if (_lockedDecisions.TryGetValue(key, out var locked))
        {
            // Forced recheck runs only when all four hold: the locked decision uses a skin,
            // requiredMinFrames is positive, a validator is passed, and layers exist. A locked
            // fallback is returned as is and never upgraded here; only clearing the lock allows a
            // fresh decision.
            if (locked.UseSkin && minFrames > 0 && candidateValidator is not null && locked.SelectedLayers.Count > 0)
            {
                for (var li = 0; li < locked.SelectedLayers.Count; li++)
                {
                    var layer = locked.SelectedLayers[li];
                    Pan12SkinCandidateProbe probe;
                    int revalidateNeeded;
                    try
                    {
                        probe = candidateValidator(layer);
                    }
                    catch (Exception ex)
                    {
                        // A throwing validator is treated as a decode failure, and the downgrade
                        // is written back under the same key, so later frames reuse the fallback
                        // instead of probing again.
                        return DowngradeLockedSkinToFallback(unit, baseMid, setId, baseId,
                            Pan12SkinFallbackReason.DecodeFailed, $"reprobe_exception:{ex.Message}");
                    }

                    // Frames needed is the larger of the layer's highest frame index plus one and
                    // the caller's minimum. For example, MaxRequiredFrameIndex 7 with
                    // requiredMinFrames 5 needs 8 frames, so a probe reporting 6 downgrades.
                    revalidateNeeded = Math.Max(layer.MaxRequiredFrameIndex + 1, minFrames);
                    if (!probe.AssetExists)
                    {
                        return DowngradeLockedSkinToFallback(unit, baseMid, setId, baseId,
                            Pan12SkinFallbackReason.MissingWdfAsset, probe.Error ?? $"missing_wdf:{layer.Sha256}");
                    }
                    if (!probe.DecodeSucceeded)
                    {
                        return DowngradeLockedSkinToFallback(unit, baseMid, setId, baseId,
                            Pan12SkinFallbackReason.DecodeFailed, probe.Error ?? $"decode_failed:{layer.Sha256}");
                    }
                    // A FrameCount of zero or less always fails, even when the computed need is 0,
                    // so an empty decode is never accepted.
                    if (probe.FrameCount <= 0 || probe.FrameCount < revalidateNeeded)
                    {
                        return DowngradeLockedSkinToFallback(unit, baseMid, setId, baseId,
                            Pan12SkinFallbackReason.FrameStructureMismatch,
                            $"frame_mismatch:count={probe.FrameCount} need={revalidateNeeded}");
                    }
                }
            }
            return locked;
        }

        // 没有为该单位装备皮肤时，直接 fallback。
        if (string.IsNullOrEmpty(setId))
        {
            var d = BuildFallbackDecision(unit, baseMid, setId, baseId, Pan12SkinFallbackReason.NoSkinEquipped, "no_skin_equipped");
            // Fallback decisions are locked too, so the same key keeps returning the fallback
            // until its locks are cleared by SetSkinIndex, a unit skin change, ClearUnit, ClearAll
            // or a replaceAll snapshot.
            _lockedDecisions[key] = d;
            return d;
        }

        // The base-mid lookup wins. The ruleSkillId lookup is tried only when the mid misses and a
        // non-blank ruleSkillId was given. `entry` is then whatever the second lookup wrote.
        var hit = _skinIndex.TryGetByBaseMid(baseMid, setId, out var entry)
            || (!string.IsNullOrWhiteSpace(ruleSkillId)
                && _skinIndex.TryGetByRuleSkillId(ruleSkillId!, setId, out entry));
        if (!hit)
        {
            var d = BuildFallbackDecision(unit, baseMid, setId, baseId, Pan12SkinFallbackReason.CatalogMiss, $"catalog_miss:({baseMid},{setId})");
            _lockedDecisions[key] = d;
            return d;
        }

        if (entry.Layers.Count == 0)
        {
            var d = BuildFallbackDecision(unit, baseMid, setId, baseId, Pan12SkinFallbackReason.EmptyLayers, $"empty_layers:{entry.RecipeId}");
            _lockedDecisions[key] = d;
            return d;
        }

        // 校验每层候选资源与文件结构：
        // ResolveAssetById：缺 sha256 → "MissingWdfAsset" → fallback；
        // DecodeFromMemory：格式 text/plain → "DecodeFailed" → fallback；
        // 结果携带 DirectionCount 时可用于 robot-base 兼容防护；
        // 结果携带 FrameCount 时用于 fid 越界防护；任一样本失败 → **整个 setId 决策 fallback**。
        //
        // 调用方传入的 candidateValidator 内部可缓存 (recipeId, sha256) → 探针结果。
        // 本方法不要求缓存实现，但建议外部使用者把
        // (sha256, recipeId, requiredMinFrames, requiredDirections) 作为键。
        for (var li = 0; li < entry.Layers.Count; li++)
        {
            var layer = entry.Layers[li];
            // A blank sha256 fails even when no validator is passed. This is the only per-layer
            // check that does not depend on the validator.
            if (string.IsNullOrWhiteSpace(layer.Sha256))
            {
                var d = BuildFallbackDecision(unit, baseMid, setId, baseId,
                    Pan12SkinFallbackReason.MissingWdfAsset, $"layer[{li}]:empty_sha256");
                _lockedDecisions[key] = d;
                return d;
            }

            // Without a validator, any catalog hit with non-blank layer hashes is accepted and
            // locked as a skin.
            if (candidateValidator is not null)
            {
                Pan12SkinCandidateProbe probe;
                try
                {
                    probe = candidateValidator(layer);
                }
                catch (Exception ex)
                {
                    var d = BuildFallbackDecision(unit, baseMid, setId, baseId,
                        Pan12SkinFallbackReason.DecodeFailed, $"validator_exception:{ex.Message}");
                    _lockedDecisions[key] = d;
                    return d;
                }

                if (!probe.AssetExists)
                {
                    var d = BuildFallbackDecision(unit, baseMid, setId, baseId,
                        Pan12SkinFallbackReason.MissingWdfAsset, probe.Error ?? $"missing_wdf:{layer.Sha256}");
                    _lockedDecisions[key] = d;
                    return d;
                }
                if (!probe.DecodeSucceeded)
                {
                    var d = BuildFallbackDecision(unit, baseMid, setId, baseId,
                        Pan12SkinFallbackReason.DecodeFailed, probe.Error ?? $"decode_failed:{layer.Sha256}");
                    _lockedDecisions[key] = d;
                    return d;
                }

                // The direction check applies only when more than one direction is required and
                // the probe actually reports a count. A reported count of 0 means unknown and
                // passes. For example, got 4 with need 8 falls back, while got 0 with need 8 does
                // not. Directions are not rechecked on the locked path.
                if (requiredDirections > 1 && probe.DirectionCount > 0 && probe.DirectionCount < requiredDirections)
                {
                    var d = BuildFallbackDecision(unit, baseMid, setId, baseId,
                        Pan12SkinFallbackReason.DirectionMismatch,
                        $"dir_mismatch:got={probe.DirectionCount} need={requiredDirections}");
                    _lockedDecisions[key] = d;
                    return d;
                }
                var framesNeeded = Math.Max(layer.MaxRequiredFrameIndex + 1, minFrames);
                if (probe.FrameCount <= 0 || probe.FrameCount < framesNeeded)
                {
                    var d = BuildFallbackDecision(unit, baseMid, setId, baseId,
                        Pan12SkinFallbackReason.FrameStructureMismatch,
                        $"frame_mismatch:count={probe.FrameCount} need={framesNeeded}");
                    _lockedDecisions[key] = d;
                    return d;
                }
            }
        }

        // EffectiveAssetId is taken from layer 0's sha256. The decision keeps the full layer list,
        // which is what the locked-path recheck later iterates.
        var ok = new Pan12SkinResolutionDecision(unit, baseMid, setId, true, Pan12SkinFallbackReason.None,
            baseId, entry.Layers[0].Sha256, entry.RecipeId, entry.SoundKey, entry.Layers, true,
            $"skin_selected:{entry.RecipeId}");
        _lockedDecisions[key] = ok;
        return ok;
    }

    /// <summary>在不重新运行 selector 的前提下查询已锁定的皮肤决策（不创建新锁定项）。
    /// 用于 C2 字段缺失补偿 / Adapter 桥指标侧查询。</summary>
    public bool TryGetLockedSkinDecision(
        int unit,
        int baseMid,
        string? setId,
        string baseAssetId,
        out Pan12SkinResolutionDecision decision)
    {
        // Same normalization as the resolver so lookups hit the same key. No lock entry is created
        // on a miss.
        var key = new DecisionLockKey(unit, baseMid, (setId ?? string.Empty).Trim(), (baseAssetId ?? string.Empty).Trim());
        return _lockedDecisions.TryGetValue(key, out decision!);
    }

    /// <summary>帧切换时发现"锁定的 recipe 缺 component 文件 / 解码失败 / 帧数不匹配"：
    /// 直接把当前帧的解析结果降级为 FallbackSkinToBase，并写回 _lockedDecisions，
    /// 使同一锁定键的后续帧直接复用降级结果。
    ///
    /// 与 SD-023 的差异：SD-023 是要在 selector 之前就挡住；DowngradeLockedSkinToFallback
    /// 是在 runtime 已锁定皮肤、TryGetFrame/GetFrameSprite 阶段才发现资源齐全性假设失败后
    /// 的紧急回退 —— 它不重新运行 selector。</summary>
    public Pan12SkinResolutionDecision DowngradeLockedSkinToFallback(
        int unit,
        int baseMid,
        string? setId,
        string baseAssetId,
        Pan12SkinFallbackReason reason,
        string? diagnostic = null)
    {
        // Set id and asset id are trimmed here exactly as in ResolveSkinForPlayback, so the
        // downgrade overwrites the same lock entry the resolver reads.
        var sid = (setId ?? string.Empty).Trim();
        var bid = (baseAssetId ?? string.Empty).Trim();
        var key = new DecisionLockKey(unit, baseMid, sid, bid);
        // A downgrade always carries a non-None reason: None is recorded as RuntimeFailure so a
        // fallback never looks reason-free.
        var fallback = BuildFallbackDecision(unit, baseMid, sid, bid,
            reason == Pan12SkinFallbackReason.None ? Pan12SkinFallbackReason.RuntimeFailure : reason,
            diagnostic ?? "runtime_downgrade");
        // 写回锁定缓存，后续帧直接复用降级结果。
        _lockedDecisions[key] = fallback;
        return fallback;
    }

    /// <summary>登记/更新单位的坐骑状态（装上或卸下）。
    /// <para><paramref name="candidateAssetAvailable"/> 由调用方在 ApplyWarRideOp 前用坐骑 sha256 查询资源索引得出：
    /// false → 仅记忆 entry (IsMounted=false, IsDegradedFallback=true, FallbackReason="missing_mount_wdf")，
    /// 不持续驱动坐骑渲染（避免每帧 fallback）。
    /// true (默认) → 正常装上。</para></summary>
    public Pan12WarRideUpdateResult ApplyWarRideOp(WarRideOpPayload payload, bool candidateAssetAvailable = true)
    {
        if (payload == null || payload.Unit == 0)
            return default;

        // With no action text, the Clear flag alone chooses between dismount and mount. Any other
        // non-empty action, such as "sync", is treated as mount.
        var action = string.IsNullOrWhiteSpace(payload.Action)
            ? (payload.Clear ? "dismount" : "mount")
            : payload.Action!.Trim().ToLowerInvariant();

        if (payload.Clear || action is "dismount" or "clear" or "off")
        {
            // Dismount is reported as applied even when the unit had no ride; Changed tells the
            // two cases apart.
            var removed = _rides.Remove(payload.Unit);
            return new Pan12WarRideUpdateResult(true, Changed: removed, RestoredToFoot: true, DegradedFallback: false, Entry: null);
        }

        var mountKey = (payload.MountKey ?? string.Empty).Trim();
        var assetId = (payload.AssetId ?? string.Empty).Trim();
        // Non-finite offsets such as NaN or infinity become 0 so rendering never receives them.
        var offsetY = float.IsFinite(payload.OffsetY) ? payload.OffsetY : 0f;

        // 候选缺失：坐骑 sha256 在资源索引里查无结果。仅记忆不持续驱动，避免每帧 fallback。
        // 同时把"请求 mountKey" 一并记入 fallback，便于 mount 视角日志区分。
        if (!candidateAssetAvailable
            || (string.IsNullOrEmpty(mountKey) && payload.RideId <= 0 && string.IsNullOrEmpty(assetId)))
        {
            var fb = new Pan12WarRideEntry(
                payload.Unit,
                IsMounted: false,
                MountRequested: true,
                IsDegradedFallback: true,
                MountKey: mountKey,
                RideId: payload.RideId,
                RideDesc: payload.RideDesc,
                OffsetY: 0f,
                AssetId: assetId,
                Reversible: payload.Reversible,
                FallbackReason: candidateAssetAvailable ? "empty_mount_spec" : "missing_mount_wdf");
            // The fallback replaces any previous ride for the unit, so a prior real mount stops
            // rendering.
            _rides[payload.Unit] = fb;
            return new Pan12WarRideUpdateResult(true, Changed: true, RestoredToFoot: true, DegradedFallback: true, Entry: fb);
        }

        var entry = new Pan12WarRideEntry(
            payload.Unit,
            IsMounted: true,
            MountRequested: true,
            IsDegradedFallback: false,
            MountKey: mountKey,
            RideId: payload.RideId,
            RideDesc: payload.RideDesc,
            OffsetY: offsetY,
            AssetId: assetId,
            Reversible: payload.Reversible,
            FallbackReason: string.Empty);

        _rides[payload.Unit] = entry;
        return new Pan12WarRideUpdateResult(true, Changed: true, RestoredToFoot: false, DegradedFallback: false, Entry: entry);
    }

    /// <summary>查询单位当前是否在骑乘。</summary>
    public bool TryGetWarRide(int unit, out Pan12WarRideEntry entry) => _rides.TryGetValue(unit, out entry);

    /// <summary>把"可恢复 (Reversible)"的坐骑全部清除（撤回副作用）。
    /// 适用于"CONVERT 撤回"或"战斗结束"场景。</summary>
    public IReadOnlyList<int> RestoreReversibleMounts()
    {
        var removed = new List<int>();
        // Keys are copied first because entries are removed while looping.
        foreach (var unit in _rides.Keys.ToArray())
        {
            if (!_rides[unit].Reversible) continue;
            _rides.Remove(unit);
            removed.Add(unit);
        }
        return removed.ToArray();
    }

    /// <summary>登记/移除头顶换肤特效。loop=false 且 durationTicks>0 时按时间推进自动过期。
    /// <para><paramref name="candidateAssetAvailable"/> 由调用方在 ApplyWarAvatarEffectOp 前用 sha256 查询
    /// 资源索引得出：false → 移除该装备位已有的 entry 并返回 DegradedAndCompleted=true。</para></summary>
    public Pan12AvatarEffectUpdateResult ApplyWarAvatarEffectOp(WarAvatarEffectOpPayload payload, bool candidateAssetAvailable = true)
    {
        if (payload == null || payload.Unit == 0)
            return default;

        // effectId 缺省时按 effectKey 充当身份；都为空 → 校验失败
        var effectId = (payload.EffectId ?? string.Empty).Trim();
        var effectKey = (payload.EffectKey ?? string.Empty).Trim();
        // EffectId takes priority as identity; EffectKey is used only when EffectId is blank. Both
        // blank means a clear of every effect on the unit, or a rejected add.
        var identity = !string.IsNullOrEmpty(effectId) ? effectId : effectKey;

        if (payload.Clear)
        {
            var removed = new List<Pan12AvatarEffectEntry>();
            // A clear with no identity removes every effect on the unit across all slots.
            if (string.IsNullOrEmpty(identity))
            {
                // 清空指定单位的所有头顶特效
                foreach (var k in _avatarEffects.Keys.Where(k => k.Unit == payload.Unit).ToArray())
                {
                    removed.Add(_avatarEffects[k]);
                    _ = _avatarEffects.Remove(k);
                }
            }
            else
            {
                var key = new AvatarEffectKey(payload.Unit, identity);
                if (_avatarEffects.Remove(key, out var ent)) removed.Add(ent);
            }
            return new Pan12AvatarEffectUpdateResult(true, Cleared: removed.Count > 0, ShouldMountVisual: false, DegradedAndCompleted: false, Entry: null,
                RemovedEntries: removed.ToArray());
        }

        // Without an identity the add cannot be keyed, so it returns the default (unapplied)
        // result.
        if (string.IsNullOrEmpty(identity))
            return default;

        var identityKey = new AvatarEffectKey(payload.Unit, identity);
        if (!candidateAssetAvailable)
        {
            // 候选不存在：移除已有 entry 并返回 DegradedAndCompleted=true，调用方通常直接跳过渲染
            var prior = _avatarEffects.Remove(identityKey, out var priorEntry) ? new[] { priorEntry } : Array.Empty<Pan12AvatarEffectEntry>();
            return new Pan12AvatarEffectUpdateResult(true, Cleared: prior.Length > 0, ShouldMountVisual: false, DegradedAndCompleted: true, Entry: null,
                RemovedEntries: prior);
        }

        // durationTicks>0 → durationTicks/60 秒；否则 loop=true 时不限时（0），
        // loop=false 时回退 DefaultAvatarEffectDurationSeconds。
        var durationSeconds = payload.DurationTicks > 0
            ? payload.DurationTicks / TicksPerSecond
            : (payload.Loop ? 0 : DefaultAvatarEffectDurationSeconds);

        var entry = new Pan12AvatarEffectEntry(
            Sequence: ++_avatarSeq,
            Unit: payload.Unit,
            EffectId: identity,
            EffectKey: string.IsNullOrEmpty(effectKey) ? identity : effectKey,
            AssetId: (payload.AssetId ?? string.Empty).Trim(),
            Slot: string.IsNullOrWhiteSpace(payload.Slot) ? "avatar" : payload.Slot!.Trim(),
            Loop: payload.Loop,
            DurationSeconds: durationSeconds,
            ElapsedSeconds: 0);

        // Re-registering the same identity replaces the entry, resets elapsed time and takes a new
        // registration order.
        _avatarEffects[identityKey] = entry;
        return new Pan12AvatarEffectUpdateResult(true, Cleared: false, ShouldMountVisual: true, DegradedAndCompleted: false, Entry: entry,
            RemovedEntries: Array.Empty<Pan12AvatarEffectEntry>());
    }

    /// <summary>查询单位当前挂载的头顶特效实例。</summary>
    public IReadOnlyList<Pan12AvatarEffectEntry> GetUnitAvatarEffects(int unit) =>
        _avatarEffects.Values.Where(e => e.Unit == unit).ToArray();

    /// <summary>从 unit_battle_state.snapshot.stances 批量恢复状态（reconnect / joined 时调用）。
    /// <para>会同时按 (unit, ruleSkillId) 应用 SkillSkin 与 mount/avatar。</para>
    /// <para>candidateAssetAvailable 由 rideAssetExists / avatarAssetExists 委托查询（典型实现用 VisualResourceStore.TryGetAsset）。</para></summary>
    public void ApplyUnitStanceSnapshots(
        IEnumerable<BattleUnitStanceSnapshotDto> stances,
        bool replaceAll,
        Func<string, bool>? rideAssetExists = null,
        Func<string, bool>? avatarAssetExists = null)
    {
        // replaceAll drops rides, effects and locks but keeps per-skill and default skin mappings.
        if (replaceAll)
        {
            _rides.Clear();
            _avatarEffects.Clear();
            _lockedDecisions.Clear();
        }
        if (stances == null) return;
        foreach (var s in stances)
        {
            if (s == null || s.UnitNumber == 0) continue;

            // Snapshots only set the default set id; per-skill mappings are left as they were, and
            // a blank value leaves the old default in place.
            if (!string.IsNullOrWhiteSpace(s.SkillSkinSetId))
                SetUnitDefaultSkinSet(s.UnitNumber, s.SkillSkinSetId);

            // RideActive null leaves any existing ride untouched. Only an explicit false removes
            // it.
            if (s.RideActive == true && !string.IsNullOrWhiteSpace(s.RideMountKey))
            {
                var mountKey = s.RideMountKey!.Trim();
                // With no existence callback the mount is assumed present.
                var hit = rideAssetExists == null || rideAssetExists(mountKey);
                _ = ApplyWarRideOp(new WarRideOpPayload
                {
                    Unit = s.UnitNumber,
                    Action = "sync",
                    MountKey = mountKey,
                    Reversible = true
                },
                candidateAssetAvailable: hit);
            }
            else if (s.RideActive == false)
            {
                _ = _rides.Remove(s.UnitNumber);
            }

            if (!string.IsNullOrWhiteSpace(s.AvatarEffectId))
            {
                var avId = s.AvatarEffectId!.Trim();
                var avKey = !string.IsNullOrWhiteSpace(s.AvatarEffectKey) ? s.AvatarEffectKey!.Trim() : avId;
                var avAsset = (s.AvatarEffectAssetId ?? string.Empty).Trim();
                var avSlot = string.IsNullOrWhiteSpace(s.AvatarEffectSlot) ? "avatar" : s.AvatarEffectSlot!.Trim();
                // Snapshot effects default to looping when the flag is missing, unlike ops, where
                // a missing flag means one-shot.
                var avLoop = s.AvatarEffectLoop ?? true;
                // Snapshots may omit AvatarEffectRemainingMs. Missing/<=0 leaves looping
                // effects indefinite and gives non-looping ones the default duration.
                var rem = s.AvatarEffectRemainingMs.HasValue && s.AvatarEffectRemainingMs.Value > 0
                    ? s.AvatarEffectRemainingMs.Value / 1000.0
                    : 0;
                // 候选键优先级：AvatarEffectAssetId > AvatarEffectKey（显示名回退）
                var lookupKey = !string.IsNullOrEmpty(avAsset) ? avAsset : avKey;
                var hit = avatarAssetExists == null || avatarAssetExists(lookupKey);
                if (!hit)
                {
                    // Entries are keyed by effect id only, so a snapshot effect and an op
                    // registered under a different identity can coexist.
                    _avatarEffects.Remove(new AvatarEffectKey(s.UnitNumber, avId));
                }
                else
                {
                    var duration = rem > 0 ? rem : (avLoop ? 0 : DefaultAvatarEffectDurationSeconds);
                    _avatarEffects[new AvatarEffectKey(s.UnitNumber, avId)] = new Pan12AvatarEffectEntry(
                        Sequence: ++_avatarSeq,
                        Unit: s.UnitNumber,
                        EffectId: avId,
                        EffectKey: avKey,
                        AssetId: avAsset,
                        Slot: avSlot,
                        Loop: avLoop,
                        DurationSeconds: duration,
                        ElapsedSeconds: 0);
                }
            }
        }
    }

    /// <summary>推进有限时长特效的计时，返回是否有任何可见实例状态发生变化（便于触发重绘）。
    /// 物理状态始终推进；可见性与 SortOrder 在 AvatarEffectResolver 中推导。</summary>
    public Pan12AdvanceResult Advance(double realDeltaSeconds)
    {
        // Non-finite, zero or negative deltas do nothing, so time never runs backwards.
        if (!double.IsFinite(realDeltaSeconds) || realDeltaSeconds <= 0 || _avatarEffects.Count == 0)
            return new Pan12AdvanceResult(false, Array.Empty<Pan12AvatarEffectEntry>());

        var changed = false;
        List<Pan12AvatarEffectEntry>? expired = null;
        // Keys are copied because entries are replaced or removed during the loop.
        foreach (var k in _avatarEffects.Keys.ToArray())
        {
            var entry = _avatarEffects[k];
            if (entry.IsIndefinite)
            {
                continue;
            }
            var newElapsed = entry.ElapsedSeconds + realDeltaSeconds;
            // Elapsed time is capped at the duration so expired entries report exactly their full
            // length.
            var nextEntry = entry with { ElapsedSeconds = Math.Min(entry.DurationSeconds, newElapsed) };
            // Any finite effect counts as a change on every tick, even when it has not expired, so
            // redraws continue while timers run.
            changed = true;
            if (nextEntry.IsExpired)
            {
                _avatarEffects.Remove(k);
                (expired ??= new List<Pan12AvatarEffectEntry>()).Add(nextEntry);
            }
            else
            {
                _avatarEffects[k] = nextEntry;
            }
        }
        return new Pan12AdvanceResult(changed, expired?.ToArray() ?? Array.Empty<Pan12AvatarEffectEntry>());
    }

    /// <summary>清除单位的所有状态（撤销 / 重置动作用）。</summary>
    public void ClearUnit(int unit)
    {
        // ClearUnit keeps the unit's skin mappings and only drops rides, effects and locks.
        // ClearAll also wipes the mappings.
        if (unit == 0) return;
        _ = _rides.Remove(unit);
        foreach (var k in _avatarEffects.Keys.Where(k => k.Unit == unit).ToArray()) _ = _avatarEffects.Remove(k);
        ClearLockedDecisionsForUnit(unit);
    }

    /// <summary>清除一切状态（战斗结束 / 重置动作用）。</summary>
    public void ClearAll()
    {
        _rides.Clear();
        _avatarEffects.Clear();
        _lockedDecisions.Clear();
        _unitEquippedByRuleSkill.Clear();
        _unitDefaultSetId.Clear();
    }

    private void ClearLockedDecisionsForUnit(int unit)
    {
        foreach (var k in _lockedDecisions.Keys.Where(k => k.Unit == unit).ToArray())
            _ = _lockedDecisions.Remove(k);
    }

    private static Pan12SkinResolutionDecision BuildFallbackDecision(
        int unit, int baseMid, string setId, string baseAssetId, Pan12SkinFallbackReason reason, string diagnostic)
    {
        return new Pan12SkinResolutionDecision(
            Unit: unit,
            BaseMid: baseMid,
            RequestedSetId: setId,
            UseSkin: false,
            FallbackReason: reason,
            BaseAssetId: baseAssetId,
            EffectiveAssetId: baseAssetId,
            SelectedRecipeId: string.Empty,
            SelectedSoundKey: string.Empty,
            SelectedLayers: Array.Empty<Pan12SkillSkinLayer>(),
            PreserveOriginalTickTiming: true,
            Diagnostic: diagnostic);
    }

    /// <summary>锁定键：(unit, baseMid, setId, baseAssetId)。任意一项变化即重新决策。</summary>
    private readonly record struct DecisionLockKey(int Unit, int BaseMid, string SetId, string BaseAssetId);

    /// <summary>特效实例身份键：(unit, identityString)。</summary>
    private readonly record struct AvatarEffectKey(int Unit, string EffectId);
}
