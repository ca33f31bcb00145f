/*
 * Holds the string tags that name each kind of network message, grouped by feature area under
 * section comments. Each tag is a plain const string, so any code that tells messages apart by
 * these tags depends on the exact characters of the value and not on the C# member name. Most
 * features pair a Request member with a Response member. Other members carry Sync, Push, Notify,
 * Event or Needed endings, or no suffix at all, and have no partner. The class holds no state,
 * creates no instances and needs no call order.
 */
namespace Lordemex.SharedLogic.Network;

/// <summary>
/// Network message type constants.
/// </summary>
public static class MessageType
{
    /// <summary>
    /// Error has no Request or Response suffix and no partner tag. Every member of this class is a
    /// const, so the C# compiler copies its string into each assembly that references it. Editing a
    /// value therefore takes effect only in code rebuilt afterwards, and a client and server built
    /// at different times would disagree on the tag.
    /// </summary>
    public const string Error = "error";
    /// <summary>
    /// Echo is a plain pair whose values are the snake_case form of the member names: EchoRequest
    /// is 'echo_request'. That mapping holds for many members but not all of them, so read the
    /// value here rather than deriving it from the name, above all when writing a peer in another
    /// language.
    /// </summary>
    public const string EchoRequest = "echo_request";
    public const string EchoResponse = "echo_response";
    /// <summary>
    /// Login, register, change-password and bind-activation each have their own request tag and
    /// their own response tag. A response value never equals its request value, so the tag alone
    /// shows which side of the exchange a message belongs to.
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
    /// Reconnect has its own pair, separate from the login pair. Comparisons on these values are
    /// exact string comparisons, so 'login_request' and 'reconnect_request' never match each other.
    /// </summary>
    public const string ReconnectRequest = "reconnect_request";
    public const string ReconnectResponse = "reconnect_response";
    /// <summary>
    /// Kicked and ServerMaintenance stand alone with no Request or Response partner. C# string
    /// equality and switch on strings are ordinal and case-sensitive, so a peer that sends 'Kicked'
    /// with a capital letter does not match this lowercase value.
    /// </summary>
    public const string Kicked = "kicked";
    public const string ServerMaintenance = "server_maintenance";
    /// <summary>
    /// RequestClientLogUpload begins with the word Request but has no suffix, and no Response
    /// member goes with it. A search of this class for members ending in Request will not find it.
    /// </summary>
    public const string RequestClientLogUpload = "request_client_log_upload";
    /// <summary>
    /// Ping and Pong form a matched pair without the Request/Response suffixes. Their values are
    /// single lowercase words with no underscore.
    /// </summary>
    public const string Ping = "ping";
    public const string Pong = "pong";
    /// <summary>Server kicks out clients older than the minimum required version.</summary>
    public const string ClientOutdated = "client_outdated";

    // ─── 角色培养 ───
    public const string GainExpRequest = "gain_exp_request";
    /// <summary>
    /// The character-progression group follows the Request/Response pattern throughout. Experience
    /// gain, level-up, attribute points, attribute preview, rename and test-item equipping each
    /// have exactly two tags, with the response declared directly after its request.
    /// </summary>
    public const string GainExpResponse = "gain_exp_response";
    public const string LevelUpRequest = "level_up_request";
    public const string LevelUpResponse = "level_up_response";
    public const string AddAttrPointRequest = "add_attr_point_request";
    public const string AddAttrPointResponse = "add_attr_point_response";
    /// <summary>属性加点预览：包含本次分配与当前已存属性加成的实战效果预计。</summary>
    public const string PreviewAttrPointRequest = "preview_attr_point_request";
    public const string PreviewAttrPointResponse = "preview_attr_point_response";
    public const string RenameRequest = "rename_request";
    public const string RenameResponse = "rename_response";
    /// <summary>
    /// EquipTestItem is a separate pair from EquipItemRequest and EquipItemResponse further down.
    /// The values differ ('equip_test_item_request' against 'equip_item_request'), so the two
    /// operations carry different tags.
    /// </summary>
    public const string EquipTestItemRequest = "equip_test_item_request";
    public const string EquipTestItemResponse = "equip_test_item_response";

    // Party roster / leader swap
    public const string SwitchLeaderRequest = "switch_leader_request";
    /// <summary>
    /// SwitchLeader, GrantCharacter and SwapPartyMembers are request/response pairs.
    /// PartyRosterSync, declared after them, has neither suffix and no request partner of its own.
    /// </summary>
    public const string SwitchLeaderResponse = "switch_leader_response";
    public const string GrantCharacterRequest = "grant_character_request";
    public const string GrantCharacterResponse = "grant_character_response";
    public const string SwapPartyMembersRequest = "swap_party_members_request";
    public const string SwapPartyMembersResponse = "swap_party_members_response";
    /// <summary>Unsolicited roster snapshot sync to client after mutations.</summary>
    public const string PartyRosterSync = "party_roster_sync";
    /// <summary>
    /// GetCharacterFull and SaveOfficialWardrobe are plain pairs whose values mirror their names
    /// word for word, in the same order.
    /// </summary>
    public const string GetCharacterFullRequest = "get_character_full_request";
    public const string GetCharacterFullResponse = "get_character_full_response";
    public const string SaveOfficialWardrobeRequest = "save_official_wardrobe_request";
    public const string SaveOfficialWardrobeResponse = "save_official_wardrobe_response";

    // Official appearance descriptor (white-box / status bar)
    public const string AppearanceDescriptorRequest = "appearance_descriptor_request";
    public const string AppearanceDescriptorResponse = "appearance_descriptor_response";

    // ─── 对战（离线模拟）───
    public const string StartPartyBattleRequest = "start_party_battle_request";
    /// <summary>
    /// StartPartyBattle is one pair, distinct from the BattleSession tags that follow. The two
    /// groups use different values and share no tag, so a reply to one never carries a tag of the
    /// other.
    /// </summary>
    public const string StartPartyBattleResponse = "start_party_battle_response";

    // ─── 多人共斗 ───
    public const string BattleSessionStartRequest = "battle_session_start_request";
    /// <summary>
    /// The battle-session group has three pairs, for start, action and exit. Each request has its
    /// own response constant, so replies to start, action and exit carry three distinct tags.
    /// </summary>
    public const string BattleSessionStartResponse = "battle_session_start_response";
    public const string BattleSessionActionRequest = "battle_session_action_request";
    public const string BattleSessionActionResponse = "battle_session_action_response";
    public const string BattleSessionExitRequest = "battle_session_exit_request";
    public const string BattleSessionExitResponse = "battle_session_exit_response";
    /// <summary>下一回合技能预演演示跑器，用于联网界面实时预览敌方速度条。</summary>
    public const string BattleActionBarPreviewRequest = "battle_action_bar_preview_request";
    public const string BattleActionBarPreviewResponse = "battle_action_bar_preview_response";

    // ─── 多人地图 ───
    public const string MapMoveReportRequest = "map_move_report_request";
    /// <summary>
    /// MapMoveReport is a request/response pair. MapMonsterSync, declared beside it, has neither
    /// suffix and no partner.
    /// </summary>
    public const string MapMoveReportResponse = "map_move_report_response";
    public const string MapMonsterSync = "map_monster_sync";

    // ─── 冥界殿（CommandType 7108+，命令通道） ───
    /// <summary>发令，受捕时 Success=true 且响应内含一次完整 7101 对局结果。</summary>
    public const string MingleiEncounterRequest = "minglei_encounter_request";
    public const string MingleiEncounterResponse = "minglei_encounter_response";
    /// <summary>
    /// RefreshMinglei is a separate pair from the encounter pair above. Both use the spelling
    /// 'minglei' in their values, so only the exact strings tell the two apart.
    /// </summary>
    public const string RefreshMingleiRequest = "refresh_minglei_request";
    public const string RefreshMingleiResponse = "refresh_minglei_response";

    // ─── 大地图宝箱（命令通道） ───
    /// <summary>Unsolicited：周期下发当前地图宝箱状态（紫色可见距离内）。</summary>
    public const string MapChestSync = "map_chest_sync";
    /// <summary>开宝箱请求（点击 / F 附近最近）。</summary>
    public const string OpenChestRequest = "open_chest_request";
    /// <summary>
    /// OpenChestResponse is the reply tag for OpenChestRequest. MapChestSync, declared above them,
    /// has no suffix.
    /// </summary>
    public const string OpenChestResponse = "open_chest_response";

