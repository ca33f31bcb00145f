/*
 * xUnit tests for the movie-script and war-script DSL parsers and the official editor catalogs.
 * Movie scripts parse to a time-sorted document whose first event must be SCRIPT_START; unknown
 * commands are kept and warned about. War scripts parse strictly with Parse or leniently with
 * TryParse. Both document kinds round-trip through JSON.
 */
using Lordemex.SharedLogic.MovieScript;
using Xunit;

namespace Lordemex.SharedLogic.Tests.H;

public class MovieScriptTests
{
    [Fact]
    public void Movie_dsl_parses_to_a_sorted_document_that_survives_json()
    {
        // The first line is a comment. A bare 60 must land at 2000 ms while 1500ms is read as
        // milliseconds, and sorting moves the SCRIPT_START written second to 0.
        var text = "# intro\n60 NPC MOVE ID=1 X=10 Y=20\n0 SCRIPT_START SceneID=1501 X=5 Y=6\n1500ms BOGUS_CMD A=1\n";
        var result = MovieScriptDslParser.Parse(text, new MovieScriptParseOptions { ScriptId = "m1" });

        Assert.True(result.Ok, string.Join(";", result.Errors));
        var doc = result.Document!;
        Assert.Equal(new[] { 0, 1500, 2000 }, doc.Events.Select(e => e.AtMs));
        Assert.Equal(1501, doc.InitialSceneId);
        // The unregistered command is kept as an Unknown event and only warned about, so Ok stays
        // true.
        Assert.Equal(MovieScriptCommandKind.Unknown, doc.Events[1].Kind);
        Assert.Contains(result.Warnings, w => w.Contains("存在未登记指令"));

        var back = MovieScriptDocument.FromJson(doc.ToJson())!;
        Assert.Equal("m1", back.ScriptId);
        // Args survive JSON as strings, and blank JSON gives null rather than throwing.
        Assert.Equal("10", back.Events[2].Args["X"]);
        Assert.Null(MovieScriptDocument.FromJson("  "));
    }

    [Fact]
    public void Movie_dsl_rejects_a_bad_timestamp_and_a_first_event_that_is_not_script_start()
    {
        var bad = MovieScriptDslParser.Parse("0 SCRIPT_START\nabc NPC MOVE ID=1");
        Assert.False(bad.Ok);
        Assert.Null(bad.Document);
        Assert.Contains("第 2 行时间戳非法 'abc'", bad.Errors);

        // SCRIPT_START at 20 sorts after the event at 10, so the first-event rule fails with a
        // single error.
        var noStart = MovieScriptDslParser.Parse("10 NPC MOVE ID=1\n20 SCRIPT_START");
        Assert.False(noStart.Ok);
        Assert.StartsWith("首条指令必须为 SCRIPT_START", noStart.Errors.Single());
    }

    [Fact]
    public void V1_pixels_become_tiles_only_when_every_map_height_is_known()
    {
        var text = "0 SCRIPT_START SceneID=1001\n30 HERO MOVE X=200 Y=368";
        // Scene 1001's height of 768 pixels is known, so pixel (200, 368) becomes tile (10, 20).
        // Without heights the coordinates stay pixel values.
        var withHeights = MovieScriptDslParser.Parse(text,
            new MovieScriptParseOptions { MapHeightsPx = new Dictionary<int, int> { [1001] = 768 } }).Document!;
        Assert.Equal("official_v1", withHeights.SourceFormat);
        Assert.Equal("official_tile", withHeights.CoordinateSpace);
        Assert.Equal(("10", "20"), (withHeights.Events[1].Args["X"], withHeights.Events[1].Args["Y"]));

        var without = MovieScriptDslParser.Parse(text);
        Assert.Equal("official_v1_pixel", without.Document!.CoordinateSpace);
        Assert.Equal("368", without.Document.Events[1].Args["Y"]);
    }

