/*
 * Immutable record linking a quest and dialogue fragment to a scene, an NPC and a normalized NPC
 * key.
 */
namespace Lordemex.SharedLogic.QuestProcess.Data;

public sealed record QuestNpcDialogueBinding(
    QuestDefinition Quest,
    QuestNpcDialogueFragment Fragment,
    int SceneId,
    int NpcId,
    string NormalizedNpcKey);
