/*
 * Provides content-processing helpers: dependency tracking between stored content documents,
 * validation and execution of weighted reward draws, and conversion of source-map variables into
 * world coordinates. Dependency tracking treats every property name and string value in a document
 * as a possible reference to another document id, builds a reverse map from referenced id to
 * referencing ids, and walks it breadth-first from the changed ids. Draw validation reports
 * problems into a shared issue list, and the draw itself works from already-validated definitions.
 * Source-variable bindings are parsed and checked once, then resolved against numeric facts into a
 * world-unit position.
 */
using System.Linq.Expressions;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.ContentProcess;

internal static class ContentReferenceIndex
{
    /// <summary>
    /// Returns the changed ids plus every stored document that reaches one of them through a chain
    /// of references. For example, if A mentions B and B mentions C, then changing C yields {C, B,
    /// A}. The roots are always in the result even when the store does not hold them.
    /// </summary>
    public static IReadOnlySet<string> Dependents(IContentStore store, IEnumerable<string> changed)
    {
        var roots = changed.ToHashSet(StringComparer.Ordinal);
        // Adding the roots lets references to changed ids that are no longer listed in the store
        // still produce edges.
        var scope = store.ListIds().ToHashSet(StringComparer.Ordinal); scope.UnionWith(roots);
        var reverse = new Dictionary<string, HashSet<string>>(StringComparer.Ordinal);
        foreach (var id in store.ListIds())
        {
            // Documents that cannot be fetched contribute no edges, so nothing is found to depend
            // on them.
            if (!store.TryGet(id, out var document, out _)) continue;
            // The node is reparsed so that StringTokens can walk its elements; the parsed document
            // is disposed at the end of each iteration.
            using var parsed = JsonDocument.Parse(document.ToJsonString());
            var references = StringTokens(parsed.RootElement);
            // A scheduling activity depends on the flow its trigger_ref resolves to, even when the
            // flow's id never appears as a string in the activity.
            if (document["kind"]?.GetValue<string>() == "activity" &&
                document["payload"]?["op"]?.GetValue<string>() == "schedule" &&
                FlowTriggerAdmission.Resolve(store, "schedule", document["payload"]!["trigger_ref"]!.GetValue<string>(),
                    out var flow, out _, out _))
                references = references.Append(flow.Document.Id);
            foreach (var target in references)
            {
                // Self-references and strings that are not known ids are ignored, so ordinary text
                // values add no edges.
                if (target == id || !scope.Contains(target)) continue;
                if (!reverse.TryGetValue(target, out var sources)) reverse[target] = sources = new(StringComparer.Ordinal);
                sources.Add(id);
            }
        }
        var result = new HashSet<string>(roots, StringComparer.Ordinal);
        var queue = new Queue<string>(roots);
        while (queue.Count > 0)
        {
            // Ids that no document references end their branch of the walk here.
            if (!reverse.TryGetValue(queue.Dequeue(), out var parents)) continue;
            // HashSet.Add returns false for ids already seen, so cycles such as A↔B are not
            // enqueued again and the walk ends.
            foreach (var parent in parents) if (result.Add(parent)) queue.Enqueue(parent);
        }
        return result;
    }

    /// <summary>
    /// Yields property names and string values depth-first in document order, skipping numbers,
    /// booleans and nulls. For example, {"a":["b",1]} yields "a", then "b".
    /// </summary>
    internal static IEnumerable<string> StringTokens(JsonElement element)
    {
        if (element.ValueKind == JsonValueKind.Object)
            foreach (var property in element.EnumerateObject())
            {
                yield return property.Name;
                foreach (var token in StringTokens(property.Value)) yield return token;
            }
        else if (element.ValueKind == JsonValueKind.Array)
            foreach (var item in element.EnumerateArray())
                foreach (var token in StringTokens(item)) yield return token;
        else if (element.ValueKind == JsonValueKind.String) yield return element.GetString()!;
    }
}

public sealed record ContentDrawCandidate(int ItemId, int Weight);
public sealed record ContentDrawDefinition(string Mode, int DisplayCount, List<ContentDrawCandidate> Candidates);
/// <summary>
/// SelectedIndex is a position within ItemIds, not an item id.
/// </summary>
public sealed record ContentDrawSelection(int[] ItemIds, int SelectedIndex);
public static class ContentRewardDraw
{
    /// <summary>
    /// True when draw_schema is an object with a non-blank string wheel16_table_id or
    /// reward_table_id; either one switches validation to the table-backed wheel rules.
    /// </summary>
    public static bool UsesWheel16RewardTable(JsonElement parameters) =>
        parameters.TryGetProperty("draw_schema", out var schema) &&
        schema.ValueKind == JsonValueKind.Object &&
        ((schema.TryGetProperty("wheel16_table_id", out var table) && table.ValueKind == JsonValueKind.String &&
          !string.IsNullOrWhiteSpace(table.GetString())) ||
         (schema.TryGetProperty("reward_table_id", out var rewardTable) && rewardTable.ValueKind == JsonValueKind.String &&
          !string.IsNullOrWhiteSpace(rewardTable.GetString())));

