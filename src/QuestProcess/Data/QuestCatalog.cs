/*
 * Loads quest definitions from the JSON files in a directory and serves lookups by quest id and by
 * NPC key. Each load builds a snapshot holding both indexes. Get lazily creates one shared
 * instance under a static lock. Reload rebuilds from disk and swaps only that instance's snapshot,
 * so code holding the instance sees the new data and Version rises by one. Loading registers each
 * definition's inline strings with LocalizationService. Load registers them one by one. Get,
 * Reload and SetForTest collect them in a staging object and apply it in one call. NPC dialogue
 * fragments are grouped and pre-sorted at load time.
 */
using System.Collections.Concurrent;
using System.Globalization;
using System.Text.Json;
using Lordemex.SharedLogic.BattleProcess.Diagnostics;
using Lordemex.SharedLogic.Conditions;
using Lordemex.SharedLogic.ConfigRelease;
using Lordemex.SharedLogic.DialogueProcess;
using Lordemex.SharedLogic.ContentProcess;

namespace Lordemex.SharedLogic.QuestProcess.Data;

public sealed class QuestCatalog
{
	/// <summary>
	/// Both indexes sit in one record, so a reload replaces them with a single reference write, and
	/// a reader that copies _snapshot once gets a matching pair.
	/// </summary>
	private sealed record CatalogSnapshot(Dictionary<int, QuestDefinition> ById, Dictionary<string, IReadOnlyList<QuestNpcDialogueBinding>> ByNpcKey);

	/// <summary>
	/// Static, so first-time creation, reloads and both test hooks are serialized across every
	/// instance.
	/// </summary>
	private static readonly object _lock = new object();

	/// <summary>
	/// Volatile, so a snapshot swapped in by ReloadFrom is visible to other threads that read it
	/// without taking the lock.
	/// </summary>
	private volatile CatalogSnapshot _snapshot;

	private static QuestCatalog? _cached;

	private const string QuestsRelDir = "data/json/quests";

	/// <summary>
	/// Starts at 1 and rises by one after each completed reload; callers can compare values to
	/// notice a swap.
	/// </summary>
	public int Version => Volatile.Read(in _version);

	private int _version = 1;

	private QuestCatalog(Dictionary<int, QuestDefinition> byId, Dictionary<string, IReadOnlyList<QuestNpcDialogueBinding>> byNpcKey)
	{
		_snapshot = new CatalogSnapshot(byId, byNpcKey);
	}

	/// <summary>
	/// Double-checked: the common path returns without locking, and the second check inside the
	/// lock lets only one thread do the load.
	/// </summary>
	public static QuestCatalog Get()
	{
		if (_cached != null)
		{
			return _cached;
		}
		lock (_lock)
		{
			if (_cached != null)
			{
				return _cached;
			}
			_cached = LoadInternal(ResolveQuestsDir(), atomicSwapInlineStrings: true);
			return _cached;
		}
	}

	/// <summary>
	/// Builds an independent catalog that is not cached; with no staging, each kept definition's
	/// strings go straight to LocalizationService as its file is read.
	/// </summary>
	public static QuestCatalog Load(string questsDir)
	{
		return LoadInternal(questsDir, atomicSwapInlineStrings: false);
	}

