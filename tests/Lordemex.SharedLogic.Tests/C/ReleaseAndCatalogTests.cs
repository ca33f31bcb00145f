/*
 * Covers content publishing and catalogs. It builds a release package from a content folder, then
 * activates and verifies it, and serves flows from a versioned catalog that can be hot-reloaded,
 * exported and rolled back. It also settles reward documents once per activation and beneficiary
 * and resolves text keys. The release test works in a temporary folder that finally deletes, and
 * the localization test registers inline strings on the shared singleton instance.
 */
using System.Text.Json;
using Lordemex.SharedLogic.ContentProcess;
using Lordemex.SharedLogic.DialogueProcess;
using Xunit;
using static Lordemex.SharedLogic.Tests.C.Kit;

namespace Lordemex.SharedLogic.Tests.C;

public class ReleaseAndCatalogTests
{
    [Fact]
    public void Release_is_built_verified_and_activated_from_a_content_folder()
    {
        var root = Directory.CreateTempSubdirectory("c-release").FullName;
        try
        {
            var content = Path.Combine(root, "content");
            Directory.CreateDirectory(content);
            // An empty content folder is refused with one issue before any file is written.
            Assert.Equal(["内容库为空"], ReleaseBuilder.BuildFromDirectory(content, "rel-1", "首发").Issues);
            File.WriteAllText(Path.Combine(content, "talk.json"), JsonSerializer.Serialize(TalkAndReward()));
            // Saved with a byte-order mark, which the package must keep for its hash to match.
            File.WriteAllText(Path.Combine(content, "coins.json"), RewardDoc().ToJsonString(), new System.Text.UTF8Encoding(true));
            // String tables live under strings/zh-CN beside the content folder, and the build
            // lists them in the manifest.
            Directory.CreateDirectory(Path.Combine(root, "strings", "zh-CN"));
            File.WriteAllText(Path.Combine(root, "strings", "zh-CN", "npc.json"), """{"strings":{"npc.hello":"你好"}}""");

            // A release id that climbs out of the folder with ../ is refused.
            Assert.Contains("releaseId 非法", ReleaseBuilder.BuildFromDirectory(content, "../x", "坏").Issues[0]);
            var built = ReleaseBuilder.BuildFromDirectory(content, "rel-1", "首发");
            Assert.Empty(built.Issues);
            // The manifest records the say capability at version 1.
            Assert.Equal("1", built.Manifest!.Capabilities!["say"]);
            Assert.Contains("npc.json", built.Manifest.Strings!.Keys);
            // Building the same release id a second time is refused.
            Assert.Contains("已存在", ReleaseBuilder.BuildFromDirectory(content, "rel-1", "再发").Issues[0]);

            // Activate returns no issues on success, and the release becomes the active one.
            Assert.Empty(ReleaseBuilder.Activate(content, "rel-1"));
            Assert.Equal("rel-1", ReleaseBuilder.ActiveRelease(content));
            Assert.Single(ReleaseBuilder.List(content));
            // One appended space in a packaged file makes verification report tampering, so verify
            // re-checks the packaged files' hashes.
            File.AppendAllText(Path.Combine(built.PackageDir!, "reward.test.coins.json"), " ");
            Assert.Contains(ReleaseBuilder.VerifyPackage(content, "rel-1"), i => i.Contains("被篡改"));

            // A repeated key in a document is reported along with its JSON pointer path.
            File.WriteAllText(Path.Combine(content, "dup.json"), """{"id":"reward.test.dup","kind":"reward","revision":"r1","revision":"r2","payload":{}}""");
            Assert.Contains(ReleaseBuilder.BuildFromDirectory(content, "rel-2", "重复键").Issues, i => i.Contains("重复键: /revision"));
        }
        finally { Directory.Delete(root, true); }
    }

