/*
 * Holds one skill's metadata in init-only properties, which are set through an object initializer
 * and fixed after construction.
 */
namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;

public sealed class SkillMetaEntry
{
    public int SkillId { get; init; }
    public string Name { get; init; } = string.Empty;
    public string DisplayName { get; init; } = string.Empty;
    public string Tooltip { get; init; } = string.Empty;
    public string Icon { get; init; } = string.Empty;
    /// <summary>
    /// Unset entries default to CastType "主动", PanelGroup "panel_技能" and BattleUsable true. The
    /// other strings default to empty rather than null.
    /// </summary>
    public string CastType { get; init; } = "主动";
    public string SourceType { get; init; } = string.Empty;
    public string Rarity { get; init; } = string.Empty;
    public string PanelGroup { get; init; } = "panel_技能";
    public bool BattleUsable { get; init; } = true;
    public string School { get; init; } = string.Empty;
    public string PassiveFamily { get; init; } = string.Empty;
    public int RarityOrdinal { get; init; } = 0;
    public bool IsSpecial { get; init; } = false;
    public bool IsExclusive { get; init; } = false;
}
