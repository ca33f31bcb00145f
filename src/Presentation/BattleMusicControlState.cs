/*
 * Tracks battle background-music state across entering a battle, server-sent music operations,
 * asynchronous playback results and leaving the battle. Every effective change increments
 * Generation. When ApplyOp is called with deferCommit, it records the request as pending under
 * that generation. The caller must later report back through CommitAsyncResult or
 * TryCompleteAsyncDecode with the same number, and any newer operation, stop or ExitBattle makes
 * the older result stale. ApplyOp turns each payload into a BattleMusicTransition that names the
 * dispatch route, while the public properties describe what is currently taken to be playing.
 */
using System;
using System.Globalization;
using System.IO;
using Lordemex.SharedLogic.Network.Dto.Game;

namespace Lordemex.SharedLogic.Presentation;

public sealed class BattleMusicControlState
{
    /// <summary>
    /// Holds at most one deferred request. _pendingGeneration is 0 when nothing is pending, and
    /// ClearPending resets all five fields together.
    /// </summary>
    private int _pendingGeneration;
    private BattleMusicDispatchRoute _pendingRoute;
    private int _pendingMusicId;
    private string _pendingMusicEvent = string.Empty;
    private bool _pendingIsAdvanced;

    public int Generation { get; private set; }

    public int PendingGeneration => _pendingGeneration;

    public BattleMusicDispatchRoute PendingRoute => _pendingRoute;

    /// <summary>
    /// True only while a deferred ById or ByEvent request waits for its commit; a deferred
    /// default-pool restore does not count.
    /// </summary>
    public bool HasPendingCustomOverride =>
        _pendingGeneration > 0 &&
        (_pendingRoute == BattleMusicDispatchRoute.ById ||
         _pendingRoute == BattleMusicDispatchRoute.ByEvent);

    public bool DefaultIsAdvanced { get; private set; }

    public int ActiveBattleBgmId { get; private set; }

    public string ActiveMusicEvent { get; private set; } = string.Empty;

    public bool IsCustomOverride { get; private set; }

    public bool IsPlaying { get; private set; }

    public int LastFadeMs { get; private set; }

    /// <summary>
    /// ExitBattle resets LastFadeMs but leaves LastLoop as it was.
    /// </summary>
    public bool LastLoop { get; private set; } = true;

    /// <summary>
    /// Starts a battle on the default pool, clamping a negative initial id to 0. The returned
    /// generation also invalidates any pending request from before.
    /// </summary>
    public int EnterBattle(bool isAdvanced, int initialBgmId = 0)
    {
        Generation++;
        ClearPending();
        DefaultIsAdvanced = isAdvanced;
        ActiveBattleBgmId = Math.Max(0, initialBgmId);
        ActiveMusicEvent = string.Empty;
        IsCustomOverride = false;
        IsPlaying = true;
        LastFadeMs = 0;
        LastLoop = true;
        return Generation;
    }

