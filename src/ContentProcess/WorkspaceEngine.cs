/*
 * Applies a change set to a content store by copying the store into an in-memory snapshot, running
 * every operation against that copy, validating the affected documents, and only then writing the
 * copy back. Apply checks the base revision and dispatches each operation to helpers such as
 * SetParam, MutateFlow and BumpRev, which edit the snapshot's JSON and put it back with a bumped
 * draft revision while adding lines to the diff. An operation error returns at once, before any
 * Put or Remove reaches the live store. Validation issues are instead gathered and returned
 * together. With commit set, the live store is made to match the snapshot and its revision
 * advances once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>
/// 内容编辑的提交原语。
/// 契约：任何内容工具 = 取快照 → 原子变更记录 → 提交。
/// 输入 ChangeSet → 快照副本上依次应用 → 全量校验（含引用） → 通过则原子提交，
/// 失败则快照副本原样丢弃（保持原状）。ChangeSet 是测试 / 工具的公共输入形状。
/// </summary>
public static class WorkspaceEngine
{
	/// <summary>
	/// 显示投影用的序列化选项：<c>Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping</c> 让 json 输出保留
	/// 非 ASCII / 箭头字面（CJK / U+2192 不 \uxxxx 转义），仅作"显示 / diag"用，不用于 wire 序列化。
	/// </summary>
	private static readonly JsonSerializerOptions DisplayJson = new()
	{
		Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
	}; // 回显投影（路径上现有值 / 新值：日志显示用）

	/// <summary>在快照上依次应用变更集，校验通过后按 <paramref name="commit"/> 决定是否原子提交。</summary>
	public static CommitResult Apply(IContentStore store, ChangeSet cs, bool commit)
	{
		// A change set built on an older revision is refused before any work, e.g. base 4 against
		// a store at 5 fails; the caller must re-read and rebuild.
		if (cs.BaseRevision != store.Revision)
			return CommitResult.Fail($"STALE_REVISION: 基于 r{cs.BaseRevision}，当前 r{store.Revision}（先重新读取再改）");

		// live keeps the real store and store is rebound to the snapshot, so every read and write
		// below goes to the copy. live is touched only in the commit block.
		var live = store;
		var work = Snapshot(store);
		store = work;
		var diff = new List<string>();
		var diagnostics = new List<string>();
		var touched = new HashSet<string>();
		// Maps each document id to the first world operation type seen for it. TryAdd keeps the
		// earliest entry, which is captured before the operation edits the document, so later
		// validation can tell whether the type was changed.
		var worldOps = new Dictionary<string, string>(StringComparer.Ordinal);
		// Ids of activity documents whose payload op is schedule, recorded before they are edited
		// so they still get schedule validation afterwards.
		var schedules = new HashSet<string>(StringComparer.Ordinal);
		var changedIds = new HashSet<string>(StringComparer.Ordinal);
		// Dependents are computed before any operation runs. Documents that depended on a changed
		// id before the change are still re-validated, even if the change removed the link.
		var priorDependents = ContentReferenceIndex.Dependents(store, cs.Operations.Where(op => op.DocId != null).Select(op => op.DocId));

		foreach (var op in cs.Operations)
		{
			if (op.DocId != null && store.TryGet(op.DocId, out var existing, out _) && WorldDefinitionSchemas.Operation(existing) is string existingOp)
				worldOps.TryAdd(op.DocId, existingOp);
			if (op.DocId != null && store.TryGet(op.DocId, out var current, out _)
				&& current["kind"]?.GetValue<string>() == "activity" && current["payload"]?["op"]?.GetValue<string>() == "schedule")
				schedules.Add(op.DocId);
			if (op.DocId != null) changedIds.Add(op.DocId);
			if (op.NewId != null) changedIds.Add(op.NewId);

			// The bookkeeping above runs before this check, but an illegal op fails the whole
			// change set, so nothing it recorded survives.
			if (!ChangeOperation.Allowed.Contains(op.Op))
				return CommitResult.Fail($"非法操作: {op.Op}（契约只允许 {ChangeOperation.Allowed.Count} 种原子操作）");

			switch (op.Op)
			{
				case "create_document":
				{
					// Value may be a wrapper holding a "document" object. The identity fields go
					// on that inner body, but the whole wrapper is what gets stored.
					if (op.DocId == null || op.Value is not JsonObject created)
						return CommitResult.Fail("create_document 需要 doc_id 与文档体");
					if (!ContentIds.TryValidate(op.DocId, out var idError)) return CommitResult.Fail(idError);
					if (store.ListIds().Contains(op.DocId)) return CommitResult.Fail("ID 已存在: " + op.DocId);
					var body = created["document"] as JsonObject ?? created;
					// id, revision and lifecycle are overwritten whatever the caller sent, so a
					// new document always starts as draft-r1 in draft.
					body["id"] = op.DocId;
					body["revision"] = "draft-r1";
					body["lifecycle"] = "draft";
					if (op.Title != null) body["title"] = op.Title;
					store.Put(op.DocId, created, "draft-r1");
					var createdOp = WorldDefinitionSchemas.Operation(created);
					if (createdOp != null) worldOps.TryAdd(op.DocId, createdOp);
					diff.Add("+ 新建文档 " + op.DocId);
					break;
				}
				case "retire_document":
				{
					// The scan runs on the snapshot, so references added by earlier operations in
					// the same change set also block the retirement.
					var referencers = FindReferencers(store, op.DocId);
					if (referencers.Count > 0)
						return CommitResult.Fail($"拒绝删除 {op.DocId}：被引用 → {string.Join(", ", referencers)}（先解除引用）");
					store.Remove(op.DocId);
					diff.Add("- 退役文档 " + op.DocId);
					break;
				}
				case "set_parameter":
				{
					var error = SetParam(store, op.DocId, op.Path, op.Value, diff);
					if (error != null) return CommitResult.Fail(error);
					touched.Add(op.DocId);
					break;
				}
				case "set_title":
				{
					if (!store.TryGet(op.DocId, out var titled, out _)) return CommitResult.Fail("文档不存在: " + op.DocId);
					// Title falls back to Value: a string value is used as its text, any other value
					// as its raw JSON text. It goes on the inner body when one exists.
					var titledBody = titled["document"] as JsonObject ?? titled;
					titledBody["title"] = op.Title ?? (op.Value is JsonValue titleValue && titleValue.TryGetValue<string>(out var titleText) ? titleText : op.Value?.ToJsonString());
					store.Put(op.DocId, titled, BumpRev(titled));
					diff.Add("~ " + op.DocId + " 标题 → " + op.Title);
					break;
				}
				case "add_node":
				{
					// Each callback returns an error string to abort or null to continue. The
					// document is put back only when every callback returns null.
					var error = MutateFlow(store, op.DocId, diff, nodes =>
					{
						var nodeId = op.Node?["id"]?.GetValue<string>();
						if (nodeId == null) return "add_node 缺 node.id";
						if (nodes.Any(n => n?["id"]?.GetValue<string>() == nodeId)) return "节点已存在: " + nodeId;
						nodes.Add(op.Node!.DeepClone());
						diff.Add("+ " + op.DocId + " 加节点 " + nodeId);
						return null;
					});
					if (error != null) return CommitResult.Fail(error);
					touched.Add(op.DocId);
					break;
				}
				case "remove_node":
				{
					// The node is removed first and the edge check runs afterwards. If edges still
					// attach to it, the error fails the whole Apply and the partly edited snapshot
					// is dropped.
					var error = MutateFlow(store, op.DocId, diff, nodes =>
					{
						var found = nodes.FirstOrDefault(n => n?["id"]?.GetValue<string>() == op.NodeId);
						if (found == null) return "节点不存在: " + op.NodeId;
						nodes.Remove(found);
						diff.Add("- " + op.DocId + " 删节点 " + op.NodeId);
						return null;
					}, edges =>
					{
						var attached = edges.Where(e => e?["from"]?["node_id"]?.GetValue<string>() == op.NodeId
							|| e?["to"]?["node_id"]?.GetValue<string>() == op.NodeId).ToList();
						return attached.Count > 0 ? $"拒绝删节点 {op.NodeId}：仍有 {attached.Count} 条连线（先 disconnect_edge）" : null;
					});
					if (error != null) return CommitResult.Fail(error);
					touched.Add(op.DocId);
					break;
				}
				case "connect_ports":
				{
					var error = MutateFlow(store, op.DocId, diff, null, edges =>
					{
						var edgeId = op.Edge?["id"]?.GetValue<string>();
						if (edgeId == null) return "connect_ports 缺 edge.id";
						if (edges.Any(e => e?["id"]?.GetValue<string>() == edgeId)) return "连线已存在: " + edgeId;
						edges.Add(op.Edge!.DeepClone());
						diff.Add("+ " + op.DocId + " 加连线 " + edgeId);
						return null;
					});
					if (error != null) return CommitResult.Fail(error);
					touched.Add(op.DocId);
					break;
				}
				case "disconnect_edge":
				{
					var error = MutateFlow(store, op.DocId, diff, null, edges =>
					{
						var found = edges.FirstOrDefault(e => e?["id"]?.GetValue<string>() == op.EdgeId);
						if (found == null) return "连线不存在: " + op.EdgeId;
						edges.Remove(found);
						diff.Add("- " + op.DocId + " 删连线 " + op.EdgeId);
						return null;
					});
					if (error != null) return CommitResult.Fail(error);
					touched.Add(op.DocId);
					break;
				}
				case "replace_reference":
				{
					// The same path write as set_parameter, except that the new value must be a
					// string that passes ContentIds validation.
					var error = SetParam(store, op.DocId, op.Path, op.Value, diff, true);
					if (error != null) return CommitResult.Fail(error);
					touched.Add(op.DocId);
					break;
				}
				case "clone_document":
				{
					if (!store.TryGet(op.DocId, out var source, out _)) return CommitResult.Fail("文档不存在: " + op.DocId);
					if (op.NewId == null) return CommitResult.Fail("clone 缺 new_id");
					if (!ContentIds.TryValidate(op.NewId, out var newIdError)) return CommitResult.Fail(newIdError);
					if (store.ListIds().Contains(op.NewId)) return CommitResult.Fail("ID 已存在: " + op.NewId);
					// Only id and revision are rewritten on the clone. Lifecycle and title carry
					// over from the source, unlike create_document.
					var cloneBody = source["document"] as JsonObject ?? source;
					cloneBody["id"] = op.NewId;
					cloneBody["revision"] = "draft-r1";
					store.Put(op.NewId, source, "draft-r1");
					// The clone inherits the operation type registered for its source, or failing
					// that the type read from the source, so it is validated against the same
					// world schema.
					if (worldOps.TryGetValue(op.DocId, out var sourceOp)) worldOps.TryAdd(op.NewId, sourceOp);
					else
					{
						var cloneOp = WorldDefinitionSchemas.Operation(source);
						if (cloneOp != null) worldOps.TryAdd(op.NewId, cloneOp);
					}
					diff.Add($"+ 克隆 {op.DocId} → {op.NewId}（共享对象独立修改的合法路径 · E03）");
					break;
				}
			}
		}

		// 受影响文档（含变更前后的依赖方）的引用校验
		foreach (var id in ContentReferenceIndex.Dependents(store, changedIds).Union(priorDependents))
		{
			// Dependents that no longer exist, for example ones retired in this change set, are
			// skipped.
			if (!store.TryGet(id, out var dep, out _)) continue;
			// Flow checks read kind under the "document" wrapper, while the encounter and reward
			// checks read the top-level kind.
			if (dep["document"]?["kind"]?.GetValue<string>() == "flow")
				diagnostics.AddRange(ContentEncounterPools.ValidateReferences(JsonSerializer.Deserialize<FlowDefinition>(dep.ToJsonString()), store)
					.Select(issue => id + " " + issue?.ToString()));
			if (dep["kind"]?.GetValue<string>() == "encounter")
				diagnostics.AddRange(ContentEncounterPools.ValidateReferences(JsonSerializer.Deserialize<ContentDocument>(dep.ToJsonString()), store)
					.Select(issue => id + " " + issue?.ToString()));
			if (dep["document"]?["kind"]?.GetValue<string>() == "flow")
				diagnostics.AddRange(RewardValues.ValidateReferences(JsonSerializer.Deserialize<FlowDefinition>(dep.ToJsonString()), store)
					.Select(issue => id + " " + issue?.ToString()));
			if (dep["kind"]?.GetValue<string>() == "reward")
				diagnostics.AddRange(RewardValues.Validate(JsonSerializer.Deserialize<ContentDocument>(dep.ToJsonString()), null)
					.Select(issue => id + " " + issue?.ToString()));
			// Dependents also register their world operation and schedule status, so the loop
			// below validates them as whole documents too.
			var depOp = WorldDefinitionSchemas.Operation(dep);
			if (depOp != null) worldOps.TryAdd(id, depOp);
			if (dep["kind"]?.GetValue<string>() == "activity" && dep["payload"]?["op"]?.GetValue<string>() == "schedule") schedules.Add(id);
		}

		// 被改动文档的整体校验
		foreach (var fid in touched.Union(worldOps.Keys).Union(schedules))
		{
			if (!store.TryGet(fid, out var doc, out _)) continue;
			// A schedule document must still parse as a schedule definition, and only its payload
			// references are checked. It then skips the flow and world checks.
			if (schedules.Contains(fid))
			{
				var schedule = JsonSerializer.Deserialize<ContentDocument>(doc.ToJsonString());
				if (!ActivitySchedules.IsDefinition(schedule)) diagnostics.Add(fid + ": 已登记的schedule操作类型不可更改");
				else diagnostics.AddRange(ContentValidator.ValidatePayloadReferences(schedule, store, null).Select(issue => fid + " " + issue?.ToString()));
				continue;
			}
			var kind = doc["kind"]?.GetValue<string>() ?? doc["document"]?["kind"]?.GetValue<string>();
			// A flow that has a registered world operation goes to the world branch instead of
			// plain flow validation.
			if (kind == "flow" && !worldOps.ContainsKey(fid))
			{
				var flow = JsonSerializer.Deserialize<FlowDefinition>(doc.ToJsonString());
				if (flow == null) continue;
				foreach (var issue in ContentValidator.ValidateFlow(flow)) diagnostics.Add($"{fid} {issue}");
			}
			else if (worldOps.ContainsKey(fid) || WorldDefinitionSchemas.Operation(doc) != null)
			{
				ContentDocument definition;
				try
				{
					definition = JsonSerializer.Deserialize<ContentDocument>(doc.ToJsonString());
				}
				catch (JsonException ex)
				{
					diagnostics.Add(fid + " " + ex.Message);
					continue;
				}
				// If the registered operation type differs from the current one, that is reported
				// instead of compiling the definition.
				if (worldOps.TryGetValue(fid, out var registeredOp) && WorldDefinitionSchemas.Operation(definition) != registeredOp)
					diagnostics.Add(fid + ": 已登记的world操作类型不可更改");
				else diagnostics.AddRange(WorldDefinitionSchemas.Compile(definition, store).Select(i => $"{fid} {i}"));
			}
		}

		// All diagnostics are returned together with the diff built so far, and nothing is written
		// to the live store.
		if (diagnostics.Count > 0)
			return new CommitResult { Ok = false, Error = "校验门拦截", Diagnostics = diagnostics, Diff = diff };
		// With commit false this is a dry run. Validation and the diff are returned, and
		// NewRevision reports the unchanged live revision.
		if (commit)
		{
			// The removed ids are materialized first, so the live store is not changed while its
			// own id list is still being enumerated.
			foreach (var removedId in live.ListIds().Except(work.ListIds()).ToList()) live.Remove(removedId);
			foreach (var docId in work.ListIds())
				if (work.TryGet(docId, out var d, out var r)) live.Put(docId, d, r);
			// The revision advances once per committed change set, whatever the number of
			// operations, and the next change set must use it as its base.
			live.BumpRevision();
		}
		return new CommitResult { Ok = true, NewRevision = live.Revision, Diff = diff };
	}

	private static string? Display(JsonNode? n) => n == null ? null : JsonSerializer.Serialize(n, DisplayJson);

	// 工作文档 revision 自动推进当前草稿基线，而非携带 base_revision 的目标发布 revision。
	private static string BumpRev(JsonObject doc)
	{
		var content = doc["document"] is JsonObject nested ? nested : doc;
		// A missing revision counts as draft-r0. So draft-r3 becomes draft-r4, no revision becomes
		// draft-r1, and a non-draft value such as r5 becomes r5+.
		var rev = content["revision"]?.GetValue<string>() ?? "draft-r0";
		string next;
		// The slice skips the seven-character "draft-r" prefix to parse the counter.
		if (rev.StartsWith("draft-r") && int.TryParse(rev[7..], out var n)) next = $"draft-r{n + 1}";
		else next = rev + "+";
		// The new value is written into the document and also returned, so the stored JSON and the
		// revision passed to Put agree.
		content["revision"] = next;
		return next;
	}

	/// <summary>快照：把当前世界状态复制成可变工作态 —— 变更在副本上跑，成功才整换，失败 = 原状。</summary>
	public static InMemoryContentStore Snapshot(IContentStore store)
	{
		var copy = new InMemoryContentStore();
		// 先复制文档，再补齐 revision。
		foreach (var id in store.ListIds()) if (store.TryGet(id, out var d, out var r)) copy.Put(id, d, r);
		// The copy's revision is brought up by one BumpRevision call per source revision, e.g.
		// three calls for a store at 3, so the staleness check and later bumps line up.
		for (long i = 0; i < store.Revision; i++) copy.BumpRevision();
		return copy;
	}

	/// <summary>set_parameter / replace_reference：<paramref name="mustBeRef"/> 时值必须是合法 ID。</summary>
	private static string? SetParam(IContentStore store, string docId, string path, JsonNode? value, List<string> diff, bool mustBeRef = false)
	{
		if (!store.TryGet(docId, out var doc, out _)) return "文档不存在: " + docId;
		JsonNode? cur = doc;
		// The path is dotted, and every segment but the last is walked. Numeric segments index
		// arrays, e.g. "payload.items.0.count" walks payload, items and element 0, then writes
		// count.
		var segs = path.Split('.');
		foreach (var s in segs[..^1])
		{
			cur = cur is JsonObject o ? o[s] : cur is JsonArray a && int.TryParse(s, out var ai) && ai >= 0 && ai < a.Count ? a[ai] : null;
			if (cur == null) return $"路径不存在: {path}（卡在 {s}）";
		}
		// The reference check runs after the path walk, so a bad path is reported before a bad ID.
		if (mustBeRef)
		{
			var refId = value?.GetValue<string>();
			if (refId == null) return "replace_reference 的值必须是合法 ID";
			if (!ContentIds.TryValidate(refId, out var refErr)) return refErr;
		}
		if (cur is JsonObject o2)
		{
			// The old value is captured for the diff before it is overwritten, and "（无）" stands in
			// when the key is absent.
			var old = o2[segs[^1]] is JsonNode on ? Display(on) : "（无）";
			// DeepClone is needed because a JsonNode can have only one parent, so the operation's
			// own value cannot be attached directly.
			o2[segs[^1]] = value?.DeepClone();
			var saveError = SaveParameterDocument(store, docId, doc);
			if (saveError != null) return saveError;
			diff.Add($"~ {docId} {path}: {old} → {Display(value)}");
			return null;
		}
		else if (cur is JsonArray a2 && int.TryParse(segs[^1], out var idx) && idx >= 0 && idx < a2.Count)
		{
			var old2 = Display(a2[idx]) ?? "（无）";
			a2[idx] = value?.DeepClone();
			var saveError = SaveParameterDocument(store, docId, doc);
			if (saveError != null) return saveError;
			diff.Add($"~ {docId} {path}: {old2} → {Display(value)}");
			return null;
		}
		return "路径末端不可写: " + path;
	}

	private static string? SaveParameterDocument(IContentStore store, string docId, JsonObject doc)
	{
		var content = doc["document"] as JsonObject ?? doc;
		// The body's id must still be a string equal to docId, which blocks paths such as "id" or
		// "document.id" from renaming a document.
		if (content["id"] is not JsonValue idValue || !idValue.TryGetValue<string>(out var persistedId) || persistedId != docId)
			return "稳定ID不可更改；需要新身份请克隆为新文档";
		store.Put(docId, doc, BumpRev(doc));
		return null;
	}

	private static string? MutateFlow(IContentStore store, string docId, List<string> diff,
		Func<JsonArray, string?>? nodesFn, Func<JsonArray, string?>? edgesFn = null)
	{
		if (!store.TryGet(docId, out var doc, out _)) return "文档不存在: " + docId;
		// kind may sit at the top level or under "document", but nodes and edges are read only
		// from the top level.
		if ((doc["kind"]?.GetValue<string>() ?? doc["document"]?["kind"]?.GetValue<string>()) != "flow")
			return docId + " 不是 flow（节点/连线操作只对 flow）";
		if (doc["nodes"] is not JsonArray nodes) return docId + " 缺 nodes";
		if (doc["edges"] is not JsonArray edges) return docId + " 缺 edges";
		// The nodes callback runs before the edges callback, and the first error wins.
		if (nodesFn != null) { var e = nodesFn(nodes); if (e != null) return e; }
		if (edgesFn != null) { var e = edgesFn(edges); if (e != null) return e; }
		store.Put(docId, doc, BumpRev(doc));
		return null;
	}

	/// <summary>引用此文档的文档 —— 删除 / 退役门的扫描。</summary>
	public static List<string> FindReferencers(IContentStore store, string targetId)
	{
		var refs = new List<string>();
		foreach (var id in store.ListIds())
		{
			if (id == targetId) continue;
			if (!store.TryGet(id, out var doc, out _)) continue;
			// A plain text scan matches any document whose serialized JSON contains the target id
			// as a quoted string, e.g. "\"enc_a\"".
			if (doc.ToJsonString().Contains("\"" + targetId + "\"", StringComparison.Ordinal)) { refs.Add(id); continue; }
			// Schedule activities refer indirectly through trigger_ref, so that reference is
			// resolved and its definition's id compared.
			if (doc["kind"]?.GetValue<string>() == "activity" && doc["payload"]?["op"]?.GetValue<string>() == "schedule"
				&& FlowTriggerAdmission.Resolve(store, "schedule", doc["payload"]!["trigger_ref"]!.GetValue<string>(), out var definition, out _, out _)
				&& definition.Document.Id == targetId) refs.Add(id);
		}
		return refs;
	}
}
