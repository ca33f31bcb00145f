// 账号专属投放只记录真实流程模板；实际运行实体由服务器保守恢复。
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>动态NPC原型：全部生产表现字段由服务器明确声明。</summary>
public sealed record ActivityNpcPrototype(
	[property: JsonPropertyName("id")] string Id,
	[property: JsonPropertyName("weight")] int Weight,
	[property: JsonPropertyName("npc_name")] string Name = "",
	[property: JsonPropertyName("npc_model")] string Model = "",
	[property: JsonPropertyName("flow_id")] string FlowId = "",
	[property: JsonPropertyName("event_ref")] string? EventRef = null,
	[property: JsonPropertyName("interaction_distance_world")]
	double InteractionDistanceWorld = 0,
	[property: JsonPropertyName("distance_metric")]
	string? DistanceMetric = null,
	[property: JsonPropertyName("kind")] string? Kind = null,
	[property: JsonPropertyName("glimmer")] bool Glimmer = false,
	[property: JsonPropertyName("read_bar_ms")] int ReadBarMs = 0);

/// <summary>
/// Validates account-owned spawn templates, which are activity documents whose payload op is
/// "owned_spawn", along with the flows and world event pages that use them. ValidateReferences
/// walks a flow's spawn nodes and resolves each referenced activity or event through the content
/// store. It hands an activity to ContentValidator.ValidatePayloadReferences and an event to
/// ValidateEvent, prefixing every returned issue with the reference id. Validate checks a template
/// payload on its own: character scope, a closed set of fields, positive limits, a map pool, and
/// either one fixed appearance or a weighted npc_pool of prototypes. Most checks append an issue
/// and carry on, so one call reports every problem it finds.
/// </summary>
public static class OwnedSpawnDefinitions
{
	/// <summary>
	/// Only nodes with capability "spawn" and op "add_activity", "clear_activity" or
	/// "follow_current" are checked. The filter reads Params and "op" on every spawn node, so each
	/// spawn node must carry both. checkedActivities is passed down unchanged so nested checks
	/// share one set.
	/// </summary>
	public static List<string> ValidateReferences(
		FlowDefinition flow,
		IContentStore content,
		HashSet<string>? checkedActivities = null)
	{
		var issues = new List<string>();
		foreach (var node in flow.Nodes.Where(node =>
			node.CapabilityRef.Id == "spawn" &&
			node.Params!.Value.GetProperty("op").GetString() is
				"add_activity" or "clear_activity" or "follow_current"))
		{
			// A follow_current node points at an event page set, not at an activity, so it goes
			// through ValidateEvent and skips the owned_spawn checks below.
			if (node.Params!.Value.GetProperty("op").GetString() == "follow_current")
			{
				var reference = node.Params.Value.GetProperty("event_ref").GetString();
				// A null store is reported as a missing reference rather than failing.
				if (content is null || !content.TryGet(
					reference!, out var payload, out _))
					issues.Add($"跟随交互事件不存在: {reference}");
				else
					issues.AddRange(ValidateEvent(
						JsonSerializer.Deserialize<ContentDocument>(
							payload!.ToJsonString())!,
						content,
						checkedActivities)
						.Select(issue => $"{reference} {issue}"));
				continue;
			}
			// add_activity and clear_activity both name their template through activity_ref, so
			// both reach the same checks.
			var id = node.Params!.Value.GetProperty("activity_ref").GetString()!;
			if (content is null ||
				!content.TryGet(id, out var activityPayload, out _))
			{
				issues.Add(
					$"{flow.Document.Id}/{node.Id} 投放模板不存在: {id}");
				continue;
			}
			// The stored payload is serialized back to JSON text and read again, so the typed
			// header checks see a ContentDocument.
			var doc = JsonSerializer.Deserialize<ContentDocument>(
				activityPayload!.ToJsonString())!;
			// A reference that exists but is not an owned_spawn activity is reported and not
			// validated any further.
			if (!IsDefinition(doc))
			{
				issues.Add(
					$"{flow.Document.Id}/{node.Id} 须引用owned_spawn账号投放模板: {id}");
				continue;
			}
			issues.AddRange(ContentValidator
				.ValidatePayloadReferences(doc, content, checkedActivities)
				.Select(issue => $"{id} {issue}"));
		}
		return issues;
	}

