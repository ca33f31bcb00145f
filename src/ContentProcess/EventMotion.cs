/*
 * Holds plain snapshot types for motion steps, move_and_wait calls, actions and the per-run world
 * frame, plus a static validator for motion JSON. ValidateNode dispatches on "op": "move" is
 * checked inline, and "route" goes through ValidateTarget and ValidateRoute. ValidateRoute then
 * runs ValidateCommand on each element of "commands". ValidateSettings serializes typed settings
 * to JSON and reuses the same route rules. No validator throws; each one appends ValidationIssue
 * entries to a list the caller owns, and keeps checking after a problem, so one node can produce
 * several issues.
 */
using System.Text.Json;
using System.Text;
using Lordemex.SharedLogic.Network.Dto.Game;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>演出命令的确定性结果快照；持久状态中的 frame 字段明确不属于它。</summary>
public sealed class EventMotionStepSnapshot
{
    public string Kind { get; set; } = "";
    public double TargetX { get; set; }
    public double TargetY { get; set; }
    public double SpeedWorldPerSecond { get; set; }
    public double Height { get; set; }
    public int RemainingFrames { get; set; }
    public int TotalFrames { get; set; }
    public double OriginX { get; set; }
    public double OriginY { get; set; }
    public double InitialOpacity { get; set; }
    public double TargetOpacity { get; set; }
    public List<WorldPointDto> Path { get; set; } = new();
    public int PathIndex { get; set; }
}

/// <summary>move_and_wait 的查询与交付摘要；raw actor_ref 不写入世界快照。</summary>
public sealed class EventMotionCallSnapshot
{
    public long AccountId { get; set; }
    public string ContentInstanceId { get; set; } = "";
    public string RunId { get; set; } = "";
    public string ActivationId { get; set; } = "";
    public string? SourcePageId { get; set; }
    public string ActorKey { get; set; } = "";
    public string PhaseBindingId { get; set; }
    /// <summary>
    /// Defaults to "forcing" unless the creator sets it.
    /// </summary>
    public string Observation { get; set; } = "forcing";
    public bool Wait { get; set; }
    public bool Delivered { get; set; }
    public string? Result { get; set; }
}

/// <summary>源动作编号或显式keep键，不引用美术资产。</summary>
public sealed class EventMotionActionSnapshot
{
    public string Name { get; set; }
    public bool Fixed { get; set; }
    public bool? Reverse { get; set; }
    public List<int>? Sequence { get; set; }
}

/// <summary>演员收敛单轮运行的权威世界帧；提交后由SceneState的持久版本交付。</summary>
public sealed class ContentWorldMotionSnapshot
{
    public List<EventMotionActorSnapshot> Actors { get; set; } = new();
    public List<EventMotionCallSnapshot> Calls { get; set; } = new();
}

/// <summary>
/// 源脚本自主移动/揉搓前校验。未知字段不静默忽略；外部音效必须是显式文件或源内置引用，路线必须是显式duration命令。
/// </summary>
public static class EventMotionValidation
{
    /// <summary>
    /// Checks a motion node's parameters and appends every problem found to issues. A valid node
    /// adds nothing.
    /// </summary>
    public static void ValidateNode(JsonElement parameters, string path,
        List<ValidationIssue> issues)
    {
        // A non-object, a missing op, or a non-string op all give one issue at path and stop,
        // because every later check depends on the op.
        if (parameters.ValueKind != JsonValueKind.Object ||
            !parameters.TryGetProperty("op", out var opElement) ||
            opElement.ValueKind != JsonValueKind.String)
        {
            Add(issues, path, "motion须有明确op"); return;
        }
        var op = opElement.GetString();
        if (op == "move")
        {
            // Move requires op and target, and allows only dx, dy and duration_ms besides them.
            // Any other key is flagged.
            Shape(parameters, path, issues, "op target",
                "dx dy duration_ms");
            // Target must be a string starting, by ordinal comparison, with "npc:" or "spawn:". A
            // missing target produces both Shape's missing-field issue and this one.
            if (!(parameters.TryGetProperty("target", out var t) &&
                t.ValueKind == JsonValueKind.String &&
                (t.GetString()!.StartsWith("npc:", StringComparison.Ordinal) ||
                t.GetString()!.StartsWith("spawn:", StringComparison.Ordinal))))
                Add(issues, path + "/target", "演出move须显式npc或spawn目标");
            // These keys are checked only when present and must be JSON numbers that fit Int32, so
            // 1.5 is rejected.
            foreach (var key in new[] { "dx", "dy" })
                if (parameters.TryGetProperty(key, out var v) &&
                    (v.ValueKind != JsonValueKind.Number ||
                    !v.TryGetInt32(out _)))
                    Add(issues, path + "/" + key, "须为整数格数");
            // Zero or negative durations are rejected. An absent duration_ms passes.
            if (parameters.TryGetProperty("duration_ms", out var d) &&
                (!(d.ValueKind == JsonValueKind.Number && d.TryGetInt32(out var ms) && ms > 0)))
                Add(issues, path + "/duration_ms", "时长须为正整数毫秒");
            // Returning here keeps move nodes from reaching the unregistered-op issue below.
            return;
        }
        if (op == "route")
        {
            // Route requires exactly op, target and route, with no optional keys.
            Shape(parameters, path, issues, "op target route", "");
            // The nested checks run only when the key exists, because Shape has already reported a
            // missing one.
            if (parameters.TryGetProperty("target", out var t))
                ValidateTarget(t, path + "/target", issues);
            if (parameters.TryGetProperty("route", out var route))
                ValidateRoute(route, path + "/route", issues);
            return;
        }
        // Any other op string, including an empty one, is reported under /op.
        Add(issues, path + "/op", "未登记motion操作: " + op);
    }

