/*
 * Builds the director-side view of the 26 gameplays and a numeric three-tier preview for one of
 * them, driven by knob values supplied as a loose string-to-object dictionary. BuildAll26Gameplays
 * walks a fixed 26-row catalogue table. For each row it uses a blueprint from the gameplays domain
 * when one exists, then the hand-written stage cards for the two pilot gameplays, and otherwise a
 * generic two-stage template. BuildThreeTierPreview turns level, star and draft knob overrides
 * into enemy stats, an expected daily reward pool and silver comparisons. Both methods read every
 * knob through GetDoubleKnob, which falls back to a default for missing or unreadable values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lordemex.SharedLogic.Interoperability;
using Lordemex.SharedLogic.GameplayProcess;
using Lordemex.SharedLogic.BattleProcess.Config;

namespace Lordemex.SharedLogic.ConfigRelease;

public static class DirectorGameplayCatalogPresets
{
    /// <summary>
    /// Created on first use only when a caller passes no domain, then shared by every later call;
    /// Lazy's default mode lets only one thread run the factory.
    /// </summary>
    private static readonly Lazy<GameplaysConfigDomain> LazyGameplaysDomain = new(() => new GameplaysConfigDomain(null, null, null, null));

    /// <summary>
    /// Returns one item per row of the catalogue table below, in table order. The caller's domain
    /// overrides the shared lazy one.
    /// </summary>
    public static IReadOnlyList<GameplayOverviewItemDto> BuildAll26Gameplays(HealthCheckReport globalHealth, IReadOnlyDictionary<string, object>? currentKnobValues = null, GameplaysConfigDomain? gameplaysDomain = null)
    {
        var gpDomain = gameplaysDomain ?? LazyGameplaysDomain.Value;
        // The defaults here match the defaults in BuildThreeTierPreview, so both views agree when
        // no knob has been set.
        double ghostProb = GetDoubleKnob(currentKnobValues, "ghost_king_prob", 0.1667);
        // The cast truncates, so a stored 30.9 becomes 30.
        int dailyCap = (int)GetDoubleKnob(currentKnobValues, "daily_full_reward_cap", 30);
        double statScale = GetDoubleKnob(currentKnobValues, "monster_stat_scale", 1.0);
        double childProb = GetDoubleKnob(currentKnobValues, "protected_child_prob", 0.05);

        // Only the first three descriptors and the child probability above take the current
        // values; the rest are built with fixed values on every call.
        var globalKnobs = new List<KnobDescriptor>
        {
            new("ghost_king_prob", "鬼王触发概率", "调整每环刷出鬼王（加开16格高级转盘）的概率", KnobValueType.Percent, ghostProb, 0.0, 1.0, false, "核心刷怪与分支", "%", null),
            new("daily_full_reward_cap", "每日抓鬼全额收益只数", "超过该只数进入半衰期，防止24h脚本无限刷银两", KnobValueType.Int, dailyCap, 10.0, 200.0, false, "防刷衰减与水闸", "只", null),
            new("monster_stat_scale", "全局测试怪物攻防微调倍率", "对抓鬼主副怪气血与双攻做整体倍率缩放", KnobValueType.Float, statScale, 0.5, 2.0, false, "核心刷怪与分支", "倍", null),
            new("double_point_merit_isolation", "双倍经验点禁乘功德与高难掉落", "守住功德门票与稀有产出不被双倍经验点通胀", KnobValueType.Boolean, true, null, null, true, "经济安全铁律", null, "经济铁律：双倍时间仅加成经验，绝不翻倍功德门票与高难掉落"),
            new("wheel16_jackpot_weights", "满环16格转盘权重分布", "调整10环满轮大转盘各档奖励权重", KnobValueType.WeightTable, "{\"五宝礼匣\":5,\"三级宝石\":25,\"储备银箱\":70}", null, null, false, "发奖与转盘", null, null),
            new("pilot_encounter_ref", "默认预览敌群引用", "右侧战斗强度预览绑定的敌群模板", KnobValueType.EncounterRef, "enc.zhuagui.ghost_king", null, null, false, "关联引用", null, null),
            new("pilot_reward_ref", "默认预览奖励表引用", "右侧百次开奖抽样绑定的奖励表", KnobValueType.RewardTableRef, "rew.zhuagui.ring10", null, null, false, "关联引用", null, null)
        };

        // ------ 钟馗 S1–S3 ------
        var zhuaguiStages = new StageCardDto[]
        {
            new("s1_accept", 1, "阶段 1 · 地府森罗殿领命", new[]{"B1 准入守门","B2 门票与限次","B3 接取与难度"}, "在地府森罗殿找【钟馗(1122:1)】接取十环抓鬼任务；单机允许 1~5 角上阵（最低 30 级），开环自动锁定队伍均等与固定随机种子（防放弃重接刷鬼王）。", new[]{new StageKnobCapsuleDto("daily_full_reward_cap", "全额上限", $"{dailyCap}只", false, "只")}, Array.Empty<string>(), Array.Empty<string>(), "s2_hunt", null),
            new("s2_hunt", 2, "阶段 2 · 寻踪伏鬼（五鬼与鬼王分支）", new[]{"B4 动态投放","B8 环链与天眼定位","B5 目标交互","B6 遭遇战斗"}, $"在 24 张野外与城镇图投放 1 只账号私有明雷鬼（常规五鬼 {(1-ghostProb)*100:0.0}% / 鬼王 {ghostProb*100:0.0}%）；追踪栏支持模糊坐标寻路与【天眼通符】精确定位，怪物攻防倍率 {statScale:0.00}x。", new[]{new StageKnobCapsuleDto("ghost_king_prob", "鬼王概率", $"{ghostProb*100:0.0}%", false, "%"),new StageKnobCapsuleDto("monster_stat_scale", "攻防倍率", $"{statScale:0.00}x", false, "倍"),new StageKnobCapsuleDto("pilot_encounter_ref", "敌群模板", "enc.zhuagui.ghost_king", false, null)}, new[]{"enc.zhuagui.five_ghosts","enc.zhuagui.ghost_king"}, Array.Empty<string>(), "s3_settle", null),
            new("s3_settle", 3, "阶段 3 · 单环递进、分段衰减与满轮 16 格转盘", new[]{"B11 软顶衰减","B10 奖励与16格转盘","B12 奇遇派生","B16 三星扫荡"}, $"击败后按队均等级与第 1..10 环递增发奖：前 {dailyCap} 只 100% 全额 → {dailyCap+1}~{dailyCap*2} 只银两 50% → 之后仅经验（🔒双倍点禁乘功德）；击败鬼王当场加开 16 格高级转盘，满 10 环必得功德门票并有概率刷出天降宝箱。", new[]{new StageKnobCapsuleDto("daily_full_reward_cap", "全额只数", $"{dailyCap}只", false, "只"),new StageKnobCapsuleDto("double_point_merit_isolation", "🔒双倍禁乘功德", "已锁死", true, null),new StageKnobCapsuleDto("wheel16_jackpot_weights", "16格转盘权重", "点击调表", false, null),new StageKnobCapsuleDto("pilot_reward_ref", "奖励表", "rew.zhuagui.ring10", false, null)}, Array.Empty<string>(), new[]{"rew.zhuagui.ring_step","rew.zhuagui.ring10"}, null!, 10)
        };

        // ------ 官高远古妖魔 F1–F2 ------
        var fengyaoStages = new StageCardDto[]
        {
            new("fy_s1_patrol", 1, "阶段 1 · 场景整图明雷投放（8~17 只）", new[]{"B1 准入守门","B4 动态投放","B8 整图清场追踪"}, "在傲来国/长寿郊外/北俱芦洲投放 8~17 只远古妖魔与二星妖王，任务栏实时刷新【剩余 {remain} 只】热区寻路。", new[]{new StageKnobCapsuleDto("protected_child_prob", "幼童彩蛋率", $"{childProb*100:0.0}%", false, "%")}, new[]{"enc.fengyao.star1","enc.fengyao.star2_king"}, Array.Empty<string>(), "fy_s2_battle", null),
            new("fy_s2_battle", 2, "阶段 2 · 破财消灾抉择与 5% 被胁迫幼童留活口判胜", new[]{"B5 目标交互分支","B6 特殊胜负战斗","B11 软顶衰减","B10 奖励结算"}, $"遭遇二星妖王可选【死战到底】或【破财消灾】；战斗中有 {childProb*100:0.0}% 概率刷出中立受保护【被胁迫的孩童】，不误杀孩童清光群妖即自动判胜并额外嘉奖功德！", new[]{new StageKnobCapsuleDto("protected_child_prob", "5%幼童保护", $"{childProb*100:0.0}%", false, "%"),new StageKnobCapsuleDto("double_point_merit_isolation", "🔒双倍禁乘功德", "已锁死", true, null)}, new[]{"enc.fengyao.star1","enc.fengyao.star2_king"}, new[]{"rew.fengyao.drop"}, null, null
        )};

        // ------ 26 玩法目录与阶段底座 ------
        var gameplays = new (string id,string name,string cat,string sub,string layer,int npc,string map,int root,string npcName,string status)[]
        {
            ("gp.daily.zhuagui","01 · 钟馗捉鬼（含鬼王）","daily","日常核心","LayerA_DailyMint",1122,"阴曹地府",1,"钟馗","底座就绪·试点配置"),
            ("gp.daily.fengyao","02 · 远古封妖（含幼童彩蛋）","daily","日常核心","LayerA_DailyMint",1514,"傲来国",102,"巡游天兵","底座就绪·试点配置"),
            ("gp.daily.feizei","03 · 长安飞贼（同图店主彩蛋）","daily","日常核心","LayerA_DailyMint",1001,"长安城",108,"御林军左统领","阶段3排期"),
            ("gp.daily.haibu","04 · 皇榜海捕（急催加成）","daily","日常核心","LayerA_DailyMint",1001,"长安城",109,"皇榜张贴官","阶段3排期"),
            ("gp.daily.baotu","05 · 强盗宝图与挖宝放妖","daily","日常核心","LayerA_DailyMint",1001,"长安城",112,"店小二","阶段3排期"),
            ("gp.daily.biaoxing","06 · 镖行万里（禁传5趟浓缩）","daily","日常核心","LayerA_DailyMint",1001,"长安城",120,"郑镖头","阶段4排期"),
            ("gp.wish.tiangong","07 · 天工30环许愿链（书铁）","wish","许愿回笼","LayerB_SinkAndWish",1001,"长安城",131,"天工阁主","阶段4排期"),
            ("gp.wish.baobao","08 · 宝宝30环许愿链（修炼）","wish","许愿回笼","LayerB_SinkAndWish",1001,"长安城",132,"马真人","阶段4排期"),
            ("gp.wish.zhuhun","09 · 铸魂30环许愿链（灵饰）","wish","许愿回笼","LayerB_SinkAndWish",1001,"长安城",133,"铸魂大匠","阶段4排期"),
            ("gp.wish.qinglong","10 · 帮派青龙内政征集","wish","许愿回笼","LayerB_SinkAndWish",1801,"帮派总坛",140,"青龙堂主","阶段4排期"),
            ("gp.event.menpai","11 · 二十一门派闯关竞速","weekend","周末庆典","LayerA_WeekendEvent",1001,"长安城",150,"门派闯关使者","阶段4排期"),
            ("gp.event.keju","12 · 大唐科举（乡试/殿试）","weekend","周末庆典","LayerA_WeekendEvent",1001,"长安城",151,"礼部考官","阶段3排期"),
            ("gp.event.lingdang","13 · 周六降妖摇铃铛","weekend","周末庆典","LayerA_WeekendEvent",1001,"长安城",152,"鬼谷道人","阶段4排期"),
            ("gp.event.caihong","14 · 彩虹争霸赛登顶","weekend","周末庆典","LayerA_WeekendEvent",1001,"长安城",153,"彩虹仙子","阶段4排期"),
            ("gp.event.bangpaimigong","15 · 帮派迷宫（清风密林刷箱）","weekend","周末庆典","LayerB_GuildTreasury",1801,"帮派总坛",155,"迷宫引路人","阶段4排期"),
            ("gp.dungeon.wujiguo","16 · 乌鸡国副本（4日轮转）","dungeon","西游副本","LayerB_DungeonDrop",1001,"长安城",160,"太白金星","阶段3排期"),
            ("gp.dungeon.shuilu","17 · 水陆大会副本（4日轮转）","dungeon","西游副本","LayerB_DungeonDrop",1001,"长安城",161,"玄奘法师","阶段3排期"),
            ("gp.dungeon.chechiguo","18 · 车迟国斗法副本","dungeon","西游副本","LayerB_DungeonDrop",1001,"长安城",162,"孙悟空分身","阶段3排期"),
            ("gp.dungeon.tongtianhe","19 · 通天河灵感大王副本","dungeon","西游副本","LayerB_DungeonDrop",1001,"长安城",163,"陈家庄长老","阶段3排期"),
            ("gp.tower.dayanta","20 · 九转大雁塔迷踪（1~30层）","tower","爬塔闯关","LayerC_Milestone",1001,"长安城",170,"慈恩寺高僧","阶段4排期"),
            ("gp.tower.digong","21 · 雁塔地宫（1~100层周结）","tower","爬塔闯关","LayerC_WeeklyXianyu",1001,"长安城",171,"地宫守卫","阶段4排期"),
            ("gp.hard.tiangang","22 · 三十六天罡星（1~9星）","hardcore","高难挑战","LayerC_MeritEndgame",1001,"长安城",201,"钦天监司辰","底座就绪·试点配置"),
            ("gp.hard.disha","23 · 七十二地煞星（门派AI）","hardcore","高难挑战","LayerC_MeritEndgame",1001,"长安城",202,"地煞镇守使","阶段3排期"),
            ("gp.hard.guixu","24 · 归墟秘境（共生/应变词缀）","hardcore","高难挑战","LayerC_MeritEndgame",1001,"长安城",203,"归墟引渡人","阶段4排期"),
            ("gp.hard.shengsijie","25 · 生死劫九关（每世首通）","hardcore","高难挑战","LayerC_PerLifeBound",1001,"长安城",204,"娑罗双树圣者","阶段4排期"),
            ("gp.hard.lunhuijing","26 · 七层轮回境与无限轮回","hardcore","高难挑战","LayerC_PerLifeBound",1125,"轮回司",205,"转轮王","阶段4排期")
        };
        // Sized to the 26 table rows, one item per row.
        var list = new List<GameplayOverviewItemDto>(gameplays.Length);
        foreach (var x in gameplays)
        {
            // Each item gets its own copy, so replacing or editing one item's knob list never
            // touches another item.
            var allKnobs = new List<KnobDescriptor>(globalKnobs);
            string status = x.status;
            string mode = "director_self";
            // Items default to the health report's version; a matched blueprint replaces it with
            // its own.
            string version = globalHealth.Version;
            IReadOnlyList<StageCardDto> cards;

            // A blueprint takes precedence even for the two pilot gameplays, so their hard-coded
            // cards below are used only when the domain has no blueprint for them.
            if (gpDomain.TryGetBlueprint(x.id, out var bp))
            {
                // Stage cards are compiled from the blueprint with the live knob values rather
                // than taken from the preset arrays above.
                cards = StageCardCompiler.CompileCards(bp, currentKnobValues);
                var combinedDescs = new List<KnobDescriptor>();
                // Case-insensitive, so "Ghost_King_Prob" in a blueprint and "ghost_king_prob"
                // among the globals count as one key.
                var seenKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (var gk in bp.Knobs)
                {
                    // Blank keys and repeated keys are skipped; the first blueprint knob with a
                    // given key wins.
                    if (string.IsNullOrWhiteSpace(gk.Key) || !seenKeys.Add(gk.Key))
                        continue;
                    object? val = null;
                    // With a null dictionary or a missing key, val stays null and is passed on as
                    // null.
                    currentKnobValues?.TryGetValue(gk.Key, out val);
                    combinedDescs.Add(gk.ToKnobDescriptor(val));
                }
                // Global knobs are appended only when no blueprint knob already used that key. A
                // blueprint's own ghost_king_prob therefore replaces the global descriptor instead
                // of appearing twice.
                foreach (var gk in globalKnobs)
                    if (seenKeys.Add(gk.Key))
                        combinedDescs.Add(gk);

                // The merged list replaces the per-item copy of the global knobs, with blueprint
                // knobs first and then the remaining globals.
                allKnobs = combinedDescs;
                status = "已装配·端到端就绪";
                mode = "gameplays";
                version = bp.Version;
            }
            else if (x.id == "gp.daily.zhuagui")
            {
                cards = zhuaguiStages;
            }
            else if (x.id == "gp.daily.fengyao")
            {
                cards = fengyaoStages;
            }
            else
            {
                // The hardcore category switches the entry tags and the entry text, and swaps the
                // locked knob from double_point_merit_isolation to raid_forbid_sweep.
                bool isHC = x.cat == "hardcore";
                // The refs use the id's last dot segment. For "gp.hard.tiangang" the cards are
                // "gp.hard.tiangang.s1", which links to ".s2", and both cards reference
                // "enc.tiangang.main" and "rew.tiangang.main".
                cards = new StageCardDto[]
                {
                    new(x.id + ".s1", 1, $"阶段 1 · 【{x.map}·{x.npcName}】准入与功德门票核验", isHC ? new[]{"B1 准入守门","B2 功德门票与周期锁","B15 第6人救援契约"} : new[]{"B1 准入守门","B2 门票与限次","B3 接取与难度"}, isHC ? $"在【{x.map}】找【{x.npcName}】开启挑战；强制校验功德门票（🔒联机全员等额扣功德防带老板），可挂载商会【江湖豪杰第6人援护契约】防团灭重罚。":$"在【{x.map}】找【{x.npcName}】接取玩法，自动锁定队伍均等与固定随机种子。", new[]{new StageKnobCapsuleDto("monster_stat_scale", "怪物强度倍率", $"{statScale:0.00}x", false, "倍"), new StageKnobCapsuleDto(isHC?"raid_forbid_sweep":"double_point_merit_isolation", isHC?"🔒高难禁扫荡":"🔒双倍禁乘功德", "已锁死", true, null)}, new[]{"enc."+x.id.Split('.').Last()+".main"}, new[]{"rew."+x.id.Split('.').Last()+".main"}, x.id+".s2", null),
                    new(x.id + ".s2", 2, "阶段 2 · 权威战斗结算与四池绑定入账", new[]{"B6 遭遇战斗","B11 软顶衰减","B10 四池奖励入账"}, "战斗胜利后经统一 IEconomyTransactionService 原子发放奖励并写入 cs_economy_ledger 流水。", new[]{new StageKnobCapsuleDto("daily_full_reward_cap", "日软顶阈值", $"{dailyCap}次", false, "次")}, new[]{"enc."+x.id.Split('.').Last()+".main"}, new[]{"rew."+x.id.Split('.').Last()+".main"}, null, null)
                };
            }

            // The same health report object is attached to every item.
            list.Add(new GameplayOverviewItemDto(x.id, x.name, x.cat, x.sub, x.layer, x.npc, x.map, x.root, x.npcName, status, mode, version, globalHealth, cards, allKnobs));
        }
        return list;
    }

    /// <summary>
    /// A pure calculation with no domain lookup: gameplayId only labels the result, and every
    /// number comes from the level, the star and the overrides.
    /// </summary>
    public static ThreeTierPreviewResultDto BuildThreeTierPreview(string gameplayId, int previewLevel, int previewStar, IReadOnlyDictionary<string, object>? draftKnobOverrides = null)
    {
        // Zero or negative values mean "unset" and become 69; other values are clamped to 30..175.
        // For example, 200 gives 175 and 10 gives 30.
        int lv = Math.Clamp(previewLevel <= 0 ? 69 : previewLevel, 30, 175);
        int star = Math.Clamp(previewStar <= 0 ? 1 : previewStar, 1, 9);
        double ghostProb = GetDoubleKnob(draftKnobOverrides, "ghost_king_prob", 0.1667);
        int dailyCap = (int)GetDoubleKnob(draftKnobOverrides, "daily_full_reward_cap", 30);
        // Without an override, the half-reward limit is twice the full cap, but at least 60. A cap
        // of 30 gives 60, and a cap of 40 gives 80.
        int halfLimit = (int)GetDoubleKnob(draftKnobOverrides, "daily_half_reward_cap", Math.Max(dailyCap * 2, 60));
        double silverMult = GetDoubleKnob(draftKnobOverrides, "silver_base_mult", 1.0);
        int meritFullRound = (int)GetDoubleKnob(draftKnobOverrides, "full_round_merit", 15);
        double statScale = GetDoubleKnob(draftKnobOverrides, "monster_stat_scale", 1.0);

        // Each star above the first adds 18%, so star 1 gives 1.0 and star 9 gives 2.44.
        double starFactor = 1.0 + (star - 1) * 0.18;
        // At level 69, with scale 1 and star 1, this gives 69*145 + 69*69*1.8 = 10005 + 8569.8,
        // truncated to 18574. Strike attack is 1284 and rampage attack is 879.
        int bossHp = (int)((lv * 145 + lv * lv * 1.8) * statScale * starFactor);
        int bossStrikeAtk = (int)((lv * 16 + 180) * statScale * starFactor);
        int bossRampageAtk = (int)((lv * 11 + 120) * statScale * starFactor);

        double anchor = BattleAtbConfigLoader.ComputeSpeedAnchor(lv);
        // The boss speed runs from 0.96 of the level's speed anchor at star 1 up to 1.28 at star
        // 9. Each unit below then scales this again.
        int bossSpd = (int)Math.Round(anchor * (0.96 + (star - 1) * 0.04));

        var units = new[]
        {
            P(1,"Boss 主怪","血煞鬼王·主","吸血鬼",lv+3,(int)(bossHp*2.4),(int)(bossStrikeAtk*1.35),(int)(bossStrikeAtk*1.25),bossRampageAtk,bossRampageAtk,(int)Math.Round(bossSpd*1.08),new[]{"横扫千军","高级必杀","高级神佑复生"},"Gambit: 气血>50%点杀最高伤，否则群秒"),
            P(2,"护法精锐","幽冥牛头","牛头",lv+1,(int)(bossHp*1.3),(int)(bossStrikeAtk*1.15),bossStrikeAtk,(int)(bossRampageAtk*1.2),(int)(bossRampageAtk*0.9),(int)Math.Round(bossSpd*0.98),new[]{"破血狂攻","高级反震"},"Gambit: 集火残血单位"),
            P(3,"法系护法","勾魂马面","马面",lv+1,(int)(bossHp*1.2),bossStrikeAtk,(int)(bossStrikeAtk*1.25),(int)(bossRampageAtk*0.9),(int)(bossRampageAtk*1.2),(int)Math.Round(bossSpd*0.84),new[]{"龙卷雨击","高级法术连击"},"Gambit: 首回合群秒压血线"),
            P(4,"封印干扰","夜游幽灵","野鬼",lv,bossHp,(int)(bossStrikeAtk*0.9),(int)(bossStrikeAtk*0.9),bossRampageAtk,bossRampageAtk,(int)Math.Round(bossSpd*1.18),new[]{"催眠符","笑里藏刀"},"Gambit: 优先封印愤怒≥100目标"),
            P(5,"辅助恢复","孟婆侍女","画魂",lv,(int)(bossHp*1.15),(int)(bossStrikeAtk*0.85),bossStrikeAtk,bossRampageAtk,(int)(bossRampageAtk*1.1),(int)Math.Round(bossSpd*1.02),new[]{"推气过宫","水清诀"},"Gambit: 主怪被封优先水清，否则群疗")
        };

        const int ghostsPerDay = 100;
        // The probability is clamped first, so an out-of-range override cannot give negative kills
        // or more kills than ghosts. The default 0.1667 gives 16.67, rounded to 17.
        int bossKillsExpected = (int)Math.Round(ghostsPerDay * Math.Clamp(ghostProb, 0.0, 1.0));
        int fullCount = Math.Clamp(dailyCap, 10, ghostsPerDay);
        // Half-rate kills are limited to the ghosts left after the full-rate ones. With a cap of
        // 80 and a limit of 160, the full count is 80 and the half count is clamp(80, 0, 20) = 20.
        int halfCount = Math.Clamp(halfLimit - dailyCap, 0, ghostsPerDay - fullCount);
        // Half-rate kills count as half a bag, with integer division. The defaults give 30 + 30/2
        // = 45.
        int baseBag = fullCount + halfCount / 2;
        // The integer division makes any full_round_merit below 30 count as a multiplier of 1. The
        // defaults give 10*1 + 17/2 = 18.
        int merit = (ghostsPerDay / 10) * Math.Max(1, meritFullRound / 15) + (bossKillsExpected / 2);
        var pool = new Dictionary<string,int>
        {
            ["储备银两袋（第1池·绑定）"] = baseBag,
            ["功德门票点（满10环保底）"] = merit,
            ["1~3级随机宝石（第4池）"] = Math.Max(1, (int)Math.Round(baseBag * 0.35)) + bossKillsExpected / 3,
            ["60~80级环装/书铁匣（第3池）"] = Math.Max(1, (int)Math.Round(baseBag * 0.28)) + bossKillsExpected / 2,
            ["鬼王16格高级转盘·五宝礼匣（第3池）"] = Math.Max(1, bossKillsExpected / 4)
        };

        // Fixed sample entities. Only the equipment level follows the preview level, and only the
        // merit text follows the merit knob.
        var sampledEntities = new List<GeneratedEntityPreview>
        {
            new("Item", 20101, "dryrun_gem_001", EconomyPoolTier.Pool4_ConsumableAndCosmetic, true, 3, null, new Dictionary<string,string>{["宝石类型"]="太阳石",["锻数等级"]="3级",["加成"]="伤害+24"}),
            new("Item", 30601, "dryrun_eq_002", EconomyPoolTier.Pool2_EndgameBreakthroughBound, true, lv, "high_luck", new Dictionary<string,string>{["部位"]="武器·长剑",["气运档位"]="高气运盲盒",["保底词条"]="必带蓝字特技/特效"}),
            new("Item", 10500, "dryrun_merit_003", EconomyPoolTier.Pool1_CoreGrowthBound, true, 1, null, new Dictionary<string,string>{["功德入账"]=$"+{meritFullRound}点/轮",["双倍隔离"]="🔒已强制隔离双倍加成"})
        };

        // Level 69 gives 2800 + 3105 = 5905 silver per full-rate ghost.
        int basePerGhostSilver = 2800 + lv * 45;
        // At the default probability of 0.1667 the factor is just silverMult. A probability of 0.5
        // with silverMult 1 gives 1 + 0.3333*0.6 ≈ 1.2. This uses the unclamped probability.
        double tunedSilverFactor = silverMult * (1.0 + (ghostProb - 0.1667) * 0.6);

        // Each row compares a fixed baseline (cap 30, limit 60, factor 1.0) with the draft
        // settings. The last field is the silver difference divided by 500000, expressed as a
        // percentage and rounded to 2 decimals.
        var mintComparisons = new[]
        {
            new DailyMintComparisonDto("休闲党（2h/日 · 约35只）",2,ComputeDailySilver(35,30,60,1.0),ComputeDailySilver(35,dailyCap,halfLimit,tunedSilverFactor),2*35,(long)Math.Round(2*35*(meritFullRound/15.0)*(1.0+(ghostProb-0.1667)*0.3)),Math.Round((ComputeDailySilver(35,dailyCap,halfLimit,tunedSilverFactor)-ComputeDailySilver(35,30,60,1.0))/500_000.0*100,2)),
            new DailyMintComparisonDto("核心党（5h/日 · 约55只）",5,ComputeDailySilver(55,30,60,1.0),ComputeDailySilver(55,dailyCap,halfLimit,tunedSilverFactor),5*35,(long)Math.Round(5*35*(meritFullRound/15.0)*(1.0+(ghostProb-0.1667)*0.3)),Math.Round((ComputeDailySilver(55,dailyCap,halfLimit,tunedSilverFactor)-ComputeDailySilver(55,30,60,1.0))/500_000.0*100,2)),
            new DailyMintComparisonDto("肝帝党（8h/日 · 约90只·触发软顶）",8,ComputeDailySilver(90,30,60,1.0),ComputeDailySilver(90,dailyCap,halfLimit,tunedSilverFactor),8*30,(long)Math.Round(8*30*(meritFullRound/15.0)*(1.0+(ghostProb-0.1667)*0.3)),Math.Round((ComputeDailySilver(90,dailyCap,halfLimit,tunedSilverFactor)-ComputeDailySilver(90,30,60,1.0))/500_000.0*100,2))
        };
        // An empty or whitespace id is reported as the ghost-catching gameplay.
        return new ThreeTierPreviewResultDto(string.IsNullOrWhiteSpace(gameplayId)? "gp.daily.zhuagui" : gameplayId, lv, star, units, ghostsPerDay, 86.0, pool, sampledEntities, mintComparisons);

        // A local function that captures the speed anchor, so every unit's effective rate is
        // measured against the same level anchor as the boss speed.
        EncounterUnitPreviewDto P(int pos,string role,string nameZh,string model,int level,int maxHp,int physAtk,int magAtk,int physDef,int magDef,int speed,string[] skills,string aiProfile) =>
            new EncounterUnitPreviewDto(pos,role,nameZh,model,level,maxHp,physAtk,magAtk,physDef,magDef,speed,
                Math.Round(BattleAtbConfigLoader.ComputeEffectiveRate(speed,anchor,null),1),skills,aiProfile);

        // Its parameters shadow the outer ghostsPerDay and halfLimit. It captures
        // basePerGhostSilver, so the silver rate always follows the preview level.
        long ComputeDailySilver(int ghostsPerDay, int cap, int halfLimit, double factor)
        {
            // For 35 ghosts with cap 30 and limit 60: full = 30, half = max(30, 30) = 30, and
            // extra = clamp(5, 0, 30) = 5.
            int full = Math.Min(ghostsPerDay, cap), half = Math.Max(cap, halfLimit - cap), extra = Math.Clamp(ghostsPerDay - cap, 0, half);
            double units = full * 1.0 + extra * 0.5;
            // Continuing the example at level 69 with factor 1.0: 32.5 * 5905 = 191912.5, which
            // Math.Round rounds to the even value 191912.
            return (long)Math.Round(units * basePerGhostSilver * factor);
        }
    }

    /// <summary>
    /// Turns a loosely typed knob value into a double, so values stored as plain numbers, JSON
    /// elements or text all work.
    /// </summary>
    private static double GetDoubleKnob(IReadOnlyDictionary<string, object>? dict, string key, double fallback)
    {
        // A null dictionary, a missing key and a stored null all give the fallback.
        if (dict is null || !dict.TryGetValue(key, out var val) || val is null) return fallback;
        // Only numeric CLR types, JSON number elements and strings that parse as a double in the
        // current culture are read. A bool, a JSON string element or unparsable text gives the
        // fallback.
        return val switch
        {
            double d => d,
            float f => f,
            int i => i,
            long l => l,
            decimal m => (double)m,
            System.Text.Json.JsonElement e when e.ValueKind is System.Text.Json.JsonValueKind.Number => e.GetDouble(),
            string s when double.TryParse(s, out var d2) => d2,
            _ => fallback
        };
    }
}
