/*
 * Provides test doubles and builders shared by the content tests. Facts answers predicate and
 * numeric lookups from optional dictionaries, and Sink keeps every receipt it is handed. Kit
 * builds JSON values, flow nodes, edges and whole flow definitions, plus the talk-and-reward flow
 * and the coins reward document that several tests seed into stores.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using Lordemex.SharedLogic.ContentProcess;

namespace Lordemex.SharedLogic.Tests.C;

/// <summary>Host-side pieces the game server hands in, plus small content builders.</summary>
internal sealed class Facts(Dictionary<string, bool>? preds = null, Dictionary<string, long>? numbers = null) : IFactProvider, INumericFactProvider
{
    /// <summary>
    /// The predicate arguments are ignored. A known predicate returns its stored value with an
    /// empty reason. An unknown predicate, or a missing dictionary, returns false with a reason
    /// naming the predicate, which lets tests model a missing fact apart from a false one.
    /// </summary>
    public bool TryEval(string pred, IReadOnlyDictionary<string, JsonElement> args, out bool value, out string reason)
    {
        reason = preds is not null && preds.TryGetValue(pred, out value) ? "" : "无事实: " + pred;
        value = preds is not null && preds.TryGetValue(pred, out var v) && v;
        return reason.Length == 0;
    }
    public bool TryGetNumber(string key, out long value, out string reason)
    {
        reason = numbers is not null && numbers.TryGetValue(key, out value) ? "" : "无数值: " + key;
        // An unknown key, or a missing dictionary, gives a value of 0 and a return of false.
        value = numbers?.GetValueOrDefault(key) ?? 0;
        return reason.Length == 0;
    }
}

internal sealed class Sink : IRewardSink
{
    public List<SettlementReceipt> Granted { get; } = [];
    /// <summary>
    /// The receipt is recorded and returned unchanged; the grants are not looked at.
    /// </summary>
    public SettlementReceipt Grant(SettlementReceipt receipt, IReadOnlyList<RewardDef.Grant> grants) { Granted.Add(receipt); return receipt; }
}

internal static class Kit
{
    /// <summary>
    /// Clone detaches the element from the JsonDocument, which is never disposed here, so the
    /// returned value stays usable on its own.
    /// </summary>
    public static JsonElement J(string json) => JsonDocument.Parse(json).RootElement.Clone();
    public static JsonObject O(string json) => JsonNode.Parse(json)!.AsObject();

    public static FlowNode Node(string id, string cap, string? json = null) =>
        new() { Id = id, CapabilityRef = new() { Id = cap }, Params = json is null ? null : J(json) };

    public static FlowEdge Edge(string from, string port, string to) =>
        new() { Id = from + "." + port, From = new() { NodeId = from, Port = port }, To = new() { NodeId = to } };

    public static FlowDefinition Flow(string id, string target, FlowNode[] nodes, FlowEdge[] edges) => new()
    {
        Document = new() { Id = id, Kind = "flow", SchemaVersion = "2", Revision = "r1", ScopeKind = "character" },
        Entries = [new() { Id = "main", TargetNode = target }], Nodes = nodes.ToList(), Edges = edges.ToList(),
    };

    /// <summary>
    /// Stores and the workspace engine work on JsonObject documents, so flows are serialized to
    /// that form before seeding.
    /// </summary>
    public static JsonObject Doc(FlowDefinition flow) => JsonSerializer.SerializeToNode(flow)!.AsObject();

    /// <summary>say → reward → finish; the say line waits for the client.</summary>
    public static FlowDefinition TalkAndReward() => Flow("flow.test.talk", "s1",
        [Node("s1", "say", """{"text_key":"npc.hello","advance":"click"}"""),
         Node("r1", "reward", """{"reward_ref":"reward.test.coins","beneficiary":"self"}"""),
         Node("end", "finish")],
        [Edge("s1", "completed", "r1"), Edge("r1", "settled", "end"), Edge("r1", "already_settled", "end")]);

    public static JsonObject RewardDoc() =>
        O("""{"id":"reward.test.coins","kind":"reward","revision":"r1","payload":{"grants":[{"type":"silver","value":50}]}}""");
}