    /// <summary>
    /// Appends issues instead of throwing. Each structural failure returns early, so later checks
    /// never read fields that are missing or malformed.
    /// </summary>
    public static void Validate(JsonElement parameters, string path, List<ValidationIssue> issues)
    {
        if (!parameters.TryGetProperty("draw_schema", out var schema) || schema.ValueKind != JsonValueKind.Object ||
            !schema.TryGetProperty("mode", out var mode) || mode.ValueKind != JsonValueKind.String ||
            mode.GetString() is not ("wheel" or "grid"))
        { issues.Add(new() { Path=path, Message="抽奖须声明mode(wheel/grid)与合法draw_schema" }); return; }
        // A table-backed wheel takes its prizes from the table, so it allows only the listed
        // fields; display_count is optional, but if present it must be 16.
        if (UsesWheel16RewardTable(parameters))
        {
            if (mode.GetString() != "wheel")
            { issues.Add(new() { Path=path+"/draw_schema/mode", Message="16格转盘奖励表抽奖须声明 mode=wheel" }); return; }
            foreach (var field in schema.EnumerateObject())
                if (field.Name is not("mode" or "reward_table_id" or "wheel16_table_id" or "title_zh" or "override_slot"
                    or "activity_instance_id" or "display_count"))
                    issues.Add(new() { Path=path+"/draw_schema/"+field.Name, Message="16格转盘 draw_schema 不支持未声明字段: "+field.Name });
            if (schema.TryGetProperty("display_count", out var count) &&
                (!count.TryGetInt32(out var countValue) || countValue != 16))
                issues.Add(new() { Path=path + "/draw_schema/display_count", Message = "16格转盘 display_count 若声明须固定为 16" });
            return;
        }
        // An inline draw may contain only mode, display_count and candidates, and it needs a
        // positive display_count and a non-empty candidates array.
        if (schema.EnumerateObject().Any(static field => field.Name is not("mode" or "display_count" or "candidates")) ||
            !schema.TryGetProperty("display_count", out var countElement) ||
            !countElement.TryGetInt32(out var displayCount) || displayCount <= 0 ||
            !schema.TryGetProperty("candidates", out var candidates) || candidates.ValueKind != JsonValueKind.Array ||
            candidates.GetArrayLength() == 0)
        { issues.Add(new() { Path=path, Message="抽奖须声明wheel/grid、正整数display_count及非空candidates（或mode=wheel配合reward_table_id/wheel16_table_id）" }); return; }
        var itemIds = new HashSet<int>();
        // Every bad candidate adds its own issue at the same path. A repeated item_id fails
        // because itemIds.Add returns false the second time.
        foreach (var candidate in candidates.EnumerateArray())
            if (candidate.ValueKind != JsonValueKind.Object ||
                candidate.EnumerateObject().Any(static field => field.Name is not("item_id" or "weight")) ||
                !candidate.TryGetProperty("item_id", out var idElement) || !idElement.TryGetInt32(out var id) || id <= 0 ||
                !itemIds.Add(id) || !candidate.TryGetProperty("weight", out var weightElement) ||
                !weightElement.TryGetInt32(out var weight) || weight <= 0)
                issues.Add(new() { Path=path+"/draw_schema/candidates", Message="候选须为不重复正整数物品ID和正整数权重" });
        // wheel的display_count是可见奖品格数，无放回抽取时不可超过候选奖品数
        if (mode.GetString() == "wheel" && displayCount > itemIds.Count)
            issues.Add(new() { Path=path+"/draw_schema/display_count", Message="轮盘展示数量不能超过不同奖品数量" });
    }

