/*
 * Bundles one advance's updated snapshot with the intents it raised and its diagnostic messages.
 */
namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>一次公共流程推进的结果。</summary>
public sealed class Transition
{
    public RunSnapshot Snapshot { get; set; } = new();
    public List<FlowIntent> Intents { get; set; } = [];
    public List<string> Diagnostics { get; set; } = [];
}
