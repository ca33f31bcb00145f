/*
 * Defines the compiled flow program and its execution limits, and serves a program that carries
 * its own documents as a read-only content store. ForRun uses that frozen store when the program
 * has Documents and keeps the current store otherwise. Flows are served serialised back to JSON,
 * raw documents are deep-cloned so callers cannot change the stored copy, and every write
 * operation throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>
/// Schema 2 执行策略很小，但属于防止失控/不确定展开的安全合同。它通过独立类型暴露
/// 默认值与不变量，避免宿主直接写入一个可变无名镜像。
/// </summary>
public sealed record FlowExecutionPolicy
{
    /// <summary>
    /// Each limit defaults to its FlowCore constant and is init-only, so a different policy means a
    /// new record.
    /// </summary>
    public string Version { get; init; } = FlowCore.ExecutionPolicyVersion;
    public int MaxSynchronousSteps { get; init; } = FlowCore.MaximumSynchronousSteps;
    /// <summary>显式父子流程链深度的安全冥等截断。</summary>
    public int MaxCallDepth { get; init; } = FlowCore.MaximumCallDepth;
}

public sealed class FlowProgram
{
    public string RootFlowId { get; set; } = "";
    public string Digest { get; set; } = "";
    public string ConfigVersion { get; set; } = "";
    public FlowExecutionPolicy Policy { get; set; } = new();
    public Dictionary<string, FlowDefinition> Flows { get; set; } = new();
    public Dictionary<string, JsonObject>? Documents { get; set; }
    public Dictionary<string, string>? Texts { get; set; }
}

/// <summary>Run 创建时冻结的只读内容包。添加内容不能重解释已启动实例。</summary>
public sealed class FlowProgramContentStore(FlowProgram program) : IContentStore
{
    /// <summary>
    /// The revision stays 0 because this store never changes.
    /// </summary>
    public long Revision => 0;

    public static IContentStore ForRun(FlowProgram program, IContentStore current) =>
        program?.Documents is null ? current : new FlowProgramContentStore(program);

    /// <summary>
    /// Documents is assumed non-null, which ForRun guarantees. Flow ids come first, and an id
    /// present in both maps is listed twice.
    /// </summary>
    public IReadOnlyCollection<string> ListIds() =>
        program.Flows.Keys.Concat(program.Documents!.Keys).ToArray();
    /// <summary>
    /// A flow id shadows a document with the same id.
    /// </summary>
    public bool TryGet(string id, out JsonObject doc, out string revision)
    {
        if (program.Flows.TryGetValue(id, out var flow))
            doc = System.Text.Json.JsonSerializer.SerializeToNode(flow)!.AsObject();
        else if (program.Documents!.TryGetValue(id, out var raw))
            doc = (JsonObject)raw.DeepClone();
        else { doc = null!; revision = ""; return false; }
        // Schema 1 的 { revision, steps }、Schema 2/3 的 { document, nodes } 都可读版本。
        revision = doc["revision"]?.GetValue<string>() ?? doc["document"]!["revision"]!.GetValue<string>();
        return true;
    }

    public bool TryGetText(string key, out string text)
    {
        text = null!;
        // A missing Texts map or key yields false, with text left null.
        return program.Texts?.TryGetValue(key, out text!) == true;
    }
    public void Put(string id, JsonObject doc, string revision) =>
        throw new NotSupportedException("运行内容快照只读");
    public bool Remove(string id) => throw new NotSupportedException("运行内容快照只读");
    public void BumpRevision() => throw new NotSupportedException("运行内容快照只读");
}
