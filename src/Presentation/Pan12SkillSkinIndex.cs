/*
 * Builds a lookup of skill skin entries from catalog sets, keyed both by base id plus set id and
 * by rule skill id plus set id, so a caller can find the skin for a skill within a chosen set.
 * JSON text, or a file read into text, is parsed into the catalog root and handed to FromSets.
 * Load failures return the shared Empty index with an error string instead of throwing. Ids are
 * trimmed when stored and when looked up, and string keys compare case-sensitively.
 */
namespace Lordemex.SharedLogic.Presentation;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Lordemex.SharedLogic.Network.Dto.Game;

public sealed class Pan12SkillSkinIndex
{
    /// <summary>
    /// Every stored skill lands here, so its size is EntryCount.
    /// </summary>
    private readonly Dictionary<(int BaseMid, string SetId), Pan12SkillSkinEntry> _byBaseMidSet = [];
    /// <summary>
    /// Holds only entries with a non-empty rule skill id, so it can be smaller than the base id
    /// table.
    /// </summary>
    private readonly Dictionary<(string RuleSkillId, string SetId), Pan12SkillSkinEntry> _byRuleSkillSet = [];
    /// <summary>
    /// Distinct trimmed set ids in first-seen order, including sets whose skills list is null or
    /// empty.
    /// </summary>
    private readonly List<string> _setIds = [];

    /// <summary>
    /// Returned on every load failure; instances are only filled inside FromSets on a new index, so
    /// this one stays empty.
    /// </summary>
    public static readonly Pan12SkillSkinIndex Empty = new();

    public int SetCount => _setIds.Count;
    public int EntryCount => _byBaseMidSet.Count;
    public IReadOnlyList<string> SetIds => _setIds;

    /// <summary>Load from in-memory sets.</summary>
    public static Pan12SkillSkinIndex FromSets(IEnumerable<SkillSkinSetDto>? sets)
    {
        var idx = new Pan12SkillSkinIndex();
        if (sets == null) return idx;
        foreach (var set in sets)
        {
            // A set without a usable id is dropped together with all its skills.
            if (set == null || string.IsNullOrWhiteSpace(set.SetId))
                continue;
            var setId = set.SetId.Trim();
            if (!idx._setIds.Contains(setId, StringComparer.Ordinal))
                idx._setIds.Add(setId);
            if (set.Skills == null) continue;
            foreach (var sk in set.Skills)
            {
                // TryGetByBaseMid rejects non-positive ids, so such skills could never be found
                // and are skipped.
                if (sk == null || sk.BaseMid <= 0) continue;
                var layers = new List<Pan12SkillSkinLayer>();
                if (sk.Preview?.Layers != null)
                    foreach (var l in sk.Preview.Layers)
                    {
                        if (l == null) continue;
                        // Missing fields fall back to an empty hash, format SP, blend mix and
                        // empty frame and track arrays; any given lists are copied into new
                        // arrays.
                        layers.Add(new Pan12SkillSkinLayer(
                            (l.Sha256 ?? string.Empty).Trim(),
                            string.IsNullOrWhiteSpace(l.Format) ? "SP" : l.Format.Trim(),
                            l.Z,
                            string.IsNullOrWhiteSpace(l.Blend) ? "mix" : l.Blend.Trim(),
                            l.StartTick,
                            l.EndTick,
                            l.ImgTick,
                            l.FrameIndices?.ToArray() ?? Array.Empty<int>(),
                            l.TrackX?.ToArray() ?? Array.Empty<int>(),
                            l.TrackY?.ToArray() ?? Array.Empty<int>()));
                    }

                // A missing preview yields zero duration and origin, an empty sound key and no
                // layers.
                var entry = new Pan12SkillSkinEntry(
                    setId,
                    (set.Name ?? string.Empty).Trim(),
                    sk.BaseMid,
                    (sk.RuleSkillId ?? string.Empty).Trim(),
                    (sk.Name ?? string.Empty).Trim(),
                    (sk.School ?? string.Empty).Trim(),
                    sk.IsStunt,
                    (sk.RecipeId ?? string.Empty).Trim(),
                    sk.Preview?.DurationTicks ?? 0,
                    sk.Preview?.OriginX ?? 0,
                    sk.Preview?.OriginY ?? 0,
                    (sk.Preview?.SoundKey ?? string.Empty).Trim(),
                    layers.ToArray());
                // Two skills with base id 7 in set A leave only the second one; the same id in set
                // B is a separate key.
                idx._byBaseMidSet[(entry.BaseMid, setId)] = entry;
                if (!string.IsNullOrEmpty(entry.RuleSkillId))
                    idx._byRuleSkillSet[(entry.RuleSkillId, setId)] = entry;
            }
        }

        return idx;
    }

    /// <summary>Parse full catalog JSON.</summary>
    public static Pan12SkillSkinIndex LoadFromJson(string json, out string? error)
    {
        error = null;
        if (string.IsNullOrWhiteSpace(json))
        {
            error = "empty_skill_skins_json";
            return Empty;
        }

        try
        {
            var root = System.Text.Json.JsonSerializer.Deserialize<CatalogRootDto>(json);
            // A JSON literal null or an absent sets property is an error, while an empty sets
            // array gives a valid empty index.
            if (root?.Sets == null)
            {
                error = "missing_sets_in_skill_skins_json";
                return Empty;
            }

            return FromSets(root.Sets);
        }
        catch (Exception ex)
        {
            // Malformed JSON reports the parser's exception message as the error.
            error = ex.Message;
            return Empty;
        }
    }

    public static Pan12SkillSkinIndex LoadFromFile(string path, out string? error)
    {
        error = null;
        if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
        {
            // The path is appended to the error code to show which file was looked for.
            error = "skill_skins_file_missing:" + path;
            return Empty;
        }

        try
        {
            var json = File.ReadAllText(path);
            // Parse errors come back through the same out parameter; read failures such as denied
            // access land in the catch.
            return LoadFromJson(json, out error);
        }
        catch (Exception ex)
        {
            error = ex.Message;
            return Empty;
        }
    }

    public bool TryGetByBaseMid(int baseMid, string setId, out Pan12SkillSkinEntry? entry)
    {
        entry = null;
        // Mirrors the FromSets filters: these inputs can never match a stored key, so the lookup
        // is skipped.
        if (baseMid <= 0 || string.IsNullOrWhiteSpace(setId)) return false;
        // Only the set id needs trimming, matching the trimmed set ids stored by FromSets.
        return _byBaseMidSet.TryGetValue((baseMid, setId.Trim()), out entry);
    }

    public bool TryGetByRuleSkillId(string? ruleSkillId, string setId, out Pan12SkillSkinEntry? entry)
    {
        entry = null;
        if (string.IsNullOrWhiteSpace(ruleSkillId) || string.IsNullOrWhiteSpace(setId)) return false;
        // Both parts are trimmed like the stored keys, but matching stays case-sensitive.
        return _byRuleSkillSet.TryGetValue((ruleSkillId.Trim(), setId.Trim()), out entry);
    }

    /// <summary>
    /// The top-level catalog object, holding a schema number and the list of sets.
    /// </summary>
    private sealed class CatalogRootDto
    {
        [System.Text.Json.Serialization.JsonPropertyName("schema")]
        public int Schema { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("sets")]
        public List<SkillSkinSetDto>? Sets { get; set; }
    }
}
