/*
 * Maps integer skill ids to display names for inspectors, consoles, skill trees, translation
 * diagnostics and UI labels. The named constants let other code refer to an id by name. The
 * private _name dictionary holds the registered names. All exposes that same dictionary as
 * read-only, and Name looks an id up in it. Constants and dictionary entries are listed
 * separately, so a constant with no entry still compiles and simply prints as its number. An
 * entry's text also need not equal the constant's identifier, so neither list can be rebuilt from
 * the other.
 */
using System.Collections.Generic;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;

/// <summary>
/// 全量 SkillId 静态常量表。
///
/// skillId 只用于显示（Inspector / Console / 技能树）、翻译诊断、UI 名称。
/// </summary>
public static class SkillIds
{
    /// <summary>全部已登记名字的技能（SkillId → 名字）。</summary>
    public static IReadOnlyDictionary<int, string> All => _name;

    /// <summary>按 SkillId 读名字;未命中返回 skillId 十进制。</summary>
    public static string Name(int id) => _name.TryGetValue(id, out var n) ? n : id.ToString();

    // ———————— 命名常量 ————————
    public const int 普通攻击 = 10001;
    /// <summary>
    /// 普通攻击 (10001) and 追击 (10002) are registered, so Name(追击) returns "追击". Among the 10xxx ids,
    /// only 10001, 10002, 10008 and 10009 have entries in _name.
    /// </summary>
    public const int 追击 = 10002;
    /// <summary>
    /// Ids 10003 through 10007 have constants but no entries. Name(泡泡相伴之追击) therefore misses in
    /// TryGetValue, falls back to id.ToString() and returns "10003", and All does not list these
    /// ids. A readable name appears only once _name gains the key.
    /// </summary>
    public const int 泡泡相伴之追击 = 10003;
    public const int 乘胜追击之追击 = 10004;
    public const int 苍鸾怒击之追击 = 10005;
    public const int 普攻归位 = 10006;
    public const int 招财进宝之元宝 = 10007;
    /// <summary>
    /// Tier variants are not placed at a fixed offset from the base id: 偷袭 is 11016, 超级偷袭 is 11125
    /// and 高级偷袭 is 11188, the last declared much further down. A tier's id has to be read from its
    /// own constant, never computed from the base.
    /// </summary>
    public const int 偷袭 = 11016;
    public const int 超级偷袭 = 11125;
    /// <summary>
    /// Within one family the 超级 id can be lower than the 高级 id, as with 反击 11035, 超级反击 11128 and
    /// 高级反击 11191, so numeric order says nothing about tier order.
    /// </summary>
    public const int 反击 = 11035;
    public const int 高级反击 = 11191;
    public const int 超级反击 = 11128;
    public const int 反震 = 11036;
    public const int 合纵 = 11038;
    public const int 高级合纵 = 11193;
    public const int 超级合纵 = 11130;
    public const int 吸血 = 11040;
    public const int 幸运 = 11054;
    public const int 高级幸运 = 11198;
    public const int 超级幸运 = 11138;
    public const int 永恒 = 11085;
    public const int 高级永恒 = 11207;
    public const int 超级永恒 = 11148;
    public const int 慧根 = 11063;
    public const int 高级慧根 = 11202;
    public const int 超级慧根 = 11142;
    /// <summary>
    /// The base 盾气 (11105) is declared much later. Declaration order of constants has no effect,
    /// because every lookup goes by value through _name.
    /// </summary>
    public const int 高级盾气 = 11214;
    public const int 超级盾气 = 11155;
    public const int 驱鬼 = 11187;
    public const int 高级驱鬼 = 11226;
    public const int 超级驱鬼 = 11167;
    public const int 义薄云天 = 11008;
    public const int 桀骜自恃 = 11076;
    public const int 独行 = 11103;
    public const int 高级独行 = 11213;
    public const int 虎虎生风 = 11121;
    public const int 浮云神马 = 11094;
    public const int 毒 = 11079;
    public const int 高级毒 = 11205;
    public const int 超级毒 = 11145;
    public const int 法术抵抗 = 11086;
    public const int 高级法术抵抗 = 11208;
    public const int 超级法术抵抗 = 11149;
    public const int 茁壮 = 11118;
    public const int 欣欣向荣 = 11077;
    public const int 高级隐身 = 11223;
    public const int 超级隐身 = 11164;
    public const int 感知 = 11062;
    public const int 高级感知 = 11201;
    public const int 超级感知 = 11141;
    public const int 蓄势待发 = 11249;
    public const int 高级蓄势待发 = 11252;
    public const int 再生 = 11019;
    public const int 高级再生 = 11189;
    public const int 超级再生 = 11126;
    public const int 冥思 = 11020;
    public const int 超级冥思 = 11127;
    public const int 高级冥思 = 11190;
    public const int 必杀 = 11060;
    public const int 超级必杀 = 11140;
    public const int 高级必杀 = 11200;
    /// <summary>
    /// 11269 has no key in _name, so Name(超级必鲨) returns "11269", while the neighbouring 11140
    /// resolves to "超级必杀".
    /// </summary>
    public const int 超级必鲨 = 11269;
    public const int 夜战 = 11047;
    public const int 高级夜战 = 11197;
    public const int 超级夜战 = 11136;
    public const int 强力 = 11059;
    public const int 高级强力 = 11199;
    public const int 超级强力 = 11139;
    public const int 招架 = 11066;
    public const int 高级招架 = 11203;
    public const int 超级招架 = 11143;
    /// <summary>
    /// The identifier and the registered text differ here: _name maps 11176 to "防御", so Name(防御技能)
    /// returns "防御". Code that compares display names with identifiers must not assume they match.
    /// </summary>
    public const int 防御技能 = 11176;
    public const int 高级防御 = 11222;
    public const int 超级防御 = 11163;
    public const int 飞行 = 11185;
    public const int 高级飞行 = 11225;
    public const int 超级飞行 = 11166;
    public const int 敏捷 = 11068;
    public const int 高级敏捷 = 11204;
    public const int 超级敏捷 = 11144;
    public const int 风起龙游 = 11184;
    public const int 法术防御 = 11090;
    public const int 灵能激发 = 11099;
    public const int 无畏布施 = 11070;
    public const int 克敌五行 = 11017;
    public const int 出其不意 = 11024;
    public const int 观照万象 = 11122;
    public const int 出奇制胜 = 11240;
    public const int 嗜血追击 = 11042;
    public const int 盾气 = 11105;
    public const int 神佑复生 = 11111;
    public const int 神迹 = 11114;
    public const int 超级反震 = 11129;
    public const int 否定信仰 = 11039;
    public const int 高级否定信仰 = 11194;
    public const int 超级否定信仰 = 11131;
    public const int 高级神迹 = 11216;
    public const int 超级神迹 = 11157;
    public const int 精神集中 = 11115;
    public const int 高级精神集中 = 11217;
    public const int 超级精神集中 = 11158;
    public const int 超级吸血 = 11132;
    public const int 超级神柚复生 = 11156;
    public const int 超级连击 = 11161;
    public const int 连击 = 11172;
    public const int 隐身 = 11177;
    public const int 高级偷袭 = 11188;
    public const int 高级反震 = 11192;
    public const int 高级吸血 = 11195;
    public const int 高级神佑复生 = 11215;
    public const int 高级连击 = 11220;
    public const int 高级鬼魂术 = 11227;
    public const int 鬼魂术 = 11229;
    public const int 魔之心 = 11230;
    public const int 水属性吸收 = 11082;
    public const int 高级水属性吸收 = 11206;
    public const int 超级水属性吸收 = 11146;
    public const int 雷属性吸收 = 11180;
    public const int 高级雷属性吸收 = 11224;
    public const int 超级雷属性吸收 = 11165;
    public const int 火属性吸收 = 11097;
    public const int 高级火属性吸收 = 11212;
    public const int 超级火属性吸收 = 11154;
    public const int 土属性吸收 = 11043;
    public const int 高级土属性吸收 = 11196;
    public const int 超级土属性吸收 = 11133;
    public const int 高级魔之心 = 11228;
    public const int 超级魔之心 = 11168;
    public const int 法术暴击 = 11087;
    public const int 高级法术暴击 = 11209;
    public const int 超级法术暴击 = 11150;
    public const int 法术波动 = 11088;
    public const int 高级法术波动 = 11210;
    public const int 超级法术波动 = 11151;
    public const int 法术连击 = 11089;
    public const int 高级法术连击 = 11211;
    public const int 超级法术连击 = 11152;
    public const int 法术反震 = 11238;
    public const int 高级法术反震 = 11239;
    /// <summary>
    /// The 真灵, 万物之灵, 健壮 and 力大无穷 families register their names with the element in full-width
    /// parentheses, for example 11106 → "真灵（土）". The identifiers leave the parentheses out, so
    /// Name(真灵土) is not "真灵土".
    /// </summary>
    public const int 真灵土 = 11106;
    public const int 真灵木 = 11107;
    public const int 真灵水 = 11108;
    public const int 真灵火 = 11109;
    public const int 真灵金 = 11110;
    public const int 万物之灵土 = 11001;
    public const int 万物之灵木 = 11002;
    public const int 万物之灵水 = 11003;
    public const int 万物之灵火 = 11004;
    public const int 万物之灵金 = 11005;
    public const int 健壮土 = 11011;
    public const int 健壮木 = 11012;
    public const int 健壮水 = 11013;
    public const int 健壮火 = 11014;
    public const int 健壮金 = 11015;
    public const int 力大无穷土 = 11027;
    public const int 力大无穷木 = 11028;
    public const int 力大无穷水 = 11029;
    public const int 力大无穷火 = 11030;
    public const int 力大无穷金 = 11031;
    /// <summary>
    /// The 弱点 family is registered without parentheses, for example 11055 → "弱点土". It has a 雷
    /// variant instead of 木 and 金, so element suffixes follow no shared pattern across families.
    /// </summary>
    public const int 弱点土 = 11055;
    public const int 弱点水 = 11056;
    public const int 弱点火 = 11057;
    public const int 弱点雷 = 11058;
    /// <summary>
    /// Mastery tiers are unordered too: 烈火精通 is 11256 but 高级烈火精通 is 11251, below its own base id.
    /// </summary>
    public const int 水攻精通 = 11244;
    public const int 高级水攻精通 = 11258;
    public const int 超级水攻精通 = 11267;
    public const int 烈火精通 = 11256;
    public const int 高级烈火精通 = 11251;
    public const int 超级烈火精通 = 11265;
    public const int 落岩精通 = 11248;
    public const int 高级落岩精通 = 11259;
    public const int 超级落岩精通 = 11268;
    public const int 雷击精通 = 11250;
    public const int 高级雷击精通 = 11257;
    public const int 超级雷击精通 = 11266;
    /// <summary>
    /// The four base element attacks 11083, 11100, 11119 and 11179 are registered. Their 精通
    /// counterparts use unrelated ids, so within this table the link between an attack and its
    /// mastery exists only in the names.
    /// </summary>
    public const int 水攻 = 11083;
    public const int 烈火 = 11100;
    public const int 落岩 = 11119;
    public const int 雷击 = 11179;
    public const int 横扫千军 = 15011;
    public const int 变身 = 15146;
    public const int 象形 = 15150;
    public const int 鹰击 = 15151;
    public const int 狮搏 = 15152;
    public const int 裂石 = 15313;
    public const int 断岳势 = 15314;
    public const int 天崩地裂 = 15315;
    public const int 浪涌 = 15316;
    public const int 惊涛怒 = 15317;
    public const int 翻江搅海 = 15318;
    public const int 烟雨剑法 = 15218;
    public const int 飘渺式 = 15219;
    public const int 日月乾坤 = 15222;
    public const int 生命之泉 = 15227;
    public const int 灵动九天 = 15271;
    /// <summary>
    /// From 夺魄令 through 惊魂掌, only 姐妹同心 (15188) has a dictionary entry. Every other id in this run
    /// resolves to its decimal text; for example, Name(夺魄令) returns "15329".
    /// </summary>
    public const int 夺魄令 = 15329;
    public const int 追魂符 = 15034;
    public const int 离魂符 = 15035;
    public const int 失魂符 = 15036;
    public const int 定身符 = 15037;
    public const int 失心符 = 15031;
    public const int 莲步轻舞 = 15088;
    public const int 如花解语 = 15089;
    public const int 似玉生香 = 15090;
    public const int 含情脉脉 = 15171;
    public const int 神迷 = 15182;
    public const int 瘴气 = 15172;
    public const int 姐妹同心 = 15188;
    /// <summary>
    /// 20057 and 20058 are unregistered, while 20052 and 20053 further down are registered, so the
    /// numeric range alone cannot tell whether Name will return a name or a number.
    /// </summary>
    public const int 千蛛噬魂 = 20057;
    public const int 蛛丝缠绕 = 20058;
    public const int 勾魂 = 15175;
    public const int 摄魄 = 15176;
    public const int 百万神兵 = 15208;
    public const int 碎甲符 = 15039;
    public const int 失忆符 = 15033;
    public const int 娉婷袅娜 = 15091;
    public const int 镇妖 = 15204;
    public const int 魔音摄魂 = 15173;
    public const int 月下霓裳 = 15092;
    public const int 催眠符 = 15030;
    public const int 威慑 = 15156;
    public const int 掌心雷 = 15206;
    public const int 煞气诀 = 15330;
    public const int 落魄符 = 15032;
    public const int 错乱 = 15205;
    public const int 反间之计 = 15016;
    public const int 惊魂掌 = 15331;
    /// <summary>
    /// 移魂化骨 through 地涌金莲 (15326, 15332, 15336, 15337, 15340) are registered and print their own
    /// names. The next constant, 八戒上身 (15371), is not registered.
    /// </summary>
    public const int 移魂化骨 = 15326;
    public const int 摧心术 = 15332;
    public const int 明光宝烛 = 15336;
    public const int 金身舍利 = 15337;
    public const int 地涌金莲 = 15340;
    public const int 八戒上身 = 15371;
    /// <summary>
    /// 34821 has no entry, so Name(妖风四起) returns "34821".
    /// </summary>
    public const int 妖风四起 = 34821;
    public const int 龙卷雨击 = 15243;
    public const int 当头一棒 = 15354;
    public const int 神针撼海 = 15355;
    public const int 杀威铁棒 = 15356;
    public const int 泼天乱棒 = 15357;
    /// <summary>
    /// 九幽除名 (15359), 铜头铁臂 (15364) and 无所遁形 (15366) have no entries. The other ids in this
    /// 15354–15370 group are registered.
    /// </summary>
    public const int 九幽除名 = 15359;
    public const int 云暗天昏 = 15361;
    public const int 铜头铁臂 = 15364;
    public const int 无所遁形 = 15366;
    public const int 呼子唤孙 = 15370;
    /// <summary>
    /// 猴子猴孙法 has the lower id (20108) and 猴子猴孙 the higher (20109). Both are registered under their
    /// own names.
    /// </summary>
    public const int 猴子猴孙 = 20109;
    public const int 猴子猴孙法 = 20108;
    public const int 金刚护法 = 15058;
    public const int 金刚护体 = 15060;
    public const int 一苇渡江 = 15061;
    public const int 我佛慈悲 = 15065;
    public const int 推气过宫 = 15069;
    public const int 舍生取义 = 15073;
    public const int 救死扶伤 = 15071;
    /// <summary>
    /// 95001 through 95041 form one unbroken run of 41 ids. Each is registered with text equal to
    /// its identifier, so Name never falls back to the number inside this range.
    /// </summary>
    public const int 弱点击破 = 95001;
    public const int 破血狂攻 = 95002;
    public const int 心疗术 = 95003;
    public const int 破碎无双 = 95004;
    public const int 诅咒之伤 = 95005;
    public const int 太极护法 = 95006;
    public const int 罗汉金钟 = 95007;
    public const int 琴音三叠 = 95008;
    public const int 慈航普度 = 95009;
    public const int 放下屠刀 = 95010;
    public const int 笑里藏刀 = 95011;
    public const int 碎甲术 = 95012;
    public const int 金刚怒目 = 95013;
    public const int 命归术 = 95014;
    public const int 心如明镜 = 95015;
    public const int 气归术 = 95016;
    public const int 凝气诀 = 95017;
    public const int 凝神诀 = 95018;
    public const int 命疗术 = 95019;
    public const int 流云诀 = 95020;
    public const int 啸风诀 = 95021;
    public const int 河东狮吼 = 95022;
    public const int 破甲术 = 95023;
    public const int 凝滞术 = 95024;
    public const int 吸血特技 = 95025;
    public const int 金刚不坏 = 95026;
    public const int 菩提心佑 = 95027;
    public const int 起死回生 = 95028;
    public const int 回魂咒 = 95029;
    public const int 气疗术 = 95030;
    public const int 野兽之力 = 95031;
    public const int 魔兽之印 = 95032;
    public const int 修罗咒 = 95033;
    public const int 身似菩提 = 95034;
    public const int 光辉之甲 = 95035;
    public const int 圣灵之甲 = 95036;
    public const int 四海升平 = 95037;
    public const int 水清诀 = 95038;
    public const int 玉清诀 = 95039;
    public const int 冰清诀 = 95040;
    public const int 晶清诀 = 95041;
    /// <summary>
    /// Of these three, only 牛劲 (15135) is unregistered; 15138 and 15139 print "无敌牛虱" and "无敌牛妖".
    /// </summary>
    public const int 牛劲 = 15135;
    public const int 无敌牛虱 = 15138;
    public const int 无敌牛妖 = 15139;
    public const int 炎护 = 15292;
    public const int 净台妙谛 = 11021;
    public const int 灵山禅语 = 11098;
    public const int 诸天正法 = 11123;
    public const int 须弥真言 = 11181;
    public const int 圣婴大王 = 11044;
    /// <summary>
    /// 56165 has no entry, so Name(葫星高照) returns "56165".
    /// </summary>
    public const int 葫星高照 = 56165;
    public const int 剑荡四方 = 11025;
    public const int 力劈华山 = 11026;
    public const int 善恶有报 = 11041;
    public const int 夜舞倾城 = 11048;
    public const int 惊心一剑 = 11061;
    public const int 死亡召唤 = 11078;
    public const int 水击三千 = 11081;
    public const int 迅风出击 = 11169;
    public const int 壁垒击破 = 11046;
    public const int 超级壁垒击破 = 11135;
    public const int 上古灵符 = 11006;
    public const int 北冥之渊 = 11033;
    public const int 地狱烈火 = 11045;
    public const int 神来气旺 = 11113;
    public const int 移花接木 = 11247;
    public const int 无赦魔诀 = 11071;
    public const int 千钧一怒 = 11034;
    public const int 凭风借力 = 11023;
    public const int 招财进宝 = 11067;
    public const int 狂莽一击 = 11102;
    public const int 与生俱来 = 11007;
    public const int 凝光炼彩 = 11022;
    public const int 妙手灵丹 = 11241;
    public const int 逍遥游 = 11174;
    public const int 进击必杀 = 11170;
    public const int 高级进击必杀 = 11218;
    public const int 超级进击必杀 = 11159;
    public const int 进击法暴 = 11171;
    public const int 高级进击法暴 = 11219;
    public const int 超级进击法暴 = 11160;
    public const int 遗志 = 11175;
    public const int 高级遗志 = 11221;
    public const int 超级遗志 = 11162;
    public const int 金蝉脱壳 = 11255;
    public const int 高级金蝉脱壳 = 11253;
    public const int 超级金蝉脱壳 = 11264;
    public const int 顾盼生姿 = 11182;
    public const int 好梦连连 = 11053;
    public const int 龙魂 = 11231;
    public const int 黎魂 = 15375;
    public const int 战鼓 = 15376;
    public const int 枫影二刃 = 15380;
    public const int 一斧开天 = 15383;
    public const int 三荒尽灭 = 15385;
    public const int 铁血生风 = 15387;
    public const int 力辟苍穹 = 15389;
    /// <summary>
    /// From 狂怒 through 天神护体, none of the fourteen constants has an entry in _name. Each prints as
    /// its decimal text; for example, Name(乘风破浪) returns "15250".
    /// </summary>
    public const int 狂怒 = 15453;
    public const int 乘风破浪 = 15250;
    public const int 不动如山 = 15306;
    public const int 天魔解体 = 15153;
    public const int 逆鳞 = 15248;
    public const int 杀气诀 = 15002;
    public const int 碎星诀 = 15308;
    public const int 红袖添香 = 15079;
    public const int 韦陀护法 = 15059;
    public const int 盘丝阵 = 15179;
    public const int 复苏 = 15180;
    public const int 天神护法 = 15191;
    public const int 神龙摆尾 = 15241;
    public const int 天神护体 = 15190;
    /// <summary>
    /// Of the five constants 15017–15022, only 其徐如林 (15020) and 岿然如山 (15022) are registered. 安神诀,
    /// 其疾如风 and 侵掠如火 print as "15017", "15019" and "15021".
    /// </summary>
    public const int 安神诀 = 15017;
    public const int 其疾如风 = 15019;
    public const int 其徐如林 = 15020;
    public const int 侵掠如火 = 15021;
    public const int 岿然如山 = 15022;
    public const int 魂飞魄散 = 15105;
    public const int 锢魂术 = 15109;
    public const int 幽冥鬼眼 = 15117;
    public const int 修罗隐身 = 15121;
    public const int 百鬼噬魂 = 20052;
    public const int 血影蚀心 = 20053;
    public const int 归元咒 = 15041;
    public const int 凝神术 = 15042;
    public const int 乾天罡气 = 15044;
    public const int 分身术 = 15045;
    public const int 否极泰来 = 15047;
    public const int 奔雷 = 20036;
    public const int 悲恸 = 20043;
    public const int 后发制人 = 15005;
    public const int 楚楚可怜 = 15080;
    public const int 满天花雨 = 15083;
    public const int 魔王回首 = 15142;
    public const int 定心术 = 15158;
    public const int 极度疯狂 = 15166;
    public const int 知己知彼 = 15200;
    public const int 炼气化神 = 15226;
    public const int 紧箍咒 = 15261;
    public const int 普渡众生 = 15270;
    /// <summary>
    /// 13001 through 13030 is an unbroken run of 30 registered ids. Their text matches the
    /// identifiers, except for 坐骑破釜沉舟.
    /// </summary>
    public const int 延年益寿 = 13001;
    public const int 忠贯日月 = 13002;
    public const int 正身清心 = 13003;
    public const int 鲸波万仞 = 13004;
    public const int 大浪淘沙 = 13005;
    public const int 炫火乱舞 = 13006;
    public const int 水来土掩 = 13007;
    public const int 凤鸣朝阳 = 13008;
    public const int 山高水长 = 13009;
    public const int 电光石火 = 13010;
    public const int 心有灵犀 = 13011;
    public const int 如虎添翼 = 13012;
    public const int 开天辟地 = 13013;
    /// <summary>
    /// _name registers 13014 as "破釜沉舟", so Name(坐骑破釜沉舟) does not return the identifier's text.
    /// </summary>
    public const int 坐骑破釜沉舟 = 13014;
    public const int 狼烟四起 = 13015;
    public const int 气壮如牛 = 13016;
    public const int 太平有象 = 13017;
    public const int 金刚护身 = 13018;
    public const int 偃旗息鼓 = 13019;
    public const int 动如脱兔 = 13020;
    public const int 乾坤借速 = 13021;
    public const int 白鹤亮翅 = 13022;
    public const int 如鱼得水 = 13023;
    public const int 飞火流星 = 13024;
    public const int 铜墙铁壁 = 13025;
    public const int 九灵铁骨 = 13026;
    public const int 避水通灵 = 13027;
    public const int 金犼撼山 = 13028;
    public const int 玄鼋千载 = 13029;
    public const int 龙马凌风 = 13030;
    public const int 溜之大吉 = 11096;
    public const int 迟钝 = 11173;
    public const int 神出鬼没 = 11112;
    public const int 昼伏夜出 = 11073;
    public const int 泡泡相伴 = 11261;
    public const int 乘胜追击 = 11009;
    public const int 苍鸾怒击 = 11117;
    public const int 理直气壮 = 11104;
    public const int 气贯长虹 = 11080;
    public const int 拘魂索命 = 11065;
    public const int 柳暗花明 = 11075;
    public const int 从天而降 = 11010;
    public const int 大快朵颐 = 11049;
    /// <summary>
    /// 牛刀小试 (10008) and 九黎三连 (10009) continue the 10xxx run after 10007 and, unlike 10003–10007,
    /// are registered.
    /// </summary>
    public const int 牛刀小试 = 10008;
    public const int 九黎三连 = 10009;