    /// <summary>
    /// A route must be an object carrying all five keys: repeat, skippable, wait, commands and one
    /// without optional extras. If it is not an object, Shape reports it and nothing else is
    /// checked.
    /// </summary>
    public static void ValidateRoute(JsonElement route, string path,
        List<ValidationIssue> issues)
    {
        if (!Shape(route, path, issues, "repeat skippable wait commands", ""))
            return;
        // Flags any of these present keys whose value is not JSON true or false.
        foreach (var k in new[] { "repeat", "skippable", "wait" })
            Boolean(route, k, path, issues);
        // A missing or non-array commands gives one issue and stops. When the key is missing,
        // Shape has already added a missing-field issue too.
        if (!route.TryGetProperty("commands", out var list) ||
            list.ValueKind != JsonValueKind.Array) { Add(issues, path + "/commands", "须显式命令数组"); return; }
        // Each command's path carries its zero-based index, so the third command is reported under
        // ".../commands/2".
        var i = 0;
        foreach (var c in list.EnumerateArray())
            ValidateCommand(c, path + "/commands/" + i++, issues);
    }

    /// <summary>
    /// Validates typed motion settings, together with the page's space settings, which may be null.
    /// </summary>
    public static void ValidateSettings(EventMotionSettings motion,
        EventSpaceSettings? space, string path, List<ValidationIssue> issues)
    {
        // Any leftover entries in Extra count as unregistered fields.
        if (motion.Extra is { Count: > 0 })
            Add(issues, path, "自主移动含未登记字段");
        // Both ranges are inclusive, and either violation produces the same single issue.
        if (motion.MoveType is < 0 or > 3 || motion.MoveFrequency is < 1 or > 5)
            Add(issues, path, "须有源move_type0..3和move_frequency1..5");
        // A null space makes MoveSpeed null, which fails the range pattern; short-circuiting then
        // keeps the later space dereferences from running. A missing Heading is accepted only when
        // HeadingRandom is true.
        if (space?.MoveSpeed is not (>= 1 and <= 6) ||
            space.DirectionFix is null || (space.Heading is null && !space.HeadingRandom))
            Add(issues, path, "自主移动须有明确空间速度、direction_fix和heading");
        // The typed Route is round-tripped through JSON so it passes the same element-based route
        // checks as script nodes.
        ValidateRoute(JsonSerializer.SerializeToElement(motion.Route), path + "/route", issues);
    }