    // ─── 房屋系统 ───
    public const string EnterHouseRequest = "enter_house_request";
    public const string EnterHouseResponse = "enter_house_response";
    public const string LeaveHouseRequest = "leave_house_request";
    public const string LeaveHouseResponse = "leave_house_response";
    /// <summary>
    /// PlaceFurniture, MoveFurniture and RemoveFurniture each have their own request tag, but none
    /// of them has a response constant named after it.
    /// </summary>
    public const string PlaceFurnitureRequest = "place_furniture_request";
    public const string MoveFurnitureRequest = "move_furniture_request";
    public const string RemoveFurnitureRequest = "remove_furniture_request";
    /// <summary>
    /// FurnitureOpResponse is the single response tag for the three furniture requests above it. A
    /// reply carrying this tag does not show by its tag which of place, move or remove it answers;
    /// that has to be known some other way than from the tag.
    /// </summary>
    public const string FurnitureOpResponse = "furniture_op_response";
    /// <summary>Admin: ResetCharacterCommand.</summary>
    public const string ResetCharacterRequest = "reset_character_request";
    public const string ResetCharacterResponse = "reset_character_response";
    /// <summary>Admin: CharSkillCommand.</summary>
    public const string CharSkillRequest = "char_skill_request";
    public const string CharSkillResponse = "char_skill_response";
    /// <summary>Admin: JoinGuildCommand.</summary>
    public const string JoinGuildRequest = "join_guild_request";
    public const string JoinGuildResponse = "join_guild_response";
    public const string LearnGuildSkillRequest = "learn_guild_skill_request";
    public const string LearnGuildSkillResponse = "learn_guild_skill_response";
    /// <summary>
    /// GuildSkillSync is a request/response pair, unlike many Sync tags elsewhere in this class
    /// that stand alone. The word Sync in a member name does not on its own mean that the message
    /// has no request.
    /// </summary>
    public const string GuildSkillSyncRequest = "guild_skill_sync_request";
    public const string GuildSkillSyncResponse = "guild_skill_sync_response";
    /// <summary>Admin: GrantPopularityCommand.</summary>
    public const string GrantPopularityRequest = "grant_popularity_request";
    public const string GrantPopularityResponse = "grant_popularity_response";
    /// <summary>Admin: CultivationSyncCommand.</summary>
    public const string CultivationSyncRequest = "cultivation_sync_request";
    /// <summary>
    /// CultivationSync is another Sync with both a request and a response tag. It is a separate
    /// pair from LearnCultivation and SetCurrentCultivation, which follow.
    /// </summary>
    public const string CultivationSyncResponse = "cultivation_sync_response";
    /// <summary>Admin: LearnCultivateCmd.</summary>
    public const string LearnCultivationRequest = "learn_cultivation_request";
    public const string LearnCultivationResponse = "learn_cultivation_response";
    /// <summary>Admin: switch active cultivation train mode (-1..8).</summary>
    public const string SetCurrentCultivationRequest = "set_current_cultivation_request";
    public const string SetCurrentCultivationResponse = "set_current_cultivation_response";
    /// <summary>Admin: GrantEquipmentCommand.</summary>
    public const string GrantEquipmentRequest = "grant_equipment_request";
    public const string GrantEquipmentResponse = "grant_equipment_response";
    /// <summary>Admin 隊伍陣法排列（writes activeState + save）.</summary>
    public const string SetFormationRequest = "set_formation_request";
    public const string SetFormationResponse = "set_formation_response";
    /// <summary>Admin 隊伍隊形強制跟隨隊友。</summary>
    public const string SetFollowTeammatesRequest = "set_follow_teammates_request";
    public const string SetFollowTeammatesResponse = "set_follow_teammates_response";
    /// <summary>Admin HUD(內掛/主界面)外觀換色；持久化 HudColor 並推送 PlayerState.</summary>
    public const string SetHudSkinRequest = "set_hud_skin_request";
    public const string SetHudSkinResponse = "set_hud_skin_response";
    /// <summary>
    /// EquipItem, UnequipItem, DiscardItem and MoveItem put the verb first, while the storage group
    /// further down has ItemMove and ItemDiscard with the noun first. The values differ as well
    /// ('move_item_request' against 'item_move_request'), so these are separate tags, and using the
    /// wrong constant sends a different tag.
    /// </summary>
    public const string EquipItemRequest = "equip_item_request";
    public const string EquipItemResponse = "equip_item_response";
    public const string UnequipItemRequest = "unequip_item_request";
    public const string UnequipItemResponse = "unequip_item_response";
    public const string DiscardItemRequest = "discard_item_request";
    public const string DiscardItemResponse = "discard_item_response";
    public const string MoveItemRequest = "move_item_request";
    public const string MoveItemResponse = "move_item_response";

    // ─── 宠物系统 ───
    public const string GrantPetRequest = "grant_pet_request";
    /// <summary>
    /// From GrantPet through PetGoldWater, every member is part of a request/response pair, and
    /// each Response member sits directly after its Request member.
    /// </summary>
    public const string GrantPetResponse = "grant_pet_response";
    public const string ListPetsRequest = "list_pets_request";
    public const string ListPetsResponse = "list_pets_response";
    public const string SetActivePetRequest = "set_active_pet_request";
    public const string SetActivePetResponse = "set_active_pet_response";
    /// <summary>
    /// LevelUpPet's value is 'levelup_pet_request', with 'levelup' as one word, whereas
    /// LevelUpRequest above uses 'level_up_request'. Anything that builds tags from member names
    /// would produce the wrong string here.
    /// </summary>
    public const string LevelUpPetRequest = "levelup_pet_request";
    public const string LevelUpPetResponse = "levelup_pet_response";
    public const string PetSkillRequest = "pet_skill_request";
    public const string PetSkillResponse = "pet_skill_response";
    public const string PetRenameRequest = "pet_rename_request";
    public const string PetRenameResponse = "pet_rename_response";
    public const string PetSetAppearanceRequest = "pet_set_appearance_request";
    public const string PetSetAppearanceResponse = "pet_set_appearance_response";
    public const string PetAllocateAttrRequest = "pet_allocate_attr_request";
    public const string PetAllocateAttrResponse = "pet_allocate_attr_response";
    /// <summary>
    /// PreviewPetAttr puts Preview first while PetAllocateAttr puts Pet first. The two are separate
    /// pairs, and their values follow the same word order as their names.
    /// </summary>
    public const string PreviewPetAttrRequest = "preview_pet_attr_request";
    public const string PreviewPetAttrResponse = "preview_pet_attr_response";
    public const string ReleasePetRequest = "release_pet_request";
    public const string ReleasePetResponse = "release_pet_response";
    public const string PetRefineRequest = "pet_refine_request";
    public const string PetRefineResponse = "pet_refine_response";
    public const string PetUseItemRequest = "pet_use_item_request";
    public const string PetUseItemResponse = "pet_use_item_response";
    public const string PetCultivateExOpRequest = "pet_cultivate_ex_op_request";
    public const string PetCultivateExOpResponse = "pet_cultivate_ex_op_response";
    public const string PetAppraiseRequest = "pet_appraise_request";
    public const string PetAppraiseResponse = "pet_appraise_response";
    public const string PetFusionRequest = "pet_fusion_request";
    public const string PetFusionResponse = "pet_fusion_response";
    /// <summary>
    /// PetFusionPreview is a pair of its own beside PetFusion, so the preview and the real fusion
    /// never share a tag.
    /// </summary>
    public const string PetFusionPreviewRequest = "pet_fusion_preview_request";
    public const string PetFusionPreviewResponse = "pet_fusion_preview_response";
    public const string PetTameRequest = "pet_tame_request";
    public const string PetTameResponse = "pet_tame_response";
    public const string PetAdvanceProgressRequest = "pet_advance_progress_request";
    public const string PetAdvanceProgressResponse = "pet_advance_progress_response";
    public const string PetAcquireRequest = "pet_acquire_request";
    public const string PetAcquireResponse = "pet_acquire_response";
    public const string PetEquipRequest = "pet_equip_request";
    public const string PetEquipResponse = "pet_equip_response";
    public const string PetUnequipRequest = "pet_unequip_request";
    public const string PetUnequipResponse = "pet_unequip_response";
    /// <summary>
    /// PetUseSkillBook's value writes 'skillbook' as one word, and PetGoldWater's value below
    /// writes 'goldwater' as one word. Neither can be derived from the mixed-case member name by
    /// splitting at capitals.
    /// </summary>
    public const string PetUseSkillBookRequest = "pet_use_skillbook_request";
    public const string PetUseSkillBookResponse = "pet_use_skillbook_response";
    public const string PetUnlockSlotRequest = "pet_unlock_slot_request";
    public const string PetUnlockSlotResponse = "pet_unlock_slot_response";
    public const string PetGoldWaterRequest = "pet_goldwater_request";
    public const string PetGoldWaterResponse = "pet_goldwater_response";

