/*
 * Reason for a run-context problem, with blocked and paused flags.
 */
namespace Lordemex.SharedLogic.ContentProcess;

public sealed record RunContextIssue(string Reason, bool Blocked = false, bool Paused = false);
