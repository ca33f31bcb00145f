/*
 * Declares the fixed catalog of flow node capabilities and the JSON shape each one is exported in.
 * Entries are built through Def, which fills in out ports, a zh. template key and
 * capability-specific extras, and through VDef, which marks the result verified; a few entries are
 * constructed directly. The list is indexed once by id with ordinal comparison, and both lookups
 * and the publishability check read that index.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>
/// A named node port. Type defaults to flow, and only the team entry's value port overrides it
/// here.
/// </summary>
public sealed class PortDecl
{
    [JsonPropertyName("name")] public string Name { get; set; } = "";
    [JsonPropertyName("type")] public string Type { get; set; } = "flow";
}

/// <summary>
/// Serialized description of one capability. Unknown JSON members land in Extra on read and are
/// written back as top-level members.
/// </summary>
public sealed class CapabilityDef
{
    [JsonPropertyName("id")] public string Id { get; set; } = "";
    [JsonPropertyName("semantic_version")] public string SemanticVersion { get; set; } = "1";
    [JsonPropertyName("execution_side")] public string ExecutionSide { get; set; } = "server";
    [JsonPropertyName("status")] public string Status { get; set; } = "planned";
    /// <summary>
    /// A property initializer runs once per instance, so every definition gets its own single
    /// in-port list unless one is assigned. No entry in the catalog assigns InPorts.
    /// </summary>
    [JsonPropertyName("in_ports")] public List<PortDecl> InPorts { get; set; } = [new PortDecl { Name = "in" }];
    [JsonPropertyName("out_ports")] public List<PortDecl> OutPorts { get; set; } = [];
    [JsonPropertyName("zh_template")] public string ZhTemplate { get; set; } = "";
    /// <summary>
    /// Omitted from output when null, which is the case for every entry except trigger.
    /// </summary>
    [JsonPropertyName("entry_sources"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public List<string>? EntrySources { get; set; }
    [JsonExtensionData] public Dictionary<string, JsonElement>? Extra { get; set; }
}

public static class CapabilityCatalog
{
    /// <summary>
    /// Builds a planned definition whose out ports keep their declaration order. Only trigger gets
    /// entry sources: the admission sources plus internal.common_event, sorted ordinally so the
    /// exported list is stable. Only schedule gets the fixed Extra describing its real-clock,
    /// seconds-based activity settings.
    /// </summary>
    static CapabilityDef Def(string id,string side="server",params string[] outs)=>new()
    {Id=id,ExecutionSide=side,OutPorts=outs.Select(o=>new PortDecl{Name=o}).ToList(),ZhTemplate="zh."+id,
     EntrySources=id=="trigger"?FlowTriggerAdmission.Sources.Append("internal.common_event").OrderBy(source=>source,StringComparer.Ordinal).ToList():null,
     // 序列化后等值的契约导出不得随机化；否则 PM/CI 的 git diff 会把逻辑未变误判为
     // 协议变动，审查证据也无法复现批准时冻结的执行配置快照。
     Extra=id!="schedule"?null:new()
     {["definition_kind"]=JsonSerializer.SerializeToElement("activity"),["clock"]=JsonSerializer.SerializeToElement("real"),["interval_unit"]=JsonSerializer.SerializeToElement("seconds"),
      ["deadline_unit"]=JsonSerializer.SerializeToElement("unix_seconds"),["missed_policies"]=JsonSerializer.SerializeToElement(new[]{"coalesce","skip"}),["max_concurrent_target"]=JsonSerializer.SerializeToElement("run")}};
    /// <summary>
    /// Same as Def but promoted to verified. The entries made with plain Def (parallel and network)
    /// stay planned, and minigame is disabled, so none of these three is publishable.
    /// </summary>
    static CapabilityDef VDef(string id, string side = "server", params string[] outs)
    { var d = Def(id, side, outs); d.Status = "verified"; return d; }
    // planned 代表外部契约已稳定但执行单元尚未授权实现/审计；未出现在默认必需视觉能力的条目仍是具名目录保留项，不是漏口。

    public static readonly IReadOnlyList<CapabilityDef> All =
    [
        VDef("trigger","server","admitted","rejected","already_running"), VDef("page","server","selected","none","invalid"),
        VDef("say","both","completed","cancelled","presentation_failed"), VDef("choice","both","option","cancel","timeout","invalid_input"),
        VDef("condition","server","true","false","blocked"), VDef("control","server","next","break","return","end"), VDef("subflow","server","completed","failed","cancelled"),
        VDef("state","server","updated","rejected"),VDef("random_int","server","sampled","rejected"),VDef("wait","both","received","completed","timeout","cancelled"),Def("parallel","server","joined","failed","cancelled"),VDef("finish","server"),
        VDef("actor","client","applied","missing","rejected"), VDef("motion","server","arrived","completed","blocked","cancelled","missing"),
        VDef("travel","server","transferred","rejected","load_failed","skipped"), VDef("screen","client","completed","cancelled","failed"), VDef("audio","client","started","completed","failed"),
        VDef("panel","both","submitted","closed","cancelled","cancel","rejected","matched","mismatch","deduced","escaped","spotted"),
        VDef("companion_banter","client","completed","cancelled","failed"), VDef("companion_interject","client","completed","cancelled","failed"),
        VDef("subtext_backspace","client","completed","cancelled","failed"),VDef("cold_open_freeze","client","completed","cancelled","failed"),VDef("parallel_crosscut","client","completed","cancelled","failed"),VDef("motion_comic_panel","client","completed","cancelled","failed"),VDef("rashomon_ghost_replay","client","completed","cancelled","failed"),
        VDef("quest_progress","server","applied","ready","rejected"), VDef("spawn","server","spawned","limit","rejected","removed"),
        new CapabilityDef{Id="instance",ExecutionSide="server",Status="verified",ZhTemplate="zh.instance",OutPorts=[new PortDecl{Name="entered"},new PortDecl{Name="left"},new PortDecl{Name="ended"},new PortDecl{Name="rejected"}]},
        VDef("event_lifecycle","server","erased","rejected"), VDef("schedule","server","due","skipped","cancelled"),
        VDef("inventory","server","consumed","granted","insufficient","conflict","full"), VDef("pet","server","removed","rejected"),
        VDef("reward","server","settled","already_settled","rejected","pending"), VDef("party","server","changed","rejected","full"),
        VDef("character_growth","server","applied","rejected"), VDef("achievement","server","counted","unlocked","already_seen"),
        VDef("encounter","server","assembled","unsatisfiable","invalid"), VDef("battle","server","win","lose","escape","start_rejected","aborted"), VDef("battle_effect","server","applied","skipped","rejected"),
        new CapabilityDef{Id="shop",ExecutionSide="both",Status="verified",ZhTemplate="zh.shop",OutPorts=[new PortDecl{Name="closed"},new PortDecl{Name="rejected"}]},
        new CapabilityDef{Id="minigame",ExecutionSide="both",Status="disabled",ZhTemplate="zh.minigame",OutPorts=[new PortDecl{Name="verified_result"},new PortDecl{Name="quit"},new PortDecl{Name="rejected"}],Extra=new(){["disabled_reason"]=JsonSerializer.SerializeToElement("PM明确不实施小游戏")}},
        Def("network","server","confirmed","rejected","unknown_completion"), VDef("policy","server","acquired","released","conflict"), VDef("gameplay","server","completed","settled","rejected"),
        // team 是目录内已登记的唯一求值能力：数值表达式引用 {active.trainer_level} 等只读队伍事实。
        new CapabilityDef{Id="team",ExecutionSide="server",ZhTemplate="zh.team",Status="verified",OutPorts=[new PortDecl{Name="value",Type="value"},new PortDecl{Name="invalid"}]}
    ];
    /// <summary>
    /// Built during type initialization. A repeated id would make ToDictionary throw, so every id
    /// in All must be unique under case-sensitive matching.
    /// </summary>
    static readonly Dictionary<string, CapabilityDef> ById = All.ToDictionary(c => c.Id, StringComparer.Ordinal);
    /// <summary>
    /// On a miss, def is null despite its non-nullable type, so callers must check the result
    /// first.
    /// </summary>
    public static bool TryGet(string id, out CapabilityDef def) => ById.TryGetValue(id, out def!);
    /// <summary>
    /// Unknown ids return false, as does any status other than verified, such as planned or
    /// disabled.
    /// </summary>
    public static bool IsPublishable(string id) => ById.TryGetValue(id, out var d) && d.Status == "verified";
}
