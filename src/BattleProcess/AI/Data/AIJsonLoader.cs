/*
 * Deserializes each .json file directly inside one directory into an AIJson, registers each one
 * that has a non-empty Id, and returns how many it registered. LoaderGuard is checked first and
 * given the count afterwards, so once it holds a stored count for this directory the files are not
 * read again.
 */
using System.IO;
using System.Text.Json;
using Lordemex.SharedLogic.BattleProcess.Data;
using Lordemex.SharedLogic.BattleProcess.Diagnostics;

namespace Lordemex.SharedLogic.BattleProcess.AI.Data
{
    /// <summary>
    /// AI 扫描 loader（扫描目录下全部 .json）
    ///
    /// - JSON 顶层沿 id 字段沿 AIJson 字面沿 {lua_origin, 类型, 决策规则, 默认动作, missing} 沿 AIRegistry.Register(ai)
    /// - 同一目录只加载一次 · 之后返回缓存计数
    /// </summary>
    public static class AIJsonLoader
    {
        public static int LoadFromDirectory(string aiDir)
        {
            if (string.IsNullOrEmpty(aiDir)) return 0;
            if (!Directory.Exists(aiDir)) return 0;
            // A non-negative value means this loader already finished this directory, so that
            // count is returned unchanged.
            var cachedCount = LoaderGuard.TryGetCachedCount(nameof(AIJsonLoader), aiDir);
            if (cachedCount >= 0) return cachedCount;

            var loaded = 0;
            foreach (var file in Directory.EnumerateFiles(aiDir, "*.json"))
            {
                try
                {
                    var raw = File.ReadAllText(file);
                    var ai = JsonSerializer.Deserialize<AIJson>(raw);
                    if (ai == null) continue;
                    if (string.IsNullOrEmpty(ai.Id)) continue;
                    AIRegistry.Register(ai);
                    loaded++;
                }
                catch (JsonException ex)
                {
                    // Only JSON errors are caught: such a file is logged, skipped and not counted.
                    // Any other exception leaves this method before MarkLoaded, so the directory
                    // stays unmarked.
                    BattleLog.Warn($"[AIJsonLoader·LOAD-FAIL] file={file} · line={ex.LineNumber} col={ex.BytePositionInLine}", ex);
                }
            }
            LoaderGuard.MarkLoaded(nameof(AIJsonLoader), aiDir, loaded);
            return loaded;
        }
    }
}