    /// <summary>
    /// Wheel mode shuffles a copy of the candidates and shows the first DisplayCount distinct
    /// entries, then picks the winner among them by weight. Grid mode fills each of DisplayCount
    /// cells with an independent weighted pick from all candidates, so cells can repeat, and the
    /// winning cell index is uniform.
    /// </summary>
    public static ContentDrawSelection Select(ContentDrawDefinition definition, Random random)
    {
        var shuffled = definition.Candidates.ToArray();
        if (definition.Mode == "wheel") random.Shuffle(shuffled);
        var visible = definition.Mode == "wheel"
            ? shuffled.Take(definition.DisplayCount).ToArray()
            : Enumerable.Range(0, definition.DisplayCount).Select(_ => Pick(definition.Candidates, random)).ToArray();
        // IndexOf finds the picked record among the visible entries; validated item ids are
        // unique, so the position matches the pick.
        var index = definition.Mode == "wheel"
            ? Array.IndexOf(visible, Pick(visible, random))
            : random.Next(visible.Length);
        return new(visible.Select(candidate => candidate.ItemId).ToArray(), index);
    }

    /// <summary>
    /// Draws a ticket in [0, total weight) and subtracts weights in order until it goes negative.
    /// With weights 3 and 1, tickets 0–2 pick the first candidate and ticket 3 picks the second.
    /// The sum is taken as long so that many large weights cannot overflow.
    /// </summary>
    private static ContentDrawCandidate Pick(IReadOnlyList<ContentDrawCandidate> candidates, Random random)
    {
        var ticket = random.NextInt64(candidates.Sum(candidate => (long)candidate.Weight));
        foreach (var candidate in candidates)
            if ((ticket -= candidate.Weight) < 0) return candidate;
        // This is reached only with an empty list or a total weight of zero, because then no
        // subtraction makes the ticket negative.
        throw new InvalidOperationException("已校验奖池权重没有可选项");
    }
}

/// <summary>
/// Every mapping field is required during deserialization; Extra collects unknown fields so TryRead
/// can reject them.
/// </summary>
public sealed class ContentSourceCoordinateFrame
{
    [JsonPropertyName("scene_id")][JsonRequired] public int SceneId{get;set;}
    [JsonPropertyName("source_x")][JsonRequired] public double SourceX{get;set;}
    [JsonPropertyName("source_y")][JsonRequired] public double SourceY{get;set;}
    [JsonPropertyName("world_x")][JsonRequired] public double WorldX{get;set;}
    [JsonPropertyName("world_y")][JsonRequired] public double WorldY{get;set;}
    [JsonPropertyName("source_width")][JsonRequired] public double SourceWidth{get;set;}
    [JsonPropertyName("source_height")][JsonRequired] public double SourceHeight{get;set;}
    [JsonExtensionData] public Dictionary<string,JsonElement>? Extra{get;set;}
}

