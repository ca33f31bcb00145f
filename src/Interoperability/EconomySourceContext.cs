/*
 * Records where an economy transaction came from, for cross-project audit. A domain and a source
 * id are required, and stage, run and config version are optional.
 */
using System;

namespace Lordemex.SharedLogic.Interoperability;

/// <summary>
/// 经济交易来源上下文（跨工程关联审计与分账追踪）。
/// </summary>
public sealed record EconomySourceContext
{
    public string SystemDomain { get; init; }

    public string SourceId { get; init; }

    public string? StageId { get; init; }

    public ulong? RunId { get; init; }

    public string? ConfigVersion { get; init; }

    /// <summary>
    /// A null or whitespace domain or source throws ArgumentException. Otherwise both are trimmed,
    /// so "  shop " becomes "shop", while the optional strings are stored untrimmed.
    /// </summary>
    public EconomySourceContext(string SystemDomain, string SourceId, string? StageId = null, ulong? RunId = null, string? ConfigVersion = null)
    {
        if (string.IsNullOrWhiteSpace(SystemDomain))
        {
            throw new ArgumentException("经济交易来源领域(SystemDomain)不能为空或纯空白。", nameof(SystemDomain));
        }

        if (string.IsNullOrWhiteSpace(SourceId))
        {
            throw new ArgumentException("经济交易来源标识(SourceId)不能为空或纯空白。", nameof(SourceId));
        }

        this.SystemDomain = SystemDomain.Trim();
        this.SourceId = SourceId.Trim();
        this.StageId = StageId;
        this.RunId = RunId;
        this.ConfigVersion = ConfigVersion;
    }
}
