namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>父事件调用的逻辑激活句柄。</summary>
public sealed record FlowParentCall(string RunId, string ActivationId);
