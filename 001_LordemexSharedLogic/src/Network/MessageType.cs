/*
 * Gives each WebSocket message kind a lowercase snake_case string, and client and server identify
 * a message by comparing against these values. Most features come as a Request/Response pair;
 * types named Push, Sync, Event, Notify, Prompt or State often stand alone. Several values differ
 * from what the constant name suggests (_req/_resp suffixes, joined or split words, a missing
 * suffix), so reference the constant instead of rebuilding the string from its name. These are
 * const fields, so each referencing assembly compiles the string in, and changing a value means
 * rebuilding every project that uses it. Two names given the same value could not be told apart,
 * so keep values distinct.
 */
namespace Lordemex.SharedLogic.Network;

/// <summary>WebSocket 消息类型。</summary>
public static class MessageType
{
    /// <summary>
    /// One of four bare one-word values here, along with kicked, ping and pong; it belongs to no
    /// Request/Response pair.
    /// </summary>
    public const string Error = "error";

    /// <summary>
    /// Each *Request value here differs from its *Response value only in the last word, for example
    /// echo_request and echo_response.
    /// </summary>
    public const string EchoRequest = "echo_request";
    public const string EchoResponse = "echo_response";
    /// <summary>
    /// The usual value is the constant name in snake_case, so LoginRequest becomes login_request;
    /// exceptions are noted where they occur.
    /// </summary>
    public const string LoginRequest = "login_request";
    public const string LoginResponse = "login_response";
    public const string RegisterRequest = "register_request";
    public const string RegisterResponse = "register_response";
    public const string ChangePasswordRequest = "change_password_request";
    public const string ChangePasswordResponse = "change_password_response";
    public const string BindActivationRequest = "bind_activation_request";
    public const string BindActivationResponse = "bind_activation_response";
    /// <summary>
    /// Reconnect has its own pair with values distinct from login_request, so the message type
    /// alone tells a resumed session from a fresh login.
    /// </summary>
    public const string ReconnectRequest = "reconnect_request";
    public const string ReconnectResponse = "reconnect_response";
    /// <summary>
    /// kicked and server_maintenance have no Request or Response counterpart in this class.
    /// </summary>
    public const string Kicked = "kicked";
    public const string ServerMaintenance = "server_maintenance";
    /// <summary>服务端下推：请客户端上传日志。</summary>
    public const string RequestClientLogUpload = "request_client_log_upload";
    /// <summary>
    /// ping and pong lack the _request/_response suffixes, so code that pairs messages by stripping
    /// those suffixes will not pair these two.
    /// </summary>
    public const string Ping = "ping";
    public const string Pong = "pong";
    /// <summary>
    /// Shares its name with WsCloseCodes.ClientOutdated. That one is the int close code 4426 and
    /// this one is a message type string, so the two are different types and not interchangeable.
    /// </summary>
    public const string ClientOutdated = "client_outdated";

    public const string GainExpRequest = "gain_exp_request";
    public const string GainExpResponse = "gain_exp_response";
    /// <summary>
    /// The value writes level_up with an underscore, but the pet level-up value further down writes
    /// levelup as one word.
    /// </summary>
    public const string LevelUpRequest = "level_up_request";
    public const string LevelUpResponse = "level_up_response";
    public const string AddAttrPointRequest = "add_attr_point_request";
    public const string AddAttrPointResponse = "add_attr_point_response";
    /// <summary>
    /// rename_request names no target. The pet, mount and cutepet renames each place their target
    /// differently (pet_rename, rename_mount, rename_cutepet), so no single pattern covers all
    /// four.
    /// </summary>
    public const string RenameRequest = "rename_request";
    public const string RenameResponse = "rename_response";
    /// <summary>
    /// equip_test_item_* is a separate pair from equip_item_* further down. Both start with equip_,
    /// so a prefix test catches both; compare whole values.
    /// </summary>
    public const string EquipTestItemRequest = "equip_test_item_request";
    public const string EquipTestItemResponse = "equip_test_item_response";
    public const string SwitchLeaderRequest = "switch_leader_request";
    public const string SwitchLeaderResponse = "switch_leader_response";
    /// <summary>
    /// Grant pairs recur across groups (character, popularity, equipment, pet, raw item, resource,
    /// proficiency, mount), and each has its own distinct value.
    /// </summary>
    public const string GrantCharacterRequest = "grant_character_request";
    public const string GrantCharacterResponse = "grant_character_response";
    public const string SwapPartyMembersRequest = "swap_party_members_request";
    public const string SwapPartyMembersResponse = "swap_party_members_response";
    /// <summary>
    /// Stands alone with no request pair in the party group.
    /// </summary>
    public const string PartyRosterSync = "party_roster_sync";
    /// <summary>
    /// get_ starts the value only here and in the skill skin catalog, mount list and cutepet
    /// catalog pairs; other lookups use query, list, sync or catalog wording.
    /// </summary>
    public const string GetCharacterFullRequest = "get_character_full_request";
    public const string GetCharacterFullResponse = "get_character_full_response";
    public const string SaveOfficialWardrobeRequest = "save_official_wardrobe_request";
    public const string SaveOfficialWardrobeResponse = "save_official_wardrobe_response";
    public const string AppearanceDescriptorRequest = "appearance_descriptor_request";
    public const string AppearanceDescriptorResponse = "appearance_descriptor_response";
    /// <summary>
    /// start_party_battle_* and the battle_session_* family below are separate pairs with distinct
    /// values; one type does not answer the other.
    /// </summary>
    public const string StartPartyBattleRequest = "start_party_battle_request";
    public const string StartPartyBattleResponse = "start_party_battle_response";
    public const string BattleSessionStartRequest = "battle_session_start_request";
    public const string BattleSessionStartResponse = "battle_session_start_response";
    /// <summary>玩家出手 → 服务端推进一回合.</summary>
    public const string BattleSessionActionRequest = "battle_session_action_request";
    public const string BattleSessionActionResponse = "battle_session_action_response";
    /// <summary>
    /// Exit completes the battle_session family, whose values follow
    /// battle_session_&lt;step&gt;_request with start, action and exit steps.
    /// </summary>
    public const string BattleSessionExitRequest = "battle_session_exit_request";
    public const string BattleSessionExitResponse = "battle_session_exit_response";