    /// <summary>
    /// PetLockSkill is a plain pair set apart by blank lines. Its values follow the name word for
    /// word.
    /// </summary>
    public const string PetLockSkillRequest = "pet_lock_skill_request";
    public const string PetLockSkillResponse = "pet_lock_skill_response";

    /// <summary>
    /// PetStorageQuery is a request/response pair, and the two push tags declared after it have no
    /// request partner. The store, withdraw, switch-active and extra-page operations that follow
    /// each go back to the pair pattern.
    /// </summary>
    public const string PetStorageQueryRequest = "pet_storage_query_request";
    public const string PetStorageQueryResponse = "pet_storage_query_response";
    /// <summary>Unsolicited push when any of active + 5 bag changes.</summary>
    public const string PetStoragePush = "pet_storage_push";
    /// <summary>Unsolicited push when character area ("overworld" / "lingtai") changes.</summary>
    public const string OverworldStatusPush = "overworld_status_push";
    public const string PetStoreRequest = "pet_store_request";
    public const string PetStoreResponse = "pet_store_response";
    public const string PetWithdrawRequest = "pet_withdraw_request";
    public const string PetWithdrawResponse = "pet_withdraw_response";
    public const string PetSwitchActiveRequest = "pet_switch_active_request";
    public const string PetSwitchActiveResponse = "pet_switch_active_response";
    public const string PetBuyExtraPageRequest = "pet_buy_extra_page_request";
    public const string PetBuyExtraPageResponse = "pet_buy_extra_page_response";

    /// <summary>
    /// The item-storage group has query, move, discard and organize pairs. All of them put Item
    /// first in both the name and the value.
    /// </summary>
    public const string ItemStorageQueryRequest = "item_storage_query_request";
    public const string ItemStorageQueryResponse = "item_storage_query_response";
    public const string ItemMoveRequest = "item_move_request";
    public const string ItemMoveResponse = "item_move_response";
    public const string ItemDiscardRequest = "item_discard_request";
    public const string ItemDiscardResponse = "item_discard_response";
    public const string ItemOrganizeRequest = "item_organize_request";
    public const string ItemOrganizeResponse = "item_organize_response";

    /// <summary>
    /// AutoBattleConfig splits reading and writing into separate Get and Set pairs, four tags in
    /// total, so a read reply and a write reply carry different tags.
    /// </summary>
    public const string AutoBattleConfigGetRequest = "auto_battle_config_get_request";
    public const string AutoBattleConfigGetResponse = "auto_battle_config_get_response";
    public const string AutoBattleConfigSetRequest = "auto_battle_config_set_request";
    public const string AutoBattleConfigSetResponse = "auto_battle_config_set_response";
    /// <summary>存储↔行囊本体：整理式「存入」，丹药按名称合并入仓（官方 CG_DEPOSIT_ITEM）.</summary>
    public const string ItemDepositAllRequest = "item_deposit_all_request";
    public const string ItemDepositAllResponse = "item_deposit_all_response";
    /// <summary>行囊本体一键卖出（Checked、等级在玩家 (level-30 ≤ reqLevel ≤ level) 虚拟气功的未锁定装备，用装备半价；当前装备/已存入存储的跳过）.</summary>
    public const string ItemSellBagRequest = "item_sell_bag_request";
    public const string ItemSellBagResponse = "item_sell_bag_response";
    public const string ItemToggleLockRequest = "item_toggle_lock_request";
    public const string ItemToggleLockResponse = "item_toggle_lock_response";
    public const string ItemUseRequest = "item_use_request";
    public const string ItemUseResponse = "item_use_response";
    public const string ItemAutoHealRequest = "item_auto_heal_request";
    public const string ItemAutoHealResponse = "item_auto_heal_response";
    /// <summary>
    /// The reincarnation vault has a query pair of its own. The three requests after it share one
    /// response.
    /// </summary>
    public const string ReincarnationVaultQueryRequest = "reincarnation_vault_query_request";
    public const string ReincarnationVaultQueryResponse = "reincarnation_vault_query_response";
    /// <summary>
    /// Memory deposit, memory withdraw and HunYu withdraw have no response constants of their own.
    /// All three use ReincarnationVaultResponse, declared after them, which is a different tag from
    /// ReincarnationVaultQueryResponse.
    /// </summary>
    public const string ReincarnationMemoryDepositRequest = "reincarnation_memory_deposit_request";
    public const string ReincarnationMemoryWithdrawRequest = "reincarnation_memory_withdraw_request";
    /// <summary>
    /// This value writes 'hunyu' as one word, while HunYuGrantedPush below uses 'hun_yu'. The two
    /// spellings are separate strings, and each must be used exactly as written.
    /// </summary>
    public const string ReincarnationHunYuWithdrawRequest = "reincarnation_hunyu_withdraw_request";
    public const string ReincarnationVaultResponse = "reincarnation_vault_response";
    /// <summary>
    /// ReincarnationExecute has its own pair rather than sharing ReincarnationVaultResponse with
    /// the vault operations above.
    /// </summary>
    public const string ReincarnationExecuteRequest = "reincarnation_execute_request";
    public const string ReincarnationExecuteResponse = "reincarnation_execute_response";
    /// <summary>Unsolicited：仙灵图判定解锁后给本人发一枚转生魂玉。</summary>
    public const string HunYuGrantedPush = "hun_yu_granted_push";
    /// <summary>v5.8.59 Unsolicited：推送打开转生仓库。</summary>
    public const string OpenReincarnationVault = "open_reincarnation_vault";
    /// <summary>v5.8.59 Unsolicited：仓库页签变更后主动推送当前转生仓库。</summary>
    public const string ReincarnationVaultPush = "reincarnation_vault_push";

    /// <summary>
    /// ShopQuery and ShopBuy are pairs. OpenShop and OpenPanel, after them, have no suffix and no
    /// partner.
    /// </summary>
    public const string ShopQueryRequest = "shop_query_request";
    public const string ShopQueryResponse = "shop_query_response";
    public const string ShopBuyRequest = "shop_buy_request";
    public const string ShopBuyResponse = "shop_buy_response";
    /// <summary>v5.8.59 Unsolicited：通知客户端打开指定商店。</summary>
    public const string OpenShop = "open_shop";
    /// <summary>v5.8.65 Unsolicited：通知客户端打开 GM 配置中标记的暂未开放界面 (panelKey)。</summary>
    public const string OpenPanel = "open_panel";

    // ─── 飞行区（传送符目的城市，现以活动地点名桥接） ───
    public const string FlyCityListRequest = "fly_city_list_request";
    /// <summary>
    /// FlyCityList and FlyTalismanTeleport are two pairs. Their tags are separate from the CityFlag
    /// and SuperFlag teleport tags in the next group.
    /// </summary>
    public const string FlyCityListResponse = "fly_city_list_response";
    public const string FlyTalismanTeleportRequest = "fly_talisman_teleport_request";
    public const string FlyTalismanTeleportResponse = "fly_talisman_teleport_response";

    // ─── 城市传送符（官方 DataTalentAchievement 44/45 + CityFlagDB.xml，tid 852101/852102） ───
    public const string CityFlagPointsRequest = "city_flag_points_request";
    /// <summary>
    /// CityFlagPoints and CityFlagTeleport are pairs. They are followed by five SuperFlag pairs,
    /// for records, add, overwrite, delete and teleport. Each of those operations has its own
    /// response tag, unlike the furniture group above.
    /// </summary>
    public const string CityFlagPointsResponse = "city_flag_points_response";
    public const string CityFlagTeleportRequest = "city_flag_teleport_request";
    public const string CityFlagTeleportResponse = "city_flag_teleport_response";
    public const string SuperFlagRecordsRequest = "super_flag_records_request";
    public const string SuperFlagRecordsResponse = "super_flag_records_response";
    public const string SuperFlagAddRequest = "super_flag_add_request";
    public const string SuperFlagAddResponse = "super_flag_add_response";
    public const string SuperFlagOverwriteRequest = "super_flag_overwrite_request";
    public const string SuperFlagOverwriteResponse = "super_flag_overwrite_response";
    public const string SuperFlagDeleteRequest = "super_flag_delete_request";
    public const string SuperFlagDeleteResponse = "super_flag_delete_response";
    public const string SuperFlagTeleportRequest = "super_flag_teleport_request";
    public const string SuperFlagTeleportResponse = "super_flag_teleport_response";