    [Fact]
    public void War_script_round_trips_through_dsl_and_json_even_with_a_newline_in_a_value()
    {
        var dsl = "START ID=3\nmagic_attact MagicID=7 VictimInfo=\"11,-10,4096;15,-5,0\"\nCHAT Text=\"a b\" # tail\nEND";
        // magic_attact is accepted as MAGIC, the id 9 names the document, and a quoted value may
        // be followed by a # comment.
        var doc = WarScriptDslParser.Parse(dsl, 9);
        Assert.Equal("War_Script_9", doc.Name);
        Assert.Equal(WarScriptCommandKind.Magic, doc.Commands[1].Kind);
        Assert.Equal("MAGIC", doc.Commands[1].Cmd);
        var victims = WarScriptMagicVictim.ParseVictimInfo(doc.Commands[1].Args["VictimInfo"]);
        Assert.Equal(new WarScriptMagicVictim(15, -5, 0), victims[1]);

        // A newline, quotes and a backslash must be escaped by ToDsl and restored by Parse,
        // keeping the four commands.
        doc.Commands[2].Args["Text"] = "line1\nline2 \"q\" \\";
        var again = WarScriptDslParser.Parse(WarScriptDslParser.ToDsl(doc));
        Assert.Equal(doc.Commands[2].Args["Text"], again.Commands[2].Args["Text"]);
        Assert.Equal(4, again.Commands.Count);

        var fromJson = WarScriptDocument.FromJson(again.ToJson())!;
        Assert.Equal("7", fromJson.Commands[1].Args["MagicID"]);
    }

    [Fact]
    public void War_script_errors_name_the_line_and_keep_parsing_in_lenient_mode()
    {
        // Lenient parsing records three errors, one each for the unknown command, the non-integer
        // AttackID and the unclosed quote, and keeps two commands.
        var ok = WarScriptDslParser.TryParse("START\nBOGUS A=1\nATTACK AttackID=x\nCHAT Text=\"open\nEND", out var result);
        Assert.False(ok);
        Assert.Equal(3, result.Errors.Count);
        Assert.Contains("第 2 行 (line 2): 未知战中剧本指令 'BOGUS'", result.Errors);
        Assert.Contains(result.Errors, e => e.Contains("须为整数"));
        Assert.Contains(result.Errors, e => e.Contains("未闭合的引号"));
        Assert.Equal(2, result.Document.Commands.Count);

        // Parse throws on the first error instead of collecting errors.
        Assert.Throws<WarScriptParseException>(() => WarScriptDslParser.Parse("BOGUS"));
    }

    [Fact]
    public void Official_editor_values_map_and_reject_bad_input()
    {
        Assert.Equal(67, MovieScriptConstants.OfficialFrameToMs(2));
        Assert.Equal((10, 20), MovieScriptConstants.V1PixelToOfficialTile(200, 368, 768));
        Assert.Equal(MovieScriptConstants.ResolveWasDirection8(8, true), MovieScriptConstants.ResolveWasDirection8(99, true));
        // A failed colour lookup still sets rgb to 0, and #G resolves to 0x00ff00.
        Assert.False(MovieScriptConstants.TryResolveOfficialWordColorRgb("nope", out var rgb));
        Assert.Equal(0, rgb);
        Assert.True(MovieScriptConstants.TryResolveOfficialWordColorRgb("#G", out rgb));
        Assert.Equal(0x00ff00, rgb);
        // Surrounding spaces are trimmed before the id lookup, and a negative id is rejected.
        Assert.True(OfficialXuanKaCatalog.TryResolveTargetShapeId(" 13102 ", out var shape));
        Assert.Equal(2147, shape);
        Assert.False(OfficialXuanKaCatalog.TryResolveTargetShapeId("-5", out _));
        Assert.Null(OfficialHeroWeaponTierCatalog.ResolveBaseWeaponForTier("逍遥生", null, 0));
    }

    [Fact]
    public void Particle_catalog_and_emote_fallbacks_resolve_with_defaults()
    {
        Assert.True(OfficialParticleCatalog.TryGet(50001, out var fire));
        Assert.True(fire.IsFollow);
        Assert.Equal("haze", OfficialParticleCatalog.GetOrDefault(-1).Stem);
        Assert.Equal(MovieParticleKind.Darken, OfficialParticleCatalog.ShaderParticles[60004].Kind);
        Assert.Equal(10046, OfficialParticleCatalog.ResolveSamillerBaseParType(10050));
        var keys = OfficialParticleCatalog.OfficialTcpParticleKeys;
        // The TCP key list has 111 entries in a fixed order, with rain_1 first.
        Assert.Equal(111, keys.Count);
        Assert.Equal(@"particles\tcp\rain_1.tcp", keys[0]);
        Assert.Contains(@"particles\tcp\fire2.tcp", keys);

        Assert.Equal("die", MovieEmoteFallbackRegistry.Get(MovieEmoteType.Faint).AnimStem);
        Assert.Equal(MovieEmoteType.Stand, MovieEmoteFallbackRegistry.GetByRawType(99).Emote);
    }
}