    public BattleMusicTransition ApplyOp(BattleMusicOpPayload payload, bool deferCommit = false)
    {
        // A null payload is handled as a default-constructed one instead of throwing.
        payload ??= new BattleMusicOpPayload();
        var action = ParseAction(payload.Action);
        // Negative fades are clamped to 0, both in the stored state and in the returned
        // transition.
        var fadeMs = Math.Max(0, payload.FadeMs);
        var loop = payload.Loop;
        var requestedAdvanced = payload.IsAdvanced;

        switch (action)
        {
            // Stop applies immediately even when deferCommit is set, and it drops any pending
            // request. Its transition reports loop false and committed true.
            case BattleMusicActionKind.Stop:
                Generation++;
                ClearPending();
                IsPlaying = false;
                IsCustomOverride = false;
                ActiveBattleBgmId = 0;
                ActiveMusicEvent = string.Empty;
                LastFadeMs = fadeMs;
                LastLoop = false;
                return new BattleMusicTransition(
                    BattleMusicActionKind.Stop,
                    BattleMusicDispatchRoute.Stop,
                    Generation,
                    0,
                    string.Empty,
                    requestedAdvanced,
                    DefaultIsAdvanced,
                    fadeMs,
                    false,
                    false,
                    true);

            // Without an explicit IsAdvanced, restore keeps the current DefaultIsAdvanced.
            case BattleMusicActionKind.Restore:
                Generation++;
                var restoreAdvanced = requestedAdvanced ?? DefaultIsAdvanced;
                LastFadeMs = fadeMs;
                LastLoop = true;
                // When deferred, only the intent is recorded, overwriting any earlier pending
                // request. DefaultIsAdvanced, IsPlaying and the active track stay unchanged until
                // CommitAsyncResult succeeds.
                if (deferCommit)
                {
                    _pendingGeneration = Generation;
                    _pendingRoute = BattleMusicDispatchRoute.RestoreDefaultPool;
                    _pendingMusicId = 0;
                    _pendingMusicEvent = string.Empty;
                    _pendingIsAdvanced = restoreAdvanced;
                }
                else
                {
                    ClearPending();
                    DefaultIsAdvanced = restoreAdvanced;
                    IsPlaying = true;
                    IsCustomOverride = false;
                    ActiveBattleBgmId = 0;
                    ActiveMusicEvent = string.Empty;
                }

                return new BattleMusicTransition(
                    BattleMusicActionKind.Restore,
                    BattleMusicDispatchRoute.RestoreDefaultPool,
                    Generation,
                    0,
                    string.Empty,
                    requestedAdvanced,
                    restoreAdvanced,
                    fadeMs,
                    true,
                    true,
                    !deferCommit);

            default:
                var requestedEvent = (payload.MusicEvent ?? string.Empty).Trim();
                // An explicit positive MusicId wins; otherwise the event text is parsed. For
                // example, "bgm\2011.ogg" yields id 2011 and the ById route.
                var musicId = payload.MusicId > 0
                    ? payload.MusicId
                    : TryParseMusicIdFromEvent(requestedEvent, out var parsedMusicId)
                        ? parsedMusicId
                        : 0;
                // Precedence is id, then non-empty event text, then a bare IsAdvanced flag, which
                // means restore the default pool. If none of these is present, there is nothing to
                // do.
                var route = musicId > 0
                    ? BattleMusicDispatchRoute.ById
                    : !string.IsNullOrEmpty(requestedEvent)
                        ? BattleMusicDispatchRoute.ByEvent
                        : requestedAdvanced != null
                            ? BattleMusicDispatchRoute.RestoreDefaultPool
                            : BattleMusicDispatchRoute.None;
                var changeAdvanced = requestedAdvanced ?? DefaultIsAdvanced;
                // Route None does not bump Generation, so a no-op message leaves a pending request
                // committable and the current state untouched.
                if (route == BattleMusicDispatchRoute.None)
                {
                    return new BattleMusicTransition(
                        BattleMusicActionKind.Change,
                        BattleMusicDispatchRoute.None,
                        Generation,
                        0,
                        string.Empty,
                        requestedAdvanced,
                        changeAdvanced,
                        fadeMs,
                        loop,
                        false,
                        false);
                }

                Generation++;
                LastFadeMs = fadeMs;
                LastLoop = loop;
                if (deferCommit)
                {
                    _pendingGeneration = Generation;
                    _pendingRoute = route;
                    _pendingMusicId = musicId;
                    _pendingMusicEvent = requestedEvent;
                    _pendingIsAdvanced = changeAdvanced;
                }
                else
                {
                    ClearPending();
                    IsPlaying = true;
                    if (route == BattleMusicDispatchRoute.RestoreDefaultPool)
                    {
                        DefaultIsAdvanced = changeAdvanced;
                        IsCustomOverride = false;
                        ActiveBattleBgmId = 0;
                        ActiveMusicEvent = string.Empty;
                    }
                    else
                    {
                        // ByEvent only occurs when no id could be found, so ActiveBattleBgmId
                        // becomes 0 on that route until a decode supplies one.
                        IsCustomOverride = true;
                        ActiveBattleBgmId = musicId;
                        ActiveMusicEvent = requestedEvent;
                    }
                }

                return new BattleMusicTransition(
                    BattleMusicActionKind.Change,
                    route,
                    Generation,
                    musicId,
                    requestedEvent,
                    requestedAdvanced,
                    changeAdvanced,
                    fadeMs,
                    loop,
                    true,
                    !deferCommit);
        }
    }