	/// <summary>
	/// Requires all three conditions: kind "activity", an object payload, and a string op equal to
	/// "owned_spawn". A payload whose op is the number 1 fails on the ValueKind test before
	/// GetString could throw.
	/// </summary>
	public static bool IsDefinition(ContentDocument doc) =>
		doc.Kind == "activity" && doc.Payload is { ValueKind: JsonValueKind.Object } payload &&
		payload.TryGetProperty("op", out var op) && op.ValueKind == JsonValueKind.String &&
		op.GetString() == "owned_spawn";

	/// <summary>
	/// The payload must be a JSON object. Doc.Payload!.Value assumes one is present.
	/// </summary>
	public static List<ValidationIssue> Validate(ContentDocument doc)
	{
		var issues = ContentValidator.ValidateDocumentHeader(doc);
		if (doc.ScopeKind != "character")
			issues.Add(new ValidationIssue { Path = "/scope_kind", Message = "账号专属投放须使用character作用域" });
		var payload = doc.Payload!.Value;
		foreach (var property in payload.EnumerateObject())
			if (property.Name is not (
				"op" or "ttl_sec" or "world_cap" or "map_pool" or "fixed_x" or
				"fixed_y" or "npc_name" or "npc_model" or "flow_id" or "ripen_sec" or
				"npc_pool" or "clear_group" or "kind" or "glimmer" or "read_bar_ms"))
				issues.Add(new ValidationIssue { Path = "/payload/" + property.Name, Message = "账号投放模板未声明该字段" });
		// Both fields are optional, but a present value must fit in Int32 and be above zero. 0 is
		// rejected, and so is 2.5, because TryGetInt32 fails on it.
		foreach (var name in new[] { "ttl_sec", "world_cap" })
			if (payload.TryGetProperty(name, out var value) &&
				(value.ValueKind != JsonValueKind.Number ||
					!value.TryGetInt32(out var number) || number <= 0))
				issues.Add(new ValidationIssue { Path = "/payload/" + name, Message = "声明时须为正32位整数" });
		// Unlike the fields above, map_pool is required and must hold at least one positive
		// integer. [] and [3, 0] are both rejected.
		if (!payload.TryGetProperty("map_pool", out var maps) ||
			maps.ValueKind != JsonValueKind.Array ||
			maps.GetArrayLength() == 0 ||
			maps.EnumerateArray().Any(map =>
				map.ValueKind != JsonValueKind.Number ||
					!map.TryGetInt32(out var mapId) || mapId <= 0))
			issues.Add(new ValidationIssue { Path = "/payload/map_pool", Message = "须声明非空正整数地图列表" });
		if (payload.TryGetProperty("clear_group", out var clearGroup) &&
			(clearGroup.ValueKind != JsonValueKind.String ||
				string.IsNullOrWhiteSpace(clearGroup.GetString())))
			issues.Add(new ValidationIssue
			{
				Path = "/payload/clear_group",
				Message = "清理类型须为非空稳定键"
			});
		// When npc_pool is present, the single-NPC fields are forbidden, and each pool entry
		// carries its own appearance instead.
		if (payload.TryGetProperty("npc_pool", out var pool))
		{
			foreach (var name in new[] { "npc_name", "npc_model", "flow_id" })
				if (payload.TryGetProperty(name, out _))
					issues.Add(new ValidationIssue
					{
						Path = "/payload/" + name,
						Message = "原型池与单一NPC模板只能声明一种"
					});
			if (pool.ValueKind != JsonValueKind.Array || pool.GetArrayLength() == 0)
				issues.Add(new ValidationIssue
				{
					Path = "/payload/npc_pool",
					Message = "原型池须为非空数组"
				});
			else
			{
				// Ordinal comparison means ids that differ only in case, such as "a" and "A",
				// count as distinct.
				var ids = new HashSet<string>(System.StringComparer.Ordinal);
				var index = 0;
				foreach (var item in pool.EnumerateArray())
				{
					// The index increases for every element, non-objects included, so each path
					// matches the element's real array position.
					var path = $"/payload/npc_pool/{index++}";
					if (item.ValueKind != JsonValueKind.Object)
					{
						issues.Add(new ValidationIssue
						{
							Path = path,
							Message = "原型须为具名对象"
						});
						continue;
					}
					foreach (var property in item.EnumerateObject())
						if (property.Name is not (
							"id" or "weight" or "npc_name" or "npc_model" or
							"flow_id" or "event_ref" or
							"interaction_distance_world" or "distance_metric" or
							"kind" or "glimmer" or "read_bar_ms"))
							issues.Add(new ValidationIssue
							{
								Path = $"{path}/{property.Name}",
								Message = "原型含未声明字段"
							});
					// A prototype that carries event_ref takes its look and text from a whole
					// world event set. It must leave out fixed name, model and flow, and must
					// state its interaction distance and metric explicitly.
					if (item.TryGetProperty("event_ref", out var eventRef))
					{
						if (eventRef.ValueKind != JsonValueKind.String ||
							!ContentIds.TryValidate(
								eventRef.GetString(), out _) ||
							ContentIds.KindOf(eventRef.GetString()!) !=
								"world")
							issues.Add(new ValidationIssue
							{
								Path = $"{path}/event_ref",
								Message = "动态原型须引用整组world事件页面"
							});
						foreach (var name in new[]
						{
							"npc_name", "npc_model", "flow_id"
						})
						{
							if (item.TryGetProperty(name, out _))
								issues.Add(new ValidationIssue
								{
									Path = $"{path}/{name}",
									Message = "整组事件原型不接受固定外观或单页正文"
								});
						}
						// The distance must be a finite number above zero. A missing value and 0
						// are both reported.
						if (!item.TryGetProperty(
							"interaction_distance_world", out var range) ||
							range.ValueKind != JsonValueKind.Number ||
							!range.TryGetDouble(out var distance) ||
							!double.IsFinite(distance) || distance <= 0)
							issues.Add(new ValidationIssue
							{
								Path =
									$"{path}/interaction_distance_world",
								Message = "须显式正数交互距离"
							});
						if (!item.TryGetProperty(
							"distance_metric", out var metric) ||
							metric.ValueKind != JsonValueKind.String ||
							metric.GetString() is not (
								"manhattan" or "euclidean"))
							issues.Add(new ValidationIssue
							{
								Path =
									$"{path}/distance_metric",
								Message = "须声明manhattan或euclidean"
							});
					}
					else
						ValidateAppearance(item, path, issues);
					// The first use of an id is accepted. Each later duplicate fails ids.Add and
					// is flagged at its own index.
					if (!item.TryGetProperty("id", out var idValue) ||
						idValue.ValueKind != JsonValueKind.String ||
						string.IsNullOrWhiteSpace(idValue.GetString()) ||
						!ids.Add(idValue.GetString()!))
						issues.Add(new ValidationIssue
						{
							Path = $"{path}/id",
							Message = "原型ID须为非空且池内唯一"
						});
					// Weight must be present and positive. A pool of weights 1 and 3 passes, while
					// 0 or -1 is flagged.
					if (!item.TryGetProperty("weight", out var weight) ||
						weight.ValueKind != JsonValueKind.Number ||
						!weight.TryGetInt32(out var positiveWeight) ||
						positiveWeight <= 0)
						issues.Add(new ValidationIssue
						{
							Path = $"{path}/weight",
							Message = "原型权重须为正32位整数"
						});
				}
			}
		}
		else
		{
			// Without a pool, the payload itself must supply name, model and flow.
			ValidateAppearance(payload, "/payload", issues);
		}
		// fixed_x and fixed_y must lie between 0 and 107374182 inclusive. ripen_sec only needs to
		// be a non-negative Int32.
		foreach (var name in new[] { "fixed_x", "fixed_y", "ripen_sec" })
			if (payload.TryGetProperty(name, out var value) &&
				(value.ValueKind != JsonValueKind.Number || !value.TryGetInt32(out var number) || number < 0 ||
					name != "ripen_sec" && number > 107374182))
				issues.Add(new ValidationIssue { Path = "/payload/" + name, Message = "须为有效非负坐标或成熟秒数" });
		// Comparing the two presence flags catches fixed_x given without fixed_y, and the reverse.
		if (payload.TryGetProperty("fixed_x", out _) != payload.TryGetProperty("fixed_y", out _))
			issues.Add(new ValidationIssue { Path = "/payload", Message = "固定坐标须成对声明" });
		return issues;
	}

