/*
 * Checks battle-event JSON in two independent passes, each returning a new list of ValidationIssue
 * entries with a /payload path and a message. ValidateEnemySlots reads the slot arrays into sets
 * first, because the later membership and length checks compare against those sets. Validate walks
 * the battle event pages and hands standard and custom predicates to
 * EventPageValidation.ValidateCondition.
 */
using System.Text.Json;

namespace Lordemex.SharedLogic.ContentProcess;

public static class BattleEventValidation
{
    public static List<ValidationIssue> ValidateEnemySlots(JsonElement payload)
    {
        var issues=new List<ValidationIssue>();
        // Returns the distinct valid slots of one payload array. A missing property yields an
        // empty set, so the subset checks below pass. Each element that is not a positive integer,
        // or that repeats, adds its own issue: [1,2,2,0] gives {1,2} and two issues.
        HashSet<int> read(string name)
        {
            var set=new HashSet<int>();
            if(!payload.TryGetProperty(name,out var array))return set;
            if(array.ValueKind!=JsonValueKind.Array){issues.Add(new ValidationIssue{Path="/payload/"+name,Message="须为不重复的正整数FormationSlot数组"});return set;}
            foreach(var item in array.EnumerateArray())
                if(!(item.ValueKind==JsonValueKind.Number&&item.TryGetInt32(out var slot)&&slot>=1)||!set.Add(slot))
                    issues.Add(new ValidationIssue{Path="/payload/"+name,Message="须为不重复的正整数FormationSlot数组"});
            return set;
        }
        var enemySlots=read("battle_enemy_slots");var hiddenSlots=read("battle_hidden_enemy_slots");var noActionSlots=read("battle_no_action_enemy_slots");
        if(payload.TryGetProperty("battle_explicit_stats",out var explicitStats)&&explicitStats.ValueKind is not JsonValueKind.True and not JsonValueKind.False)issues.Add(new ValidationIssue{Path="/payload/battle_explicit_stats",Message="须为布尔值"});
        // An empty hidden or no-action set is always a subset, so these checks fire only when a
        // listed slot is absent from battle_enemy_slots.
        if(!enemySlots.IsSupersetOf(hiddenSlots))issues.Add(new ValidationIssue{Path="/payload/battle_hidden_enemy_slots",Message="初始隐藏槽位须属于battle_enemy_slots"});
        if(!enemySlots.IsSupersetOf(noActionSlots))issues.Add(new ValidationIssue{Path="/payload/battle_no_action_enemy_slots",Message="无行动单位须属于battle_enemy_slots"});
        // The required length is the count of distinct valid enemy slots, not the raw array
        // length. Slots [1,2,2] make a set of size 2, so exactly two positive ids are accepted.
        if(payload.TryGetProperty("battle_source_enemy_ids",out var sourceIds)&&(sourceIds.ValueKind!=JsonValueKind.Array||sourceIds.GetArrayLength()!=enemySlots.Count||sourceIds.EnumerateArray().Any(id=>id.ValueKind!=JsonValueKind.Number||!id.TryGetInt32(out var value)||value<=0)))issues.Add(new ValidationIssue{Path="/payload/battle_source_enemy_ids",Message="源敌人ID须为与源槽映射等长的正整数数组"});
        if(payload.TryGetProperty("battle_initial_flags",out var flags)&&(flags.ValueKind!=JsonValueKind.Object||flags.EnumerateObject().Any(flag=>string.IsNullOrWhiteSpace(flag.Name)||flag.Value.ValueKind is not JsonValueKind.True and not JsonValueKind.False)))issues.Add(new ValidationIssue{Path="/payload/battle_initial_flags",Message="战斗临时开关须为非空键到布尔值的对象"});
        return issues;
    }
    public static List<ValidationIssue> Validate(IReadOnlyList<BattleEventPage> pages)
    {
        var issues=new List<ValidationIssue>();var ids=new HashSet<string>();
        foreach(var page in pages)
        {
            var path="/payload/battle_event_pages/"+page.Id;
            // The first occurrence of an id is kept and only later duplicates are flagged. Add is
            // a local function that captures this page's path.
            if(string.IsNullOrWhiteSpace(page.Id)||!ids.Add(page.Id))Add("页面id为空或重复");
            // KindOf is reached only when TryValidate succeeds, because || short-circuits.
            if(!ContentIds.TryValidate(page.FlowRef,out _)||ContentIds.KindOf(page.FlowRef)!="flow")Add("flow_ref须引用流程");
            if(page.Span is not ("battle" or "round" or "moment"))Add("span须为battle/round/moment");
            if(page.Extra?.Count>0||page.Condition?.Extra?.Count>0)Add("含未登记战斗页字段");
            // A missing condition ends this page's checks, since the steps after it dereference
            // Condition.
            if(page.Condition==null){Add("须显式声明战斗条件");continue;}
            EventPageValidation.ValidateCondition(page.Condition.Standard,path+"/condition/standard",issues);
            var custom=page.Condition.Custom;
            if(custom!=null)
            {
                // A custom block needs mode replace or and, and no unregistered fields. Its
                // predicate is validated either way.
                if(custom.Mode is not ("replace"or"and")||custom.Extra?.Count>0)Add("custom须为已翻译的replace/and谓词，禁止执行源脚本");
                EventPageValidation.ValidateCondition(custom.Predicate,path+"/condition/custom/predicate",issues);
            }
            void Add(string message)=>issues.Add(new ValidationIssue{Path=path,Message=message});
        }
        return issues;
    }
}
