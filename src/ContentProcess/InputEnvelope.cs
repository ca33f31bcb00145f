/*
 * Carries one typed input, optionally naming its target port, with returned values keyed by name.
 */
using System.Text.Json;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>公共流程派发给单一能力端口的纯输入。</summary>
public sealed class InputEnvelope
{
    public string Type { get; set; } = "";
    public string? Port { get; set; }
    public Dictionary<string, JsonElement> ReturnedValues { get; set; } = [];
}