    /// <summary>
    /// Move reports are a request/response pair, while map_monster_sync is a standalone type.
    /// </summary>
    public const string MapMoveReportRequest = "map_move_report_request";
    public const string MapMoveReportResponse = "map_move_report_response";
    public const string MapMonsterSync = "map_monster_sync";
    public const string MingleiEncounterRequest = "minglei_encounter_request";
    public const string MingleiEncounterResponse = "minglei_encounter_response";
    public const string RefreshMingleiRequest = "refresh_minglei_request";
    public const string RefreshMingleiResponse = "refresh_minglei_response";

    /// <summary>
    /// A standalone sync with no request; opening a chest is the separate open_chest pair below.
    /// </summary>
    public const string MapChestSync = "map_chest_sync";
    public const string OpenChestRequest = "open_chest_request";
    public const string OpenChestResponse = "open_chest_response";

    // ─── 房屋系统 ───
    public const string EnterHouseRequest = "enter_house_request";
    /// <summary>
    /// Entering and leaving a house each have their own response type, unlike the furniture
    /// requests below.
    /// </summary>
    public const string EnterHouseResponse = "enter_house_response";
    public const string LeaveHouseRequest = "leave_house_request";
    public const string LeaveHouseResponse = "leave_house_response";
    /// <summary>
    /// Place, move and remove furniture have no response of their own. All three share
    /// furniture_op_response, so the response type alone does not say which operation it answers.
    /// </summary>
    public const string PlaceFurnitureRequest = "place_furniture_request";
    public const string MoveFurnitureRequest = "move_furniture_request";
    public const string RemoveFurnitureRequest = "remove_furniture_request";
    /// <summary>
    /// The reply shared by the three furniture requests above.
    /// </summary>
    public const string FurnitureOpResponse = "furniture_op_response";

    public const string ResetCharacterRequest = "reset_character_request";
    public const string ResetCharacterResponse = "reset_character_response";
    /// <summary>
    /// The value keeps the abbreviation char_ and is not character_skill_request.
    /// </summary>
    public const string CharSkillRequest = "char_skill_request";
    public const string CharSkillResponse = "char_skill_response";
    public const string JoinGuildRequest = "join_guild_request";
    public const string JoinGuildResponse = "join_guild_response";
    public const string LearnGuildSkillRequest = "learn_guild_skill_request";
    public const string LearnGuildSkillResponse = "learn_guild_skill_response";
    /// <summary>
    /// This sync is a request/response pair, unlike standalone types such as party_roster_sync, so
    /// the word sync in a value does not mark it as unsolicited.
    /// </summary>
    public const string GuildSkillSyncRequest = "guild_skill_sync_request";
    public const string GuildSkillSyncResponse = "guild_skill_sync_response";
    public const string GrantPopularityRequest = "grant_popularity_request";
    public const string GrantPopularityResponse = "grant_popularity_response";
    public const string CultivationSyncRequest = "cultivation_sync_request";
    public const string CultivationSyncResponse = "cultivation_sync_response";
    public const string LearnCultivationRequest = "learn_cultivation_request";
    public const string LearnCultivationResponse = "learn_cultivation_response";
    public const string SetCurrentCultivationRequest = "set_current_cultivation_request";
    public const string SetCurrentCultivationResponse = "set_current_cultivation_response";
    public const string GrantEquipmentRequest = "grant_equipment_request";
    public const string GrantEquipmentResponse = "grant_equipment_response";
    public const string SetFormationRequest = "set_formation_request";
    public const string SetFormationResponse = "set_formation_response";
    public const string SetFollowTeammatesRequest = "set_follow_teammates_request";
    public const string SetFollowTeammatesResponse = "set_follow_teammates_response";

    public const string SetHudSkinRequest = "set_hud_skin_request";
    public const string SetHudSkinResponse = "set_hud_skin_response";

    /// <summary>
    /// Character equipment and bag pairs. move_item_request and discard_item_request here differ
    /// from the storage-group item_move_request and item_discard_request only in word order.
    /// </summary>
    public const string EquipItemRequest = "equip_item_request";
    public const string EquipItemResponse = "equip_item_response";
    public const string UnequipItemRequest = "unequip_item_request";
    public const string UnequipItemResponse = "unequip_item_response";
    public const string DiscardItemRequest = "discard_item_request";
    public const string DiscardItemResponse = "discard_item_response";
    public const string MoveItemRequest = "move_item_request";
    public const string MoveItemResponse = "move_item_response";

