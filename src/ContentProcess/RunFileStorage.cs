/*
 * File-backed run store that keeps each run snapshot as its own JSON file, in the base directory
 * while the run is active and in an archive subfolder otherwise. The compiled program is split
 * out: Save writes it once per digest into a .programs folder and leaves only the digest reference
 * in the snapshot, and TryLoad reattaches it from an in-memory cache or from that file. Every
 * write goes to a temporary file that is then moved over the target.
 */
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>支持并发运行的进程外每运行独立快照存储；归档与活动目录由状态权威区分。</summary>
public sealed class RunFileStorage : IRunStore
{
    /// <summary>维护程序目录得以不扫出流程快照兄弟文件。</summary>
    private readonly string _directory;
    private readonly string _archive;
    private readonly string _programDirectory;
    /// <summary>按程序摘要缓存载入对象，以避免每事件重解不变编译产物。</summary>
    private readonly Dictionary<string, FlowProgram> _programs = new(StringComparer.Ordinal);

    /// <summary>活动/归档目录由状态权威强制隔离。</summary>
    public RunFileStorage(string directory)
    {
        // All three folders are created up front, so later writes need no existence checks;
        // CreateDirectory does nothing for folders that already exist.
        _directory = directory;
        _archive = Path.Combine(directory, "archive");
        _programDirectory = Path.Combine(directory, ".programs");
        Directory.CreateDirectory(_directory);
        Directory.CreateDirectory(_archive);
        Directory.CreateDirectory(_programDirectory);
    }

    /// <summary>载入置限运行的快照；程序由编译果实通过ProgramRef门控解析。</summary>
    public bool TryLoad(string runId, out RunSnapshot snapshot)
    {
        snapshot = null!;
        // The active folder is checked first, so if a run file exists in both folders the active
        // copy wins.
        var path = PathOf(_directory, runId);
        if (!File.Exists(path)) path = PathOf(_archive, runId);
        if (!File.Exists(path)) return false;
        snapshot = JsonSerializer.Deserialize<RunSnapshot>(File.ReadAllText(path))!;
        // The program is resolved only when the file lacks it and holds a reference. A missing
        // program file makes ReadAllText throw instead of returning false.
        if (snapshot!.Program is null && snapshot.ProgramRef is { } digest)
        {
            if (!_programs.TryGetValue(digest, out var program))
                _programs[digest] = program = JsonSerializer.Deserialize<FlowProgram>(
                    File.ReadAllText(Path.Combine(_programDirectory, digest + ".json")))!;
            snapshot.Program = program;
        }
        return true;
    }

    /// <summary>
    /// Skips RunSnapshot's Program property, so snapshot files carry only ProgramRef and each
    /// program is stored once, under its digest.
    /// </summary>
    private static readonly JsonSerializerOptions SnapshotOptions = new()
    {
        TypeInfoResolver = new DefaultJsonTypeInfoResolver
        {
            Modifiers =
            {
                info =>
                {
                    if (info.Type == typeof(RunSnapshot))
                        info.Properties.Single(property => property.Name == "Program").ShouldSerialize =
                            static (_, _) => false;
                },
            },
        },
    };

    /// <summary>原子替换置限快照；原子性分临时写与重命名，目录覆盖跨运行难。</summary>
    public void Save(RunSnapshot snapshot)
    {
        if (snapshot.Program is { } program)
        {
            var digest = program.Digest;
            var programPath = Path.Combine(_programDirectory, digest + ".json");
            // A program file is written only if none exists for that digest; the cache is updated
            // either way.
            if (!File.Exists(programPath))
                WriteSnapshot(programPath, JsonSerializer.Serialize(program));
            _programs[digest] = program;
            // ProgramRef is set on the caller's snapshot before serializing, so it is persisted
            // with the snapshot.
            snapshot.ProgramRef = digest;
        }
        var active = PathOf(_directory, snapshot.RunId);
        var archived = PathOf(_archive, snapshot.RunId);
        var json = JsonSerializer.Serialize(snapshot, SnapshotOptions);
        // A run that is active or has an open message is written in place. Otherwise, an existing
        // active file is overwritten and then moved to the archive, replacing any archived copy;
        // if there is no active file, the snapshot is written straight to the archive.
        if (RunSnapshot.IsActiveStatus(snapshot.Status) || snapshot.Presentation?.OpenMessage == true)
            WriteSnapshot(active, json);
        else if (File.Exists(active))
        {
            WriteSnapshot(active, json);
            File.Move(active, archived, overwrite: true);
        }
        else WriteSnapshot(archived, json);
    }

    /// <summary>临时文件写后原子重命名；写入崩溃得残缺快照，恢复期高代价。</summary>
    private static void WriteSnapshot(string path, string json)
    {
        // The temporary file sits beside the target. A crash during the write leaves only the .tmp
        // file, and the previous snapshot stays intact.
        var temporary = path + ".tmp";
        File.WriteAllText(temporary, json);
        File.Move(temporary, path, overwrite: true);
    }

    /// <summary>
    /// Ids come from the RunId inside each file, not from file names. A run whose file exists in
    /// both folders is listed twice.
    /// </summary>
    public IReadOnlyCollection<string> ListRuns() => RunSnapshotFiles.ListIds(_directory)
        .Concat(RunSnapshotFiles.ListIds(_archive)).ToArray();

    /// <summary>Runs in the active folder whose status is still active.</summary>
    public IReadOnlyCollection<string> ListActiveRuns() => RunSnapshotFiles.ListActiveIds(_directory);

    /// <summary>运行标识直用于文件名，字母数字及-_以外的字符替换为下划线。</summary>
    private static string PathOf(string directory, string id) =>
        Path.Combine(directory, string.Concat(id.Select(
            value => char.IsLetterOrDigit(value) || value is '-' or '_' ? value : '_')) + ".json");
}

/// <summary>旧快照得以无损迁移的只读索引；运行恢复仍只经RunSnapshot载体。</summary>
public static class RunSnapshotFiles
{
    public static IReadOnlyCollection<string> ListIds(string directory) => ReadIds(directory, false);
    public static IReadOnlyCollection<string> ListActiveIds(string directory) => ReadIds(directory, true);

    /// <summary>活动态判定与HasActive同口径仅吃标识符，归档运行不参列。</summary>
    private static IReadOnlyCollection<string> ReadIds(string directory, bool activeOnly)
    {
        // Every *.json file in the folder is parsed, so a malformed file throws. Objects without
        // RunId are skipped, and in active-only mode a missing Status makes GetProperty throw.
        var ids = new List<string>();
        foreach (var path in Directory.GetFiles(directory, "*.json"))
        {
            using var document = JsonDocument.Parse(File.ReadAllText(path));
            if (document.RootElement.ValueKind == JsonValueKind.Object
                && document.RootElement.TryGetProperty("RunId", out var id)
                && (!activeOnly || RunSnapshot.IsActiveStatus(
                    document.RootElement.GetProperty("Status").GetString())))
                ids.Add(id.GetString()!);
        }
        return ids;
    }
}
