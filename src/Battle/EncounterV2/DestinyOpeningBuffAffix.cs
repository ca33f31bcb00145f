namespace Lordemex.SharedLogic.Battle.EncounterV2;

/// <summary>命定重写 · 首战增幅档词条：用于在首战应用物伤/法伤加成、减伤、速度与暴击率的初始优势。</summary>
public sealed record DestinyOpeningBuffAffix(
    string AffixId,
    string NameZh,
    string DescriptionZh,
    double PhysDamageBonusPct,
    double MagDamageBonusPct,
    double DamageReductionPct,
    int SpeedBonusFlat,
    double CritRateBonusPct
);