    /// <summary>
    /// Pet group. Every value below starts with pet_ except grant_pet, list_pets, set_active_pet,
    /// levelup_pet and release_pet.
    /// </summary>
    public const string GrantPetRequest = "grant_pet_request";
    public const string GrantPetResponse = "grant_pet_response";
    public const string ListPetsRequest = "list_pets_request";
    public const string ListPetsResponse = "list_pets_response";
    public const string SetActivePetRequest = "set_active_pet_request";
    public const string SetActivePetResponse = "set_active_pet_response";
    /// <summary>
    /// Starts with levelup_, not pet_, and joins levelup into one word, unlike level_up_request
    /// above.
    /// </summary>
    public const string LevelUpPetRequest = "levelup_pet_request";
    public const string LevelUpPetResponse = "levelup_pet_response";
    public const string PetSkillRequest = "pet_skill_request";
    public const string PetSkillResponse = "pet_skill_response";
    public const string PetRenameRequest = "pet_rename_request";
    public const string PetRenameResponse = "pet_rename_response";
    public const string PetSetAppearanceRequest = "pet_set_appearance_request";
    public const string PetSetAppearanceResponse = "pet_set_appearance_response";
    /// <summary>
    /// attr stays abbreviated, as in add_attr_point_request.
    /// </summary>
    public const string PetAllocateAttrRequest = "pet_allocate_attr_request";
    public const string PetAllocateAttrResponse = "pet_allocate_attr_response";
    public const string ReleasePetRequest = "release_pet_request";
    public const string ReleasePetResponse = "release_pet_response";
    public const string PetRefineRequest = "pet_refine_request";
    public const string PetRefineResponse = "pet_refine_response";
    public const string PetUseItemRequest = "pet_use_item_request";
    public const string PetUseItemResponse = "pet_use_item_response";
    public const string PetAppraiseRequest = "pet_appraise_request";
    public const string PetAppraiseResponse = "pet_appraise_response";
    public const string PetFusionRequest = "pet_fusion_request";
    public const string PetFusionResponse = "pet_fusion_response";
    /// <summary>
    /// pet_fusion_preview_* also starts with pet_fusion_, so a prefix match on pet_fusion_ would
    /// catch both fusion pairs; compare whole values.
    /// </summary>
    public const string PetFusionPreviewRequest = "pet_fusion_preview_request";
    public const string PetFusionPreviewResponse = "pet_fusion_preview_response";
    /// <summary>驯兽.</summary>
    public const string PetTameRequest = "pet_tame_request";
    public const string PetTameResponse = "pet_tame_response";
    /// <summary>宠物进阶进度查询.</summary>
    public const string PetAdvanceProgressRequest = "pet_advance_progress_request";
    public const string PetAdvanceProgressResponse = "pet_advance_progress_response";
    public const string PetAcquireRequest = "pet_acquire_request";
    public const string PetAcquireResponse = "pet_acquire_response";
    public const string PetEquipRequest = "pet_equip_request";
    public const string PetEquipResponse = "pet_equip_response";
    public const string PetUnequipRequest = "pet_unequip_request";
    public const string PetUnequipResponse = "pet_unequip_response";
    /// <summary>
    /// The value writes skillbook as one word although the constant name splits SkillBook.
    /// </summary>
    public const string PetUseSkillBookRequest = "pet_use_skillbook_request";
    public const string PetUseSkillBookResponse = "pet_use_skillbook_response";
    public const string PetUnlockSlotRequest = "pet_unlock_slot_request";
    public const string PetUnlockSlotResponse = "pet_unlock_slot_response";
    /// <summary>
    /// goldwater is likewise one word in the value.
    /// </summary>
    public const string PetGoldWaterRequest = "pet_goldwater_request";
    public const string PetGoldWaterResponse = "pet_goldwater_response";
    public const string PetLockSkillRequest = "pet_lock_skill_request";
    public const string PetLockSkillResponse = "pet_lock_skill_response";

    // ─── 宠物盒（账号级） ───
    public const string PetStorageQueryRequest = "pet_storage_query_request";
    public const string PetStorageQueryResponse = "pet_storage_query_response";
    /// <summary>
    /// A push beside the storage query pair; it has no request of its own.
    /// </summary>
    public const string PetStoragePush = "pet_storage_push";
    /// <summary>服务器下发「地图/世界仪表盘」快照。</summary>
    public const string OverworldStatusPush = "overworld_status_push";
    /// <summary>
    /// Back to the pet storage group: store, withdraw, switch active and buy extra page are each
    /// request/response pairs.
    /// </summary>
    public const string PetStoreRequest = "pet_store_request";
    public const string PetStoreResponse = "pet_store_response";
    public const string PetWithdrawRequest = "pet_withdraw_request";
    public const string PetWithdrawResponse = "pet_withdraw_response";
    /// <summary>
    /// Distinct from set_active_pet_request in the pet group above. The two values share no prefix,
    /// so one cannot stand in for the other.
    /// </summary>
    public const string PetSwitchActiveRequest = "pet_switch_active_request";
    public const string PetSwitchActiveResponse = "pet_switch_active_response";
    public const string PetBuyExtraPageRequest = "pet_buy_extra_page_request";
    public const string PetBuyExtraPageResponse = "pet_buy_extra_page_response";

    // ─── 道具箱 ───
    public const string ItemStorageQueryRequest = "item_storage_query_request";
    public const string ItemStorageQueryResponse = "item_storage_query_response";
    /// <summary>
    /// Storage-group counterpart to move_item_request above. Only the word order differs, so the
    /// two are easy to mix up.
    /// </summary>
    public const string ItemMoveRequest = "item_move_request";
    public const string ItemMoveResponse = "item_move_response";
    /// <summary>
    /// Likewise differs from discard_item_request only in word order.
    /// </summary>
    public const string ItemDiscardRequest = "item_discard_request";
    public const string ItemDiscardResponse = "item_discard_response";
    public const string ItemOrganizeRequest = "item_organize_request";
    public const string ItemOrganizeResponse = "item_organize_response";

    // ─── 自动对战 / 批量回仓 ───
    public const string AutoBattleConfigGetRequest = "auto_battle_config_get_request";
    /// <summary>
    /// Get and set of the auto battle config are two separate pairs, with the verb after config in
    /// the value.
    /// </summary>
    public const string AutoBattleConfigGetResponse = "auto_battle_config_get_response";
    public const string AutoBattleConfigSetRequest = "auto_battle_config_set_request";
    public const string AutoBattleConfigSetResponse = "auto_battle_config_set_response";
    public const string ItemDepositAllRequest = "item_deposit_all_request";
    public const string ItemDepositAllResponse = "item_deposit_all_response";
    /// <summary>出售背包物品。</summary>
    public const string ItemSellBagRequest = "item_sell_bag_request";
    public const string ItemSellBagResponse = "item_sell_bag_response";
    public const string ItemToggleLockRequest = "item_toggle_lock_request";
    public const string ItemToggleLockResponse = "item_toggle_lock_response";
    public const string ItemUseRequest = "item_use_request";
    public const string ItemUseResponse = "item_use_response";
    public const string ItemAutoHealRequest = "item_auto_heal_request";
    public const string ItemAutoHealResponse = "item_auto_heal_response";

