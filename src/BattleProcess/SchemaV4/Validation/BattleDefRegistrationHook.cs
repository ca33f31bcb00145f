/*
 * Two public static delegate fields that stay null until something assigns them. A plain =
 * replaces any earlier handler, while += chains a new one onto it.
 */
using System;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Validation;

public static class BattleDefRegistrationHook
{
    public static Action RegisterSkillDefs;
    public static Action RegisterStatusDefs;
}