public sealed class ContentSourceVariables
{
    /// <summary>
    /// The three keys name the numeric facts that TryResolve reads for map, x and y.
    /// </summary>
    [JsonPropertyName("map_key")][JsonRequired] public string MapKey{get;set;}=""; [JsonPropertyName("x_key")][JsonRequired] public string XKey{get;set;}=""; [JsonPropertyName("y_key")][JsonRequired] public string YKey{get;set;}=""; [JsonPropertyName("coordinate_frames")][JsonRequired] public Dictionary<string,ContentSourceCoordinateFrame> CoordinateFrames{get;set;}=new();
    [JsonExtensionData] public Dictionary<string,JsonElement>? Extra{get;set;}
    /// <summary>
    /// Fails with a message on the first problem found: not an object, deserialization error, blank
    /// keys or extra fields, no frames, then per-frame checks.
    /// </summary>
    public static bool TryRead(JsonElement value, out ContentSourceVariables? variables, out string? error)
    {
        variables=null; error=null; if(value.ValueKind!=JsonValueKind.Object){error="source_variables须为对象";return false;}
        try{ variables=JsonSerializer.Deserialize<ContentSourceVariables>(value.GetRawText()); }catch(JsonException ex){error=ex.Message;return false;}
        if(string.IsNullOrWhiteSpace(variables!.MapKey)||string.IsNullOrWhiteSpace(variables.XKey)||string.IsNullOrWhiteSpace(variables.YKey)||variables.Extra?.Count>0)
        { error="source_variables须显式三个变量键且不能含未登记字段"; return false;
        }
        if(variables.CoordinateFrames is not { Count:>0 })
        { error="binding.coordinate_frame: 变量目的地缺显式地图映射"; return false; }
        foreach(var(id,frame) in variables.CoordinateFrames)
        {
            // A frame id must be the canonical "scene:N" with N > 0. Comparing against the
            // re-formatted text rejects forms such as "scene:07" or "scene:+7".
            if(!id.StartsWith("scene:",StringComparison.Ordinal)||
               !int.TryParse(id.AsSpan(6),out var sourceScene)||sourceScene<=0||
               id!="scene:"+sourceScene.ToString()||
               frame is not { SceneId:>0}||frame.Extra?.Count>0)
            { error="binding.coordinate_frame: 非法源/目标地图映射: "+id; return false; }
            if(!double.IsFinite(frame.SourceX)||!double.IsFinite(frame.SourceY)||
               !double.IsFinite(frame.WorldX)||!double.IsFinite(frame.WorldY))
            { error="binding.coordinate_frame: 映射原点须为有限坐标: "+id; return false; }
            if(!double.IsFinite(frame.SourceWidth)||!double.IsFinite(frame.SourceHeight)||
               frame.SourceWidth<=0||frame.SourceHeight<=0)
            { error="binding.source_dimensions: 缺真实正源运行宽高: "+id; return false; }
        }
        return true;
    }
    /// <summary>
    /// Reports the first missing fact key in the error. A positive map value means the x and y
    /// facts are scaled by 1.6 before mapping; a negative value uses them as given. Either sign
    /// selects the frame by its absolute value.
    /// </summary>
    public bool TryResolve(INumericFactProvider facts,out ContentCoordinate position,out string? error)
    {
        position=null!; error=null;
        if(!facts.TryGetNumber(MapKey,out var map,out var missing)||!facts.TryGetNumber(XKey,out var x,out missing)||!facts.TryGetNumber(YKey,out var y,out missing))
        { error="travel.numeric_fact_missing: "+missing; return false; }
        // Rejects zero and any value whose absolute value falls outside int range.
        if(map==0||map<int.MinValue+1||map>int.MaxValue)
        { error="travel.source_map_invalid: "+map.ToString(); return false; }
        var absoluteMap=Math.Abs(map);
        if(!CoordinateFrames.TryGetValue("scene:"+absoluteMap,out var frame)){error="binding.coordinate_frame: scene:"+absoluteMap;return false;}
        double sourceX=x; double sourceY=y; if(map>0){ sourceX=Math.Round(sourceX*1.6,MidpointRounding.AwayFromZero); sourceY=Math.Round(sourceY*1.6,MidpointRounding.AwayFromZero); }
        // Wraps the source coordinates into [0, width) and [0, height), negatives included, then
        // scales offsets from the frame origin by 20. For example, map 3 and x 10 give 16; with
        // SourceX 6 and WorldX 1000, X is 1000 + 10 × 20 = 1200.
        sourceX=(sourceX%frame.SourceWidth+frame.SourceWidth)%frame.SourceWidth; sourceY=(sourceY%frame.SourceHeight+frame.SourceHeight)%frame.SourceHeight; position=new(){CoordinateUnit="world",CoordinateSceneId=frame.SceneId,X=frame.WorldX+(sourceX-frame.SourceX)*20,Y=frame.WorldY+(sourceY-frame.SourceY)*20};
        // Very large frame origins or sizes can still push the result to infinity, so the result
        // is checked after the arithmetic.
        if(!double.IsFinite(position.X)||!double.IsFinite(position.Y)){error="travel.coordinate_overflow";return false;}
        return true;
    }
}
/// <summary>
/// Holds the state of a single travel call; Phase starts as "waiting" and TransitionRef starts as
/// "source.fade0".
/// </summary>
public sealed class ContentTravelCallSnapshot
{
    public long AccountId{get;set;} public int SourceSceneId{get;set;} public long SourceInstanceOwnerId{get;set;} public long SourceSceneVersion{get;set;} public ContentCoordinate? Position{get;set;} public int RequestedHeading{get;set;} public Lordemex.SharedLogic.Network.Dto.Game.WorldPoseDto? Placement{get;set;} public long CommandId{get;set;} public long Frame{get;set;} public string? AppliedScopeToken{get;set;} public string? PhaseBindingId{get;set;} public string? Result{get;set;} public bool Delivered{get;set;} public string RunId{get;set;}=""; public string ActivationId{get;set;}=""; public string SessionId{get;set;}=""; public string SourceScopeToken{get;set;}=""; public string TransitionRef{get;set;}="source.fade0"; public string Phase{get;set;}="waiting"; public ContentSourceVariables? SourceVariables{get;set;}
}
public sealed class ValidationIssue
{
    /// <summary>
    /// Formats the issue as "path: message".
    /// </summary>
    public string Path{get;init;}=""; public string Message{get;init;}=""; public override string ToString()=>Path+": "+Message;
}
