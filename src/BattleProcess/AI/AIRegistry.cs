/*
 * Keeps one process-wide table of AI definitions keyed by Id, which Register fills (AIJsonLoader
 * calls it once per file) and Get, Has and All read. Registering a second definition with the same
 * Id replaces the first, and null or empty ids are ignored.
 */
using System.Collections.Generic;
using Lordemex.SharedLogic.BattleProcess.Diagnostics;

namespace Lordemex.SharedLogic.BattleProcess.AI
{
    public static class AIRegistry
    {
        private static readonly Dictionary<string, AIJson> _ais = new();

        public static void Register(AIJson ai)
        {
            if (ai == null || string.IsNullOrEmpty(ai.Id)) return;
            _ais[ai.Id] = ai;
        }

        public static AIJson Get(string aiId)
        {
            if (string.IsNullOrEmpty(aiId)) return null;
            return _ais.TryGetValue(aiId, out var v) ? v : null;
        }

        public static bool Has(string aiId) => Get(aiId) != null;

        public static void Clear() => _ais.Clear();

        public static int Count => _ais.Count;

        public static IEnumerable<AIJson> All() => _ais.Values;
    }
}
