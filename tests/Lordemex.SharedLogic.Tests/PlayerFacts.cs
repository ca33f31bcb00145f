/*
 * Player fact provider for tests. Int and bool lookups read the public dictionaries whatever the
 * account id, strings are never known, and a condition holds only when its expression text is a
 * key set to true.
 */
using Lordemex.SharedLogic.Interoperability;

namespace Lordemex.SharedLogic.Tests;

/// <summary>The game server's player facts, as test dictionaries; a key not set is unknown.</summary>
internal sealed class PlayerFacts : IPlayerFactProvider
{
    public Dictionary<string, long> Ints { get; } = new();
    public Dictionary<string, bool> Bools { get; } = new();
    public bool TryGetInt(long accountId, string key, out long val) => Ints.TryGetValue(key, out val);
    public bool TryGetBool(long accountId, string key, out bool val) => Bools.TryGetValue(key, out val);
    public bool TryGetString(long accountId, string key, out string val) { val = ""; return false; }
    public bool EvaluateCondition(long accountId, string expression) => Bools.TryGetValue(expression, out var val) && val;
}