    /// <summary>
    /// InventoryRetrieve is a separate pair from MarketRetrieve further down. The values
    /// 'inventory_retrieve_request' and 'market_retrieve_request' do not overlap.
    /// </summary>
    public const string InventoryRetrieveRequest = "inventory_retrieve_request";
    public const string InventoryRetrieveResponse = "inventory_retrieve_response";

    // ─── GM 批量压测 ───
    public const string BattleUnitDumpRequest = "battle_unit_dump_request";
    /// <summary>
    /// The batch test group has three pairs: unit dump, sandbox catalog and sandbox command. Each
    /// response is declared directly after its request.
    /// </summary>
    public const string BattleUnitDumpResponse = "battle_unit_dump_response";
    public const string BattleSandboxCatalogRequest = "battle_sandbox_catalog_request";
    public const string BattleSandboxCatalogResponse = "battle_sandbox_catalog_response";
    public const string BattleSandboxCommandRequest = "battle_sandbox_command_request";
    public const string BattleSandboxCommandResponse = "battle_sandbox_command_response";

    // ─── 地图飞行（小地图小飞机 + 中键随飞地标传送）───
    public const string MapFlightRequest = "map_flight_request";
    public const string MapFlightResponse = "map_flight_response";
    /// <summary>
    /// MapFlightState sits between the flight pair and the pathfind pair, but it has neither suffix
    /// and no partner of its own.
    /// </summary>
    public const string MapFlightState = "map_flight_state";
    public const string MapPathfindRequest = "map_pathfind_request";
    public const string MapPathfindResponse = "map_pathfind_response";

    // ─── GM 定向加物（按 ItemId / TotalEffect 公式生成）───
    public const string DescribeItemRequest = "describe_item_request";
    /// <summary>
    /// DescribeItem, GrantRawItem, ClearBag and GrantableItemIds are the four request/response
    /// pairs in this group.
    /// </summary>
    public const string DescribeItemResponse = "describe_item_response";
    public const string GrantRawItemRequest = "grant_raw_item_request";
    public const string GrantRawItemResponse = "grant_raw_item_response";
    public const string ClearBagRequest = "clear_bag_request";
    public const string ClearBagResponse = "clear_bag_response";
    public const string GrantableItemIdsRequest = "grantable_item_ids_request";
    public const string GrantableItemIdsResponse = "grantable_item_ids_response";

    // ─── 装备强化 / 宝石合成 ───
    public const string ForgeEquipRequest = "forge_equip_request";
    public const string ForgeEquipResponse = "forge_equip_response";
    public const string GemSynthesizeRequest = "gem_synthesize_request";
    public const string GemSynthesizeResponse = "gem_synthesize_response";

    // ─── v5.8.62 修补 / 镶嵌 ───
    public const string RepairEquipRequest = "repair_equip_request";
    public const string RepairEquipResponse = "repair_equip_response";
    public const string GemInlayRequest = "gem_inlay_request";
    public const string GemInlayResponse = "gem_inlay_response";
    /// <summary>
    /// LingShiTraitOp's value writes 'lingshi' as one word, although the mixed-case name suggests
    /// two.
    /// </summary>
    public const string LingShiTraitOpRequest = "lingshi_trait_op_request";
    public const string LingShiTraitOpResponse = "lingshi_trait_op_response";
    public const string EquipCraftExOpRequest = "equip_craft_ex_op_request";
    public const string EquipCraftExOpResponse = "equip_craft_ex_op_response";

    // ─── v5.8.62.1 Admin GM：生活资源通用入账 ───
    public const string GrantResourceRequest = "grant_resource_request";
    /// <summary>
    /// GrantResource is a single pair on its own under its section heading.
    /// </summary>
    public const string GrantResourceResponse = "grant_resource_response";

    // ─── v6.0.16 生活技能装配（Admin 测试桩） ───
    public const string SetLifeSkillRequest = "set_life_skill_request";
    /// <summary>
    /// SetLifeSkill, LifeForgeSync, LearnLifeSkill and GrantProficiency are four pairs.
    /// LifeForgeSync is another Sync member that has a request and a response.
    /// </summary>
    public const string SetLifeSkillResponse = "set_life_skill_response";
    public const string LifeForgeSyncRequest = "life_forge_sync_request";
    public const string LifeForgeSyncResponse = "life_forge_sync_response";
    public const string LearnLifeSkillRequest = "learn_life_skill_request";
    public const string LearnLifeSkillResponse = "learn_life_skill_response";
    public const string GrantProficiencyRequest = "grant_proficiency_request";
    public const string GrantProficiencyResponse = "grant_proficiency_response";

    // ─── v6.0.17 鉴定 ───
    public const string IdentifyItemRequest = "identify_item_request";
    /// <summary>
    /// IdentifyItem and IdentifyAll are separate pairs, so replies to a single identification and
    /// to a bulk one carry different tags.
    /// </summary>
    public const string IdentifyItemResponse = "identify_item_response";
    public const string IdentifyAllRequest = "identify_all_request";
    public const string IdentifyAllResponse = "identify_all_response";

    // ─── v5.8.62 阅势兑换 ───
    public const string ConvertEquipRequest = "convert_equip_request";
    public const string ConvertEquipResponse = "convert_equip_response";
    /// <summary>v5.8.64 物品目录热加载（合蔻丁）.</summary>
    public const string ItemCatalogRequest = "item_catalog_request";
    /// <summary>
    /// The catalog run defines one pair per catalog kind: item, equip config, encyclopedia config,
    /// pet, NPC, skill, jingmai and battle unit. Each response value is its request value with
    /// '_request' replaced by '_response'.
    /// </summary>
    public const string ItemCatalogResponse = "item_catalog_response";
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
    /// <summary>状态 VFX 映射目录请求: 服务器 → 仙灵录.当前仅用于地图 NAH* 特效提示.</summary>
    public const string StatusVisualCatalogRequest = "status_visual_catalog_request";
    public const string StatusVisualCatalogResponse = "status_visual_catalog_response";
    /// <summary>统一特效资源目录请求：状态/Buff、技能、用品、宠物 Skill/技能书、环境和 UI 导航图标。</summary>
    public const string EffectVisualCatalogRequest = "effect_visual_catalog_request";
    public const string EffectVisualCatalogResponse = "effect_visual_catalog_response";
    /// <summary>官方原生小地图视图请求：服务器 → MapServerScript UtilityForMapServerScript.getRadarData.</summary>
    public const string OfficialMinimapViewRequest = "official_minimap_view_request";
    public const string OfficialMinimapViewResponse = "official_minimap_view_response";
    /// <summary>地图/宠物环境音镜像目录请求.</summary>
    public const string MapSoundCatalogRequest = "map_sound_catalog_request";
    public const string MapSoundCatalogResponse = "map_sound_catalog_response";

    // ─── 留言板 ───
    public const string ListMessagesRequest = "list_messages_request";
    /// <summary>
    /// The message-board group has list, post, like and admin-op pairs, all with full '_request'
    /// and '_response' values.
    /// </summary>
    public const string ListMessagesResponse = "list_messages_response";
    public const string PostMessageRequest = "post_message_request";
    public const string PostMessageResponse = "post_message_response";
    public const string LikeMessageRequest = "like_message_request";
    public const string LikeMessageResponse = "like_message_response";
    public const string AdminMessageOpRequest = "admin_message_op_request";
    public const string AdminMessageOpResponse = "admin_message_op_response";

    // ─── 全服聊天 ───
    /// <summary>Client → Server：发送聊天消息.</summary>
    public const string ChatSendRequest = "chat_send_request";
    /// <summary>
    /// ChatSendResponse and ChatHistoryResponse are the replies to the two chat requests. ChatPush,
    /// declared between them, has no request partner.
    /// </summary>
    public const string ChatSendResponse = "chat_send_response";
    /// <summary>Server → Client (unsolicited)：推送聊天消息.</summary>
    public const string ChatPush = "chat_push";
    /// <summary>Client → Server：请求最近聊天历史.</summary>
    public const string ChatHistoryRequest = "chat_history_request";
    public const string ChatHistoryResponse = "chat_history_response";

    // ─── 多人地图 玩家位置同步 ───
    /// <summary>Server → Client (unsolicited)：同地图玩家位置快照（300ms 节流、单帧广播）.</summary>
    public const string MapPlayerSync = "map_player_sync";

