using System.Collections.Generic;

namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// 配置变更预览/验证结果 DTO
/// 发布前由 Server 执行 ValidateBatch，Admin 预览变更再确认
/// </summary>
public sealed record ConfigDiffPreview(
    string DomainKey,
    string BaseVersion,
    bool IsDraftValid,
    string HumanSummaryZh,
    IReadOnlyList<string> ChangedKnobKeys,
    IReadOnlyList<string>? ValidationErrors = null);