	/// <summary>
	/// Returns at once if the page set cannot be read or compiled, so the later checks always run
	/// against a compiled set.
	/// </summary>
	public static List<ValidationIssue> ValidateEvent(
		ContentDocument doc,
		IContentStore store,
		HashSet<string>? checkedActivities = null)
	{
		if (!EventPageValidation.TryRead(doc, out var set, out var issues))
			return issues;
		if (!EventPageCompiler.TryCompile(doc, store, out var compiled, out var errors, null, checkedActivities))
			return errors.Select(reason =>
				new ValidationIssue { Path = "/payload", Message = reason }).ToList();
		// DistinctBy keeps a flow that is shared by several programs from being checked, and
		// reported, more than once.
		foreach (var flow in compiled.Programs.Values.SelectMany(program => program.Flows.Values)
			.DistinctBy(flow => flow.Document.Id))
			if (flow.Nodes.Any(node => node.CapabilityRef.Id == "event_lifecycle"))
				issues.Add(new ValidationIssue
				{
					Path = "/payload",
					Message = "动态原型临时隐藏须接真实实体生命周期，尚待接通"
				});
		foreach (var page in set.Pages)
		{
			var path = "/payload/pages/" + page.Id;
			if (page.Trigger != "interaction")
				issues.Add(new ValidationIssue
				{
					Path = path,
					Message = "动态原型首轮只接源实际使用的interaction触发"
				});
			if (page.Space?.PositionOps.Count > 0)
				issues.Add(new ValidationIssue
				{
					Path = $"{path}/space",
					Message = "动态原型重定位需运行场景坐标，尚待接通"
				});
			// A page with no space section passes. Only a declared frame other than current_scene
			// is flagged.
			if (page.Space is { CoordinateFrame: not "current_scene" })
				issues.Add(new ValidationIssue
				{
					Path = path + "/space",
					Message = "动态原型空间须显式current_scene，不能使用原型库地图"
				});
			if (page.ViewRef is { } viewRef)
			{
			// The view is looked up in compiled.Views by the page's ViewRef and read back as a
			// document for NpcEventDefinitions.ValidateView.
			var view = JsonSerializer.Deserialize<ContentDocument>(
					compiled.Views[viewRef].ToJsonString())!;
				var view_issues = NpcEventDefinitions.ValidateView(
					view, out var npcView);
				issues.AddRange(view_issues);
				// The model check runs only when the view is otherwise valid and visible. A hidden
				// view needs neither a model nor an appearance.
				if (view_issues.Count == 0 && npcView.Visible &&
					npcView.Model is null &&
					npcView.AppearanceRef is null)
					issues.Add(new ValidationIssue
					{
						Path = path + "/view_ref",
						Message = "动态可见页须有明确模型或角色外观，不能依赖静态NPC基底"
					});
			}
		}
		return issues;
	}

	/// <summary>
	/// Each of the three fields must be a non-blank string. flow_id must also be a valid content id
	/// whose kind is "flow".
	/// </summary>
	private static void ValidateAppearance(
		JsonElement payload,
		string path,
		List<ValidationIssue> issues)
	{
		foreach (var name in new[] { "npc_name", "npc_model", "flow_id" })
		{
			if (!payload.TryGetProperty(name, out var value) ||
				value.ValueKind != JsonValueKind.String ||
				string.IsNullOrWhiteSpace(value.GetString()) ||
				name == "flow_id" && (!ContentIds.TryValidate(
					value.GetString(), out _) ||
					ContentIds.KindOf(value.GetString()!) != "flow"))
				issues.Add(new ValidationIssue
				{
					Path = path + "/" + name,
					Message = "须声明真实名称、模型或流程引用"
				});
		}
	}
}
