/*
 * Keeps an ordered list of member ids and the index of the current leader. SetMembers replaces
 * both, SwitchToNext rotates the leader through the list, and GetSlot gives a member's 1-based
 * position.
 */
using System.Collections.Generic;

namespace Lordemex.SharedLogic.Character.Data;

/// <summary>
/// 组队数据管理：最多5人队伍，支持队长切换。
/// </summary>
public class PartyData
{
    public const int MaxPartySize = 5;

    private readonly List<int> _memberIds = new List<int>();
    public int LeaderIndex { get; private set; } = 0;

    public IReadOnlyList<int> MemberIds => _memberIds;
    public int Count => _memberIds.Count;
    /// <summary>
    /// With no members this gives -1 instead of indexing.
    /// </summary>
    public int LeaderId => _memberIds.Count > 0 ? _memberIds[LeaderIndex] : -1;

    public void SetMembers(List<int> ids, int leaderIndex = 0)
    {
        _memberIds.Clear();
        _memberIds.AddRange(ids);
        // LeaderId indexes the list with this value directly, so callers must pass an index inside
        // ids.
        LeaderIndex = leaderIndex;
    }

    public int SwitchToNext()
    {
        if (_memberIds.Count <= 1) return LeaderId;
        // With 3 members and index 2, (2+1)%3 wraps the leader back to index 0.
        LeaderIndex = (LeaderIndex + 1) % _memberIds.Count;
        return LeaderId;
    }

    public void SwitchTo(int index)
    {
        if (index >= 0 && index < _memberIds.Count) LeaderIndex = index;
    }

    public int GetSlot(int characterId)
    {
        int idx = _memberIds.IndexOf(characterId);
        // The first member is slot 1, and an absent id gives -1.
        return idx >= 0 ? idx + 1 : -1;
    }
}
