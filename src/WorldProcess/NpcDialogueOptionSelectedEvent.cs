using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.WorldProcess;

/// <summary>
/// NpcDialogue 用户选择 Option 事件
/// </summary>
public sealed record NpcDialogueOptionSelectedEvent(
    long AccountId,
    int CharacterId,
    string NpcId,
    string OptionId,
    string DomainEventKey,
    string ActionType,
    string ActionParam,
    DateTimeOffset OccurredAtUtc
) : IDomainEvent;
