/*
 * Immutable record of one config version snapshot's metadata and file location.
 */
namespace Lordemex.SharedLogic.ConfigRelease;

public sealed record ConfigVersionSnapshotInfo(
    string DomainKey,
    string Version,
    string OperatorName,
    DateTimeOffset CreatedAtUtc,
    string SummaryZh,
    long ByteSize,
    string SnapshotFilePath);
