/*
 * Records one flow call: the flow and calling node ids, plus JSON locals, inputs and actor
 * bindings, each starting empty rather than null.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace Lordemex.SharedLogic.ContentProcess;

public sealed class FlowCallFrame
{
    public string FlowId { get; set; } = "";
    public string CallNodeId { get; set; } = "";
    public Dictionary<string, JsonElement> Locals { get; set; } = new();
    public Dictionary<string, JsonElement> Inputs { get; set; } = new();
    public Dictionary<string, EventMotionTarget> ActorBindings { get; set; } = new();
}