    // ─── 轮回 / 记忆金库 ───
    public const string ReincarnationVaultQueryRequest = "reincarnation_vault_query_request";
    public const string ReincarnationVaultQueryResponse = "reincarnation_vault_query_response";
    /// <summary>
    /// The deposit request and both withdraw requests below have no response named after them; all
    /// three share reincarnation_vault_response.
    /// </summary>
    public const string ReincarnationMemoryDepositRequest = "reincarnation_memory_deposit_request";
    public const string ReincarnationMemoryWithdrawRequest = "reincarnation_memory_withdraw_request";
    /// <summary>
    /// The value spells hunyu as one word, while hun_yu_granted_push below splits it, so a text
    /// search for one spelling misses the other.
    /// </summary>
    public const string ReincarnationHunYuWithdrawRequest = "reincarnation_hunyu_withdraw_request";
    /// <summary>
    /// Shared reply for the three requests above; the vault query pair has its own response.
    /// </summary>
    public const string ReincarnationVaultResponse = "reincarnation_vault_response";
    public const string ReincarnationExecuteRequest = "reincarnation_execute_request";
    public const string ReincarnationExecuteResponse = "reincarnation_execute_response";
    public const string HunYuGrantedPush = "hun_yu_granted_push";
    /// <summary>服务端下发：打开「记忆金库」.</summary>
    public const string OpenReincarnationVault = "open_reincarnation_vault";
    /// <summary>
    /// A push whose value is distinct from both open_reincarnation_vault and
    /// reincarnation_vault_response.
    /// </summary>
    public const string ReincarnationVaultPush = "reincarnation_vault_push";

    // ─── NPC 商店 ───
    public const string ShopQueryRequest = "shop_query_request";
    public const string ShopQueryResponse = "shop_query_response";
    public const string ShopBuyRequest = "shop_buy_request";
    public const string ShopBuyResponse = "shop_buy_response";
    /// <summary>服务端推送：打开商店.</summary>
    public const string OpenShop = "open_shop";
    /// <summary>
    /// open_panel carries no feature word in its value, unlike open_shop above.
    /// </summary>
    public const string OpenPanel = "open_panel";

    // ─── 城市传送 ───
    public const string FlyCityListRequest = "fly_city_list_request";
    public const string FlyCityListResponse = "fly_city_list_response";
    public const string FlyTalismanTeleportRequest = "fly_talisman_teleport_request";
    public const string FlyTalismanTeleportResponse = "fly_talisman_teleport_response";
    public const string CityFlagPointsRequest = "city_flag_points_request";
    public const string CityFlagPointsResponse = "city_flag_points_response";
    /// <summary>
    /// The fly talisman, city flag and super flag teleports are separate pairs with distinct
    /// values, so the three are not interchangeable.
    /// </summary>
    public const string CityFlagTeleportRequest = "city_flag_teleport_request";
    public const string CityFlagTeleportResponse = "city_flag_teleport_response";
    /// <summary>超级旗：打开场景记录列表.</summary>
    public const string SuperFlagRecordsRequest = "super_flag_records_request";
    public const string SuperFlagRecordsResponse = "super_flag_records_response";
    /// <summary>超级旗「增加」当前场景记录.</summary>
    public const string SuperFlagAddRequest = "super_flag_add_request";
    public const string SuperFlagAddResponse = "super_flag_add_response";
    /// <summary>超级旗「覆盖」某条记录为当前场景.</summary>
    public const string SuperFlagOverwriteRequest = "super_flag_overwrite_request";
    public const string SuperFlagOverwriteResponse = "super_flag_overwrite_response";
    /// <summary>超级旗「删除」某条记录.</summary>
    public const string SuperFlagDeleteRequest = "super_flag_delete_request";
    public const string SuperFlagDeleteResponse = "super_flag_delete_response";
    /// <summary>超级旗「传送」到某条记录对应场景.</summary>
    public const string SuperFlagTeleportRequest = "super_flag_teleport_request";
    public const string SuperFlagTeleportResponse = "super_flag_teleport_response";

    // ─── 库房取出 ───
    public const string InventoryRetrieveRequest = "inventory_retrieve_request";
    public const string InventoryRetrieveResponse = "inventory_retrieve_response";

    // ─── 战斗单位编号 ───
    public const string BattleUnitDumpRequest = "battle_unit_dump_request";
    public const string BattleUnitDumpResponse = "battle_unit_dump_response";

    // ─── 地图飞行 / 寻路 ───
    public const string MapFlightRequest = "map_flight_request";
    public const string MapFlightResponse = "map_flight_response";
    /// <summary>
    /// map_flight_state carries neither Request nor Response and stands alone in the flight group.
    /// </summary>
    public const string MapFlightState = "map_flight_state";
    public const string MapPathfindRequest = "map_pathfind_request";
    public const string MapPathfindResponse = "map_pathfind_response";

    // ─── 物品说明 / 发放 / 清包 ───
    /// <summary>描述一条物品.</summary>
    public const string DescribeItemRequest = "describe_item_request";
    public const string DescribeItemResponse = "describe_item_response";
    /// <summary>发放一条任意物品.</summary>
    public const string GrantRawItemRequest = "grant_raw_item_request";
    public const string GrantRawItemResponse = "grant_raw_item_response";
    /// <summary>清空背包.</summary>
    public const string ClearBagRequest = "clear_bag_request";
    public const string ClearBagResponse = "clear_bag_response";
    /// <summary>列出全部可发放 itemId.</summary>
    public const string GrantableItemIdsRequest = "grantable_item_ids_request";
    public const string GrantableItemIdsResponse = "grantable_item_ids_response";

    // ─── 锻造 / 宝石合成 / 修复装备 / 镶嵌 ───
    public const string ForgeEquipRequest = "forge_equip_request";
    public const string ForgeEquipResponse = "forge_equip_response";
    public const string GemSynthesizeRequest = "gem_synthesize_request";
    public const string GemSynthesizeResponse = "gem_synthesize_response";
    public const string RepairEquipRequest = "repair_equip_request";
    public const string RepairEquipResponse = "repair_equip_response";
    /// <summary>镶宝石.</summary>
    public const string GemInlayRequest = "gem_inlay_request";
    public const string GemInlayResponse = "gem_inlay_response";
    /// <summary>灵石词条操作.</summary>
    public const string LingShiTraitOpRequest = "lingshi_trait_op_request";
    /// <summary>
    /// The value writes lingshi as one word although the constant name splits LingShi.
    /// </summary>
    public const string LingShiTraitOpResponse = "lingshi_trait_op_response";

