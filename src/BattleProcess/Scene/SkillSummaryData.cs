/*
 * Positional record for one skill's summary; optional members default to null lists, empty strings
 * or false, and equality compares the lists by reference.
 */
using System.Collections.Generic;

namespace Lordemex.SharedLogic.BattleProcess.Scene;

public sealed record SkillSummaryData(
    string Id,
    string Name,
    string Desc,
    int Cd,
    bool NoMp,
    string TargetSide,
    int TargetCount,
    List<string>? Gate = null,
    string TargetType = "",
    string IconPath = "",
    string TargetStrategy = "",
    bool Disabled = false,
    List<string>? DisableReasons = null);