    /// <summary>
    /// A target is an object selector whose kind is self, player, binding or actor.
    /// </summary>
    internal static void ValidateTarget(JsonElement target, string path,
        List<ValidationIssue> issues)
    {
        if (target.ValueKind != JsonValueKind.Object ||
            !target.TryGetProperty("kind", out var k) ||
            k.ValueKind != JsonValueKind.String)
        { Add(issues, path, "须为明确self/player/binding选择器"); return; }
        var binding = k.GetString() == "binding";
        // The allowed keys depend on kind: binding adds binding_id, actor adds actor_ref, and
        // every other kind allows only kind itself.
        Shape(target, path, issues, binding ? "kind binding_id" : k.GetString() == "actor" ? "kind actor_ref" : "kind", "");
        // An unknown kind is reported in addition to any shape issues.
        if (k.GetString() is not ("self" or "player" or "binding" or "actor"))
            Add(issues, path, "未登记目标kind");
        // actor_ref must be a non-blank string.
        if (k.GetString() == "actor" &&
            (!(target.TryGetProperty("actor_ref", out var actor) &&
            actor.ValueKind == JsonValueKind.String &&
            !string.IsNullOrWhiteSpace(actor.GetString()))))
            Add(issues, path + "/actor_ref", "须为已声明演员键");
        // binding_id must pass ContentIds.TryValidate and have the kind "world".
        if (binding && (!(target.TryGetProperty("binding_id", out var id) &&
            id.ValueKind == JsonValueKind.String &&
            ContentIds.TryValidate(id.GetString()!, out _) &&
            ContentIds.KindOf(id.GetString()!) == "world")))
            Add(issues, path + "/binding_id", "须为显式world actor绑定");
    }

    /// <summary>
    /// Validates one route command: its key shape first, then value types, then value ranges.
    /// </summary>
    private static void ValidateCommand(JsonElement command, string path,
        List<ValidationIssue> issues)
    {
        if (command.ValueKind != JsonValueKind.Object ||
            !command.TryGetProperty("op", out var opElement) ||
            opElement.ValueKind != JsonValueKind.String)
        { Add(issues, path, "移动命令须有op"); return; }
        var op = opElement.GetString();
        // Maps each op to its space-separated required keys, with an empty string meaning
        // unregistered. astar takes the target form when a target key is present and the
        // scene-coordinate form otherwise.
        var shape = op switch
        {
            "move_toward" or "move_away" or "face_toward" or "face_away" => "op target",
            "step" or "diagonal" or "set_heading" or "set_heading_direct" =>
                "op heading",
            "set_speed" => "op speed",
            "set_frequency" => "op frequency",
            "set_direction_fix" or "set_through" or "set_transparent" or
            "set_walk_anime" or "set_step_anime" => "op enabled",
            "set_opacity" => "op value",
            "wait" => "op frames",
            "wait_random" or "set_wait_count_random" => "op min_frames max_frames",
            "opacity_tween" => "op frames value",
            "jump" => "op dx dy",
            "waypoint" => "op coordinate_scene_id x y",
            "set_action" => "op action",
            "play_se" => "op resource_ref volume pitch",
            "astar" => command.TryGetProperty("target", out _) ? "op target dx dy" :
                "op coordinate_scene_id x y",
            "end" or "noop" or "move_random" or "move_forward" or "move_backward" or
            "face_random" => "op",
            _ => ""
        };
        // An unregistered op gives one capability issue and skips all further checks on that
        // command.
        if (shape.Length == 0)
        { Add(issues, path, "capability.motion_command: " + op); return; }
        // Only jump has an optional key (height); every other op allows exactly its required keys.
        Shape(command, path, issues, shape, op == "jump" ? "height" : "");
        // Position-like keys accept any finite number, fractions included. Short-circuiting means
        // d is read only after TryGetDouble succeeds.
        foreach (var k in new[] { "x", "y", "dx", "dy", "height" })
            if (command.TryGetProperty(k, out var v) &&
                (!(v.ValueKind == JsonValueKind.Number && v.TryGetDouble(out var d)) ||
                !double.IsFinite(d)))
                Add(issues, path + "/" + k, "须为有限世界数值");
        // These keys must be Int32 numbers. Only those listed under Range below get bounds; volume
        // and pitch are type-checked only.
        foreach (var k in new[] { "heading", "speed", "frequency", "frames", "min_frames",
            "max_frames", "value", "coordinate_scene_id", "volume", "pitch" })
            if (command.TryGetProperty(k, out var v) &&
                (v.ValueKind != JsonValueKind.Number || !v.TryGetInt32(out _)))
                Add(issues, path + "/" + k, "须为整数");
        if (command.TryGetProperty("target", out var target))
            ValidateTarget(target, path + "/target", issues);
        if (command.TryGetProperty("enabled", out var enabled))
            Boolean(command, "enabled", path, issues);
        // The action key is valid only as JSON null; any other value is rejected.
        if (command.TryGetProperty("action", out var action) &&
            action.ValueKind != JsonValueKind.Null)
            Add(issues, path + "/action", "当前只支持源set_action(nil)");
        // resource_ref must be a non-blank string.
        if (command.TryGetProperty("resource_ref", out var sound) &&
            (sound.ValueKind != JsonValueKind.String ||
            string.IsNullOrWhiteSpace(sound.GetString())))
            Add(issues, path + "/resource_ref", "须为已有音效的显式引用");
        // Step accepts 2, 4, 6 or 8; diagonal accepts 1, 3, 7 or 9; the other heading ops accept
        // 1–9 except 5. For example, step with 3 is flagged. Non-integer headings were already
        // reported above and are skipped here.
        if (command.TryGetProperty("heading", out var h) &&
            h.ValueKind == JsonValueKind.Number && h.TryGetInt32(out var heading) &&
            !(op == "step" ? heading is 2 or 4 or 6 or 8 : op == "diagonal" ?
                heading is 1 or 3 or 7 or 9 : heading is (>= 1 and <= 4) or (>= 6 and <= 9)))
            Add(issues, path + "/heading", "朝向不属于该指令");
        // Range acts only on Int32 numbers, so values already flagged as wrong types are not
        // reported twice. All bounds are inclusive; for example, speed 7 is out of range.
        Range(command, "speed", 1, 6, path, issues);
        Range(command, "frequency", 1, 5, path, issues);
        Range(command, "value", 0, 255, path, issues);
        Range(command, "frames", 0, int.MaxValue, path, issues);
        Range(command, "min_frames", 0, int.MaxValue, path, issues);
        Range(command, "max_frames", 0, int.MaxValue, path, issues);
        Range(command, "coordinate_scene_id", 1, int.MaxValue, path, issues);
        // min_frames 10 with max_frames 5 is flagged, while equal values pass.
        if (command.TryGetProperty("min_frames", out var a) &&
            command.TryGetProperty("max_frames", out var b) &&
            a.ValueKind == JsonValueKind.Number && b.ValueKind == JsonValueKind.Number &&
            a.TryGetInt32(out var min) && b.TryGetInt32(out var max) && min > max)
            Add(issues, path, "随机帧范围须有序");
    }

