/*
 * Defines the JSON shape of one quest: identity, display keys, acceptance and completion settings,
 * its ordered stages, rewards, inline strings and NPC dialogue fragments. A few computed stage
 * helpers are not serialized. List properties default to empty lists, so a missing array never
 * leaves them null.
 */
using System.Text.Json.Serialization;
using Lordemex.SharedLogic.Conditions;
using Lordemex.SharedLogic.ContentProcess;

namespace Lordemex.SharedLogic.QuestProcess.Data;

public class QuestDefinition
{
	/// <summary>
	/// Defaults to "2.0" when the file omits it.
	/// </summary>
	[JsonPropertyName("schema_version")]
	public string SchemaVersion { get; set; } = "2.0";

	/// <summary>
	/// Key of the catalog's id index; a second file with the same id is skipped at load.
	/// </summary>
	[JsonPropertyName("quest_id")]
	public int QuestId { get; set; }

	[JsonPropertyName("revision")]
	public int Revision { get; set; } = 1;

	[JsonPropertyName("name_key")]
	public string NameKey { get; set; } = string.Empty;

	/// <summary>
	/// Several settings are nullable so an omitted key stays distinguishable from an explicit
	/// value.
	/// </summary>
	[JsonPropertyName("desc_key")]
	public string? DescKey { get; set; }

	[JsonPropertyName("tracker")]
	public QuestTracker? Tracker { get; set; }

	[JsonPropertyName("category")]
	public string? Category { get; set; }

	[JsonPropertyName("share_scope")]
	public string? ShareScope { get; set; }

	[JsonPropertyName("auto_accept")]
	public bool AutoAccept { get; set; }

	/// <summary>
	/// Nullable, unlike auto_accept, so an absent key stays null rather than false.
	/// </summary>
	[JsonPropertyName("auto_complete")]
	public bool? AutoComplete { get; set; }

	[JsonPropertyName("prerequisite")]
	public ConditionNode? Prerequisite { get; set; }

	[JsonPropertyName("prerequisite_predicate")]
	public Predicate? PrerequisitePredicate { get; set; }

	[JsonPropertyName("next_quest")]
	public int NextQuest { get; set; }

	/// <summary>
	/// Compared exactly by QuestCatalog.InExclusiveGroup.
	/// </summary>
	[JsonPropertyName("exclusive_group")]
	public string? ExclusiveGroup { get; set; }

	[JsonPropertyName("repeatable")]
	public bool Repeatable { get; set; }

	[JsonPropertyName("time_limit_sec")]
	public int TimeLimitSec { get; set; }

	/// <summary>
	/// When not blank, its trimmed value is the owner key for this quest's inline strings;
	/// otherwise "quest.{id}" is used.
	/// </summary>
	[JsonPropertyName("quest_key")]
	public string? QuestKey { get; set; }

	[JsonPropertyName("reset_cycle")]
	public string? ResetCycle { get; set; }

	[JsonPropertyName("can_cancel")]
	public bool? CanCancel { get; set; }

	[JsonPropertyName("replay_codex_entry_id")]
	public string? ReplayCodexEntryId { get; set; }

	[JsonPropertyName("dynamic_target_display")]
	public string DynamicTargetDisplay { get; set; } = "all";

	[JsonPropertyName("stages")]
	public List<QuestStage> Stages { get; set; } = new List<QuestStage>();

	[JsonPropertyName("rewards")]
	public List<QuestReward> Rewards { get; set; } = new List<QuestReward>();

	[JsonPropertyName("reward_choices")]
	public List<QuestReward> RewardChoices { get; set; } = new List<QuestReward>();

	[JsonPropertyName("flow_id")]
	public string? FlowId { get; set; }

	[JsonPropertyName("quest_item_ids")]
	public List<int>? QuestItemIds { get; set; }

	[JsonPropertyName("spawn_group_ids")]
	public List<string>? SpawnGroupIds { get; set; }

	/// <summary>
	/// Registered with the localization service when the catalog loads; null or empty means nothing
	/// is registered.
	/// </summary>
	[JsonPropertyName("strings")]
	public Dictionary<string, string>? Strings { get; set; }

	/// <summary>
	/// Indexed by the catalog under each fragment's normalized NPC key.
	/// </summary>
	[JsonPropertyName("npc_dialogues")]
	public List<QuestNpcDialogueFragment>? NpcDialogues { get; set; }

	[JsonPropertyName("stage_migration_map")]
	public Dictionary<string, int>? StageMigrationMap { get; set; }

	[JsonPropertyName("_research_ref")]
	public string? ResearchRef { get; set; }

	/// <summary>
	/// Id of the first listed stage, not the smallest; 0 with no stages. For stages [2, 5, 4] it is
	/// 2.
	/// </summary>
	[JsonIgnore]
	public int FirstStageId => (Stages.Count > 0) ? Stages[0].Id : 0;

	[JsonIgnore]
	public int LastStageId
	{
		get
		{
			int num = 0;
			foreach (QuestStage stage in Stages)
			{
				if (stage.Id > num)
				{
					num = stage.Id;
				}
			}
			return num;
		}
	}

	/// <summary>
	/// Linear scan returning the first stage with that id, or null.
	/// </summary>
	public QuestStage? StageById(int id)
	{
		foreach (QuestStage stage in Stages)
		{
			if (stage.Id == id)
			{
				return stage;
			}
		}
		return null;
	}
}