    // ─── 资源 / 生活技能 / 鉴定 / 转换 ───
    public const string GrantResourceRequest = "grant_resource_request";
    public const string GrantResourceResponse = "grant_resource_response";
    public const string SetLifeSkillRequest = "set_life_skill_request";
    public const string SetLifeSkillResponse = "set_life_skill_response";
    /// <summary>
    /// Another sync that is a request/response pair rather than a standalone type.
    /// </summary>
    public const string LifeForgeSyncRequest = "life_forge_sync_request";
    public const string LifeForgeSyncResponse = "life_forge_sync_response";
    public const string LearnLifeSkillRequest = "learn_life_skill_request";
    public const string LearnLifeSkillResponse = "learn_life_skill_response";
    public const string GrantProficiencyRequest = "grant_proficiency_request";
    public const string GrantProficiencyResponse = "grant_proficiency_response";
    public const string IdentifyItemRequest = "identify_item_request";
    public const string IdentifyItemResponse = "identify_item_response";
    /// <summary>
    /// Single-item and bulk identify are separate pairs; identify_all_request names no item.
    /// </summary>
    public const string IdentifyAllRequest = "identify_all_request";
    public const string IdentifyAllResponse = "identify_all_response";
    public const string ConvertEquipRequest = "convert_equip_request";
    public const string ConvertEquipResponse = "convert_equip_response";

    // ─── 配置目录 ───
    public const string ItemCatalogRequest = "item_catalog_request";
    public const string ItemCatalogResponse = "item_catalog_response";
    /// <summary>
    /// Most values in this group end in catalog_request, but equip_config, encyclopedia_config and
    /// official_minimap_view do not, so a catalog-suffix test misses them.
    /// </summary>
    public const string EquipConfigRequest = "equip_config_request";
    public const string EquipConfigResponse = "equip_config_response";
    public const string EncyclopediaConfigRequest = "encyclopedia_config_request";
    public const string EncyclopediaConfigResponse = "encyclopedia_config_response";
    public const string PetCatalogRequest = "pet_catalog_request";
    public const string PetCatalogResponse = "pet_catalog_response";
    public const string NpcCatalogRequest = "npc_catalog_request";
    public const string NpcCatalogResponse = "npc_catalog_response";
    public const string SkillCatalogRequest = "skill_catalog_request";
    public const string SkillCatalogResponse = "skill_catalog_response";
    public const string JingmaiCatalogRequest = "jingmai_catalog_request";
    public const string JingmaiCatalogResponse = "jingmai_catalog_response";
    public const string BattleUnitCatalogRequest = "battle_unit_catalog_request";
    public const string BattleUnitCatalogResponse = "battle_unit_catalog_response";
    public const string StatusVisualCatalogRequest = "status_visual_catalog_request";
    public const string StatusVisualCatalogResponse = "status_visual_catalog_response";
    public const string EffectVisualCatalogRequest = "effect_visual_catalog_request";
    public const string EffectVisualCatalogResponse = "effect_visual_catalog_response";
    public const string OfficialMinimapViewRequest = "official_minimap_view_request";
    public const string OfficialMinimapViewResponse = "official_minimap_view_response";
    public const string MapSoundCatalogRequest = "map_sound_catalog_request";
    public const string MapSoundCatalogResponse = "map_sound_catalog_response";

    // ─── 留言板 ───
    /// <summary>读留言板列表.</summary>
    public const string ListMessagesRequest = "list_messages_request";
    /// <summary>
    /// Message-board pairs use list/post/like/admin_message wording and share no prefix with the
    /// chat_* types below.
    /// </summary>
    public const string ListMessagesResponse = "list_messages_response";
    /// <summary>投稿.</summary>
    public const string PostMessageRequest = "post_message_request";
    public const string PostMessageResponse = "post_message_response";
    /// <summary>点赞.</summary>
    public const string LikeMessageRequest = "like_message_request";
    public const string LikeMessageResponse = "like_message_response";
    /// <summary>管理端操作.</summary>
    public const string AdminMessageOpRequest = "admin_message_op_request";
    public const string AdminMessageOpResponse = "admin_message_op_response";

    // ─── 实时聊天频道 ───
    /// <summary>发一条消息.</summary>
    public const string ChatSendRequest = "chat_send_request";
    /// <summary>
    /// The reply to a send has its own type, distinct from chat_push, so a handler keyed on
    /// chat_push does not match it.
    /// </summary>
    public const string ChatSendResponse = "chat_send_response";
    /// <summary>服务端推送：新消息.</summary>
    public const string ChatPush = "chat_push";
    /// <summary>拉频道最近消息.</summary>
    public const string ChatHistoryRequest = "chat_history_request";
    public const string ChatHistoryResponse = "chat_history_response";
    /// <summary>
    /// A standalone map sync with no request pair, like map_monster_sync and map_chest_sync, even
    /// though it sits among the chat types.
    /// </summary>
    public const string MapPlayerSync = "map_player_sync";
    /// <summary>服务端推送：角色持久化状态已被修改，客户端据此重拉.</summary>
    public const string CharacterStatePushed = "character_state_pushed";
    /// <summary>服务器下发 / 广播：配置已热加载.</summary>
    public const string ConfigReloaded = "config_reloaded";
    /// <summary>拉官方跑马灯文案.</summary>
    public const string AnnouncementTextRequest = "announcement_text_request";
    public const string AnnouncementTextResponse = "announcement_text_response";

    // ─── 昼夜 + 天气 ───
    /// <summary>服务端推送：日夜相位.</summary>
    public const string DayNightSync = "day_night_sync";
    /// <summary>服务端推送：当前天气.</summary>
    public const string WeatherSync = "weather_sync";
    /// <summary>
    /// Unlike day_night_sync and weather_sync, this is a request/response pair.
    /// </summary>
    public const string WeatherDebugSetRequest = "weather_debug_set_request";
    public const string WeatherDebugSetResponse = "weather_debug_set_response";

