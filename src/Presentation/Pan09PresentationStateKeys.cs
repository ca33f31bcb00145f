namespace Lordemex.SharedLogic.Presentation;

/// <summary>Composite key for Pan09 gauge UI state.</summary>
public readonly record struct Pan09SchoolGaugeKey(
    int UnitNumber,
    string Mode,
    string SchoolKey,
    string ResourceId = "");

/// <summary>Composite key for a unit's active mark.</summary>
public readonly record struct Pan09ActiveMarkKey(
    int UnitNumber,
    string Kind,
    string MarkId);

/// <summary>Composite key for one status-buff badge on a unit.</summary>
public readonly record struct Pan09BuffBadgeKey(
    int UnitNumber,
    string BuffId);
