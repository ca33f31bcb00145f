/*
 * Tests the overworld status registry, the status encyclopedia catalog, crash metadata JSON, log
 * retention and session ids. The encyclopedia is static and is reinitialised by each test that
 * reads it, so its contents depend on the last Init call.
 */
using Lordemex.SharedLogic.Diagnostics;
using Lordemex.SharedLogic.Encyclopedia;
using Lordemex.SharedLogic.OverworldStatus;
using Xunit;

namespace Lordemex.SharedLogic.Tests.F;

public class CatalogTests
{
    [Fact]
    public void Overworld_status_registry_finds_every_definition_in_the_assembly()
    {
        Assert.Equal("摄妖香", OverworldStatusRegistry.Get(1001)!.Name);
        Assert.Equal(StatusDurationModel.Timed, OverworldStatusRegistry.Get(1001)!.DurationModel);
        // Lookup finds only the five ids defined in the assembly; any other id returns null.
        Assert.Equal(new[] { 1001, 1002, 1003, 1004, 1005 }, OverworldStatusRegistry.RegisteredIds().OrderBy(i => i));
        Assert.Null(OverworldStatusRegistry.Get(999));
    }

    [Fact]
    public void Status_encyclopedia_loads_the_shipped_file_and_filters()
    {
        StatusEncyclopediaCatalog.Init(File.ReadAllText(Path.Combine(Repo.DataJson, "status.encyclopedia.json")));
        // The id is trimmed before lookup, and Filter matches by development status or by a name
        // substring.
        Assert.Equal("催眠符", StatusEncyclopediaCatalog.Get(" seal.cuimian ")!.Name);
        Assert.Equal(new[] { "催眠符", "定身符" }, StatusEncyclopediaCatalog.Filter("已开发", null).Select(e => e.Name));
        Assert.Equal("定身符", Assert.Single(StatusEncyclopediaCatalog.Filter(null, "定身")).Name);
    }

    [Fact]
    public void Status_encyclopedia_skips_nameless_rows_and_reads_odd_fields_as_defaults()
    {
        StatusEncyclopediaCatalog.Init("""
        { "statuses": [ { "id": "x" }, { "id": "a", "name": "甲", "official_pid": "108", "development_status": "半成品" } ] }
        """);
        var entry = Assert.Single(StatusEncyclopediaCatalog.All());
        // The nameless row is skipped, the string pid reads as 0, and the unknown status becomes
        // "未开发".
        Assert.Equal((0, "未开发", "无"), (entry.OfficialPid, entry.DevelopmentStatus, entry.VisualSource));
    }

    [Fact]
    public void Crash_meta_and_log_retention()
    {
        Assert.Equal("{\"accountId\":7,\"version\":\"1.2\",\"os\":\"\",\"reason\":\"oom\",\"sessionId\":\"s\",\"tailBytes\":10}",
            CrashMetaBuilder.Build(7, "1.2", null!, "oom", "s", 10));
        var now = new DateTime(2026, 1, 10, 12, 0, 0);
        // The file exactly seven days old is kept; only files strictly older than the limit
        // expire.
        var expired = LogRetentionPolicy.ExpiredFiles(new[] { ("old.log", now.AddDays(-8)), ("edge.log", now.AddDays(-7)), ("new.log", now) }, now, 7);
        Assert.Equal(new[] { "old.log" }, expired);
        Assert.Equal(16, SessionId.New().Length);
    }
}