    // ─── NPC 对话 ───
    /// <summary>开口 → 对话树首节点.</summary>
    public const string DialogueOpenRequest = "dialogue_open_request";
    public const string DialogueOpenResponse = "dialogue_open_response";
    /// <summary>选项 → 下一节点.</summary>
    public const string DialogueChooseRequest = "dialogue_choose_request";
    public const string DialogueChooseResponse = "dialogue_choose_response";
    /// <summary>
    /// Ends in _event and has no paired request. map_test_teleport below is a separate pair.
    /// </summary>
    public const string TeleportEvent = "teleport_event";
    public const string MapTestTeleportRequest = "map_test_teleport_request";
    public const string MapTestTeleportResponse = "map_test_teleport_response";
    /// <summary>关卡门被拦下通知.</summary>
    public const string PassTicketGateBlockedPush = "pass_ticket_gate_blocked_push";
    /// <summary>影神图：拉取目录.</summary>
    public const string YingShenTuCatalogRequest = "ying_shen_tu_catalog_request";
    public const string YingShenTuCatalogResponse = "ying_shen_tu_catalog_response";
    /// <summary>影神图解锁推送.</summary>
    public const string YingShenTuUnlockNotify = "ying_shen_tu_unlock_notify";

    // ─── 交易市场 ───
    public const string MarketBrowseRequest = "market_browse_request";
    public const string MarketBrowseResponse = "market_browse_response";
    /// <summary>
    /// Items and pets are listed through separate pairs (market_list_item, market_list_pet), each
    /// with its own response.
    /// </summary>
    public const string MarketListItemRequest = "market_list_item_request";
    public const string MarketListItemResponse = "market_list_item_response";
    public const string MarketListPetRequest = "market_list_pet_request";
    public const string MarketListPetResponse = "market_list_pet_response";
    public const string MarketBuyRequest = "market_buy_request";
    public const string MarketBuyResponse = "market_buy_response";
    public const string MarketRetrieveRequest = "market_retrieve_request";
    public const string MarketRetrieveResponse = "market_retrieve_response";
    public const string MarketClosedRequest = "market_closed_request";
    public const string MarketClosedResponse = "market_closed_response";
    /// <summary>
    /// The only market type without a Request/Response suffix.
    /// </summary>
    public const string MarketUpdatePush = "market_update_push";

    // ─── 任务 ───
    public const string QuestListRequest = "quest_list_request";
    public const string QuestListResponse = "quest_list_response";
    public const string QuestSyncEvent = "quest_sync_event";
    /// <summary>
    /// Here the quest group switches to short suffixes: the values end in _req/_resp although the
    /// constants say Request/Response.
    /// </summary>
    public const string QuestCancelRequest = "quest_cancel_req";
    public const string QuestCancelResponse = "quest_cancel_resp";
    /// <summary>
    /// The prompt stands alone; the choice itself is the quest_reward_choice_req/_resp pair.
    /// </summary>
    public const string QuestRewardChoicePrompt = "quest_reward_choice_prompt";
    public const string QuestRewardChoiceRequest = "quest_reward_choice_req";
    public const string QuestRewardChoiceResponse = "quest_reward_choice_resp";

    // ─── NPC 任务标记 ───
    public const string NpcQuestMarkersQueryRequest = "npc_quest_markers_req";
    /// <summary>
    /// The constants say QueryRequest/QueryResponse, but the values drop query and end in
    /// _req/_resp: npc_quest_markers_req and npc_quest_markers_resp.
    /// </summary>
    public const string NpcQuestMarkersQueryResponse = "npc_quest_markers_resp";
    public const string NpcQuestMarkersSyncEvent = "npc_quest_markers_sync_event";

    // ─── 千里眼定位 ───
    public const string QuestTianyanLocateRequest = "quest_tianyan_locate_req";
    /// <summary>
    /// The request counterpart also ends in _req rather than _request.
    /// </summary>
    public const string QuestTianyanLocateResponse = "quest_tianyan_locate_resp";
    // ─── 成就系统（列表 / 领取 / 解锁推送 / 同步）───
    public const string AchievementListRequest = "achievement_list_req";
    /// <summary>
    /// Achievement values also use _req/_resp, and the two _event types below have no request.
    /// </summary>
    public const string AchievementListResponse = "achievement_list_resp";
    public const string AchievementClaimRequest = "achievement_claim_req";
    public const string AchievementClaimResponse = "achievement_claim_resp";
    public const string AchievementUnlockedEvent = "achievement_unlocked_event";
    public const string AchievementSyncEvent = "achievement_sync_event";

    // ─── 称号系统（列表 / 装备）───
    public const string TitleListRequest = "title_list_req";
    /// <summary>
    /// Title pairs use _req/_resp too, while title_equipped_push below spells out push.
    /// </summary>
    public const string TitleListResponse = "title_list_resp";
    public const string TitleEquipRequest = "title_equip_req";
    public const string TitleEquipResponse = "title_equip_resp";
    /// <summary>称号穿上变更后服务端推送.</summary>
    public const string TitleEquippedPush = "title_equipped_push";

    // ─── 钱包/背包同步（服务端主动推送）─────────
    public const string WalletSync    = "wallet_sync";
    /// <summary>
    /// wallet_sync and inventory_sync have no paired request in this class.
    /// </summary>
    public const string InventorySync = "inventory_sync";

    // ─── 战斗道具 / 道具评分 ───
    /// <summary>客户端拉战斗可用物品.</summary>
    public const string BattleItemsRequest = "battle_items_request";
    public const string BattleItemsResponse = "battle_items_response";
    /// <summary>批量拉道具评分.</summary>
    public const string ItemTooltipScoreRequest = "item_tooltip_score_request";
    public const string ItemTooltipScoreResponse = "item_tooltip_score_response";

    // ─── 内容 NPC 交互 ───
    /// <summary>拉 NPC 交互情境.</summary>
    public const string ContentNpcInteractRequest = "content_npc_interact_request";
    /// <summary>
    /// The pushed view's value is content_npc_view, with no _push suffix, although the constant is
    /// named ContentNpcViewPush; the ack pair below is content_npc_view_ack_*.
    /// </summary>
    public const string ContentNpcInteractResponse = "content_npc_interact_response";
    /// <summary>服务端推送：NPC 视图展示.</summary>
    public const string ContentNpcViewPush = "content_npc_view";
    /// <summary>客户端 ack.</summary>
    public const string ContentNpcViewAckRequest = "content_npc_view_ack_request";
    public const string ContentNpcViewAckResponse = "content_npc_view_ack_response";