    /// <summary>Server → Client (unsolicited)：只让目标客户端刷新 DefaultChar。</summary>
    public const string CharacterStatePushed = "character_state_pushed";
    /// <summary>v3.3：Admin 热重载配置.</summary>
    public const string ConfigReloaded = "config_reloaded";

    /// <summary>v3.15.3：公告文本拉取（官方 CG_QUERY_ANNOUNCEMENT_TEXT）.</summary>
    public const string AnnouncementTextRequest = "announcement_text_request";
    public const string AnnouncementTextResponse = "announcement_text_response";

    /// <summary>v5.14.1: Server → Client — 昼夜周期状态同步。</summary>
    public const string DayNightSync = "day_night_sync";

    /// <summary>v5.14.2：Server → Client — 天气状态同步。每张地图一个独立天气状态。</summary>
    public const string WeatherSync = "weather_sync";

    /// <summary>v5.14.2: Client → Server — GM 命令请求：强制指定某张地图的当前天气型（调试用）.</summary>
    public const string WeatherDebugSetRequest = "weather_debug_set_request";
    /// <summary>v5.14.2: Server → Client (Reply/响应) — 上面请求的应答（true/false）.</summary>
    public const string WeatherDebugSetResponse = "weather_debug_set_response";

    /// <summary>对话系统（官方 CG_DIALOGUE_OPEN）—— 打开 NPC 对话、录入选项（本 phase 最小桩）.</summary>
    public const string DialogueOpenRequest = "dialogue_open_request";
    /// <summary>
    /// DialogueOpen and DialogueChoose are separate pairs, so opening a dialogue and choosing an
    /// option carry distinct tags in both directions.
    /// </summary>
    public const string DialogueOpenResponse = "dialogue_open_response";
    public const string DialogueChooseRequest = "dialogue_choose_request";
    public const string DialogueChooseResponse = "dialogue_choose_response";

    /// <summary>v5.8.59 Unsolicited：传送事件（角色成功切换地图后推送，客户端收到后传送到新地图）.</summary>
    public const string TeleportEvent = "teleport_event";

    /// <summary>v5.8.61 QA：开发者测试传送（VIP 周年后），传送目标依据权限快照授权.</summary>
    public const string MapTestTeleportRequest = "map_test_teleport_request";
    public const string MapTestTeleportResponse = "map_test_teleport_response";

    /// <summary>v5.8.61 QA：VIP 周年后配置的主录入传送拦截推送（MAP_050215_MAP_TELEP_05）.</summary>
    public const string PassTicketGateBlockedPush = "pass_ticket_gate_blocked_push";

    /// <summary>v5.8.62（留言系统补齐）留言板 / 灵异事件 / NPC 对话 海母界面目录请求：
    /// Client → Server；Server → 海母界面快照（按角色权限授权发言 / 阅读 / 进入对话的条目集合 + 24h 流量摘要）.</summary>
    public const string YingShenTuCatalogRequest = "ying_shen_tu_catalog_request";
    public const string YingShenTuCatalogResponse = "ying_shen_tu_catalog_response";

    /// <summary>v5.8.62 Unsolicited：海母界面某条目解锁/撤回推送。
    /// 通知客户端刷新条目状态（入口高亮 / NPC 气泡色板）.</summary>
    public const string YingShenTuUnlockNotify = "ying_shen_tu_unlock_notify";

    // ─── v5.8.65 寄卖行（市场）───
    /// <summary>寄卖行：Client → Server；Server → 市场列表分页查询.</summary>
    public const string MarketBrowseRequest = "market_browse_request";
    /// <summary>
    /// Every market operation here (browse, list item, list pet, buy, retrieve, closed, fee preview
    /// and sell catalog) has its own request tag and response tag. MarketUpdatePush is the one
    /// market member without a partner.
    /// </summary>
    public const string MarketBrowseResponse = "market_browse_response";

    /// <summary>Client → Server；从行囊挂单物品.</summary>
    public const string MarketListItemRequest = "market_list_item_request";
    public const string MarketListItemResponse = "market_list_item_response";

    /// <summary>（入口补货）：Client → Server；从行囊挂单宠物（取走记忆魂玉，按 totalEffect 强制定价）.</summary>
    public const string MarketListPetRequest = "market_list_pet_request";
    public const string MarketListPetResponse = "market_list_pet_response";

    /// <summary>Client → Server；购买商品（礼不换换失败）.</summary>
    public const string MarketBuyRequest = "market_buy_request";
    public const string MarketBuyResponse = "market_buy_response";

    /// <summary>Client → Server；撤回挂单.</summary>
    public const string MarketRetrieveRequest = "market_retrieve_request";
    public const string MarketRetrieveResponse = "market_retrieve_response";

    /// <summary>Client 关闭寄卖行.</summary>
    public const string MarketClosedRequest = "market_closed_request";
    public const string MarketClosedResponse = "market_closed_response";

    /// <summary>Server → Client（推送）；寄卖行挂单 / 购买 / 撤回事件后向所有玩家广播.</summary>
    public const string MarketUpdatePush = "market_update_push";

    /// <summary>v5.8.66 寄卖行 UI 重构：Client → Server；按当前表单参数（levelReq + life + feeLevel）查询官方公式给出的交易手续费预览（MarketMgr::calculateFee）.</summary>
    public const string MarketFeePreviewRequest = "market_fee_preview_request";
    public const string MarketFeePreviewResponse = "market_fee_preview_response";

    /// <summary>v5.8.66 寄卖行 UI 重构：Client → Server；服务端把当前角色行囊里"未锁定 / 未存入存储 / 未装备"的物品序列化成精简卡片返回，前端渲染为挂单 2 的卡片网格.</summary>
    public const string MarketSellCatalogRequest = "market_sell_catalog_request";
    public const string MarketSellCatalogResponse = "market_sell_catalog_response";

    // ─── v5.8.64 任务系统──────────────────────────────────────
    /// <summary>v5.8.64：Client → Server；查询当前角色任务列表.</summary>
    public const string QuestListRequest = "quest_list_request";
    /// <summary>v5.8.64：Server → Client.</summary>
    public const string QuestListResponse = "quest_list_response";
    /// <summary>v5.8.64：Server → Client（unsolicited）; 任务状态变更通知（接取 / 完成 / 失败）.</summary>
    public const string QuestSyncEvent = "quest_sync_event";
    /// <summary>v1.2（取消追踪）：Client → Server，请求取消当前追踪（UI 上仅 1 条）.</summary>
    public const string QuestCancelRequest = "quest_cancel_req";
    /// <summary>v1.2: Server → Client.</summary>
    public const string QuestCancelResponse = "quest_cancel_resp";

    /// <summary>任务完成奖励可选择二选一弹窗：Server → Client（unsolicited）「请选择您的奖励」</summary>
    public const string QuestRewardChoicePrompt = "quest_reward_choice_prompt";
    /// <summary>任务完成奖励二选一选择确认：Client → Server.</summary>
    public const string QuestRewardChoiceRequest = "quest_reward_choice_req";
    /// <summary>任务完成奖励二选一选择确认 Response: Server → Client.</summary>
    public const string QuestRewardChoiceResponse = "quest_reward_choice_resp";
    /// <summary>严格对标官方头顶任务标亮符号：Client → Server，响应前请求当前地图全部可见 NPC 标记.</summary>
    public const string NpcQuestMarkersQueryRequest = "npc_quest_markers_req";
    /// <summary>严格对标官方头顶任务标亮符号 Response: Server → Client.</summary>
    public const string NpcQuestMarkersQueryResponse = "npc_quest_markers_resp";
    /// <summary>v5.8.64 头顶任务星星：Server → Client（unsolicited）; 同地图玩家任务状态变更时触发该地图可见角色重查.</summary>
    public const string NpcQuestMarkersSyncEvent = "npc_quest_markers_sync_event";