    [Fact]
    public void Flows_config_domain_freezes_a_catalog_served_as_a_read_only_versioned_store()
    {
        var domain = new ContentFlowsConfigDomain();
        // A new domain starts at version flows-init.
        Assert.Equal("flows-init", domain.CurrentVersion);
        // A draft bundles flows, the documents they reference and the texts, each keyed by id.
        var draft = JsonSerializer.Serialize(new { flows = new[] { TalkAndReward() }, documents = new Dictionary<string, object> { ["reward.test.coins"] = RewardDoc() }, texts = new Dictionary<string, string> { ["npc.hello"] = "你好" } });
        Assert.True(domain.PreviewDiff(draft).IsDraftValid);
        // AsTask().Result waits synchronously for the ValueTask.
        var applied = domain.ApplyHotReloadAsync(draft, "策划甲").AsTask().Result;
        Assert.True(applied.Success, applied.ErrorMessage);
        // A node with an unknown capability fails the whole draft, and Current stays on the
        // version just applied.
        Assert.False(domain.ApplyHotReloadAsync("""{"flows":[{"document":{"id":"flow.bad","kind":"flow","revision":"r1"},"nodes":[{"id":"n","capability_ref":{"id":"nope"}}]}]}""", "策划甲").AsTask().Result.Success);

        var snapshot = domain.Current;
        Assert.True(snapshot.TryGetFlow("flow.test.talk", out var flow));
        // Clearing a returned flow's nodes doesn't change what the next lookup returns, so the
        // snapshot does not hand out its own flow instance.
        flow.Nodes.Clear();
        Assert.True(snapshot.TryGetFlow("flow.test.talk", out var again));
        Assert.Equal(3, again.Nodes.Count);
        // A blank id is not found.
        Assert.False(snapshot.TryGetFlow(" ", out _));
        // The compiled program carries the draft's texts.
        Assert.True(snapshot.TryGetCompiledProgram("flow.test.talk", out var program));
        Assert.Equal("你好", program.Texts!["npc.hello"]);

        // The read-only store reports the applied version and the document's revision, and it
        // refuses removal.
        var store = snapshot.CreateReadOnlyStore();
        Assert.Equal(applied.ActiveVersion, store.CatalogVersion);
        Assert.True(store.TryGet("reward.test.coins", out _, out var revision));
        Assert.Equal("r1", revision);
        Assert.Throws<NotSupportedException>(() => store.Remove("reward.test.coins"));
        // Exporting and re-applying under an explicit version gives the same digest, and that
        // version can't be used twice.
        var exported = domain.ExportSnapshotDraftJson(snapshot, null);
        Assert.True(domain.ApplyHotReloadAsync(exported, "备份", "flows-copy").AsTask().Result.Success);
        Assert.True(domain.TryGetHistorySnapshot("flows-copy", out var copy));
        Assert.Equal(snapshot.Digest, copy!.Digest);
        Assert.Contains("版本号已存在", domain.ApplyHotReloadAsync(exported, "备份", "flows-copy").AsTask().Result.ErrorMessage);
        Assert.True(domain.RollbackAsync("flows-init").AsTask().Result.Success);
        Assert.Equal("flows-empty", FlowCatalogSnapshot.Empty().Version);
        Assert.Equal(3, domain.GetInMemorySnapshotInfos().Count);
    }

    [Fact]
    public void Reward_table_settles_once_per_activation_and_beneficiary()
    {
        var sink = new Sink();
        var receipts = new Dictionary<string, SettlementReceipt>();
        // The reward document is round-tripped through JSON into a ContentDocument.
        var doc = JsonSerializer.Deserialize<ContentDocument>(RewardDoc().ToJsonString())!;
        var intent = new FlowIntent { ActivationId = "run1#2", RunId = "run1", NodeId = "r1" };
        // The receipts dictionary persists across calls. A repeat for the same activation and
        // beneficiary settles nothing new, while self:8 settles separately for the same
        // activation.
        Assert.Equal("settled", RewardAdapter.Settle(intent, doc, "self:7", sink, receipts, DateTimeOffset.UtcNow).Status);
        var repeat = RewardAdapter.Settle(intent, doc, "self:7", sink, receipts, DateTimeOffset.UtcNow);
        Assert.Equal("already_settled", repeat.Status);
        Assert.Single(sink.Granted);
        Assert.Equal("settled", RewardAdapter.Settle(intent, doc, "self:8", sink, receipts, DateTimeOffset.UtcNow).Status);
        // A document holding only an id can't be settled and throws.
        Assert.Throws<InvalidOperationException>(() => RewardAdapter.Settle(intent, new ContentDocument { Id = "reward.x.y" }, "self:7", sink, receipts, DateTimeOffset.UtcNow));
    }

    [Fact]
    public void Text_keys_resolve_from_the_shipped_zh_CN_strings()
    {
        // The shared instance serves the shipped zh-CN strings.
        var text = LocalizationService.Instance;
        Assert.Equal("袁天罡", text.Resolve("npc.1001_21.name"));
        // Unknown keys come back unchanged, and null gives an empty string.
        Assert.Equal("no.such.key", text.Resolve("no.such.key"));
        Assert.Equal("", text.Resolve(null));
        text.RegisterInlineStrings("quest.9001", new Dictionary<string, string> { ["c.test.inline"] = "行内" });
        Assert.Equal("行内", text.Resolve("c.test.inline"));
        // A second owner registering the same inline key throws.
        Assert.ThrowsAny<Exception>(() => text.RegisterInlineStrings("quest.9002", new Dictionary<string, string> { ["c.test.inline"] = "别家" }));
    }
}