	private static QuestCatalog LoadInternal(string questsDir, bool atomicSwapInlineStrings)
	{
		LocalizationService.InlineStringStaging? inlineStringStaging = ((!atomicSwapInlineStrings) ? null : new LocalizationService.InlineStringStaging());
		Dictionary<int, QuestDefinition> dictionary = new Dictionary<int, QuestDefinition>();
		// A missing or empty path gives an empty catalog, but in atomic mode the empty staging is
		// still passed to ReplaceInlineStrings.
		if (string.IsNullOrEmpty(questsDir) || !Directory.Exists(questsDir))
		{
			BattleLog.Warn("[QuestCatalog] 任务目录 0 命中 dir=" + questsDir + " · 返空表");
			if (inlineStringStaging != null)
			{
				LocalizationService.Instance.ReplaceInlineStrings(inlineStringStaging);
			}
			return new QuestCatalog(dictionary, new Dictionary<string, IReadOnlyList<QuestNpcDialogueBinding>>(StringComparer.OrdinalIgnoreCase));
		}
		// Each file is handled on its own; a read or parse exception is logged and that file
		// skipped, so one bad file does not stop the load.
		foreach (string filePath in Directory.EnumerateFiles(questsDir, "*.json"))
		{
			try
			{
				string json = File.ReadAllText(filePath);
				QuestDefinition? questDefinition = JsonSerializer.Deserialize<QuestDefinition>(json);
				if (questDefinition == null)
				{
					BattleLog.Warn("[QuestCatalog] 反序列化空 file=" + filePath + " · 跳");
				}
				else if (dictionary.ContainsKey(questDefinition.QuestId))
				{
					// The definition seen first for an id is kept; the later one is dropped before
					// its strings are registered.
					BattleLog.Warn($"[QuestCatalog] quest_id 重复={questDefinition.QuestId} file={filePath} · 跳后者");
				}
				else
				{
					RegisterDefStrings(questDefinition, inlineStringStaging);
					dictionary[questDefinition.QuestId] = questDefinition;
				}
			}
			catch (Exception ex)
			{
				BattleLog.Warn("[QuestCatalog] 解析失败 file=" + filePath + " · 跳", ex);
			}
		}
		// Built only after every file is read, so it covers fragments from all kept definitions.
		Dictionary<string, IReadOnlyList<QuestNpcDialogueBinding>> byNpcKey = BuildByNpcKey(dictionary.Values);
		if (inlineStringStaging != null)
		{
			// Applied once at the end, so the localization service switches to the whole new
			// string set in one step.
			LocalizationService.Instance.ReplaceInlineStrings(inlineStringStaging);
		}
		BattleLog.Info($"[QuestCatalog] 加载完成 · {dictionary.Count} 个任务定义 · dir={questsDir}");
		return new QuestCatalog(dictionary, byNpcKey);
	}

	public static void Reload()
	{
		Get().ReloadFrom(ResolveQuestsDir());
	}

	/// <summary>
	/// The full catalog is loaded before the swap; if the directory yields nothing, the live
	/// snapshot becomes empty.
	/// </summary>
	private void ReloadFrom(string questsDir)
	{
		lock (_lock)
		{
			QuestCatalog questCatalog = LoadInternal(questsDir, atomicSwapInlineStrings: true);
			_snapshot = questCatalog._snapshot;
			Interlocked.Increment(ref _version);
		}
	}

	public static QuestCatalog FromDefs(IEnumerable<QuestDefinition> defs)
	{
		return FromDefs(defs, null);
	}

	/// <summary>
	/// A later definition with the same id overwrites the earlier one, yet strings are registered
	/// for every definition passed in.
	/// </summary>
	private static QuestCatalog FromDefs(IEnumerable<QuestDefinition> defs, LocalizationService.InlineStringStaging? staging)
	{
		Dictionary<int, QuestDefinition> dictionary = new Dictionary<int, QuestDefinition>();
		foreach (QuestDefinition def in defs)
		{
			RegisterDefStrings(def, staging);
			dictionary[def.QuestId] = def;
		}
		return new QuestCatalog(dictionary, BuildByNpcKey(dictionary.Values));
	}

	public IReadOnlyDictionary<string, IReadOnlyList<QuestNpcDialogueBinding>> ByNpcKey => _snapshot.ByNpcKey;

	/// <summary>
	/// Never returns null. Example: " npc:3_07 " normalizes to "3_7" and that key is tried first;
	/// otherwise the trimmed raw text is tried. Blank input or no match gives an empty array.
	/// </summary>
	public IReadOnlyList<QuestNpcDialogueBinding> GetFragmentsForNpc(string npcKey)
	{
		if (string.IsNullOrWhiteSpace(npcKey))
		{
			return Array.Empty<QuestNpcDialogueBinding>();
		}
		// Copied once so both lookups use the same snapshot even if a reload swaps it in between.
		Dictionary<string, IReadOnlyList<QuestNpcDialogueBinding>> byNpcKey = _snapshot.ByNpcKey;
		int sceneId;
		int npcId;
		string normalizedNpcKey;
		if (TryNormalizeNpcKey(npcKey, out sceneId, out npcId, out normalizedNpcKey) && byNpcKey.TryGetValue(normalizedNpcKey, out var value))
		{
			return value;
		}
		if (!byNpcKey.TryGetValue(npcKey.Trim(), out value))
		{
			return Array.Empty<QuestNpcDialogueBinding>();
		}
		return value;
	}