    // ─── v5.8.64.1 成就系统───────────────────────────────────
    public const string AchievementListRequest = "achievement_list_req";
    /// <summary>
    /// The achievement group uses the shorter value suffixes '_req' and '_resp', while its member
    /// names keep Request and Response. The same shortening appears in the title, bounty, mail and
    /// several quest values. A peer that sends 'achievement_list_request' does not match this
    /// value.
    /// </summary>
    public const string AchievementListResponse = "achievement_list_resp";
    public const string AchievementClaimRequest = "achievement_claim_req";
    public const string AchievementClaimResponse = "achievement_claim_resp";
    public const string AchievementClaimMilestoneRequest = "achievement_claim_milestone_req";
    public const string AchievementClaimMilestoneResponse = "achievement_claim_milestone_resp";
    public const string AchievementClaimAllRequest = "achievement_claim_all_req";
    public const string AchievementClaimAllResponse = "achievement_claim_all_resp";
    public const string AchievementShareRequest = "achievement_share_req";
    public const string AchievementShareResponse = "achievement_share_resp";
    public const string AchievementDebugRequest = "achievement_debug_req";
    public const string AchievementDebugResponse = "achievement_debug_resp";
    /// <summary>
    /// AchievementUnlockedEvent and AchievementSyncEvent end in Event and have no request partner.
    /// </summary>
    public const string AchievementUnlockedEvent = "achievement_unlocked_event";
    public const string AchievementSyncEvent = "achievement_sync_event";
    /// <summary>
    /// TitleList and TitleEquip are pairs within the achievement group, with '_req' and '_resp'
    /// values. TitleEquippedPush, declared after them, has no partner.
    /// </summary>
    public const string TitleListRequest = "title_list_req";
    public const string TitleListResponse = "title_list_resp";
    public const string TitleEquipRequest = "title_equip_req";
    public const string TitleEquipResponse = "title_equip_resp";
    /// <summary>v5.8.66 成就界面完善：服务器推送「当前装备称号」广播给周围玩家（头顶 / 名字条显示）.</summary>
    public const string TitleEquippedPush = "title_equipped_push";

    // ─── v5.8.65 悬赏任务板 ───
    public const string DailyBountyListRequest = "daily_bounty_list_req";
    /// <summary>
    /// The bounty list request is declared beside DailyBountySyncEvent, which carries the event
    /// suffix. Accept and submit, which follow, are ordinary pairs with '_req' and '_resp' values.
    /// </summary>
    public const string DailyBountySyncEvent = "daily_bounty_sync_event";
    public const string DailyBountyAcceptRequest = "daily_bounty_accept_req";
    public const string DailyBountyAcceptResponse = "daily_bounty_accept_resp";
    public const string DailyBountySubmitRequest = "daily_bounty_submit_req";
    public const string DailyBountySubmitResponse = "daily_bounty_submit_resp";

    // ─── v5.8.70 钱包 + 行囊事件推送（unsolicited）───
    /// <summary>v5.8.70 钱包事件推送（unsolicited）.</summary>
    public const string WalletSync = "wallet_sync";
    /// <summary>v5.8.70 行囊 / 装备 / 宝石 / 敏捷台 / 修补台 / 镶嵌 全端事件广播（unsolicited）.</summary>
    public const string InventorySync = "inventory_sync";

    // ─── 战斗内背包道具使用（CanUse=7/8，局内 HP 复活 / 灵力药水）───
    public const string BattleItemsRequest = "battle_items_request";
    /// <summary>
    /// BattleItems and ItemTooltipScore are plain pairs whose values keep the full '_request' and
    /// '_response' endings.
    /// </summary>
    public const string BattleItemsResponse = "battle_items_response";
    public const string ItemTooltipScoreRequest = "item_tooltip_score_request";
    public const string ItemTooltipScoreResponse = "item_tooltip_score_response";
    public const string ContentNpcInteractRequest = "content_npc_interact_request";
    public const string ContentNpcInteractResponse = "content_npc_interact_response";
    /// <summary>
    /// ContentNpcViewPush has the value 'content_npc_view', without the push ending its name has.
    /// Name and value do not correspond word for word here.
    /// </summary>
    public const string ContentNpcViewPush = "content_npc_view";
    public const string ContentNpcViewAckRequest = "content_npc_view_ack_request";
    public const string ContentNpcViewAckResponse = "content_npc_view_ack_response";
    public const string ContentSceneScopeRequest = "content_scene_scope_request";
    public const string ContentSceneScopeResponse = "content_scene_scope_response";
    /// <summary>服务端推送的正式迁移前置帧；客户端 ACK 后才 push 目的图 MapEnter。</summary>
    public const string ContentTravelPrepare = "content_travel_prepare";
    /// <summary>
    /// ContentTravelAck is the request/response pair declared after ContentTravelPrepare. The
    /// prepare tag and the two ack tags are three distinct strings.
    /// </summary>
    public const string ContentTravelAckRequest = "content_travel_ack_request";
    public const string ContentTravelAckResponse = "content_travel_ack_response";
    /// <summary>服务端权威路线寻路/移动请求——客户端向服务端提交移动申请，服务端完整执行 BFS 寻路和运动 tick。</summary>
    public const string ContentWorldMotionRequest = "content_world_motion_request";
    public const string ContentWorldMotionResponse = "content_world_motion_response";
    /// <summary>服务端推送 session 级别的世界运动进度（路线坐标、timing、速度忙态、时间戳）。</summary>
    public const string ContentWorldMotionPush = "content_world_motion_push";
    /// <summary>客户端 ACK 世界运动推送。</summary>
    public const string ContentWorldMotionAckRequest = "content_world_motion_ack_request";
    public const string ContentWorldMotionAckResponse = "content_world_motion_ack_response";
    /// <summary>
    /// ContentSceneReady, ContentNpcRefresh and ContentRunStart follow the pair pattern.
    /// ContentSceneScopeNeeded and ContentNpcRefreshNeeded end in Needed and have no partner.
    /// </summary>
    public const string ContentSceneReadyRequest = "content_scene_ready_request";
    public const string ContentSceneReadyResponse = "content_scene_ready_response";
    public const string ContentSceneScopeNeeded = "content_scene_scope_needed";
    public const string ContentNpcRefreshRequest = "content_npc_refresh_request";
    public const string ContentNpcRefreshResponse = "content_npc_refresh_response";
    public const string ContentNpcRefreshNeeded = "content_npc_refresh_needed";
    public const string ContentRunStartRequest = "content_run_start_request";
    public const string ContentRunStartResponse = "content_run_start_response";
    /// <summary>
    /// ContentPresentBatch has no suffix and is followed by the ContentPresentAck request/response
    /// pair. The batch tag and the two ack tags are separate strings.
    /// </summary>
    public const string ContentPresentBatch = "content_present_batch";
    public const string ContentPresentAckRequest = "content_present_ack_request";
    public const string ContentPresentAckResponse = "content_present_ack_response";
    /// <summary>
    /// Run state and run abort are request/response pairs, each with its own response constant.
    /// </summary>
    public const string ContentRunStateRequest = "content_run_state_request";
    public const string ContentRunStateResponse = "content_run_state_response";
    public const string ContentRunAbortRequest = "content_run_abort_request";
    public const string ContentRunAbortResponse = "content_run_abort_response";
    /// <summary>
    /// ContentBattleStart, ContentBattleContinue and ContentSpawnSync stand alone, with no Request
    /// or Response form.
    /// </summary>
    public const string ContentBattleStart = "content_battle_start";
    public const string ContentBattleContinue = "content_battle_continue";
    public const string ContentSpawnSync = "content_spawn_sync";
    public const string ContentInteractRequest = "content_interact_request";
    public const string ContentInteractResponse = "content_interact_response";
    public const string ContentPanelSubmitRequest = "content_panel_submit_request";
    public const string ContentPanelSubmitResponse = "content_panel_submit_response";
    /// <summary>
    /// ContentPanelShow and TutorialGuidePush have no partner tags. The panel submit pair above is
    /// the one content-panel member with a request.
    /// </summary>
    public const string ContentPanelShow = "content_panel_show";
    public const string TutorialGuidePush = "tutorial_guide_push";
    /// <summary>
    /// Seen-lines sync and seen-lines mark are two separate pairs.
    /// </summary>
    public const string ContentSeenLinesSyncRequest = "content_seen_lines_sync_request";
    public const string ContentSeenLinesSyncResponse = "content_seen_lines_sync_response";
    public const string ContentSeenLinesMarkRequest = "content_seen_lines_mark_request";
    public const string ContentSeenLinesMarkResponse = "content_seen_lines_mark_response";

    // ─── 《残影巡狩》v1.1.4 剪影 hunt —— GM 激活 / 内容运行时管线承接 ───
    /// <summary>Server → Client（push）：当前角色每次进入地图时若残影处于激活态，推送一次开始提示（剪影 hunt 是 chapter 末尾紧接的最后阶段）.</summary>
    public const string SilhouetteHuntStatePush = "silhouette_hunt_state_push";
    /// <summary>GM-only：激活《残影巡狩》，让内容运行时管线方拾起对应 chapter 的 hunt DAG.</summary>
    public const string SilhouetteHuntActivateRequest = "silhouette_hunt_activate_request";
    public const string SilhouetteHuntActivateResponse = "silhouette_hunt_activate_response";
    /// <summary>GM-only：查询 / 打印当前角色 ContentHuntState（runtime FlagInt / FlagStr 全表），仅调试可见；不计入运行时存档再读取.</summary>
    public const string SilhouetteHuntQueryRequest = "silhouette_hunt_query_request";
    public const string SilhouetteHuntQueryResponse = "silhouette_hunt_query_response";