    /// <summary>
    /// Uses indexer-style initializers, which set the key through the indexer rather than Add, so a
    /// key written twice keeps the later value instead of throwing. Rows are grouped by family, not
    /// sorted by id, and their order has no effect on lookups. The field is declared after Name and
    /// All, but static initialization fills it before either first reads it. All returns this
    /// instance itself, so All, Name and the keys written here always agree.
    /// </summary>
    private static readonly Dictionary<int, string> _name = new()
    {
        [10001] = "普通攻击", [10002] = "追击",
        [11016] = "偷袭", [11125] = "超级偷袭",
        [11035] = "反击", [11191] = "高级反击", [11128] = "超级反击",
        [11036] = "反震",
        [11038] = "合纵", [11193] = "高级合纵", [11130] = "超级合纵",
        [11040] = "吸血", [11054] = "幸运",
        [11085] = "永恒", [11207] = "高级永恒", [11148] = "超级永恒",
        [11063] = "慧根", [11202] = "高级慧根", [11142] = "超级慧根",
        [11214] = "高级盾气", [11155] = "超级盾气",
        [11187] = "驱鬼", [11226] = "高级驱鬼", [11167] = "超级驱鬼",
        [11079] = "毒", [11205] = "高级毒", [11145] = "超级毒",
        [11086] = "法术抵抗", [11208] = "高级法术抵抗", [11149] = "超级法术抵抗",
        [11118] = "茁壮", [11077] = "欣欣向荣",
        [11223] = "高级隐身", [11164] = "超级隐身",
        [11062] = "感知", [11201] = "高级感知", [11141] = "超级感知",
        [11019] = "再生", [11189] = "高级再生", [11126] = "超级再生",
        [11020] = "冥思", [11190] = "高级冥思", [11127] = "超级冥思",
        [11105] = "盾气", [11111] = "神佑复生", [11114] = "神迹", [11129] = "超级反震",
        [11039] = "否定信仰", [11194] = "高级否定信仰", [11131] = "超级否定信仰",
        [11216] = "高级神迹", [11157] = "超级神迹",
        [11115] = "精神集中", [11217] = "高级精神集中", [11158] = "超级精神集中",
        [11132] = "超级吸血", [11156] = "超级神柚复生", [11161] = "超级连击", [11172] = "连击", [11177] = "隐身",
        [11188] = "高级偷袭", [11192] = "高级反震", [11195] = "高级吸血", [11215] = "高级神佑复生", [11220] = "高级连击",
        [11227] = "高级鬼魂术", [11229] = "鬼魂术", [11230] = "魔之心",
        [11082] = "水属性吸收", [11206] = "高级水属性吸收", [11146] = "超级水属性吸收",
        [11180] = "雷属性吸收", [11224] = "高级雷属性吸收", [11165] = "超级雷属性吸收",
        [11097] = "火属性吸收", [11212] = "高级火属性吸收", [11154] = "超级火属性吸收",
        [11043] = "土属性吸收", [11196] = "高级土属性吸收", [11133] = "超级土属性吸收",
        [11228] = "高级魔之心", [11168] = "超级魔之心",
        [11087] = "法术暴击", [11209] = "高级法术暴击", [11150] = "超级法术暴击",
        [11088] = "法术波动", [11210] = "高级法术波动", [11151] = "超级法术波动",
        [11089] = "法术连击", [11211] = "高级法术连击", [11152] = "超级法术连击",
        [11238] = "法术反震", [11239] = "高级法术反震",
        [11106] = "真灵（土）", [11107] = "真灵（木）", [11108] = "真灵（水）", [11109] = "真灵（火）", [11110] = "真灵（金）",
        [11001] = "万物之灵（土）", [11002] = "万物之灵（木）", [11003] = "万物之灵（水）", [11004] = "万物之灵（火）", [11005] = "万物之灵（金）",
        [11011] = "健壮（土）", [11012] = "健壮（木）", [11013] = "健壮（水）", [11014] = "健壮（火）", [11015] = "健壮（金）",
        [11027] = "力大无穷（土）", [11028] = "力大无穷（木）", [11029] = "力大无穷（水）", [11030] = "力大无穷（火）", [11031] = "力大无穷（金）",
        [11055] = "弱点土", [11056] = "弱点水", [11057] = "弱点火", [11058] = "弱点雷",
        [11244] = "水攻精通", [11258] = "高级水攻精通", [11267] = "超级水攻精通",
        [11256] = "烈火精通", [11251] = "高级烈火精通", [11265] = "超级烈火精通",
        [11248] = "落岩精通", [11259] = "高级落岩精通", [11268] = "超级落岩精通",
        [11250] = "雷击精通", [11257] = "高级雷击精通", [11266] = "超级雷击精通",
        [11083] = "水攻", [11100] = "烈火", [11119] = "落岩", [11179] = "雷击",
        [15011] = "横扫千军", [15146] = "变身", [15150] = "象形", [15151] = "鹰击", [15152] = "狮搏",
        [15313] = "裂石", [15314] = "断岳势", [15315] = "天崩地裂",
        [15316] = "浪涌", [15317] = "惊涛怒", [15318] = "翻江搅海",
        [15218] = "烟雨剑法", [15219] = "飘渺式", [15222] = "日月乾坤",
        [15243] = "龙卷雨击",
        [15354] = "当头一棒", [15355] = "神针撼海", [15356] = "杀威铁棒", [15357] = "泼天乱棒", [15361] = "云暗天昏",
        [15058] = "金刚护法", [15060] = "金刚护体", [15061] = "一苇渡江", [15065] = "我佛慈悲",
        [15069] = "推气过宫", [15073] = "舍生取义", [15071] = "救死扶伤",
        [95001] = "弱点击破", [95002] = "破血狂攻", [95003] = "心疗术", [95004] = "破碎无双", [95005] = "诅咒之伤",
        [95006] = "太极护法", [95007] = "罗汉金钟", [95008] = "琴音三叠", [95009] = "慈航普度", [95010] = "放下屠刀",
        [95011] = "笑里藏刀", [95012] = "碎甲术", [95013] = "金刚怒目", [95014] = "命归术", [95015] = "心如明镜",
        [95016] = "气归术", [95017] = "凝气诀", [95018] = "凝神诀", [95019] = "命疗术", [95020] = "流云诀",
        [95021] = "啸风诀", [95022] = "河东狮吼", [95023] = "破甲术", [95024] = "凝滞术", [95025] = "吸血特技",
        [95026] = "金刚不坏", [95027] = "菩提心佑", [95028] = "起死回生", [95029] = "回魂咒", [95030] = "气疗术",
        [95031] = "野兽之力", [95032] = "魔兽之印", [95033] = "修罗咒", [95034] = "身似菩提", [95035] = "光辉之甲",
        [95036] = "圣灵之甲", [95037] = "四海升平", [95038] = "水清诀", [95039] = "玉清诀", [95040] = "冰清诀",
        [95041] = "晶清诀",
        [15292] = "炎护", [15138] = "无敌牛虱", [15139] = "无敌牛妖",
        [11021] = "净台妙谛", [11098] = "灵山禅语", [11123] = "诸天正法", [11181] = "须弥真言", [11044] = "圣婴大王",
        [11096] = "溜之大吉", [11173] = "迟钝", [11112] = "神出鬼没", [11073] = "昼伏夜出", [11261] = "泡泡相伴",
        [11009] = "乘胜追击", [11117] = "苍鸾怒击", [11104] = "理直气壮", [11080] = "气贯长虹", [11065] = "拘魂索命",
        [11075] = "柳暗花明", [11010] = "从天而降", [11049] = "大快朵颐",
        [11025] = "剑荡四方", [11026] = "力劈华山", [11041] = "善恶有报", [11048] = "夜舞倾城",
        [11061] = "惊心一剑", [11078] = "死亡召唤", [11081] = "水击三千", [11169] = "迅风出击",
        [10008] = "牛刀小试", [10009] = "九黎三连",
        [11046] = "壁垒击破", [11135] = "超级壁垒击破",
        [11060] = "必杀", [11200] = "高级必杀", [11140] = "超级必杀",
        [11198] = "高级幸运", [11138] = "超级幸运",
        [11047] = "夜战", [11197] = "高级夜战", [11136] = "超级夜战",
        [11059] = "强力", [11199] = "高级强力", [11139] = "超级强力",
        [11066] = "招架", [11203] = "高级招架", [11143] = "超级招架",
        [11176] = "防御", [11222] = "高级防御", [11163] = "超级防御",
        [11185] = "飞行", [11225] = "高级飞行", [11166] = "超级飞行",
        [11068] = "敏捷", [11204] = "高级敏捷", [11144] = "超级敏捷",
        [11008] = "义薄云天", [11076] = "桀骜自恃", [11103] = "独行", [11213] = "高级独行", [11121] = "虎虎生风", [11094] = "浮云神马",
        [11006] = "上古灵符", [11033] = "北冥之渊", [11045] = "地狱烈火", [11113] = "神来气旺", [11247] = "移花接木",
        [11071] = "无赦魔诀", [11034] = "千钧一怒", [11023] = "凭风借力", [11067] = "招财进宝", [11102] = "狂莽一击",
        [11184] = "风起龙游", [11017] = "克敌五行", [11007] = "与生俱来", [11022] = "凝光炼彩", [11241] = "妙手灵丹",
        [11170] = "进击必杀", [11218] = "高级进击必杀", [11159] = "超级进击必杀",
        [11171] = "进击法暴", [11219] = "高级进击法暴", [11160] = "超级进击法暴",
        [11175] = "遗志", [11221] = "高级遗志", [11162] = "超级遗志",
        [11255] = "金蝉脱壳", [11253] = "高级金蝉脱壳", [11264] = "超级金蝉脱壳",
        [11182] = "顾盼生姿", [11053] = "好梦连连", [11231] = "龙魂",
        [15375] = "黎魂", [15376] = "战鼓", [15380] = "枫影二刃", [15383] = "一斧开天",
        [15385] = "三荒尽灭", [15387] = "铁血生风", [15389] = "力辟苍穹",
        [11174] = "逍遥游", [15227] = "生命之泉", [15271] = "灵动九天",
        [15105] = "魂飞魄散", [15109] = "锢魂术", [15117] = "幽冥鬼眼", [15121] = "修罗隐身",
        [20052] = "百鬼噬魂", [20053] = "血影蚀心",
        [15041] = "归元咒", [15042] = "凝神术", [15044] = "乾天罡气", [15045] = "分身术", [15047] = "否极泰来",
        [20036] = "奔雷", [20043] = "悲恸",
        [15326] = "移魂化骨", [15332] = "摧心术", [15336] = "明光宝烛", [15337] = "金身舍利", [15340] = "地涌金莲",
        [15188] = "姐妹同心",
        [15005] = "后发制人", [15080] = "楚楚可怜", [15083] = "满天花雨", [15142] = "魔王回首", [15158] = "定心术",
        [15166] = "极度疯狂", [15200] = "知己知彼", [15226] = "炼气化神", [15261] = "紧箍咒", [15270] = "普渡众生",
        [15020] = "其徐如林", [15022] = "岿然如山",
        [15370] = "呼子唤孙", [20109] = "猴子猴孙", [20108] = "猴子猴孙法",
        [13001] = "延年益寿", [13002] = "忠贯日月", [13003] = "正身清心", [13004] = "鲸波万仞", [13005] = "大浪淘沙",
        [13006] = "炫火乱舞", [13007] = "水来土掩", [13008] = "凤鸣朝阳", [13009] = "山高水长", [13010] = "电光石火",
        [13011] = "心有灵犀", [13012] = "如虎添翼", [13013] = "开天辟地", [13014] = "破釜沉舟", [13015] = "狼烟四起",
        [13016] = "气壮如牛", [13017] = "太平有象", [13018] = "金刚护身", [13019] = "偃旗息鼓", [13020] = "动如脱兔",
        [13021] = "乾坤借速", [13022] = "白鹤亮翅", [13023] = "如鱼得水", [13024] = "飞火流星", [13025] = "铜墙铁壁",
        [13026] = "九灵铁骨", [13027] = "避水通灵", [13028] = "金犼撼山", [13029] = "玄鼋千载", [13030] = "龙马凌风",
    };
}
