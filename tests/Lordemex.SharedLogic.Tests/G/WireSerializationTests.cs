/*
 * xUnit tests for the network serializer's wire format. A message envelope is decoded first and
 * its payload separately into a typed DTO. Property names map to snake_case in both directions,
 * untyped JSON values become plain CLR values, and unread fields on some entry DTOs survive a
 * round trip. The message type constants are checked for unique wire text.
 */
using System.Text.Json;
using Lordemex.SharedLogic.Network;
using Lordemex.SharedLogic.Network.Dto.Game;
using Lordemex.SharedLogic.Network.Dto.Save;
using Lordemex.SharedLogic.Network.Serialization;
using Xunit;

namespace Lordemex.SharedLogic.Tests.G;

public class WireSerializationTests
{
    [Fact]
    public void Envelope_payload_decodes_to_the_typed_dto_and_encodes_back_in_snake_case()
    {
        // The enemy entry uses a key spelled exactly like its C# property, while the outer payload
        // uses snake_case, so both name forms must bind.
        var json = "{\"type\":\"" + MessageType.StartPartyBattleResponse + "\",\"seq\":7,\"payload\":"
                   + "{\"enemies\":[{\"id\":3,\"name\":\"狼\",\"hp\":120,\"附加阵法\":\"天覆阵\"}],\"formation_side1_level\":2}}";
        var msg = NetworkSerializer.Deserialize<GameMessage>(json)!;
        Assert.Equal(("start_party_battle_response", 7L), (msg.Type, msg.Seq));

        // Decoding takes two steps: the envelope comes first, then DeserializePayload turns its
        // Payload into the DTO for that message type.
        var battle = NetworkSerializer.DeserializePayload<StartPartyBattleResponseDto>(msg.Payload)!;
        Assert.Equal((3, "狼", 120, "天覆阵", 2),
            (battle.Enemies[0].Id, battle.Enemies[0].Name, battle.Enemies[0].Hp, battle.Enemies[0].附加阵法, battle.FormationSide1Level));

        var back = NetworkSerializer.Serialize(new WalletDto { SnapshotVersion = 5 });
        Assert.Contains("\"snapshot_version\":5", back);
        Assert.Null(NetworkSerializer.DeserializePayload<WalletDto>(null));
    }

    [Fact]
    public void Object_members_come_back_as_plain_values_and_malformed_input_throws()
    {
        // 3000000000 exceeds int's maximum of 2147483647, so it must come back as long while 5
        // stays int. Arrays become List<object?> and nested objects become Dictionary<string,
        // object?>.
        var values = NetworkSerializer.Deserialize<Dictionary<string, object>>("{\"a\":5,\"b\":3000000000,\"c\":[1.5,\"x\"],\"d\":{\"e\":true}}")!;
        Assert.IsType<int>(values["a"]);
        Assert.IsType<long>(values["b"]);
        Assert.Equal(new List<object?> { 1.5, "x" }, values["c"]);
        Assert.Equal(true, ((Dictionary<string, object?>)values["d"])["e"]);

        Assert.ThrowsAny<JsonException>(() => NetworkSerializer.Deserialize<GameMessage>("{\"type\":\"x\",\"seq\":"));
    }

    [Fact]
    public void Entry_dtos_whose_fields_the_library_never_reads_keep_the_peers_fields()
    {
        // ModelKey and layers are not snake_case names, yet the serialized manifest must repeat
        // them unchanged.
        var manifest = NetworkSerializer.Deserialize<MapTileManifestDto>(
            "{\"map_id\":9,\"scene_npc_views\":[{\"ModelKey\":\"npc_1\",\"layers\":[1,2]}]}")!;
        var json = NetworkSerializer.Serialize(manifest);
        Assert.Contains("\"ModelKey\":\"npc_1\"", json);
        Assert.Contains("\"layers\":[1,2]", json);

        // Map keys are snake-cased on write, except in maps marked to keep their keys.
        var start = new BattleSessionStartResponseDto { ActorViews = new() { ["HeroA"] = new() } };
        Assert.Contains("\"HeroA\"", NetworkSerializer.Serialize(start));
        Assert.Contains("\"hero_a\"", NetworkSerializer.Serialize(new Dictionary<string, int> { ["HeroA"] = 1 }));
    }

    [Fact]
    public void Merged_message_types_keep_both_parts_and_no_two_constants_share_a_wire_text()
    {
        // Reflection collects every const field's text, and an equal count after Distinct proves
        // that no two constants share a value.
        var values = typeof(MessageType).GetFields()
            .Where(f => f.IsLiteral).Select(f => (string)f.GetRawConstantValue()!).ToList();
        Assert.Contains("furniture_op_response", values);
        Assert.Contains("guild_skill_sync_request", values);
        Assert.Contains(MessageType.AchievementClaimAllRequest, values);
        Assert.Equal(values.Count, values.Distinct().Count());
    }
}