    /// <summary>
    /// Required and optional are space-separated key names, compared ordinally. The method returns
    /// false only for a non-object. Missing or unknown keys add issues but still return true, so
    /// callers go on checking.
    /// </summary>
    private static bool Shape(JsonElement value, string path,
        List<ValidationIssue> issues, string required, string optional)
    {
        if (value.ValueKind != JsonValueKind.Object)
        { Add(issues, path, "须为对象"); return false; }
        var needed = required.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var allowed = needed.Concat(optional.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            .ToHashSet(StringComparer.Ordinal);
        foreach (var key in needed)
            if (!value.TryGetProperty(key, out _)) Add(issues, path + "/" + key, "缺必填字段");
        foreach (var p in value.EnumerateObject())
            if (!allowed.Contains(p.Name))
                Add(issues, path + "/" + p.Name, "含未登记字段");
        return true;
    }

    /// <summary>
    /// An absent key passes; only present non-boolean values are flagged.
    /// </summary>
    private static void Boolean(JsonElement value, string key, string path,
        List<ValidationIssue> issues)
    {
        if (value.TryGetProperty(key, out var v) &&
            v.ValueKind is not (JsonValueKind.True or JsonValueKind.False))
            Add(issues, path + "/" + key, "须为bool");
    }

    /// <summary>
    /// Flags an Int32 value outside the inclusive range [min, max]. Absent or non-integer values
    /// pass.
    /// </summary>
    private static void Range(JsonElement value, string key, int min, int max,
        string path, List<ValidationIssue> issues)
    {
        if (value.TryGetProperty(key, out var v) && v.ValueKind == JsonValueKind.Number &&
            v.TryGetInt32(out var n) && (n < min || n > max))
            Add(issues, path + "/" + key, "数值超出声明范围");
    }

    private static void Add(List<ValidationIssue> issues, string path, string message) =>
        issues.Add(new ValidationIssue { Path = path, Message = message });
}
