/*
 * Director F2 narrative message names and override key strings. They share the director.f2. prefix
 * with the blueprint messages in SpecialGameplayUiMessageTypes, so new names must not collide with
 * those.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game;

public static class DirectorF2NarrativeMessageTypes
{
    public const string NarrativeJumpSceneRequest = "director.f2.narrative_jump_req";
    public const string NarrativeJumpSceneResponse = "director.f2.narrative_jump_resp";
    public const string NarrativeToggleRequest = "director.f2.narrative_toggle_req";
    public const string NarrativeToggleResponse = "director.f2.narrative_toggle_resp";
}

/// <summary>
/// Keys are plain strings, so readers and writers must spell them identically.
/// </summary>
public static class DirectorF2NarrativeOverrideKeys
{
    public const string BypassPassTicketGate = "bypass_pass_ticket_gate";
    /// <summary>
    /// The two B17 keys form a pair: a force flag and a specific encounter id.
    /// </summary>
    public const string B17ForceNextWildNarrative = "b17_force_next_wild_narrative";
    public const string B17ForcedEncounterId = "b17_forced_encounter_id";
}
