namespace Lordemex.SharedLogic.ContentProcess;

public enum CapabilityStatus
{
    Planned,
    Implemented,
    Verified,
    Disabled
}

public enum DialogueSkipMode
{
    Off,
    ReadOnly,
    ForceCurrent
}

public enum ExecSide
{
    Server,
    Client,
    Both
}

public enum PredResult
{
    /// <summary>
    /// Unknown and Invalid let a check fail without being read as False.
    /// </summary>
    True,
    False,
    Unknown,
    Invalid,
    // Names the readers use. The evaluator yields only the four above; each reader's name stands for one
    // of them, so a missing fact or a broken predicate is never read as True or as False.
    Undefined = Unknown,
    BlockedPrivacy = Unknown,
    Error = Invalid,
    BudgetExceeded = Invalid,
    Unsupported = Invalid,
    NotFound = Invalid,
    Conflict = Invalid,
    BlockedCandidateTooMany = Invalid
}
