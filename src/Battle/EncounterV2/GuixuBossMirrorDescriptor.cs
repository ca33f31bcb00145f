namespace Lordemex.SharedLogic.Battle.EncounterV2;

/// <summary>鬼墟当次使用的“镜像 BOSS”投影描述：包含 ID/名号，便于集成层将 UI 展示与 EncounterTemplate 对接。</summary>
public sealed record GuixuBossMirrorDescriptor(
    int MirrorIndex,
    string ArchetypeId,
    string TitleZh,
    string EncounterId,
    string DefaultAffixId
);
