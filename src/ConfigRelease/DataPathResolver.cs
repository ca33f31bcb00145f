/*
 * Locates the JSON data root and resolves data files and snapshot paths beneath it, and stores
 * versioned configuration snapshots. Root resolution checks, in order, an explicit custom root, a
 * process-wide test override, the MXY_CONFIG_ROOT environment variable, a walk up from the app
 * base and working directories, and finally fallback data/json folders. Every relative path goes
 * through normalization plus a containment check, so the result stays inside the chosen root.
 * Snapshots are written as a content file plus a .meta.json file, and are also cached in process
 * memory. Listing merges the cache with the files on disk.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Lordemex.SharedLogic.ConfigRelease;

public static class DataPathResolver
{
    /// <summary>
    /// Guards reads and writes of _testRootOverride, the only mutable field that is not already a
    /// concurrent collection.
    /// </summary>
    private static readonly object Gate = new();

    /// <summary>
    /// Snapshot cache. The outer key is a snapshot directory's full path with trailing separators
    /// removed, and the inner key is the trimmed version. Both keys are case-insensitive. Each
    /// entry keeps the metadata and the exact content string passed to SaveSnapshot, and loads use
    /// it when the content file is missing.
    /// </summary>
    private static readonly ConcurrentDictionary<string, ConcurrentDictionary<string, (ConfigVersionSnapshotInfo Info, string JsonContent)>>
        MemorySnapshots = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// When set, it is stored as a full path and wins over every search except an explicit
    /// customRoot. The existing-path lookups then check only this root.
    /// </summary>
    private static string? _testRootOverride;

    /// <summary>
    /// A null or whitespace argument clears the override. Any other value is stored as a full path,
    /// so a relative path is fixed against the working directory at call time.
    /// </summary>
    public static void SetTestRootOverride(string customRoot)
    {
        lock (Gate)
        {
            _testRootOverride = string.IsNullOrWhiteSpace(customRoot) ? null : Path.GetFullPath(customRoot);
        }
    }

    /// <summary>
    /// This is a lazy iterator, so callers that stop at the first match skip the remaining
    /// directory probes. The seen set drops paths that more than one probe reaches. For example,
    /// when base and working directories share an ancestor, that ancestor's server/data/json is
    /// yielded only once.
    /// </summary>
    private static IEnumerable<string> EnumerateCandidateDataJsonRoots(string? baseDirOverride, string? cwdOverride)
    {
        var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        var envRoot = Environment.GetEnvironmentVariable("MXY_CONFIG_ROOT");
        if (!string.IsNullOrWhiteSpace(envRoot) && Directory.Exists(envRoot))
        {
            var full = Path.GetFullPath(envRoot);
            if (seen.Add(full)) yield return full;
        }

        var baseDir = string.IsNullOrWhiteSpace(baseDirOverride)
            ? AppContext.BaseDirectory
            : baseDirOverride;
        var cwd = string.IsNullOrWhiteSpace(cwdOverride)
            ? Directory.GetCurrentDirectory()
            : cwdOverride;

        foreach (var startDir in new[] { baseDir, cwd })
        {
            if (string.IsNullOrWhiteSpace(startDir)) continue;
            var current = new DirectoryInfo(startDir);
            // Checks at most 12 levels: the start directory and up to 11 ancestors. It stops
            // earlier at the filesystem root, where Parent is null.
            for (var depth = 0; depth < 12 && current is not null; current = current.Parent)
            {
                var repoServerJson = Path.Combine(current.FullName, "server", "data", "json");
                if (Directory.Exists(repoServerJson))
                {
                    var full = Path.GetFullPath(repoServerJson);
                    if (seen.Add(full)) yield return full;
                }

                // A bare data/json only counts when a Lordemex.Server or Lordemex.GM folder sits
                // beside it. A data/json folder without either marker is not a match here.
                var directJson = Path.Combine(current.FullName, "data", "json");
                var hasRepoMarker =
                    Directory.Exists(Path.Combine(current.FullName, "Lordemex.Server")) ||
                    Directory.Exists(Path.Combine(current.FullName, "Lordemex.GM"));
                if (hasRepoMarker && Directory.Exists(directJson))
                {
                    var full = Path.GetFullPath(directJson);
                    if (seen.Add(full)) yield return full;
                }

                depth++;
            }
        }

        // After the upward walks, the plain base/data/json and cwd/data/json folders are accepted
        // even without repo markers.
        if (!string.IsNullOrWhiteSpace(baseDir))
        {
            var binProbe = Path.Combine(baseDir, "data", "json");
            if (Directory.Exists(binProbe))
            {
                var full = Path.GetFullPath(binProbe);
                if (seen.Add(full)) yield return full;
            }
        }

        if (!string.IsNullOrWhiteSpace(cwd))
        {
            var cwdProbe = Path.Combine(cwd, "data", "json");
            if (Directory.Exists(cwdProbe))
            {
                var full = Path.GetFullPath(cwdProbe);
                if (seen.Add(full)) yield return full;
            }
        }
    }

    /// <summary>
    /// Always returns a path, and a custom root is returned without any existence check. The order
    /// matches the candidate enumeration, but this method returns the first hit instead of yielding
    /// all of them. It also ignores directory overrides and always uses the real base and working
    /// directories.
    /// </summary>
    public static string ResolveDataJsonRoot(string? customRoot = null)
    {
        if (!string.IsNullOrWhiteSpace(customRoot))
        {
            return Path.GetFullPath(customRoot);
        }

        lock (Gate)
        {
            if (!string.IsNullOrWhiteSpace(_testRootOverride))
            {
                return _testRootOverride!;
            }
        }

        var envRoot = Environment.GetEnvironmentVariable("MXY_CONFIG_ROOT");
        if (!string.IsNullOrWhiteSpace(envRoot) && Directory.Exists(envRoot))
        {
            return Path.GetFullPath(envRoot);
        }

        foreach (var startDir in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
        {
            if (string.IsNullOrWhiteSpace(startDir)) continue;
            var current = new DirectoryInfo(startDir);
            // Unlike the enumerator, depth is advanced in the loop header. If the data folder sits
            // four levels above the start directory, it is found on the fifth pass (depth 4).
            for (var depth = 0; depth < 12 && current is not null; current = current.Parent, depth++)
            {
                var repoServerJson = Path.Combine(current.FullName, "server", "data", "json");
                if (Directory.Exists(repoServerJson))
                {
                    return Path.GetFullPath(repoServerJson);
                }

                var directJson = Path.Combine(current.FullName, "data", "json");
                var hasRepoMarker =
                    Directory.Exists(Path.Combine(current.FullName, "Lordemex.Server")) ||
                    Directory.Exists(Path.Combine(current.FullName, "Lordemex.GM"));
                if (hasRepoMarker && Directory.Exists(directJson))
                {
                    return Path.GetFullPath(directJson);
                }
            }
        }

        // If no search matched, cwd/data/json is used when it exists. Otherwise the result is
        // base/data/json, which is returned even if it does not exist.
        var cwdDataJson = Path.GetFullPath(Path.Combine(Directory.GetCurrentDirectory(), "data", "json"));
        if (Directory.Exists(cwdDataJson)) return cwdDataJson;
        return Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "data", "json"));
    }

    /// <summary>
    /// Builds the target path without checking that it exists. This lets callers get a path for a
    /// file they are about to create.
    /// </summary>
    public static string ResolveServerDataPath(string relativePath, string? customRoot = null)
    {
        if (string.IsNullOrWhiteSpace(relativePath))
        {
            throw new ArgumentException("数据文件相对路径(relativePath)不能为空。", nameof(relativePath));
        }

        var root = ResolveDataJsonRoot(customRoot);
        return CombineAndValidateUnderRoot(root, relativePath);
    }

    /// <summary>
    /// If no candidate root holds the file, this returns the path under the resolved root. The
    /// result is therefore non-null unless an exception is thrown, despite the nullable return
    /// type.
    /// </summary>
    public static string? ResolveExistingDataFile(string relativePath, string? customRoot = null)
    {
        var resolved = ResolveExistingDataPathCore(relativePath, customRoot, null, null, File.Exists);
        return resolved ?? ResolveServerDataPath(relativePath, customRoot);
    }

    /// <summary>
    /// Unlike the file variant, this returns null when no root holds the directory.
    /// </summary>
    public static string? ResolveExistingDataDirectory(string relativeDir, string? customRoot = null)
    {
        return ResolveExistingDataPathCore(relativeDir, customRoot, null, null, Directory.Exists);
    }

    /// <summary>
    /// These overloads take base and working directory overrides for the candidate search. The
    /// fallback here still calls ResolveServerDataPath, which searches the real directories.
    /// </summary>
    internal static string? ResolveExistingDataFile(string relativePath, string? customRoot, string? baseDirOverride, string? cwdOverride)
    {
        var resolved = ResolveExistingDataPathCore(relativePath, customRoot, baseDirOverride, cwdOverride, File.Exists);
        return resolved ?? ResolveServerDataPath(relativePath, customRoot);
    }

    internal static string? ResolveExistingDataDirectory(string relativeDir, string? customRoot, string? baseDirOverride, string? cwdOverride)
    {
        return ResolveExistingDataPathCore(relativeDir, customRoot, baseDirOverride, cwdOverride, Directory.Exists);
    }

    /// <summary>
    /// The exists delegate lets the same search serve both files and directories. A custom root or
    /// a test override restricts the lookup to that single root, and the result is null if the path
    /// is absent there. Otherwise, candidate roots are tried in enumeration order and the first
    /// match is returned.
    /// </summary>
    private static string? ResolveExistingDataPathCore(
        string relativePath,
        string? customRoot,
        string? baseDirOverride,
        string? cwdOverride,
        Func<string, bool> exists)
    {
        if (string.IsNullOrWhiteSpace(relativePath))
        {
            throw new ArgumentException("数据文件相对路径(relativePath)不能为空。", nameof(relativePath));
        }

        if (!string.IsNullOrWhiteSpace(customRoot))
        {
            var candidate = CombineAndValidateUnderRoot(Path.GetFullPath(customRoot!), relativePath);
            return exists(candidate) ? candidate : null;
        }

        string? testOverride;
        lock (Gate)
        {
            testOverride = _testRootOverride;
        }
        if (!string.IsNullOrWhiteSpace(testOverride))
        {
            var candidate = CombineAndValidateUnderRoot(testOverride!, relativePath);
            return exists(candidate) ? candidate : null;
        }

        foreach (var candidateRoot in EnumerateCandidateDataJsonRoots(baseDirOverride, cwdOverride))
        {
            // A relative path that escapes the root throws on the first candidate, so later roots
            // are never tried.
            var candidate = CombineAndValidateUnderRoot(candidateRoot, relativePath);
            if (exists(candidate)) return candidate;
        }

        return null;
    }

    /// <summary>
    /// Rejects any result outside the root. For example, with root /a/data/json, the path
    /// "../x.json" resolves to /a/data/x.json, which lacks the /a/data/json/ prefix and throws. A
    /// path that normalizes to empty, such as "data/json/", resolves to the root itself and is
    /// accepted by the equality branch.
    /// </summary>
    private static string CombineAndValidateUnderRoot(string root, string relativePath)
    {
        var normalized = NormalizeRelativeDataPath(relativePath);
        var combined = Path.GetFullPath(Path.Combine(root, normalized));
        // The separator is appended so that a sibling like /a/data/json2 does not pass as being
        // inside /a/data/json.
        System.ReadOnlySpan<char> rootSpan = root.TrimEnd(
            Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        var separator = Path.DirectorySeparatorChar;
        var rootWithSep = string.Concat(rootSpan, new System.ReadOnlySpan<char>(in separator));

        if (!combined.StartsWith(rootWithSep, StringComparison.OrdinalIgnoreCase) &&
            !string.Equals(combined, root, StringComparison.OrdinalIgnoreCase))
        {
            throw new InvalidOperationException("检测到非法目录穿越访问：" + relativePath);
        }

        return combined;
    }

    /// <summary>
    /// Creates the directory as a side effect, including when the caller only loads or lists
    /// snapshots. The domain key is trimmed before use in the path.
    /// </summary>
    public static string GetSnapshotDirectory(string domainKey, string? customRoot = null)
    {
        ValidateSafeIdentifier(domainKey, nameof(domainKey));

        var root = ResolveDataJsonRoot(customRoot);
        var dir = Path.GetFullPath(Path.Combine(root, ".versions", domainKey.Trim()));
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static ConfigVersionSnapshotInfo SaveSnapshot(
        string domainKey,
        string version,
        string jsonContent,
        string operatorName = "system",
        string? summaryZh = null,
        string? customRoot = null)
    {
        ValidateSafeIdentifier(domainKey, nameof(domainKey));
        ValidateSafeIdentifier(version, nameof(version));
        ArgumentNullException.ThrowIfNull(jsonContent);

        // A snapshot is a content file plus a .meta.json file in the same folder, and saving a
        // version again overwrites both.
        var dir = GetSnapshotDirectory(domainKey, customRoot);

        var jsonPath = Path.Combine(dir, version + ".json");
        var metaPath = Path.Combine(dir, version + ".meta.json");

        // The size in the metadata is the UTF-8 byte count of what is written, not the string
        // length.
        var bytes = System.Text.Encoding.UTF8.GetBytes(jsonContent);
        File.WriteAllBytes(jsonPath, bytes);

        var info = new ConfigVersionSnapshotInfo(
            domainKey.Trim(),
            version.Trim(),
            string.IsNullOrWhiteSpace(operatorName) ? "system" : operatorName.Trim(),
            DateTimeOffset.UtcNow,
            string.IsNullOrWhiteSpace(summaryZh) ? "配置快照" : summaryZh.Trim(),
            bytes.LongLength,
            jsonPath);

        var metaJson = System.Text.Json.JsonSerializer.Serialize(info,
            new System.Text.Json.JsonSerializerOptions { WriteIndented = true });
        File.WriteAllText(metaPath, metaJson, System.Text.Encoding.UTF8);

        var bucketKey = BuildSnapshotBucketKey(dir);
        var versions = MemorySnapshots.GetOrAdd(bucketKey, _ => new ConcurrentDictionary<string, (ConfigVersionSnapshotInfo, string)>(StringComparer.OrdinalIgnoreCase));
        // The cache is updated after both file writes, and a later save of the same trimmed
        // version replaces the earlier entry.
        versions[version.Trim()] = (info, jsonContent);

        return info;
    }

    public static bool TryLoadSnapshot(string domainKey, string version, out string jsonContent, string? customRoot = null)
    {
        jsonContent = string.Empty;

        // Blank arguments return false instead of throwing. Non-blank arguments with path
        // characters still throw in the validation below.
        if (string.IsNullOrWhiteSpace(domainKey) || string.IsNullOrWhiteSpace(version))
        {
            return false;
        }

        ValidateSafeIdentifier(domainKey, nameof(domainKey));
        ValidateSafeIdentifier(version, nameof(version));

        var dir = GetSnapshotDirectory(domainKey, customRoot);
        var filePath = Path.Combine(dir, version.Trim() + ".json");
        // Disk takes precedence. The cache is consulted only when the content file is missing, for
        // example after it was deleted while this process kept running.
        if (File.Exists(filePath))
        {
            jsonContent = File.ReadAllText(filePath, System.Text.Encoding.UTF8);
            return true;
        }

        var bucketKey = BuildSnapshotBucketKey(dir);
        if (MemorySnapshots.TryGetValue(bucketKey, out var versions) &&
            versions.TryGetValue(version.Trim(), out var entry))
        {
            jsonContent = entry.JsonContent;
            return true;
        }

        return false;
    }

    public static IReadOnlyList<ConfigVersionSnapshotInfo> ListSnapshots(string domainKey, string? customRoot = null)
    {
        ValidateSafeIdentifier(domainKey, nameof(domainKey));

        // Cached entries go in first, and disk entries with the same version then replace them.
        // This makes the disk metadata win while cache-only versions stay in the list.
        var merged = new Dictionary<string, ConfigVersionSnapshotInfo>(StringComparer.OrdinalIgnoreCase);

        var dir = GetSnapshotDirectory(domainKey, customRoot);
        var bucketKey = BuildSnapshotBucketKey(dir);
        if (MemorySnapshots.TryGetValue(bucketKey, out var versions))
        {
            foreach (var kv in versions)
            {
                merged[kv.Key] = kv.Value.Info;
            }
        }

        if (Directory.Exists(dir))
        {
            foreach (var jsonPath in Directory.GetFiles(dir, "*.json"))
            {
                // Metadata files are skipped here because they are read only as companions of a
                // content file. For v1.json, the file name gives version "v1", and its metadata is
                // looked for in v1.meta.json.
                if (jsonPath.EndsWith(".meta.json", StringComparison.OrdinalIgnoreCase)) continue;

                var version = Path.GetFileNameWithoutExtension(jsonPath);
                if (string.IsNullOrWhiteSpace(version)) continue;

                var metaPath = Path.Combine(dir, version + ".meta.json");
                if (File.Exists(metaPath))
                {
                    try
                    {
                        var json = File.ReadAllText(metaPath, System.Text.Encoding.UTF8);
                        var info = System.Text.Json.JsonSerializer.Deserialize<ConfigVersionSnapshotInfo>(json);
                        if (info is not null)
                        {
                            merged[version] = info;
                            continue;
                        }
                    }
                    catch
                    {
                        // fall through to JSON mtime fallback
                    }
                }

                var fi = new FileInfo(jsonPath);
                merged[version] = new ConfigVersionSnapshotInfo(
                    domainKey.Trim(),
                    version,
                    "system",
                    new DateTimeOffset(fi.LastWriteTimeUtc, TimeSpan.Zero),
                    "磁盘历史快照",
                    fi.Length,
                    jsonPath);
            }
        }

        // Newest first. Entries with equal timestamps are ordered by version descending, ignoring
        // case.
        return merged.Values
            .OrderByDescending(x => x.CreatedAtUtc)
            .ThenByDescending(x => x.Version, StringComparer.OrdinalIgnoreCase)
            .ToArray();
    }

    /// <summary>
    /// Trailing separators are trimmed so that "dir" and "dir/" map to the same cache bucket.
    /// </summary>
    private static string BuildSnapshotBucketKey(string snapshotDir)
    {
        return Path.GetFullPath(snapshotDir).TrimEnd(
            Path.DirectorySeparatorChar,
            Path.AltDirectorySeparatorChar);
    }

    /// <summary>
    /// Backslashes become forward slashes and leading slashes are removed. Then one leading
    /// server/data/json/ or data/json/ prefix is stripped, so repo-relative paths work too. For
    /// example, "\server\data\json\items\a.json" becomes "items/a.json" and then uses the platform
    /// separator.
    /// </summary>
    private static string NormalizeRelativeDataPath(string relativePath)
    {
        var normalized = relativePath
            .Trim()
            .Replace('\\', '/')
            .TrimStart('/');

        if (normalized.StartsWith("server/data/json/", StringComparison.OrdinalIgnoreCase))
        {
            normalized = normalized["server/data/json/".Length..];
        }
        else if (normalized.StartsWith("data/json/", StringComparison.OrdinalIgnoreCase))
        {
            normalized = normalized["data/json/".Length..];
        }

        return normalized.Replace('/', Path.DirectorySeparatorChar);
    }

    /// <summary>
    /// The checks run on the trimmed value, which matches the trimmed form used to build snapshot
    /// paths. Any ".." sequence, separator, drive colon, wildcard, quote, angle bracket or pipe is
    /// rejected.
    /// </summary>
    private static void ValidateSafeIdentifier(string value, string paramName)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            throw new ArgumentException("标识符(" + paramName + ")不能为空。", paramName);
        }

        var trimmed = value.Trim();
        if (trimmed.Contains("..", StringComparison.Ordinal) || trimmed.IndexOfAny(new[] { '/', '\\', ':', '*', '?', '"', '<', '>', '|' }) >= 0)
        {
            throw new ArgumentException("标识符(" + paramName + ")包含非法路径字符：" + value, paramName);
        }
    }
}
