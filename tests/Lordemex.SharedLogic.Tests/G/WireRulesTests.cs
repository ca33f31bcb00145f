/*
 * Tests rules attached to wire DTOs. The auto-battle config picks an action per owner and stage,
 * and an ownership gate can replace that action. A per-key snapshot version gate rejects stale
 * pushes and replies from an earlier session. Small normalisers map aliases to canonical keys, and
 * a map manifest can be copied with NPC visuals attached.
 */
using Lordemex.SharedLogic.Network.Dto.Game;
using Lordemex.SharedLogic.Network.Dto.Save;
using Lordemex.SharedLogic.Network.Serialization;
using Xunit;

namespace Lordemex.SharedLogic.Tests.G;

public class WireRulesTests
{
    /// <summary>
    /// A single unit in slot 1 owned by 10 has a preset of defend and three stages: stage 0 follows
    /// the constant plan with no actions, stage 1 is skill 101 at target -3, and stage 2 is special
    /// with an empty param.
    /// </summary>
    private const string ConfigJson = "{\"enabled\":true,\"active_snapshot\":{\"units\":["
        + "{\"slot\":1,\"owner_id\":10,\"is_pet\":false,\"actions\":[{\"cmd\":\"defend\"}],"
        + "\"stages\":[{\"actions\":[],\"follow_constant\":true},{\"actions\":[{\"cmd\":\"skill\",\"param\":\"101\",\"target\":-3}]},"
        + "{\"actions\":[{\"cmd\":\"special\",\"param\":\"\"}]}]}]}}";

    [Fact]
    public void Auto_battle_picks_the_stage_action_for_an_owner_and_gates_it_by_ownership()
    {
        var config = NetworkSerializer.Deserialize<AutoBattleConfigDto>(ConfigJson)!;
        Assert.Equal("special", config.GetAutoActionForOwnerStage(10, false, 0)!.Cmd); // stage 0 follows the constant plan
        var skill = config.GetAutoActionForOwnerStage(10, false, 1)!;
        Assert.Equal(("skill", "101"), (skill.Cmd, skill.Param));
        // An owner with no unit in the config falls back to attack.
        Assert.Equal("attack", config.GetAutoActionForOwnerStage(99, false, 0)!.Cmd);
        Assert.Equal("defend", config.GetActivePresetForSlot(1)!.Cmd);

        var gated = AutoBattleConfigDto.ApplyCommandOwnershipGate(skill, id => id != 101, _ => true);
        // When the check rejects skill 101, the action becomes attack with target 0.
        Assert.Equal(("attack", 0), (gated!.Cmd, gated.Target));
        // An action that passes the check is returned as the same instance, not a copy.
        Assert.Same(skill, AutoBattleConfigDto.ApplyCommandOwnershipGate(skill, _ => true, _ => true));
        // With null checks, the special action with an empty param is expected to become attack.
        Assert.Equal("attack", AutoBattleConfigDto.ApplyCommandOwnershipGate(
            config.GetAutoActionForOwnerStage(10, false, 0), null, null)!.Cmd);

        config.Enabled = false;
        // Turning the config off makes the slot lookup return null.
        Assert.Null(config.GetAutoActionForSlot(1));
    }

    [Fact]
    public void Snapshot_gate_drops_stale_pushes_per_key_and_replies_that_crossed_a_relogin()
    {
        var gate = new KeyedSnapshotVersionGate<string>();
        Assert.True(gate.TryAccept("wallet", 1, "s1", 0));
        // The last number is the version per key: 0 and then 5 are accepted, and 4 and a repeated
        // 0 are stale.
        Assert.True(gate.TryAccept("wallet", 1, "s1", 5));
        Assert.False(gate.TryAccept("wallet", 1, "s1", 4));
        Assert.False(gate.TryAccept("wallet", 1, "s1", 0));
        // Each key keeps its own version, so storage at 2 is accepted after wallet reached 5.
        Assert.True(gate.TryAccept("storage", 1, "s1", 2));

        // A reply tagged with session s1 that arrives after the switch to s2 is refused.
        Assert.False(gate.TryAcceptForSession("wallet", 1, "s1", 1, "s2", 9));
        Assert.True(gate.TryAccept("wallet", 1, "s2", 1));
        // In session s2, version 1 is accepted despite wallet's earlier 5, which shows versions
        // start over per session.
        Assert.Equal(1, gate.LastAppliedVersion("wallet"));
    }

    [Fact]
    public void Small_normalisers_map_aliases_and_fall_back_on_unknown_text()
    {
        // Input is trimmed and matched without regard to case; unknown text like "??" falls back
        // to "xuan".
        Assert.Equal(("tian", "地字密令", "xuan"), (SilhouetteHuntSealTiers.Normalize(" 天字血书 "),
            SilhouetteHuntSealTiers.DisplayTitleZh("DI"), SilhouetteHuntSealTiers.Normalize("??")));
        // A null volume normalises to "mortal", and unknown text gets a fallback title.
        Assert.Equal(("demon", "宗门", "mortal", "未归卷"), (YingShenTuVolumes.Normalize("百妖卷"),
            YingShenTuVolumes.TitleZh(" SECT "), YingShenTuVolumes.Normalize(null), YingShenTuVolumes.TitleZh("x")));
        // Tier 3 is expected to give 0.0 instead of continuing the rising steps of 0.30 and 0.45.
        Assert.Equal((0.30, 0.45, 0.0), (JinChanTuning.DamagePctForTier(1), JinChanTuning.DamagePctForTier(2), JinChanTuning.DamagePctForTier(3)));

        var map = new MapTileManifestDto { MapId = 7 };
        var withNpcs = map.WithSceneNpcVisuals(new List<ModelEntityViewDto> { new() }, new List<ModelBindingDto>());
        Assert.Equal((7, 1), (withNpcs.MapId, withNpcs.SceneNpcViews!.Count));
        // An empty bindings list is stored as null.
        Assert.Null(withNpcs.SceneModelBindings);
        // The original manifest is left unchanged, so WithSceneNpcVisuals returns a copy.
        Assert.Null(map.SceneNpcViews);
    }
}
