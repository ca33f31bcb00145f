/*
 * Reads every *.json file in one directory, deserializes each as EquipSkillJson, and registers
 * those with a non-empty Id in EquipSkillRegistry, returning how many were registered. LoaderGuard
 * records that count per directory, so a repeated call returns it without reading the files again.
 */
using Lordemex.SharedLogic.BattleProcess.Data;
using Lordemex.SharedLogic.BattleProcess.Diagnostics;
using System.Text.Json;

namespace Lordemex.SharedLogic.BattleProcess.Skill.Data;

/// <summary>
/// 装备技能表加载器 · skill/equip_skills/*.json 批量入 <see cref="EquipSkillRegistry"/>。
/// </summary>
public static class EquipSkillJsonLoader
{
    /// <summary>解析并登记目录下所有 *.json；返回成功登记的条数。</summary>
    public static int LoadFromDirectory(string equipSkillsDir)
    {
        if (string.IsNullOrEmpty(equipSkillsDir)) return 0;
        if (!Directory.Exists(equipSkillsDir)) return 0;
        // A non-negative result is taken as the count from an earlier load of this directory and
        // returned at once.
        int existing = LoaderGuard.TryGetCachedCount(nameof(EquipSkillJsonLoader), equipSkillsDir);
        if (existing >= 0) return existing;

        int loaded = 0;
        foreach (var file in Directory.EnumerateFiles(equipSkillsDir, "*.json"))
        {
            try
            {
                var json = File.ReadAllText(file);
                var skill = JsonSerializer.Deserialize<EquipSkillJson>(json);
                if (skill == null) continue;
                if (string.IsNullOrEmpty(skill.Id))
                {
                    continue;
                }
                EquipSkillRegistry.Register(skill);
                loaded++;
            }
            catch (JsonException jex)
            {
                // Only JSON parse errors are logged and skipped; a read error from
                // File.ReadAllText propagates and leaves the directory unmarked.
                BattleLog.Warn($"[EquipSkillJsonLoader·LOAD-FAIL] file={file} · line={jex.LineNumber} col={jex.BytePositionInLine}", jex);
            }
        }
        LoaderGuard.MarkLoaded(nameof(EquipSkillJsonLoader), equipSkillsDir, loaded);
        return loaded;
    }
}
