using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

// Wire entry types that callers name but whose fields nothing in the library reads: the
// peer's fields are kept as they come (by name, unchanged) and written back on serialization.

/// <summary>
/// Client-ready model view ("model_view", "actor_views", "scene_npc_views").
/// </summary>
public sealed class ModelEntityViewDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// Model reference entry ("model_bindings", "scene_model_bindings").
/// </summary>
public sealed class ModelBindingDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// Reference to one item slot ("slot", "from", "to" of item requests).
/// </summary>
public sealed class ItemSlotRefDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// Bag slot coordinate ("book_slots").
/// </summary>
public sealed class BagSlotCoordDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One item slot picked for a give request ("items").
/// </summary>
public sealed class GiveItemSlotSelectionDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One FaBao or LingBao slot ("fabao_slots", "lingbao_slots").
/// </summary>
public sealed class FaBaoLingBaoSlotDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One reincarnation vault slot ("relic_slots", "memory_slots", "hunyu_slots").
/// </summary>
public sealed class ReincarnationVaultSlotDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// Derived pet stats before or after a change ("base", "preview").
/// </summary>
public sealed class PreviewPetDerivedDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// Derived character stats before or after an attribute allocation ("base", "preview").
/// </summary>
public sealed class PreviewCharacterDerivedDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One pet bless slot view ("slot_views", "saved_slot_views").
/// </summary>
public sealed class PetBlessSlotViewDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// Official asset reference ("asset_ref").
/// </summary>
public sealed class OfficialAssetRefDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One map monster ("spawned", "moved" of MapMonsterSyncDto).
/// </summary>
public sealed class MapMonsterDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One map chest ("spawned" of MapChestSyncDto).
/// </summary>
public sealed class MapChestDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One cultivation entry ("items", "pet_items" of CultivationSyncDto).
/// </summary>
public sealed class CultivationEntryDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// Battle visual bootstrap data ("battle_visuals").
/// </summary>
public sealed class BattleVisualBootstrapDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// Legacy visual slice of a battle ("legacy_visuals").
/// </summary>
public sealed class BattleLegacyVisualSliceDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One layer of a battle actor view ("layers").
/// </summary>
public sealed class BattleActorLayerDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One skill of a battle sandbox reply ("skills").
/// </summary>
public sealed class BattleSandboxSkillEntryDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One status of a battle sandbox reply ("statuses").
/// </summary>
public sealed class BattleSandboxStatusEntryDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One title ("titles").
/// </summary>
public sealed class TitleEntryDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One super flag record ("records").
/// </summary>
public sealed class SuperFlagRecordDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One summon voice line ("scenarios" lists).
/// </summary>
public sealed class SummonVoiceLineDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One mengying option ("mengying_options").
/// </summary>
public sealed class SummonMengyingOptionDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One child jinyi option ("child_jinyi_options").
/// </summary>
public sealed class ChildJinyiOptionDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One skill skin UI asset ("ui_assets").
/// </summary>
public sealed class SkillSkinUiAssetDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One shop item ("items" of a shop reply).
/// </summary>
public sealed class ShopItemDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One scene sound event ("sound_events").
/// </summary>
public sealed class SceneSoundEventDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// Potential fruits part of a cultivation op ("potential_fruits").
/// </summary>
public sealed class PotentialFruitsOpDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// JiYuan part of a cultivation op ("ji_yuan").
/// </summary>
public sealed class JiYuanOpDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One perform effect saturation level ("saturation_levels").
/// </summary>
public sealed class PerformEffectSaturationLevelDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One mount source layer part ("layers").
/// </summary>
public sealed class MountSourceLayerPartDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One market sell slot rule ("slot_rules").
/// </summary>
public sealed class MarketSellSlotRuleDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One market sell pet rule ("pet_rules").
/// </summary>
public sealed class MarketSellPetRuleDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One guild skill ("skills" of the guild skill sync).
/// </summary>
public sealed class GuildSkillEntryDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One fly city ("cities").
/// </summary>
public sealed class FlyCityDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One temporary loot slot of the extraction HUD ("temp_loot_items").
/// </summary>
public sealed class ExtractionTempLootSlotDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One daily bounty reward ("rewards").
/// </summary>
public sealed class DailyBountyRewardDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One cute pet UI asset ("ui_assets").
/// </summary>
public sealed class CutePetUiAssetDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// Cute pet state ("state").
/// </summary>
public sealed class CutePetStateDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One cute pet catalog entry ("entries").
/// </summary>
public sealed class CutePetCatalogEntryDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One coop raid lane stage ("lanes").
/// </summary>
public sealed class CoopRaidLaneStageDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One pet healed by auto heal ("pets").
/// </summary>
public sealed class AutoHealPetDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One item consumed by auto heal ("consumed").
/// </summary>
public sealed class AutoHealConsumedDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One achievement unlock ("preview_unlocks").
/// </summary>
public sealed class AchievementUnlockedPushDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One achievement category ("categories").
/// </summary>
public sealed class AchievementCategoryDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One achievement subcategory ("subcategories").
/// </summary>
public sealed class AchievementSubcategoryDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One achievement milestone ("milestones").
/// </summary>
public sealed class AchievementMilestoneDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One achievement reward preview ("reward_previews").
/// </summary>
public sealed class AchievementRewardPreviewDto
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Fields { get; set; }
}

/// <summary>
/// One auto-battle plan ("active_snapshot", "plans"): the per-unit settings that
/// AutoBattleConfigDto looks up by slot or by owner.
/// </summary>
public sealed class AutoBattlePlanDto
{
    [JsonPropertyName("units")]
    public List<AutoBattleUnitDto> Units { get; set; } = new();
}
