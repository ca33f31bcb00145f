/*
 * Tests the client-side quest text helpers: the tracker's BBCode text, category parsing with its
 * labels, sort priorities and cancel rule, the lockout bucket keys and expiry times on the UTC+8
 * game day, and the check on flag-key namespaces. Each helper is static and is checked with
 * literal inputs.
 */
using Lordemex.SharedLogic.Network.Dto.Quest;
using Lordemex.SharedLogic.QuestProcess;
using Xunit;

namespace Lordemex.SharedLogic.Tests.E;

public class QuestTextTests
{
    [Fact]
    public void Tracker_merges_the_prompt_with_its_objective_and_keeps_the_hotspot()
    {
        // Only the stage marked current feeds the tracker; the first stage's objective must not
        // appear.
        var view = new QuestViewDto
        {
            TrackerPrompt = "击退 #I/find/野狼/1001/10/20|野狼#D",
            Stages =
            {
                new QuestStageViewDto { IsCurrent = false, Objectives = { new QuestObjectiveViewDto { Desc = "旧目标", Required = 1 } } },
                new QuestStageViewDto
                {
                    IsCurrent = true,
                    Objectives =
                    {
                        new QuestObjectiveViewDto { Desc = "击退野狼", Required = 3, Current = 1 },
                        new QuestObjectiveViewDto { Type = "回报", Required = 1, Current = 1, Done = true },
                    }
                }
            }
        };
        // The prompt keeps its hotspot markup, and the open objective adds a red current/required
        // count; the done objective has no Desc, so its Type is shown after a check mark on a new
        // line.
        Assert.Equal("击退 #I/find/野狼/1001/10/20|野狼#D #R1#D/#R3#D\n✓ 回报", QuestTrackerTextFormatter.BuildBBCode(view));
        Assert.Equal("", QuestTrackerTextFormatter.BuildBBCode(null));
    }

    [Fact]
    public void Category_aliases_labels_priority_and_cancel_rule()
    {
        // Aliases are trimmed before matching, and an unknown name falls back to Side.
        Assert.Equal(QuestCategory.Daily, QuestCategoryHelper.ParseOrDefault(" 师门 "));
        Assert.Equal(QuestCategory.Side, QuestCategoryHelper.ParseOrDefault("bogus"));
        Assert.Equal("Weekly", QuestCategoryHelper.ToProtocolString(QuestCategoryHelper.ParseOrDefault("周常")));
        Assert.Equal("江湖奇遇", QuestCategoryHelper.ToChineseGroupLabel(QuestCategory.Adventure));
        // A tracked Main quest ranks 100, a tracked Daily 90, and a Side quest with the flag left
        // out 60.
        Assert.Equal((100, 90, 60), (QuestCategoryHelper.ResolveSortPriority(QuestCategory.Main, true),
            QuestCategoryHelper.ResolveSortPriority(QuestCategory.Daily, true), QuestCategoryHelper.ResolveSortPriority(QuestCategory.Side)));
        Assert.False(QuestCategoryHelper.ResolveCanCancel(QuestCategory.Main, true));
        Assert.True(QuestCategoryHelper.ResolveCanCancel(QuestCategory.Side));
    }

    [Fact]
    public void Lockout_buckets_follow_the_utc_plus_8_game_day()
    {
        // 2026-03-08 17:30 UTC is already Monday 2026-03-09 in UTC+8 (ISO week 11).
        var now = new DateTimeOffset(2026, 3, 8, 17, 30, 0, TimeSpan.Zero);
        // Daily buckets use the UTC+8 calendar date, and weekly buckets use the ISO week of that
        // date.
        Assert.Equal("day:2026-03-09", CycleLockoutLogic.ComputeBucketKey(CycleGranularity.Daily, now));
        Assert.Equal("wk:2026-W11", CycleLockoutLogic.ComputeBucketKey(CycleGranularity.Weekly, now));
        // A blank activity instance id falls back to the "default" bucket.
        Assert.Equal("evt:default", CycleLockoutLogic.ComputeBucketKey(CycleGranularity.EventCycle, now, activityInstanceId: " "));
        // Expiry falls at 16:00 UTC, which is midnight UTC+8: the next game day for daily and the
        // next Monday for weekly.
        Assert.Equal(new DateTimeOffset(2026, 3, 9, 16, 0, 0, TimeSpan.Zero), CycleLockoutLogic.ComputeExpiresAtUtc(CycleGranularity.Daily, now));
        Assert.Equal(new DateTimeOffset(2026, 3, 15, 16, 0, 0, TimeSpan.Zero), CycleLockoutLogic.ComputeExpiresAtUtc(CycleGranularity.Weekly, now));
        Assert.Null(CycleLockoutLogic.ComputeExpiresAtUtc(CycleGranularity.Permanent, now));
    }

    [Theory]
    [InlineData(" story.main.ch1 ", true)]
    [InlineData("", false)]
    [InlineData("story.", false)]
    [InlineData("hack.x", false)]
    [InlineData("story.a b", false)]
    public void Flag_keys_need_a_known_prefix_and_a_name(string key, bool ok)
    {
        // The key is trimmed before it is checked, and the error string is empty exactly when the
        // key is valid.
        Assert.Equal(ok, QuestFlagNamespaces.IsValidFlagKey(key, out var norm, out var err));
        Assert.Equal(ok, err.Length == 0);
        if (ok) Assert.Equal("story.main.ch1", norm);
    }
}
