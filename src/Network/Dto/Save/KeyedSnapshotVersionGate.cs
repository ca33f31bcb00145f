/*
 * Decides per key whether a snapshot is new enough to apply, remembering the highest accepted
 * version for each key within one account-and-session timeline. A change of account id or session
 * token clears every remembered version, so a relogin starts fresh. All state is read and written
 * under one lock.
 */
using System;
using System.Collections.Generic;

namespace Lordemex.SharedLogic.Network.Dto.Save;

public sealed class KeyedSnapshotVersionGate<TKey>
{
    private readonly object _sync = new();
    private readonly Dictionary<TKey, long> _lastAppliedByKey = new();
    private long? _accountId;
    private string _sessionToken;

    public long LastAppliedVersion(TKey key)
    {
        lock (_sync)
        {
            return _lastAppliedByKey.TryGetValue(key, out var version) ? version : 0L;
        }
    }

    public bool TryAccept(TKey key, long? accountId, string sessionToken, long snapshotVersion)
    {
        lock (_sync)
        {
            if (_accountId != accountId || !string.Equals(_sessionToken, sessionToken, StringComparison.Ordinal))
            {
                // Reconnect and relogin create a new timeline for every resource.
                _accountId = accountId;
                _sessionToken = sessionToken;
                _lastAppliedByKey.Clear();
            }

            if (snapshotVersion <= 0)
            {
                // Zero or negative versions are never stored, and they pass only while the key has
                // no positive version recorded; after accepting 7, a version-0 snapshot is
                // refused.
                return !_lastAppliedByKey.TryGetValue(key, out var lastVersion) || lastVersion <= 0;
            }

            // Equal versions pass, so repeating snapshot 5 after 5 is applied again; only strictly
            // older snapshots are refused.
            if (_lastAppliedByKey.TryGetValue(key, out var acceptedVersion) && snapshotVersion < acceptedVersion)
            {
                return false;
            }

            _lastAppliedByKey[key] = snapshotVersion;
            return true;
        }
    }

    public bool TryAcceptForSession(
        TKey key,
        long? expectedAccountId,
        string expectedSessionToken,
        long? activeAccountId,
        string activeSessionToken,
        long snapshotVersion)
    {
        if (expectedAccountId != activeAccountId ||
            !string.Equals(expectedSessionToken, activeSessionToken, StringComparison.Ordinal))
        {
            // A request that crossed logout/relogin must not write its reply into the new account.
            return false;
        }

        return TryAccept(key, activeAccountId, activeSessionToken, snapshotVersion);
    }

    public void Reset()
    {
        lock (_sync)
        {
            _accountId = null;
            _sessionToken = null;
            _lastAppliedByKey.Clear();
        }
    }
}