    /// <summary>
    /// Accepts only the latest generation, and only if that generation was deferred; any other call
    /// returns false without touching state. A matching call always clears the pending request
    /// first, so a failed result drops it and keeps the previous playback state.
    /// </summary>
    public bool CommitAsyncResult(
        int requestGeneration,
        bool succeeded,
        int committedBgmId = 0,
        string? committedEvent = null)
    {
        if (requestGeneration <= 0 || requestGeneration != Generation || _pendingGeneration != requestGeneration)
            return false;

        var route = _pendingRoute;
        var musicId = _pendingMusicId;
        var requestedEvent = _pendingMusicEvent;
        var advanced = _pendingIsAdvanced;
        ClearPending();
        if (!succeeded) return false;

        switch (route)
        {
            case BattleMusicDispatchRoute.ById:
                IsPlaying = true;
                IsCustomOverride = true;
                // A positive id reported by the player overrides the requested one.
                ActiveBattleBgmId = committedBgmId > 0 ? committedBgmId : musicId;
                ActiveMusicEvent = requestedEvent;
                return true;
            case BattleMusicDispatchRoute.ByEvent:
                IsPlaying = true;
                IsCustomOverride = true;
                ActiveBattleBgmId = committedBgmId > 0 ? committedBgmId : 0;
                // A non-blank committed event replaces the requested text and is trimmed.
                ActiveMusicEvent = !string.IsNullOrWhiteSpace(committedEvent)
                    ? committedEvent!.Trim()
                    : requestedEvent;
                return true;
            case BattleMusicDispatchRoute.RestoreDefaultPool:
                DefaultIsAdvanced = advanced;
                IsPlaying = true;
                IsCustomOverride = false;
                // Records the actual default-pool track when one is reported, otherwise 0.
                ActiveBattleBgmId = Math.Max(0, committedBgmId);
                ActiveMusicEvent = string.Empty;
                return true;
            default:
                return false;
        }
    }

    /// <summary>Late correction for a current-generation async event decode.</summary>
    public bool TryCompleteAsyncDecode(int requestGeneration, int decodedBgmId)
    {
        // Rejects stale generations and non-positive ids.
        if (requestGeneration != Generation || decodedBgmId <= 0)
            return false;

        // A decode that arrives while its request is still pending counts as a successful commit
        // carrying the decoded id.
        if (_pendingGeneration == requestGeneration)
            return CommitAsyncResult(requestGeneration, true, decodedBgmId);

        // Otherwise the request was applied immediately, so only the id is patched, and only while
        // music is still playing.
        if (!IsPlaying)
            return false;

        ActiveBattleBgmId = decodedBgmId;
        return true;
    }

    /// <summary>
    /// Bumping Generation here makes every in-flight result or decode from the battle return false.
    /// </summary>
    public int ExitBattle()
    {
        Generation++;
        ClearPending();
        IsPlaying = false;
        IsCustomOverride = false;
        ActiveBattleBgmId = 0;
        ActiveMusicEvent = string.Empty;
        LastFadeMs = 0;
        return Generation;
    }

    private void ClearPending()
    {
        _pendingGeneration = 0;
        _pendingRoute = BattleMusicDispatchRoute.None;
        _pendingMusicId = 0;
        _pendingMusicEvent = string.Empty;
        _pendingIsAdvanced = false;
    }

    public static BattleMusicActionKind ParseAction(string? action)
    {
        // Matching is trimmed and case-insensitive, and anything unrecognised, including null or
        // empty, is treated as Change.
        var value = (action ?? string.Empty).Trim();
        if (string.Equals(value, "restore", StringComparison.OrdinalIgnoreCase))
            return BattleMusicActionKind.Restore;
        if (string.Equals(value, "stop", StringComparison.OrdinalIgnoreCase))
            return BattleMusicActionKind.Stop;
        return BattleMusicActionKind.Change;
    }

    public static bool TryParseMusicIdFromEvent(string? musicEvent, out int musicId)
    {
        musicId = 0;
        if (string.IsNullOrWhiteSpace(musicEvent))
            return false;

        // Backslashes are turned into slashes so Windows-style paths still give the bare file name
        // on platforms where only '/' separates path parts.
        var normalized = musicEvent.Trim().Replace('\\', '/');
        var file = Path.GetFileNameWithoutExtension(normalized);
        // A positive numeric file name is used as the id directly; "0" or a negative value falls
        // through to the prefix check.
        if (int.TryParse(file, NumberStyles.Integer, CultureInfo.InvariantCulture, out var directId) && directId > 0)
        {
            musicId = directId;
            return true;
        }

        // The prefix must be followed by a positive number. For example, prefix plus "3" gives
        // 2002 and prefix plus "7" gives 2011, while any index above 12 clamps to 2016.
        const string prefix = "战斗";
        if (file.StartsWith(prefix, StringComparison.Ordinal) &&
            int.TryParse(file[prefix.Length..], NumberStyles.Integer, CultureInfo.InvariantCulture, out var trackIndex) &&
            trackIndex > 0)
        {
            // Tracks 1..5 map to 2000-2004, tracks 6..12 map to 2010-2016.
            musicId = trackIndex <= 5
                ? 2000 + Math.Clamp(trackIndex - 1, 0, 4)
                : 2010 + Math.Clamp(trackIndex - 6, 0, 6);
            return true;
        }

        return false;
    }
}