    // ─── v5.8.66 阳阳幻录（1.15.4 起早搭）───
    public const string YinYangLedgerOpenPush = "yin_yang_ledger_open_push";
    /// <summary>
    /// YinYangLedgerOpenPush stands alone, and the ledger choice is a request/response pair.
    /// </summary>
    public const string YinYangLedgerChooseRequest = "yin_yang_ledger_choose_request";
    public const string YinYangLedgerChooseResponse = "yin_yang_ledger_choose_response";

    /// <summary>v5.8：官方运行数据热更新清单.</summary>
    public const string OfficialRuntimeDataManifestRequest = "official_runtime_data_manifest_request";
    /// <summary>
    /// The runtime data exchange has a manifest pair and a file pair, four tags in all.
    /// </summary>
    public const string OfficialRuntimeDataManifestResponse = "official_runtime_data_manifest_response";
    public const string OfficialRuntimeDataFileRequest = "official_runtime_data_file_request";
    public const string OfficialRuntimeDataFileResponse = "official_runtime_data_file_response";

    // ─── v5.8.62 重修：技能皮肤 / 演武特效 ───
    public const string GetSkillSkinCatalogRequest = "get_skill_skin_catalog_request";
    /// <summary>
    /// Skill skins and perform effects each have a Get catalog pair and a Set equip pair.
    /// </summary>
    public const string GetSkillSkinCatalogResponse = "get_skill_skin_catalog_response";
    public const string SetSkillSkinEquipRequest = "set_skill_skin_equip_request";
    public const string SetSkillSkinEquipResponse = "set_skill_skin_equip_response";
    public const string GetPerformEffectCatalogRequest = "get_perform_effect_catalog_request";
    public const string GetPerformEffectCatalogResponse = "get_perform_effect_catalog_response";
    public const string SetPerformEffectEquipRequest = "set_perform_effect_equip_request";
    public const string SetPerformEffectEquipResponse = "set_perform_effect_equip_response";

    // ─── v5.8.98 坐骑系统 ────────────────────────────────
    /// <summary>v5.8.98 坐骑：查询当前角色坐骑面板.</summary>
    public const string GetMountListRequest = "get_mount_list_request";
    /// <summary>
    /// Every mount operation in this group, from list through release, is a request/response pair,
    /// with each response declared directly after its request.
    /// </summary>
    public const string GetMountListResponse = "get_mount_list_response";
    /// <summary>v5.8.98 坐骑：身上放入一只坐骑.</summary>
    public const string GrantMountRequest = "grant_mount_request";
    public const string GrantMountResponse = "grant_mount_response";
    /// <summary>v5.8.98 坐骑：上/下坐骑.</summary>
    public const string RideMountRequest = "ride_mount_request";
    public const string RideMountResponse = "ride_mount_response";
    /// <summary>v5.8.98 坐骑：切換主屬性（runtime 阴阳==1 才可）.</summary>
    public const string ChangeMountMainAttrRequest = "change_mount_main_attr_request";
    public const string ChangeMountMainAttrResponse = "change_mount_main_attr_response";
    /// <summary>v5.8.98 坐骑：喂養好感度.</summary>
    public const string FeedMountGoodwillRequest = "feed_mount_goodwill_request";
    public const string FeedMountGoodwillResponse = "feed_mount_goodwill_response";
    /// <summary>v5.8.98-fix3：喂養饱食度（GM 指令式入口，免费不消耗坐骑行营时间；恢复坐骑 satietyVal）.</summary>
    public const string FeedMountSatietyRequest = "feed_mount_satiety_request";
    public const string FeedMountSatietyResponse = "feed_mount_satiety_response";
    /// <summary>v1.1.13：查询 / 设置当前骑乘坐骑的自动喂饱配置.</summary>
    public const string AutoFeedMountSatietyRequest = "auto_feed_mount_satiety_request";
    /// <summary>
    /// FeedMountSatiety and AutoFeedMountSatiety are distinct pairs. The automatic value starts
    /// with 'auto_', so neither tag matches the other.
    /// </summary>
    public const string AutoFeedMountSatietyResponse = "auto_feed_mount_satiety_response";
    /// <summary>v1.1.13.1：主动使用坐骑道具（喂养 / 复活 / 技能书），Success=false 时客户端撤销乐观消耗.</summary>
    public const string UseMountItemRequest = "use_mount_item_request";
    public const string UseMountItemResponse = "use_mount_item_response";
    /// <summary>v5.8.98 坐骑：行营修行经验（仅实际增量才扣坐骑 stamina）.</summary>
    public const string TrainMountExpRequest = "train_mount_exp_request";
    public const string TrainMountExpResponse = "train_mount_exp_response";
    /// <summary>v5.8.98 坐骑：进入宠物坐骑（自动卸行装以腾书囊容量.）.</summary>
    public const string ControlPetMountRequest = "control_pet_mount_request";
    public const string ControlPetMountResponse = "control_pet_mount_response";
    /// <summary>v5.8.98 坐骑：退出宠物坐骑（自动装回行装.）.</summary>
    public const string UncontrolPetMountRequest = "uncontrol_pet_mount_request";
    /// <summary>
    /// ControlPetMount and UncontrolPetMount are separate pairs rather than one toggle tag, so
    /// entering and leaving use different tags in both directions.
    /// </summary>
    public const string UncontrolPetMountResponse = "uncontrol_pet_mount_response";
    /// <summary>v5.8.98 坐骑：學習坐骑技能.</summary>
    public const string LearnMountSkillRequest = "learn_mount_skill_request";
    public const string LearnMountSkillResponse = "learn_mount_skill_response";
    /// <summary>v5.8.98 坐骑：兌換坐骑技能點.</summary>
    public const string ExchangeMountSkillPointRequest = "exchange_mount_skill_point_request";
    public const string ExchangeMountSkillPointResponse = "exchange_mount_skill_point_response";
    /// <summary>v5.8.98-fix: 重置坐骑技能，返还点数并支付官方重置费用.</summary>
    public const string ResetMountSkillsRequest = "reset_mount_skills_request";
    public const string ResetMountSkillsResponse = "reset_mount_skills_response";
    /// <summary>v5.8.98 坐骑：佩戴坐骑行装（服务端在改 PS 前预检 mountGear.Enable）.</summary>
    public const string EquipMountOrnamentRequest = "equip_mount_ornament_request";
    public const string EquipMountOrnamentResponse = "equip_mount_ornament_response";
    /// <summary>v5.8.98 坐骑：摘下坐骑行装（行囊满时客户端提示；后端兜底挂邮件）.</summary>
    public const string UnequipMountOrnamentRequest = "unequip_mount_ornament_request";
    public const string UnequipMountOrnamentResponse = "unequip_mount_ornament_response";
    /// <summary>v5.8.98 坐骑：升级坐骑行装.</summary>
    public const string UpgradeMountOrnamentRequest = "upgrade_mount_ornament_request";
    public const string UpgradeMountOrnamentResponse = "upgrade_mount_ornament_response";
    /// <summary>v5.8.98 坐骑：坐骑染色.</summary>
    public const string DyeMountRequest = "dye_mount_request";
    public const string DyeMountResponse = "dye_mount_response";
    /// <summary>v5.8.98 坐骑：坐骑改名.</summary>
    public const string RenameMountRequest = "rename_mount_request";
    public const string RenameMountResponse = "rename_mount_response";
    /// <summary>v5.8.98 坐骑：设置战斗坐骑（仅坐骑方（坐骑面板），宠物方不出参数）.</summary>
    public const string SetMountWarRideRequest = "set_mount_war_ride_request";
    public const string SetMountWarRideResponse = "set_mount_war_ride_response";
    /// <summary>v5.8.98 坐骑：放生坐骑.</summary>
    public const string ReleaseMountRequest = "release_mount_request";
    public const string ReleaseMountResponse = "release_mount_response";

