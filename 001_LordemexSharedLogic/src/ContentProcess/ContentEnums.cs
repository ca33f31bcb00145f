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
    Invalid
}
