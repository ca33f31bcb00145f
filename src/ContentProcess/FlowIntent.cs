/*
 * One capability request raised by a run node; NodeId and ActivationId tie it to its call, and
 * Params holds string-only arguments.
 */
namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>一次瞬时公共能力请求；运行快照保存的是意图，不是这次调用的结果。</summary>
public sealed class FlowIntent
{
    public string RunId { get; set; } = "";
    public string ActivationId { get; set; } = "";
    public string NodeId { get; set; } = "";
    public string Capability { get; set; } = "";
    public Dictionary<string, string> Params { get; set; } = [];
}
