namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>Director F2 narrative launch origin raw values.</summary>
public static class DirectorF2NarrativeOrigins
{
    /// <summary>
    /// Raw origin strings are compared as sent, so renaming one breaks launches from that origin.
    /// </summary>
    public const string Official = "official";
    public const string Huaji = "huaji";
    public const string Project = "project";
}

/// <summary>Director F2 narrative override keys for scene-scoped gate bypasses and forced wild encounters.</summary>
public static class DirectorF2NarrativeOverrideKeys
{
    /// <summary>
    /// These are used as lookup keys, so changing the spelling silently turns the override off.
    /// </summary>
    public const string BypassPassTicketGate = "bypass_pass_ticket_gate";
    public const string B17ForceNextWildNarrative = "b17_force_next_wild_narrative";
    public const string B17ForcedEncounterId = "b17_forced_encounter_id";
}

/// <summary>Director F2 narrative directory and launch wire message identifiers.</summary>
public static class DirectorF2NarrativeMessageTypes
{
    /// <summary>
    /// Each request pairs with the response of the same stem, so add or rename them in pairs.
    /// </summary>
    public const string NarrativeJumpSceneRequest  = "director.f2.narrative_jump_req";
    public const string NarrativeJumpSceneResponse = "director.f2.narrative_jump_resp";
    public const string NarrativeToggleRequest          = "director.f2.narrative_toggle_req";
    public const string NarrativeToggleResponse         = "director.f2.narrative_toggle_resp";
}
