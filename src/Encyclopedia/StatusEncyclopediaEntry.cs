/*
 * Holds one status entry for the encyclopedia as init-only properties, set once through an object
 * initializer. Every string defaults to empty or to a fixed label and every array to an empty
 * array, so an entry built without some property still reads as non-null there.
 */
namespace Lordemex.SharedLogic.Encyclopedia;

public sealed class StatusEncyclopediaEntry
{
    public string Id { get; init; } = string.Empty;

    public string Name { get; init; } = string.Empty;

    public string Category { get; init; } = string.Empty;

    public string Group { get; init; } = string.Empty;

    /// <summary>
    /// Unlike most strings here, this defaults to a non-empty label, so an entry built without it
    /// still carries a status value.
    /// </summary>
    public string DevelopmentStatus { get; init; } = "未开发";

    public string Desc { get; init; } = string.Empty;

    public string DescSource { get; init; } = string.Empty;

    public string VisualSource { get; init; } = "无";

    public string[] Sources { get; init; } = Array.Empty<string>();

    public string[] Aliases { get; init; } = Array.Empty<string>();

    public int OfficialPid { get; init; }

    public int ProjectStatusId { get; init; }

    public string R4Batch { get; init; } = string.Empty;

    public string RawStateLabel { get; init; } = string.Empty;

    public bool Dispellable { get; init; }

    public bool HasAnimation { get; init; }

    public int LinkedSkillId { get; init; }

    public string DugulangRef { get; init; } = string.Empty;

    public string Huaji2Ref { get; init; } = string.Empty;
}
