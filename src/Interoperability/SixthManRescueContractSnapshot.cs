using System;

namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// 探索式"第六人救场合约"角色快照（v4.11.0 新增）。
/// v4.12.0 升版：集体收复（IsPermanentCollection=true）时本字段代表"看板展示快照"，
/// 不再用于结算映射。
/// </summary>
public sealed record SixthManRescueContractSnapshot(
    string ContractInstanceId,
    long AccountId,
    string HeroTemplateId,
    string HeroNameZh,
    double StatScalingRatio = 0.92,
    bool IsPermanentCollection = false,
    int RemainingUsesToday = 1,
    DateTimeOffset? ActivatedAtUtc = null);