    // ─── 内容场景 + 跨场景传送 ───
    /// <summary>拉当前场景的 NPC 静态视图.</summary>
    public const string ContentSceneScopeRequest = "content_scene_scope_request";
    public const string ContentSceneScopeResponse = "content_scene_scope_response";
    /// <summary>服务端推送：传送 prepare.</summary>
    public const string ContentTravelPrepare = "content_travel_prepare";
    /// <summary>客户端 ack travel prepare.</summary>
    public const string ContentTravelAckRequest = "content_travel_ack_request";
    /// <summary>
    /// The ack pair is named content_travel_ack, not content_travel_prepare_ack, so it is tied to
    /// content_travel_prepare by convention only.
    /// </summary>
    public const string ContentTravelAckResponse = "content_travel_ack_response";

    // ─── 内容世界 motion ───
    public const string ContentWorldMotionRequest = "content_world_motion_request";
    /// <summary>
    /// Values starting with content_world_motion_ cover a request pair, a push and an ack pair, so
    /// compare whole values.
    /// </summary>
    public const string ContentWorldMotionResponse = "content_world_motion_response";
    /// <summary>服务端推送：world motion.</summary>
    public const string ContentWorldMotionPush = "content_world_motion_push";
    /// <summary>客户端 ack world motion.</summary>
    public const string ContentWorldMotionAckRequest = "content_world_motion_ack_request";
    public const string ContentWorldMotionAckResponse = "content_world_motion_ack_response";
    /// <summary>客户端场景就绪.</summary>
    public const string ContentSceneReadyRequest = "content_scene_ready_request";
    public const string ContentSceneReadyResponse = "content_scene_ready_response";
    /// <summary>
    /// Has no suffix and no pair, but shares the content_scene_scope_ prefix with the pair above.
    /// </summary>
    public const string ContentSceneScopeNeeded = "content_scene_scope_needed";
    /// <summary>刷新 NPC.</summary>
    public const string ContentNpcRefreshRequest = "content_npc_refresh_request";
    public const string ContentNpcRefreshResponse = "content_npc_refresh_response";
    /// <summary>服务端推送：需刷新 NPC.</summary>
    public const string ContentNpcRefreshNeeded = "content_npc_refresh_needed";

    /// <summary>
    /// Run start, state and abort are pairs, while content_present_batch stands alone with the
    /// content_present_ack pair after it.
    /// </summary>
    public const string ContentRunStartRequest = "content_run_start_request";
    public const string ContentRunStartResponse = "content_run_start_response";
    public const string ContentPresentBatch = "content_present_batch";
    public const string ContentPresentAckRequest = "content_present_ack_request";
    public const string ContentPresentAckResponse = "content_present_ack_response";
    public const string ContentRunStateRequest = "content_run_state_request";
    public const string ContentRunStateResponse = "content_run_state_response";
    public const string ContentRunAbortRequest = "content_run_abort_request";
    public const string ContentRunAbortResponse = "content_run_abort_response";
    /// <summary>
    /// content_battle_start, content_battle_continue and content_spawn_sync carry no
    /// Request/Response suffix.
    /// </summary>
    public const string ContentBattleStart = "content_battle_start";
    public const string ContentBattleContinue = "content_battle_continue";
    public const string ContentSpawnSync = "content_spawn_sync";
    /// <summary>
    /// Distinct from content_npc_interact_request; the two differ only by the npc_ segment.
    /// </summary>
    public const string ContentInteractRequest = "content_interact_request";
    public const string ContentInteractResponse = "content_interact_response";
    /// <summary>
    /// Submit is a pair, while content_panel_show below stands alone.
    /// </summary>
    public const string ContentPanelSubmitRequest = "content_panel_submit_request";
    public const string ContentPanelSubmitResponse = "content_panel_submit_response";
    public const string ContentPanelShow = "content_panel_show";

    // ─── 已见台词跨设备同步 ───
    /// <summary>拉账号已见台词集合.</summary>
    public const string ContentSeenLinesSyncRequest = "content_seen_lines_sync_request";
    public const string ContentSeenLinesSyncResponse = "content_seen_lines_sync_response";
    /// <summary>标记新见台词.</summary>
    public const string ContentSeenLinesMarkRequest = "content_seen_lines_mark_request";
    public const string ContentSeenLinesMarkResponse = "content_seen_lines_mark_response";

    // ─── 影子查找 ───
    /// <summary>影子查找状态推送.</summary>
    public const string SilhouetteHuntStatePush = "silhouette_hunt_state_push";
    /// <summary>影子查找激活.</summary>
    public const string SilhouetteHuntActivateRequest = "silhouette_hunt_activate_request";
    public const string SilhouetteHuntActivateResponse = "silhouette_hunt_activate_response";
    /// <summary>影子查找进度查询.</summary>
    public const string SilhouetteHuntQueryRequest = "silhouette_hunt_query_request";
    public const string SilhouetteHuntQueryResponse = "silhouette_hunt_query_response";

    // ─── 阴阳律签 ───
    public const string YinYangLedgerOpenPush = "yin_yang_ledger_open_push";
    /// <summary>
    /// The ledger open push has no request; only the choice is a request/response pair.
    /// </summary>
    public const string YinYangLedgerChooseRequest = "yin_yang_ledger_choose_request";
    public const string YinYangLedgerChooseResponse = "yin_yang_ledger_choose_response";

    // ─── 官方原始数据档案分发 ───

    /// <summary>拉档案清单.</summary>
    public const string OfficialRuntimeDataManifestRequest = "official_runtime_data_manifest_request";
    /// <summary>档案清单回包.</summary>
    public const string OfficialRuntimeDataManifestResponse = "official_runtime_data_manifest_response";
    /// <summary>拉单个档案.</summary>
    public const string OfficialRuntimeDataFileRequest = "official_runtime_data_file_request";
    /// <summary>档案内容回包.</summary>
    public const string OfficialRuntimeDataFileResponse = "official_runtime_data_file_response";

    // ─── 技能皮肤 ───
    /// <summary>技能皮肤目录拉取.</summary>
    public const string GetSkillSkinCatalogRequest = "get_skill_skin_catalog_request";
    public const string GetSkillSkinCatalogResponse = "get_skill_skin_catalog_response";
    /// <summary>技能皮肤穿戴设置.</summary>
    public const string SetSkillSkinEquipRequest = "set_skill_skin_equip_request";
    public const string SetSkillSkinEquipResponse = "set_skill_skin_equip_response";