	/// <summary>
	/// Accepts "scene_npc" with an optional case-insensitive "npc:" prefix and rebuilds it
	/// canonically, e.g. "npc:07_010" gives 7, 10 and "7_10".
	/// </summary>
	public static bool TryNormalizeNpcKey(string? raw, out int sceneId, out int npcId, out string normalizedNpcKey)
	{
		sceneId = 0;
		npcId = 0;
		normalizedNpcKey = string.Empty;
		if (string.IsNullOrWhiteSpace(raw))
		{
			return false;
		}
		string text = raw.Trim();
		if (text.StartsWith("npc:", StringComparison.OrdinalIgnoreCase))
		{
			string text2 = text;
			int length = "npc:".Length;
			text = text2.Substring(length, text2.Length - length).Trim();
		}
		int num = text.IndexOf('_');
		// The first underscore needs at least one character on each side, so "_5" and "5_" fail.
		if (num <= 0 || num >= text.Length - 1)
		{
			return false;
		}
		// Both parts must parse as invariant integers above zero. "0_4" fails, and so does
		// "5_6_7", because "6_7" is not an integer.
		if (int.TryParse(text.AsSpan(0, num), NumberStyles.Integer, CultureInfo.InvariantCulture, out sceneId) && sceneId > 0 && int.TryParse(text.AsSpan(num + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out npcId) && npcId > 0)
		{
			normalizedNpcKey = $"{sceneId}_{npcId}";
			return true;
		}
		// Resets the outputs so any failure leaves 0, 0 and an empty key.
		sceneId = 0;
		npcId = 0;
		return false;
	}

	/// <summary>
	/// Passes only if every required flag equals its expected value and no forbidden flag is set.
	/// For example, {"met": true, "angry": false} needs met set and angry unset. Null lists and
	/// blank keys impose nothing.
	/// </summary>
	public static bool MatchesFragmentFlags(QuestNpcDialogueFragment frag, IConditionContext ctx)
	{
		if (frag.RequireFlags != null)
		{
			foreach (KeyValuePair<string, bool> requireFlag in frag.RequireFlags)
			{
				if (!string.IsNullOrWhiteSpace(requireFlag.Key) && ctx.GetFlag(requireFlag.Key) != requireFlag.Value)
				{
					return false;
				}
			}
		}
		if (frag.ForbidFlags != null)
		{
			foreach (string forbidFlag in frag.ForbidFlags)
			{
				if (!string.IsNullOrWhiteSpace(forbidFlag) && ctx.GetFlag(forbidFlag))
				{
					return false;
				}
			}
		}
		return true;
	}

	private static void RegisterDefStrings(QuestDefinition def, LocalizationService.InlineStringStaging? staging = null)
	{
		// Definitions without strings register nothing.
		if (def.Strings == null || def.Strings.Count <= 0)
		{
			return;
		}
		// With no quest key, quest 1001 uses the owner key "quest.1001"; strings are registered
		// under the "zh-CN" culture tag.
		string ownerKey = (string.IsNullOrWhiteSpace(def.QuestKey) ? $"quest.{def.QuestId}" : def.QuestKey.Trim());
		if (staging != null)
		{
			staging.Register(ownerKey, def.Strings, "zh-CN");
		}
		else
		{
			LocalizationService.Instance.RegisterInlineStrings(ownerKey, def.Strings, "zh-CN");
		}
	}

	private static Dictionary<string, IReadOnlyList<QuestNpcDialogueBinding>> BuildByNpcKey(IEnumerable<QuestDefinition> defs)
	{
		// Keys are compared case-insensitively; only keys that normalized successfully are stored.
		Dictionary<string, List<QuestNpcDialogueBinding>> dictionary = new Dictionary<string, List<QuestNpcDialogueBinding>>(StringComparer.OrdinalIgnoreCase);
		foreach (QuestDefinition item in defs)
		{
			if (item.NpcDialogues == null || item.NpcDialogues.Count == 0)
			{
				continue;
			}
			foreach (QuestNpcDialogueFragment npcDialogue in item.NpcDialogues)
			{
				if (npcDialogue == null)
				{
					continue;
				}
				// Null fragments and fragments whose key fails normalization are skipped, the
				// latter with a warning.
				if (!TryNormalizeNpcKey(npcDialogue.NpcKey, out var sceneId, out var npcId, out var normalizedNpcKey))
				{
					BattleLog.Warn($"[QuestCatalog] quest={item.QuestId} fragment={npcDialogue.FragmentId} npc_key='{npcDialogue.NpcKey}' 非法 · 跳");
					continue;
				}
				if (!dictionary.TryGetValue(normalizedNpcKey, out var value))
				{
					value = new List<QuestNpcDialogueBinding>();
					dictionary[normalizedNpcKey] = value;
				}
				value.Add(new QuestNpcDialogueBinding(item, npcDialogue, sceneId, npcId, normalizedNpcKey));
			}
		}
		Dictionary<string, IReadOnlyList<QuestNpcDialogueBinding>> result = new Dictionary<string, IReadOnlyList<QuestNpcDialogueBinding>>(dictionary.Count, StringComparer.OrdinalIgnoreCase);
		foreach (KeyValuePair<string, List<QuestNpcDialogueBinding>> pair in dictionary)
		{
			// Sorted by higher priority first, then lower quest id, then ordinal fragment id.
			// Priorities 10 and 5 put 10 first; at equal priority, quest 2 precedes quest 7.
			pair.Value.Sort(delegate(QuestNpcDialogueBinding a, QuestNpcDialogueBinding b)
			{
				int num = b.Fragment.Priority.CompareTo(a.Fragment.Priority);
				if (num != 0)
				{
					return num;
				}
				num = a.Quest.QuestId.CompareTo(b.Quest.QuestId);
				return (num == 0) ? string.Compare(a.Fragment.FragmentId, b.Fragment.FragmentId, StringComparison.Ordinal) : num;
			});
			// Wrapped read-only so callers cannot reorder or edit the shared list.
			result[pair.Key] = pair.Value.AsReadOnly();
		}
		return result;
	}

	public QuestDefinition? TryGet(int questId)
	{
		// Returns null when the id is absent.
		return _snapshot.ById.TryGetValue(questId, out var value) ? value : null;
	}

	public bool Contains(int questId)
	{
		return _snapshot.ById.ContainsKey(questId);
	}

	public int Count => _snapshot.ById.Count;

	public IEnumerable<QuestDefinition> All => _snapshot.ById.Values;

	/// <summary>
	/// Lazy: the snapshot is read when enumeration starts. Matching is exact and case-sensitive,
	/// and a null or empty group yields nothing.
	/// </summary>
	public IEnumerable<QuestDefinition> InExclusiveGroup(string group)
	{
		if (string.IsNullOrEmpty(group))
		{
			yield break;
		}
		foreach (QuestDefinition value in _snapshot.ById.Values)
		{
			if (value.ExclusiveGroup == group)
			{
				yield return value;
			}
		}
	}

	/// <summary>
	/// Replaces the shared instance and the inline strings in one locked step without touching
	/// disk.
	/// </summary>
	public static void SetForTest(IEnumerable<QuestDefinition> defs)
	{
		lock (_lock)
		{
			LocalizationService.InlineStringStaging staging = new LocalizationService.InlineStringStaging();
			QuestCatalog questCatalog = FromDefs(defs, staging);
			LocalizationService.Instance.ReplaceInlineStrings(staging);
			_cached = questCatalog;
		}
	}

	/// <summary>
	/// The next Get reloads from disk.
	/// </summary>
	public static void ResetForTest()
	{
		lock (_lock)
		{
			_cached = null;
			LocalizationService.Instance.ClearInlineStrings(null);
		}
	}

	private static string ResolveQuestsDir()
	{
		// Falls back to the relative data path when the resolver finds no existing directory.
		return DataPathResolver.ResolveExistingDataDirectory("quests") ?? QuestsRelDir;
	}
}
