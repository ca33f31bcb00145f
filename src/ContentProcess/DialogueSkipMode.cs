/*
 * Dialogue skip setting; members have implicit values, so Off is zero and the default.
 */
namespace Lordemex.SharedLogic.ContentProcess;

public enum DialogueSkipMode
{
    Off,
    ReadOnly,
    ForceCurrent
}
