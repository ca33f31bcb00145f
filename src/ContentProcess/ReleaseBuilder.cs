/*
 * Turns the editable content tree into immutable, hash-recorded release packages in a .releases
 * folder inside the content root, checks them again before use, and moves a one-line ACTIVE
 * pointer file between them. BuildFromDirectory reads the JSON files and rejects bad ids, parse
 * failures and duplicates. It seeds an in-memory store so references between documents resolve,
 * then runs the validators. Only when no issue has been collected does it create the package
 * folder, copy the files and write manifest.json. VerifyPackage rereads that manifest and
 * re-hashes each copy, and Activate writes the pointer only when verification returns no issues.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>
/// 发布模型:内容离开编辑态时被拆成不可变的版本包。
/// 版本包包含全部内容正文、文本库及所需能力版本,逐文件记录哈希。
/// </summary>
public static class ReleaseBuilder
{
    /// <summary>
    /// Releases live inside the content root, but the build skips any path segment that starts with
    /// a dot, so this folder never feeds back into a package.
    /// </summary>
    public static string ReleasesDirOf(string contentRoot)
        => Path.Combine(contentRoot, ".releases");

    public static string ActiveFileOf(string contentRoot)
        => Path.Combine(ReleasesDirOf(contentRoot), "ACTIVE");

    /// <summary>当前激活版本 ID;null 表示拿编辑态草稿（开发模式）。</summary>
    public static string? ActiveRelease(string contentRoot)
    {
        var path = ActiveFileOf(contentRoot);
        if (!File.Exists(path)) return null;
        // The file holds the release id followed by the newline that Activate writes; Trim removes
        // it, and a blank file counts as no active release, the same as a missing one.
        var id = File.ReadAllText(path).Trim();
        return id.Length == 0 ? null : id;
    }

    /// <summary>
    /// Hashes the whole file with SHA-256 and writes it as lowercase hex; manifests store this form
    /// and VerifyPackage compares it ordinally, so the case must match.
    /// </summary>
    static string Sha256Of(string path)
        => Convert.ToHexString(SHA256.HashData(File.ReadAllBytes(path))).ToLowerInvariant();

    public static ReleaseBuildResult BuildFromDirectory(
        string contentRoot, string releaseId, string name)
    {
        var r = new ReleaseBuildResult();

        // The id becomes a folder name under .releases, so only letters, digits, '-', '.' and '_'
        // pass; e.g. "v1.2_rc-3" is accepted, while "a/b" fails on '/'.
        if (string.IsNullOrWhiteSpace(releaseId)
            || releaseId.Any(c => !(char.IsLetterOrDigit(c)
                                    || c is '-' or '.' or '_')))
        {
            r.Issues.Add("releaseId 非法（字母数字.-_）");
            return r;
        }

        // 点开头的目录或文件（如 .releases）都不进版本包
        var files = Directory
            .GetFiles(contentRoot, "*.json", SearchOption.AllDirectories)
            .Where(f => !Path.GetRelativePath(contentRoot, f)
                          .Split(Path.DirectorySeparatorChar)
                          .Any(s => s.StartsWith('.')))
            .OrderBy(f => f, StringComparer.Ordinal)
            .ToList();
        // The files are sorted by ordinal path, so the checks below run in the same order on every
        // platform.
        if (files.Count == 0)
        {
            r.Issues.Add("内容库为空");
            return r;
        }

        // The first file in that order to claim an id keeps it; later files with the same id are
        // reported and left out.
        var contentIds = new HashSet<string>(StringComparer.Ordinal);
        var contents = new List<(string File, string Id, string Kind, string Raw)>();
        foreach (var f in files)
        {
            var raw = File.ReadAllText(f);
            string? id, kind;
            try
            {
                using var doc = JsonDocument.Parse(raw);
                var root = doc.RootElement;
                // id and kind are read from the root, or from a nested "document" object when the
                // root lacks them; a non-string value makes GetString throw, and the catch reports
                // that as a parse failure.
                id = root.TryGetProperty("id", out var i) ? i.GetString()
                   : root.TryGetProperty("document", out var d)
                     && d.TryGetProperty("id", out var di) ? di.GetString() : null;
                kind = root.TryGetProperty("kind", out var k) ? k.GetString()
                   : root.TryGetProperty("document", out var d2)
                     && d2.TryGetProperty("kind", out var dk) ? dk.GetString() : null;
            }
            catch (Exception e)
            {
                r.Issues.Add($"{Path.GetFileName(f)}: JSON 解析失败 {e.Message}");
                continue;
            }
            if (id is null || kind is null)
            {
                r.Issues.Add($"{Path.GetFileName(f)}: 缺 id/kind");
                continue;
            }
            if (!contentIds.Add(id))
            {
                r.Issues.Add($"{id}: 内容 id 重复");
                continue;
            }
            contents.Add((f, id, kind, raw));
        }
        // Structural problems stop the build before validation, because the validators below
        // assume that every file parsed and every id is unique.
        if (r.Issues.Count > 0) return r;

        // 全量校验
        var store = new InMemoryContentStore();
        var requiredCaps = new Dictionary<string, string>(StringComparer.Ordinal);
        // Every document is seeded before any is validated, so a reference resolves no matter
        // which file comes later in the order.
        foreach (var c in contents)
            store.Seed(c.Id, JsonSerializer.Deserialize<JsonObject>(c.Raw));
        foreach (var c in contents)
        {
            foreach (var dup in ContentValidator.DetectDuplicateKeys(c.Raw))
                r.Issues.Add($"{c.Id} {dup}");
            if (c.Kind == "flow")
            {
                var f = JsonSerializer.Deserialize<FlowDefinition>(c.Raw)!;
                // Capability requirements are merged by id across all documents; when two
                // documents name different versions, the one processed last sets the entry.
                foreach (var (_, cap) in ContentValidator.RequiredCapabilities(f))
                    requiredCaps[cap.Id] = cap.Version;
                var fi = ContentValidator.ValidateFlow(f);
                r.Issues.AddRange(fi.Select(i => $"{c.Id} {i}"));
                r.Issues.AddRange(ContentValidator.ValidateFlowReferences(f, contentIds)
                                                 .Select(i => $"{c.Id} {i}"));
                r.Issues.AddRange(RewardValues.ValidateReferences(f, store)
                                                  .Select(i => $"{c.Id} {i}"));
                r.Issues.AddRange(ContentEncounterPools.ValidateReferences(f, store)
                                                          .Select(i => $"{c.Id} {i}"));
                // Spawn references are checked only when the flow itself produced no validation
                // issues.
                if (fi.Count == 0)
                    r.Issues.AddRange(OwnedSpawnDefinitions.ValidateReferences(f, store)!);
                r.Issues.AddRange(ContentValidator.ValidatePublishable(f)
                                   .Select(i => $"{c.Id} {i}"));
            }
            else
            {
                var d = JsonSerializer.Deserialize<ContentDocument>(c.Raw)!;
                // World-definition operations, activity schedules and encounter pools skip the
                // general document check and get only the reference and publishability checks.
                if (WorldDefinitionSchemas.Operation(d) is not null
                    || ActivitySchedules.IsDefinition(d)
                    || ContentEncounterPools.IsPool(d))
                    r.Issues.AddRange(ContentValidator.ValidatePayloadReferences(d, store)
                        .Select(i => $"{c.Id} {i}"));
                else
                {
                    r.Issues.AddRange(ContentValidator.ValidateDocument(d)
                        .Select(i => $"{c.Id} {i}"));
                    r.Issues.AddRange(ContentValidator.ValidatePayloadReferences(d, store)
                        .Select(i => $"{c.Id} {i}"));
                }
                r.Issues.AddRange(ContentValidator.ValidatePublishable(d)
                    .Select(i => $"{c.Id} {i}"));
                foreach (var (_, cap) in ContentValidator.RequiredCapabilities(d))
                    requiredCaps[cap.Id] = cap.Version;
            }
        }
        // Nothing is written to disk until every check passes, so a failed build leaves no partial
        // package.
        if (r.Issues.Count > 0) return r;

        // 落包(正文 + 逐文件哈希)
        var dir = Path.Combine(ReleasesDirOf(contentRoot), releaseId);
        // An existing folder with this id is never overwritten, which keeps published packages
        // immutable.
        if (Directory.Exists(dir))
        {
            r.Issues.Add($"发布包已存在（不可变，拒绝覆盖）: {releaseId}");
            return r;
        }
        Directory.CreateDirectory(dir);

        // Strings starts as an empty map rather than null, because VerifyPackage treats a null map
        // as an old package that must be rebuilt.
        var manifest = new ReleaseManifest
        {
            Id = releaseId,
            Name = name,
            CreatedAt = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ"),
            Strings = new Dictionary<string, string>(),
            Capabilities = requiredCaps
        };
        // The hash comes from the source file and the package gets a byte-for-byte copy of it;
        // VerifyPackage later compares the stored hash against the package copy.
        foreach (var c in contents)
        {
            manifest.Items[c.Id] = Sha256Of(c.File);
            // Package files are named by content id, not by source path, so nested folders flatten
            // into one level; VerifyPackage rebuilds the paths the same way.
            File.Copy(c.File, Path.Combine(dir, c.Id + ".json"));
        }

        // 文本库跟包:逐文件复制并记录哈希
        var stringsDir = Path.GetFullPath(
            Path.Combine(contentRoot, "..", "strings", "zh-CN"));
        // The string library sits beside the content root at ../strings/zh-CN; when that folder is
        // absent, the manifest gets an empty Strings map and verification has no string files to
        // check.
        if (Directory.Exists(stringsDir))
        {
            var stringsPackDir = Path.Combine(dir, ".strings", "zh-CN");
            Directory.CreateDirectory(stringsPackDir);
            foreach (var f in Directory.GetFiles(stringsDir, "*.json"))
            {
                var fileName = Path.GetFileName(f);
                var dst = Path.Combine(stringsPackDir, fileName);
                File.Copy(f, dst);
                // Unlike content items, string hashes are taken from the packaged copy and keyed
                // by the bare file name.
                manifest.Strings[fileName] = Sha256Of(dst);
            }
        }

        File.WriteAllText(Path.Combine(dir, "manifest.json"),
            JsonSerializer.Serialize(manifest,
                new JsonSerializerOptions { WriteIndented = true,
                    Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
        r.Manifest = manifest;
        r.PackageDir = dir;
        return r;
    }

    /// <summary>一键回滚场景:逐文件校验版本包字节完整性。</summary>
    public static List<string> VerifyPackage(string contentRoot, string releaseId)
    {
        var issues = new List<string>();
        var dir = Path.Combine(ReleasesDirOf(contentRoot), releaseId);
        var manifestPath = Path.Combine(dir, "manifest.json");
        if (!File.Exists(manifestPath))
        {
            issues.Add($"发布包不存在: {releaseId}");
            return issues;
        }
        var m = JsonSerializer.Deserialize<ReleaseManifest>(
            File.ReadAllText(manifestPath))!;
        // A manifest without a Strings map stops verification at once, while a missing
        // Capabilities map is reported and the item checks still run.
        if (m.Strings is null)
        {
            issues.Add($"旧发布包未钉死文本库，请重新构建: {releaseId}");
            return issues;
        }
        if (m.Capabilities is null)
            issues.Add($"旧发布包未记录所需能力版本，请重新构建: {releaseId}");
        var packedCapabilities = new Dictionary<string, string>(StringComparer.Ordinal);
        // Each item is checked first for presence and then for its hash. Only an intact file is
        // parsed to recompute its capability requirements, using the flow or document model
        // according to ContentIds.KindOf(id).
        foreach (var (id, hash) in m.Items)
        {
            var path = Path.Combine(dir, id + ".json");
            if (!File.Exists(path)) { issues.Add($"包内缺文件: {id}"); continue; }
            if (!string.Equals(Sha256Of(path), hash, StringComparison.Ordinal))
            { issues.Add($"包内文件被篡改: {id}（哈希不符）"); continue; }
            var raw = File.ReadAllText(path);
            var required = ContentIds.KindOf(id) == "flow"
                ? ContentValidator.RequiredCapabilities(
                    JsonSerializer.Deserialize<FlowDefinition>(raw)!)
                : ContentValidator.RequiredCapabilities(
                    JsonSerializer.Deserialize<ContentDocument>(raw)!);
            foreach (var (_, capability) in required)
            {
                // Requirements are recomputed from the packaged bodies. Two items that need
                // different versions of one capability are reported, and each requirement is also
                // checked against what is deployed.
                if (packedCapabilities.TryGetValue(capability.Id, out var version)
                    && version != capability.Version)
                    issues.Add($"包内所需能力版本不一致: {capability.Id}");
                packedCapabilities[capability.Id] = capability.Version;
                var deploymentIssue = ContentValidator.CapabilityDeploymentIssue(capability);
                if (deploymentIssue is not null) issues.Add(deploymentIssue);
            }
        }
        // The manifest's capability list must match the recomputed one both ways: every required
        // id with the same version, and no extra ids.
        if (m.Capabilities is not null)
        {
            foreach (var (id, version) in packedCapabilities)
                if (!m.Capabilities.TryGetValue(id, out var manifestVersion)
                    || manifestVersion != version)
                    issues.Add($"能力清单与包正文不一致: {id} 正文要求={version}");
            foreach (var id in m.Capabilities.Keys.Except(packedCapabilities.Keys))
                issues.Add($"能力清单包含包正文未引用的能力: {id}");
        }
        foreach (var (name, hash) in m.Strings)
        {
            // A name with directory parts or without a .json extension is reported before it is
            // combined into a path, so only plain file names are looked up.
            if (Path.GetFileName(name) != name
                || !name.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
            { issues.Add($"包内文本文件名非法: {name}"); continue; }
            var path = Path.Combine(dir, ".strings", "zh-CN", name);
            if (!File.Exists(path)) { issues.Add($"包内缺文本文件: {name}"); continue; }
            if (!string.Equals(Sha256Of(path), hash, StringComparison.Ordinal))
            { issues.Add($"包内文本文件被篡改: {name}（哈希不符）"); continue; }
        }
        return issues;
    }

    public static List<string> Activate(string contentRoot, string releaseId)
    {
        // Activation depends entirely on verification; any issue leaves the current pointer
        // untouched.
        var issues = VerifyPackage(contentRoot, releaseId);
        if (issues.Count > 0) return issues;
        Directory.CreateDirectory(ReleasesDirOf(contentRoot));
        // The pointer file is overwritten in place, so only one release id is recorded at a time;
        // ActiveRelease trims the trailing newline.
        File.WriteAllText(ActiveFileOf(contentRoot), releaseId + "\n");
        return issues;            // 成功返回空列表
    }

    /// <summary>构建态:清除激活指针，回到草稿。</summary>
    public static void Deactivate(string contentRoot)
    {
        var path = ActiveFileOf(contentRoot);
        // Removing the pointer makes ActiveRelease return null, which means drafts are used; the
        // packages stay on disk.
        if (File.Exists(path)) File.Delete(path);
    }

    public static List<ReleaseManifest> List(string contentRoot)
    {
        var dir = ReleasesDirOf(contentRoot);
        var result = new List<ReleaseManifest>();
        if (!Directory.Exists(dir)) return result;
        // Searching all subfolders finds each package's manifest.json; a manifest that fails to
        // read or parse is skipped rather than failing the listing.
        foreach (var mf in Directory.GetFiles(dir, "manifest.json", SearchOption.AllDirectories))
        {
            try
            {
                result.Add(JsonSerializer.Deserialize<ReleaseManifest>(
                    File.ReadAllText(mf))!);
            }
            catch { /* 损坏的包不列 */ }
        }
        // CreatedAt is a fixed-width UTC timestamp string, so sorting the text in descending order
        // lists the newest package first.
        return result.OrderByDescending(m => m.CreatedAt).ToList();
    }
}
