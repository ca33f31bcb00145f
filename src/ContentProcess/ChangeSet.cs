/*
 * Data shapes for a candidate change set: a base revision, a free-text intent and an ordered list
 * of operations. Each operation has an op name plus optional document, kind, path, node, edge, id
 * and title fields, held as strings or JSON nodes.
 */
using System.Text.Json.Nodes;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>候选变更集为审核所操结构，与原转换工具书写器集同型，但审核界内至实体外呈。</summary>
public sealed class ChangeOperation
{
    /// <summary>
    /// Op names are compared ordinally, so matching against this ten-name set is case-sensitive.
    /// </summary>
    public static readonly IReadOnlySet<string> Allowed = new HashSet<string>(StringComparer.Ordinal)
    {
        "create_document", "set_parameter", "set_title", "add_node", "remove_node",
        "connect_ports", "disconnect_edge", "replace_reference", "clone_document", "retire_document",
    };

    public string Op { get; set; } = "";
    public string? DocId { get; set; }
    public string? Kind { get; set; }
    public string? Path { get; set; }
    public JsonNode? Value { get; set; }
    public string? NodeId { get; set; }
    public JsonNode? Node { get; set; }
    public JsonNode? Edge { get; set; }
    public string? EdgeId { get; set; }
    public string? NewId { get; set; }
    public string? Title { get; set; }
}

/// <summary>与原候选变更集同型的审核格式，审核内审查产物字符集，不先示以圖工具。</summary>
public sealed class ChangeSet
{
    public long BaseRevision { get; set; }
    public string Intent { get; set; } = "";
    public List<ChangeOperation> Operations { get; set; } = new();
}