    // ─── 坐骑 ───
    public const string GetMountListRequest = "get_mount_list_request";
    /// <summary>
    /// Every mount value is a Request/Response pair containing mount, but none starts with it; the
    /// verb comes first, as in get_mount_list or ride_mount.
    /// </summary>
    public const string GetMountListResponse = "get_mount_list_response";
    public const string GrantMountRequest = "grant_mount_request";
    public const string GrantMountResponse = "grant_mount_response";
    public const string RideMountRequest = "ride_mount_request";
    public const string RideMountResponse = "ride_mount_response";
    public const string ChangeMountMainAttrRequest = "change_mount_main_attr_request";
    public const string ChangeMountMainAttrResponse = "change_mount_main_attr_response";
    public const string FeedMountGoodwillRequest = "feed_mount_goodwill_request";
    public const string FeedMountGoodwillResponse = "feed_mount_goodwill_response";
    public const string FeedMountSatietyRequest = "feed_mount_satiety_request";
    public const string FeedMountSatietyResponse = "feed_mount_satiety_response";
    /// <summary>
    /// Auto feeding is a separate pair from feed_mount_satiety, with its own values.
    /// </summary>
    public const string AutoFeedMountSatietyRequest = "auto_feed_mount_satiety_request";
    public const string AutoFeedMountSatietyResponse = "auto_feed_mount_satiety_response";
    public const string UseMountItemRequest = "use_mount_item_request";
    public const string UseMountItemResponse = "use_mount_item_response";
    public const string TrainMountExpRequest = "train_mount_exp_request";
    public const string TrainMountExpResponse = "train_mount_exp_response";
    /// <summary>
    /// Control and uncontrol put pet_mount in the value, unlike the other mount pairs.
    /// </summary>
    public const string ControlPetMountRequest = "control_pet_mount_request";
    public const string ControlPetMountResponse = "control_pet_mount_response";
    public const string UncontrolPetMountRequest = "uncontrol_pet_mount_request";
    public const string UncontrolPetMountResponse = "uncontrol_pet_mount_response";
    public const string LearnMountSkillRequest = "learn_mount_skill_request";
    public const string LearnMountSkillResponse = "learn_mount_skill_response";
    public const string ExchangeMountSkillPointRequest = "exchange_mount_skill_point_request";
    public const string ExchangeMountSkillPointResponse = "exchange_mount_skill_point_response";
    /// <summary>
    /// The value says skills in the plural, while learn_mount_skill is singular.
    /// </summary>
    public const string ResetMountSkillsRequest = "reset_mount_skills_request";
    public const string ResetMountSkillsResponse = "reset_mount_skills_response";
    public const string EquipMountOrnamentRequest = "equip_mount_ornament_request";
    public const string EquipMountOrnamentResponse = "equip_mount_ornament_response";
    public const string UnequipMountOrnamentRequest = "unequip_mount_ornament_request";
    public const string UnequipMountOrnamentResponse = "unequip_mount_ornament_response";
    public const string UpgradeMountOrnamentRequest = "upgrade_mount_ornament_request";
    public const string UpgradeMountOrnamentResponse = "upgrade_mount_ornament_response";
    public const string DyeMountRequest = "dye_mount_request";
    public const string DyeMountResponse = "dye_mount_response";
    public const string RenameMountRequest = "rename_mount_request";
    public const string RenameMountResponse = "rename_mount_response";
    public const string SetMountWarRideRequest = "set_mount_war_ride_request";
    public const string SetMountWarRideResponse = "set_mount_war_ride_response";
    public const string ReleaseMountRequest = "release_mount_request";
    public const string ReleaseMountResponse = "release_mount_response";

    // ─── CutePet ───
    public const string GetCutePetCatalogRequest = "get_cutepet_catalog_request";
    /// <summary>
    /// Every value in this group writes cutepet as one word, and none starts with pet_, so pet_
    /// prefix tests skip them.
    /// </summary>
    public const string GetCutePetCatalogResponse = "get_cutepet_catalog_response";
    public const string SelectCutePetRequest = "select_cutepet_request";
    public const string SelectCutePetResponse = "select_cutepet_response";
    public const string RenameCutePetRequest = "rename_cutepet_request";
    public const string RenameCutePetResponse = "rename_cutepet_response";
    public const string SetCutePetVisibleRequest = "set_cutepet_visible_request";
    public const string SetCutePetVisibleResponse = "set_cutepet_visible_response";

    // ─── 道具赠予 ───
    public const string GiveItemRequest = "give_item_request";
    public const string GiveItemResponse = "give_item_response";

    // ─── 模型绑定 ───
    public const string ResolveModelBindingsRequest = "resolve_model_bindings";
    /// <summary>
    /// The request value is resolve_model_bindings with no _request suffix, while this response
    /// does end in _response, so pairing by suffix fails for it.
    /// </summary>
    public const string ResolveModelBindingsResponse = "resolve_model_bindings_response";

    // ─── 运行时视觉 ───
    public const string ResolveRuntimeVisualRequest = "resolve_runtime_visual_request";
    public const string ResolveRuntimeVisualResponse = "resolve_runtime_visual_response";

    // ─── 邮箱系统 ───
    public const string MailListRequest       = "mail_list_req";
    /// <summary>
    /// Mail values use _req/_resp, and the two standalone types end in _event.
    /// </summary>
    public const string MailListResponse      = "mail_list_resp";
    public const string MailMarkReadRequest   = "mail_mark_read_req";
    public const string MailMarkReadResponse  = "mail_mark_read_resp";
    public const string MailClaimRequest      = "mail_claim_req";
    public const string MailClaimResponse     = "mail_claim_resp";
    public const string MailClaimAllRequest   = "mail_claim_all_req";
    public const string MailClaimAllResponse  = "mail_claim_all_resp";
    public const string MailDeleteRequest     = "mail_delete_req";
    public const string MailDeleteResponse    = "mail_delete_resp";
    public const string MailNewNotifyEvent    = "mail_new_notify_event";
    public const string MailSyncEvent         = "mail_sync_event";
}