    // ─── v5.8.91: 祯麟/赛瑶同伴系统 ─────────────────────
    /// <summary>查询颐录所有可用的祯麟/赛瑶/赛幽图鉴条目.</summary>
    public const string GetCutePetCatalogRequest = "get_cutepet_catalog_request";
    /// <summary>
    /// The cutepet values write 'cutepet' as one word, although the member names split it as
    /// CutePet.
    /// </summary>
    public const string GetCutePetCatalogResponse = "get_cutepet_catalog_response";
    /// <summary>选择/更换当前携带的祯麟/赛瑶/赛幽.</summary>
    public const string SelectCutePetRequest = "select_cutepet_request";
    public const string SelectCutePetResponse = "select_cutepet_response";
    /// <summary>为当前祯麟/赛瑶/赛幽取一个新名字.</summary>
    public const string RenameCutePetRequest = "rename_cutepet_request";
    public const string RenameCutePetResponse = "rename_cutepet_response";
    /// <summary>切换当前祯麟/赛瑶/赛幽的显示状态（收回/跟随）.</summary>
    public const string SetCutePetVisibleRequest = "set_cutepet_visible_request";
    public const string SetCutePetVisibleResponse = "set_cutepet_visible_response";

    /// <summary>v5.8.92: 通过active tcp向同地图另一角色赠送道具.</summary>
    public const string GiveItemRequest = "give_item_request";
    public const string GiveItemResponse = "give_item_response";

    /// <summary>resolve_model_bindings command-channel 请求/响应.</summary>
    public const string ResolveModelBindingsRequest = "resolve_model_bindings";
    /// <summary>
    /// The model-bindings request value is 'resolve_model_bindings' with no suffix, while this
    /// response value ends in '_response'. The pair is linked only by these exact strings.
    /// </summary>
    public const string ResolveModelBindingsResponse = "resolve_model_bindings_response";

    /// <summary>统一 runtime visual descriptor 快照拉取（地图/角色/宠物/坐骑对齐层）.</summary>
    public const string ResolveRuntimeVisualRequest = "resolve_runtime_visual_request";
    public const string ResolveRuntimeVisualResponse = "resolve_runtime_visual_response";

    // ─── 圣灵邮箱（MailMgr）—— 活动/奖励/系统投递 ───
    public const string MailListRequest = "mail_list_req";
    /// <summary>
    /// Mail list, mark-read, claim, claim-all and delete are pairs with '_req' and '_resp' values.
    /// MailNewNotifyEvent and MailSyncEvent have no request partner.
    /// </summary>
    public const string MailListResponse = "mail_list_resp";
    public const string MailMarkReadRequest = "mail_mark_read_req";
    public const string MailMarkReadResponse = "mail_mark_read_resp";
    public const string MailClaimRequest = "mail_claim_req";
    public const string MailClaimResponse = "mail_claim_resp";
    public const string MailClaimAllRequest = "mail_claim_all_req";
    public const string MailClaimAllResponse = "mail_claim_all_resp";
    public const string MailDeleteRequest = "mail_delete_req";
    public const string MailDeleteResponse = "mail_delete_resp";
    public const string MailNewNotifyEvent = "mail_new_notify_event";
    /// <summary>v1.1.13.3: 轻量邮件红点拉取 / 推送（unsolicited），只携带 unreadCount / unclaimedCount，
    /// 不包含完整邮件列表；上线 / 收到新邮件 / 读取 / 领取 / 删除后由服务端下发，
    /// 客户端只用于刷新右下角红点（不弹气泡、不扰动完整邮件面板）。</summary>
    public const string MailSyncEvent = "mail_sync_event";

    /// <summary>v5.8.64.x（天眼索敌）NPC 任务目标索敌.</summary>
    public const string QuestTianyanLocateRequest = "quest_tianyan_locate_req";
    public const string QuestTianyanLocateResponse = "quest_tianyan_locate_resp";

    // ─── 战斗结算（out-of-band settlement query）───
    /// <summary>战斗结算查询.</summary>
    public const string BattleSettlementQueryRequest = "battle_settlement_query_request";
    /// <summary>
    /// Settlement query and settlement ack are separate pairs. The ack has a Response constant of
    /// its own.
    /// </summary>
    public const string BattleSettlementQueryResponse = "battle_settlement_query_response";

    /// <summary>拉取握手确认：客户端 close 弹窗前发 ACK（fire-and-forget）.</summary>
    public const string BattleSettlementAckRequest = "battle_settlement_ack_request";
    public const string BattleSettlementAckResponse = "battle_settlement_ack_response";

    // ─── PVE 战死复活 ───
    /// <summary>战死自动退出使用的PVE复活请求命令，绑定当前权威战斗会话身份.</summary>
    public const string BattleReviveRequest = "battle_revive_request";
    public const string BattleReviveResponse = "battle_revive_response";

    // ─── v3.20 拂鼓灵宝（SoulArtifactMgr）───
    public const string GetFaBaoLingBaoListRequest = "get_fabao_lingbao_list_request";
    /// <summary>
    /// The fabao group has list, equip, unequip, cultivate and aura-replenish pairs, each set apart
    /// by a blank line.
    /// </summary>
    public const string GetFaBaoLingBaoListResponse = "get_fabao_lingbao_list_response";

    public const string EquipFaBaoLingBaoRequest = "equip_fabao_lingbao_request";
    public const string EquipFaBaoLingBaoResponse = "equip_fabao_lingbao_response";

    public const string UnequipFaBaoLingBaoRequest = "unequip_fabao_lingbao_request";
    public const string UnequipFaBaoLingBaoResponse = "unequip_fabao_lingbao_response";

    public const string CultivateFaBaoLingBaoRequest = "cultivate_fabao_lingbao_request";
    public const string CultivateFaBaoLingBaoResponse = "cultivate_fabao_lingbao_response";

    public const string ReplenishFaBaoAuraRequest = "replenish_fabao_aura_request";
    public const string ReplenishFaBaoAuraResponse = "replenish_fabao_aura_response";

    public const string ExpandPetCarryRequest = "expand_pet_carry_request";
    /// <summary>
    /// ExpandPetCarry sits within the fabao group but is named for pets. It is an ordinary
    /// request/response pair.
    /// </summary>
    public const string ExpandPetCarryResponse = "expand_pet_carry_response";

    // ─── v3.25 进宝任务 3 账号权限开关 ───
    /// <summary>v3.25：查询账号所有权限开关（visual/pk/chat/debug/readHotUpdate）.</summary>
    public const string GetAccountPermissionsRequest = "get_account_permissions_request";

    /// <summary>
    /// The account permission group has a get pair, a set pair and AccountPermissionsPush, which
    /// has no request partner.
    /// </summary>
    public const string GetAccountPermissionsResponse = "get_account_permissions_response";

    /// <summary>v3.25：调整账号某项权限（ADMIN PendingId 校验后执行，DEV 直接落库）.</summary>
    public const string SetAccountPermissionRequest = "set_account_permission_request";

    public const string SetAccountPermissionResponse = "set_account_permission_response";

    /// <summary>v3.25：服务器单发的权限变更推送（角色上线时若解封被动 Visual 会触发）.</summary>
    public const string AccountPermissionsPush = "account_permissions_push";

    // ─── v3.25 账号技能解锁专用权限 ───
    public const string GetAccountSkillUnlocksRequest = "get_account_skill_unlocks_request";

    /// <summary>
    /// Skill unlocks have their own get pair and set pair, with values separate from the general
    /// permission tags above.
    /// </summary>
    public const string GetAccountSkillUnlocksResponse = "get_account_skill_unlocks_response";

    public const string SetAccountSkillUnlockRequest = "set_account_skill_unlock_request";

    public const string SetAccountSkillUnlockResponse = "set_account_skill_unlock_response";

    // ─── 超祝福灵合装配（BlessingMgr）───
    /// <summary>超祝福灵合操作请求（set / swap / unequip）.</summary>
    public const string PetSuperBlessOpRequest = "pet_super_bless_op_request";
    public const string PetSuperBlessOpResponse = "pet_super_bless_op_response";

    // ─── 灵露炼制（LingLuCraftMgr）───
    /// <summary>灵露炼制请求（仅支持 B2 星焰露）.</summary>
    public const string PetDewCraftRequest = "pet_dew_craft_request";
    public const string PetDewCraftResponse = "pet_dew_craft_response";

    // ─── 三系培养改为 Op 子命令（CharacterCultivationMgr 手动设子集）───
    public const string CharacterCultivationOpRequest = "character_cultivation_op_request";
    /// <summary>
    /// CharacterCultivationOp is a single pair, distinct from the CultivationSync, LearnCultivation
    /// and SetCurrentCultivation tags above. The compiler rejects duplicate member names but not
    /// duplicate values, so a new constant whose string matches an existing one still compiles, and
    /// the two cannot then be told apart by tag.
    /// </summary>
    public const string CharacterCultivationOpResponse = "character_cultivation_op_response";
}
