/*
 * Maps status-domain numeric ids to Chinese display names and back. Each id appears twice: once as
 * a named int constant for use in code, and once as a key in the private _name dictionary, which
 * drives every runtime lookup. The reverse table _id is built once from _name during static
 * initialization. Name and All read _name, while TryGetId reads _id, so the constant identifiers
 * take no part in lookups. The same numbers also key the source-skill and dispel-resist tables in
 * StatusSourceSkillData.
 */
using System.Collections.Generic;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.StatusVisual
{
    /// <summary>
    /// 状态域（StatusVisual）的"中文名 ↔ 域数字 id"对照表。
    /// </summary>
    public static class StatusIds
    {
        /// <summary>中文状态名 → 域数字 id。</summary>
        public const int 受伤视觉 = 90001;
        /// <summary>
        /// Ids start at 90001 and mostly rise by one, but the declarations are not in numeric
        /// order: 90050, 90080 and 90053 appear before 90051. Code must not rely on position or on
        /// the ids being contiguous.
        /// </summary>
        public const int 死亡视觉 = 90002;
        public const int 防御中 = 90003;
        public const int 闪避 = 90004;
        public const int 毒 = 90005;
        public const int 护盾 = 90006;
        public const int 被保护 = 90007;
        public const int 保护中 = 90008;
        public const int 反震 = 90009;
        public const int 横扫千军 = 90010;
        /// <summary>
        /// In StatusSourceSkillData, 90011 maps to source skill 变身 and has an Undispellable dispel
        /// override.
        /// </summary>
        public const int 变身 = 90011;
        public const int 象形 = 90012;
        public const int 鹰击 = 90013;
        public const int 狂暴 = 90014;
        public const int 修罗隐身 = 90015;
        public const int 催眠符 = 90016;
        public const int 封 = 90017;
        public const int 楚楚可怜 = 90018;
        public const int 破釜沉舟 = 90019;
        public const int 九天 = 90020;
        public const int 主人冥思 = 90021;
        /// <summary>
        /// These four elemental ids (90022 to 90025) each get their own source skill in
        /// StatusSourceSkillData, although the ids listed there run in the order 土, 水, 火, 雷.
        /// </summary>
        public const int 超级弱点土 = 90022;
        public const int 超级弱点水 = 90023;
        public const int 超级弱点雷 = 90024;
        public const int 超级弱点火 = 90025;
        /// <summary>
        /// In StatusSourceSkillData, 90026 maps to a source skill with a different name (雨落寒沙), so
        /// a status name and its source-skill name need not match.
        /// </summary>
        public const int 暗器毒 = 90026;
        public const int 冰川怒 = 90027;
        public const int 冰川怒伤 = 90028;
        public const int 尸腐毒 = 90029;
        public const int 雾杀 = 90030;
        public const int 血雨禁法术 = 90031;
        public const int 天罗地网 = 90032;
        public const int 天雷斩 = 90033;
        public const int 天雷斩防御降低 = 90034;
        public const int 云暗天昏 = 90035;
        public const int 鬼魂中 = 90036;
        /// <summary>
        /// A const is copied into the calling assemblies when they are compiled. If this number
        /// changes, every assembly that references it must be rebuilt, or those assemblies keep the
        /// old value.
        /// </summary>
        public const int 蓄势中 = 90050;
        public const int 永恒回响 = 90080;
        public const int 中毒 = 90053;
        public const int 中毒超 = 90054;
        public const int 法抗强化 = 90051;
        public const int 感知 = 90052;
        /// <summary>
        /// All three 八凶 ids (90038 to 90040) share the source skill 八凶法阵 in StatusSourceSkillData,
        /// so one skill can produce several separate statuses.
        /// </summary>
        public const int 八凶降速 = 90038;
        public const int 八凶降攻 = 90039;
        public const int 八凶降防 = 90040;
        public const int 死亡禁锢 = 90041;
        /// <summary>
        /// Of 90042 and 90043, both have source skills in StatusSourceSkillData, but only 90043 has
        /// a dispel override, StrongOnly.
        /// </summary>
        public const int 混乱 = 90042;
        public const int 眩晕 = 90043;
        public const int 夜战透视 = 90044;
        public const int 法术防御态 = 90055;
        public const int 灵能激发态 = 90056;
        public const int 无畏减防 = 90057;
        public const int 无畏增防 = 90058;
        public const int 盾气 = 90059;
        public const int 浮云神马 = 90060;
        public const int 义薄云天 = 90061;
        public const int 北冥之渊 = 90062;
        public const int 神来气旺增伤 = 90063;
        public const int 冰冻 = 90064;
        public const int 无赦印记 = 90065;
        public const int 好梦 = 90066;
        public const int 惊梦 = 90067;
        public const int 龙魂 = 90068;
        public const int 进击必杀状态 = 90069;
        public const int 进击法暴状态 = 90070;
        public const int 顾盼生姿 = 90071;
        public const int 遗志 = 90072;
        public const int 怒哮 = 90073;
        public const int 浮空 = 90081;
        public const int 金刚护法 = 90074;
        public const int 金刚护体 = 90075;
        public const int 一苇渡江 = 90076;
        public const int 舍生取义 = 90077;
        public const int 黎魂出手2 = 90078;
        public const int 黎魂出手3 = 90079;
        public const int 日月乾坤 = 90082;
        public const int 夺魄令 = 90083;
        public const int 追魂符 = 90084;
        public const int 离魂符 = 90085;
        public const int 失魂符 = 90086;
        public const int 定身符 = 90087;
        public const int 失心符 = 90088;
        public const int 莲步轻舞 = 90089;
        public const int 如花解语 = 90090;
        public const int 似玉生香 = 90091;
        public const int 含情脉脉 = 90092;
        public const int 百万神兵 = 90093;
        public const int 碎甲符 = 90094;
        /// <summary>
        /// In StatusSourceSkillData, 90095 is one of the three ids marked Undispellable, alongside
        /// 90011 and 90041.
        /// </summary>
        public const int 妖风四起 = 90095;
        public const int 一笑倾城 = 90096;
        public const int 失忆符 = 90097;
        public const int 娉婷袅娜 = 90098;
        public const int 镇妖 = 90099;
        public const int 魔音摄魂 = 90100;
        public const int 瘴气 = 90111;
        public const int 复苏 = 90112;
        public const int 月下霓裳 = 90101;
        public const int 威慑 = 90102;
        public const int 掌心雷 = 90103;
        public const int 煞气诀 = 90104;
        public const int 落魄符 = 90105;
        public const int 错乱 = 90106;
        public const int 反间之计 = 90107;
        public const int 惊魂掌 = 90108;
        public const int 八戒上身 = 90109;
        /// <summary>
        /// 分身术 (90131) and 分身术态 (90185, declared further down) are separate ids. A name that
        /// differs only by the 态 suffix is a different status, not an alias.
        /// </summary>
        public const int 分身术 = 90131;
        public const int 牛劲 = 90177;
        public const int 物伤减少态 = 90120;
        public const int 法伤减少态 = 90121;
        public const int 固伤减少态 = 90122;
        public const int 炎护 = 90123;
        public const int 波澜不惊 = 90124;
        public const int 同舟共济 = 90125;
        public const int 狂怒 = 90110;
        public const int 乘风破浪 = 90132;
        public const int 不动如山 = 90133;
        public const int 天魔解体 = 90134;
        public const int 逆鳞 = 90135;
        public const int 杀气诀 = 90136;
        public const int 碎星诀 = 90137;
        public const int 红袖添香 = 90138;
        public const int 韦陀护法 = 90139;
        public const int 盘丝阵 = 90140;
        public const int 天神护法 = 90141;
        public const int 神龙摆尾 = 90142;
        public const int 天神护体 = 90143;
        public const int 安神诀 = 90144;
        public const int 其疾如风 = 90145;
        public const int 侵掠如火 = 90146;
        public const int 翩鸿一击 = 90147;
        public const int 乾坤妙法 = 90148;
        public const int 混元伞 = 90149;
        public const int 幻镜术 = 90150;
        public const int 天衣无缝 = 90151;
        public const int 身似菩提 = 90152;
        public const int 后羿形变 = 90153;
        public const int 天地同寿 = 90154;
        public const int 道具临时防御 = 90155;
        public const int 道具临时血上限 = 90156;
        public const int 太极护法态 = 90157;
        public const int 罗汉金钟态 = 90158;
        public const int 光辉之甲态 = 90159;
        public const int 圣灵之甲态 = 90160;
        public const int 流云诀态 = 90161;
        public const int 啸风诀态 = 90162;
        public const int 野兽之力态 = 90163;
        public const int 魔兽之印态 = 90164;
        public const int 修罗咒 = 90165;
        public const int 放下屠刀 = 90166;
        public const int 河东狮吼 = 90167;
        public const int 破甲术 = 90168;
        public const int 碎甲术 = 90169;
        public const int 凝滞术 = 90170;
        public const int 心如明镜 = 90171;
        public const int 持续回血 = 90172;
        public const int 持续回蓝 = 90173;
        public const int 持续回速度 = 90174;
        public const int 生命之泉 = 90175;
        public const int 灵动九天态 = 90176;
        public const int 锢魂术态 = 90178;
        public const int 幽冥鬼眼态 = 90179;
        public const int 移魂化骨 = 90180;
        public const int 摧心术态 = 90181;
        public const int 明光宝烛 = 90182;
        public const int 金身舍利 = 90183;
        public const int 凝神术态 = 90184;
        public const int 分身术态 = 90185;
        public const int 杀威铁棒 = 90186;
        public const int 九幽除名 = 90187;
        public const int 铜头铁臂 = 90188;
        public const int 无所遁形 = 90189;
        public const int 知己知彼 = 90190;
        public const int 满天花雨 = 90191;
        public const int 紧箍咒 = 90192;
        public const int 后发制人 = 90193;
        public const int 炼气化神 = 90194;
        public const int 普渡众生 = 90195;
        public const int 定心术 = 90196;
        public const int 极度疯狂 = 90197;
        public const int 魔王回首 = 90198;
        public const int 满天花雨毒 = 90199;
        public const int 机制鬼调度器 = 90200;
        public const int 血煞护盾 = 90201;
        public const int 真身破绽 = 90202;
        public const int 执念增伤 = 90203;
        public const int 执念卸甲 = 90204;
        public const int 冥镜阳面 = 90205;
        public const int 冥镜阴面 = 90206;
        public const int 饕餮饥甲 = 90207;
        public const int 吃撑眩晕 = 90208;
        public const int 惜财待逃 = 90209;
        public const int 纸人替死 = 90210;
        public const int 双生同命 = 90211;
        public const int 摇头摆尾 = 90212;
        public const int 腾雷 = 90213;
        public const int 其徐如林 = 90214;
        public const int 岿然如山 = 90215;
        /// <summary>
        /// To add a status, add both a constant and a _name entry. Nothing generates one from the
        /// other, and TryGetId and Name only see _name.
        /// </summary>
        public const int 象形休息 = 90216;
        /// <summary>
        /// Inverts _name into a name-to-id table for TryGetId. Build reads _name, so it has to run
        /// after _name is assigned. Static field initializers run in textual order, which is why
        /// _id is declared below _name. If _id were moved above _name, Build would enumerate a null
        /// field and the type's static initialization would fail.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, int> Build()
        {
            var d = new System.Collections.Generic.Dictionary<string, int>();
            // The indexer is used instead of Add. If two ids ever shared a display name, no
            // exception would be thrown; the id enumerated last would own that name in _id.
            foreach (var kv in _name) d[kv.Value] = kv.Key;
            return d;
        }
        /// <summary>
        /// Matches the strings stored in _name exactly, using the default ordinal string comparer,
        /// so case and whitespace must match. On a miss, id is set to 0 and the method returns
        /// false. A null name makes Dictionary throw ArgumentNullException.
        /// </summary>
        public static bool TryGetId(string name, out int id) => _id.TryGetValue(name, out id);
        /// <summary>
        /// Never returns null. An unknown id falls back to its decimal text, so Name(12345) yields
        /// "12345". To tell a missing entry from a real name, check All or TryGetId instead of
        /// checking the result.
        /// </summary>
        public static string Name(int id) => _name.TryGetValue(id, out var n) ? n : id.ToString();
        /// <summary>
        /// Exposes the same dictionary instance that Name reads, typed as read-only. Enumerating it
        /// gives exactly the ids Name can resolve, and its values are the only names TryGetId can
        /// find.
        /// </summary>
        public static System.Collections.Generic.IReadOnlyDictionary<int, string> All => _name;

        /// <summary>域 id → 中文名。</summary>
        static readonly System.Collections.Generic.Dictionary<int, string> _name =
            new System.Collections.Generic.Dictionary<int, string>
        {
            [90001] = "受伤视觉",
            [90002] = "死亡视觉",
            [90003] = "防御中",
            [90004] = "闪避",
            [90005] = "毒",
            [90006] = "护盾",
            [90007] = "被保护",
            [90008] = "保护中",
            [90009] = "反震",
            [90010] = "横扫千军",
            [90011] = "变身",
            [90012] = "象形",
            [90013] = "鹰击",
            [90014] = "狂暴",
            [90015] = "修罗隐身",
            [90016] = "催眠符",
            [90017] = "封",
            [90018] = "楚楚可怜",
            [90019] = "破釜沉舟",
            [90020] = "九天",
            [90021] = "主人冥思",
            [90022] = "超级弱点土",
            [90023] = "超级弱点水",
            [90024] = "超级弱点雷",
            [90025] = "超级弱点火",
            [90026] = "暗器毒",
            [90027] = "冰川怒",
            [90028] = "冰川怒伤",
            [90029] = "尸腐毒",
            [90030] = "雾杀",
            [90031] = "血雨禁法术",
            [90032] = "天罗地网",
            [90033] = "天雷斩",
            [90034] = "天雷斩防御降低",
            [90035] = "云暗天昏",
            [90074] = "金刚护法",
            [90075] = "金刚护体",
            [90076] = "一苇渡江",
            [90077] = "舍生取义",
            [90177] = "牛劲",
            [90146] = "侵掠如火",
            [90145] = "其疾如风",
            [90144] = "安神诀",
            [90143] = "天神护体",
            [90142] = "神龙摆尾",
            [90141] = "天神护法",
            [90140] = "盘丝阵",
            [90139] = "韦陀护法",
            [90138] = "红袖添香",
            [90137] = "碎星诀",
            [90136] = "杀气诀",
            [90135] = "逆鳞",
            [90134] = "天魔解体",
            [90133] = "不动如山",
            [90132] = "乘风破浪",
            [90110] = "狂怒",
            [90131] = "分身术",
            [90057] = "无畏减防",
            [90058] = "无畏增防",
            [90055] = "法术防御态",
            [90056] = "灵能激发态",
            [90036] = "鬼魂中",
            [90050] = "蓄势中",
            [90080] = "永恒回响",
            [90051] = "法抗强化",
            [90052] = "感知",
            [90053] = "中毒",
            [90054] = "中毒超",
            [90059] = "盾气",
            [90038] = "八凶降速",
            [90039] = "八凶降攻",
            [90040] = "八凶降防",
            [90060] = "浮云神马",
            [90061] = "义薄云天",
            [90062] = "北冥之渊",
            [90063] = "神来气旺增伤",
            [90064] = "冰冻",
            [90065] = "无赦印记",
            [90066] = "好梦",
            [90067] = "惊梦",
            [90068] = "龙魂",
            [90069] = "进击必杀状态",
            [90070] = "进击法暴状态",
            [90071] = "顾盼生姿",
            [90072] = "遗志",
            [90073] = "怒哮",
            [90081] = "浮空",
            [90078] = "黎魂出手2",
            [90079] = "黎魂出手3",
            [90082] = "日月乾坤",
            [90083] = "夺魄令",
            [90084] = "追魂符",
            [90085] = "离魂符",
            [90086] = "失魂符",
            [90087] = "定身符",
            [90088] = "失心符",
            [90089] = "莲步轻舞",
            [90090] = "如花解语",
            [90091] = "似玉生香",
            [90092] = "含情脉脉",
            [90093] = "百万神兵",
            [90094] = "碎甲符",
            [90095] = "妖风四起",
            [90096] = "一笑倾城",
            [90097] = "失忆符",
            [90098] = "娉婷袅娜",
            [90099] = "镇妖",
            [90100] = "魔音摄魂",
            [90111] = "瘴气",
            [90112] = "复苏",
            [90101] = "月下霓裳",
            [90102] = "威慑",
            [90103] = "掌心雷",
            [90104] = "煞气诀",
            [90105] = "落魄符",
            [90106] = "错乱",
            [90107] = "反间之计",
            [90108] = "惊魂掌",
            [90109] = "八戒上身",
            [90041] = "死亡禁锢",
            [90042] = "混乱",
            [90043] = "眩晕",
            [90044] = "夜战透视",
            [90120] = "物伤减少态",
            [90121] = "法伤减少态",
            [90122] = "固伤减少态",
            [90124] = "波澜不惊",
            [90125] = "同舟共济",
            [90123] = "炎护",
            [90149] = "混元伞",
            [90150] = "幻镜术",
            [90151] = "天衣无缝",
            [90152] = "身似菩提",
            [90153] = "后羿形变",
            [90154] = "天地同寿",
            [90155] = "道具临时防御",
            [90156] = "道具临时血上限",
            [90157] = "太极护法",
            [90158] = "罗汉金钟",
            [90159] = "光辉之甲态",
            [90160] = "圣灵之甲态",
            [90161] = "流云诀态",
            [90162] = "啸风诀态",
            [90163] = "野兽之力态",
            [90164] = "魔兽之印态",
            [90165] = "修罗咒",
            [90166] = "放下屠刀",
            [90167] = "河东狮吼",
            [90168] = "破甲术",
            [90169] = "碎甲术",
            [90170] = "凝滞术",
            [90171] = "心如明镜",
            [90172] = "持续回血",
            [90173] = "持续回蓝",
            [90174] = "持续回速度",
            [90175] = "生命之泉",
            [90176] = "灵动九天态",
            [90178] = "锢魂术",
            [90179] = "幽冥鬼眼",
            [90180] = "移魂化骨",
            [90181] = "摧心术态",
            [90182] = "明光宝烛",
            [90183] = "金身舍利",
            [90184] = "凝神术态",
            [90185] = "分身术态",
            [90186] = "杀威铁棒",
            [90187] = "九幽除名",
            [90188] = "铜头铁臂",
            [90189] = "无所遁形",
            [90190] = "知己知彼",
            [90191] = "满天花雨",
            [90192] = "紧箍咒",
            [90193] = "后发制人",
            [90194] = "炼气化神",
            [90195] = "普渡众生",
            [90196] = "定心术",
            [90197] = "极度疯狂",
            [90198] = "魔王回首",
            [90199] = "满天花雨毒",
            [90200] = "机制鬼调度器",
            [90201] = "血煞护盾",
            [90202] = "真身破绽",
            [90203] = "执念增伤",
            [90204] = "执念卸甲",
            [90205] = "冥镜阳面",
            [90206] = "冥镜阴面",
            [90207] = "饕餮饥甲",
            [90208] = "吃撑眩晕",
            [90209] = "惜财待逃",
            [90210] = "纸人替死",
            [90211] = "双生同命",
            [90212] = "摇头摆尾",
            [90213] = "腾雷",
            [90214] = "其徐如林",
            [90215] = "岿然如山",
            [90216] = "象形休息",
            [90147] = "翩鸿一击",
            [90148] = "乾坤妙法",
        };
        /// <summary>
        /// Filled once when the type is initialized. Later changes to _name would not reach _id,
        /// but nothing in this class writes to _name after its initializer.
        /// </summary>
        static readonly System.Collections.Generic.Dictionary<string, int> _id = Build();
    }
}
