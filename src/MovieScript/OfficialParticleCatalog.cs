/*
 * Holds the particle effect tables keyed by integer particle type, together with the preload lists
 * built from them. Global and follow specs are merged into one lookup table, and the shader
 * entries are copied out of the global table. Derived IDs are redirected to a shared base ID, and
 * the fixed TCP sets expand into one preload path per quadrant. All of this is built once by
 * static field initializers, which run in declaration order. Each builder must therefore stay
 * below the fields it reads, or it would see null during type initialization.
 */
using System;
using System.Collections.Generic;

namespace Lordemex.SharedLogic.MovieScript;

/// <summary>
/// 官方粒子表(官方 DAT 中 m03=01 RES 的粒子 ID)。
/// </summary>
public static class OfficialParticleCatalog
{
    /// <summary>
    /// Most entries take the constructor's default kind; only those that pass a MovieParticleKind
    /// differ. The 60001–60006 block feeds ShaderParticles. Entries 70003 and 70004 reuse the rain
    /// and haze stems under the Summon kind, with their own IDs.
    /// </summary>
    private static readonly IReadOnlyDictionary<int, MovieParticleSpec> GlobalSpecs = new Dictionary<int, MovieParticleSpec>
    {
        [10001] = new(10001, "细雨", "rain"),
        [10002] = new(10002, "大雨", "storm"),
        [10003] = new(10003, "小雪", "snow"),
        [10004] = new(10004, "暴雪", "blizzard"),
        [10005] = new(10005, "闪电", "thunder", MovieParticleKind.Sound),
        [10006] = new(10006, "乌云", "cloud"),
        [10007] = new(10007, "薄雾", "haze"),
        [10008] = new(10008, "妖气", "smokefog"),
        [10009] = new(10009, "彩虹", "rainbow", MovieParticleKind.Rainbow),
        [10010] = new(10010, "萤火虫", "firefly"),
        [10011] = new(10011, "沙尘暴", "sandstorm"),
        [10012] = new(10012, "花瓣", "flower"),
        [10013] = new(10013, "黑雾", "blacksmokefog"),
        [10014] = new(10014, "桃花瓣飞舞(新手村专用)", "peachblossom"),
        [10015] = new(10015, "云卷上(大boss专用)", "dragon_cloud_up"),
        [10016] = new(10016, "云卷下(大boss专用)", "dragon_cloud_down"),
        [10017] = new(10017, "sprial", "sprial"),
        [10018] = new(10018, "shock", "shock"),
        [10019] = new(10019, "fireball", "fireball"),
        [10020] = new(10020, "鬼火弱", "carnival_ghost_1"),
        [10021] = new(10021, "鬼火强", "carnival_ghost_2"),
        [10022] = new(10022, "叶子弱", "carnival_leaves_1"),
        [10023] = new(10023, "叶子强", "carnival_leaves_2"),
        [10024] = new(10024, "沙暴弱", "carnival_sand_1"),
        [10025] = new(10025, "沙暴强", "carnival_sand_2"),
        [10026] = new(10026, "雪弱", "carnival_snow_1"),
        [10027] = new(10027, "雪强", "carnival_snow_2"),
        [10028] = new(10028, "雨弱", "carnival_rain_1"),
        [10029] = new(10029, "雨强", "carnival_rain_2"),
        [10030] = new(10030, "飞行云雾", "fly"),
        [10031] = new(10031, "fly_blossom", "fly_blossom"),
        [10032] = new(10032, "fly_cloud_black", "fly_cloud_black"),
        [10033] = new(10033, "fly_cloud1", "fly_cloud1"),
        [10034] = new(10034, "fly_cloud2", "fly_cloud2"),
        [10035] = new(10035, "fly_cloud3", "fly_cloud3"),
        [10036] = new(10036, "fly_firefly", "fly_firefly"),
        [10037] = new(10037, "fly_rain1", "fly_rain1"),
        [10038] = new(10038, "fly_rain2", "fly_rain2"),
        [10039] = new(10039, "fly_sandstorm", "fly_sandstorm"),
        [10040] = new(10040, "fly_snow1", "fly_snow1"),
        [10041] = new(10041, "fly_snow2", "fly_snow2"),
        [10042] = new(10042, "长生强", "Tiangangstar_changsheng_max"),
        [10043] = new(10043, "长生弱", "Tiangangstar_changsheng_min"),
        [10044] = new(10044, "云雾强", "Tiangangstar_cloud_max"),
        [10045] = new(10045, "云雾弱", "Tiangangstar_cloud_min"),
        [10046] = new(10046, "底部火焰", "Tiangangstar_fire_bottom"),
        [10047] = new(10047, "左部火焰", "Tiangangstar_fire_left"),
        [10048] = new(10048, "右部火焰", "Tiangangstar_fire_right"),
        [10049] = new(10049, "上部火焰", "Tiangangstar_fire_top"),
        [10050] = new(10050, "底部魔焰", "Tiangangstar_moyan_bottom"),
        [10051] = new(10051, "左部魔焰", "Tiangangstar_moyan_left"),
        [10052] = new(10052, "右部魔焰", "Tiangangstar_moyan_right"),
        [10053] = new(10053, "顶部魔焰", "Tiangangstar_moyan_top"),
        [10054] = new(10054, "雨强", "Tiangangstar_rain_max"),
        [10055] = new(10055, "雨中", "Tiangangstar_rain_mid"),
        [10056] = new(10056, "雨弱", "Tiangangstar_rain_min"),
        [10057] = new(10057, "飞沙强", "Tiangangstar_sand_max"),
        [10058] = new(10058, "飞沙弱", "Tiangangstar_sand_min"),
        [10059] = new(10059, "雪强", "Tiangangstar_snow_max"),
        [10060] = new(10060, "雪弱", "Tiangangstar_snow_min"),
        [10061] = new(10061, "雷强", "Tiangangstar_thunder_max"),
        [10062] = new(10062, "雷中", "Tiangangstar_thunder_mid"),
        [10063] = new(10063, "雷弱", "Tiangangstar_thunder_min"),
        [10064] = new(10064, "瘴气强", "Tiangangstar_zhangqi_max"),
        [10065] = new(10065, "瘴气中", "Tiangangstar_zhangqi_mid"),
        [10066] = new(10066, "瘴气弱", "Tiangangstar_zhangqi_min"),
        [60001] = new(60001, "夜晚", "night", MovieParticleKind.Shader),
        [60002] = new(60002, "柔光", "softlight", MovieParticleKind.SoftLight),
        [60003] = new(60003, "失色", "desaturate", MovieParticleKind.Desaturate),
        [60004] = new(60004, "变暗", "darken", MovieParticleKind.Darken),
        [60005] = new(60005, "黄昏", "dusk", MovieParticleKind.Shader),
        [60006] = new(60006, "稍暗", "dim", MovieParticleKind.Shader),
        [70003] = new(70003, "细雨", "rain", MovieParticleKind.Summon),
        [70004] = new(70004, "薄雾", "haze", MovieParticleKind.Summon),
    };

    /// <summary>
    /// Every entry passes true as its fifth argument, and 50001 to 50004 pass default, which is the
    /// kind enum's zero value. These IDs do not overlap GlobalSpecs, so merging them in BuildAll
    /// replaces nothing.
    /// </summary>
    private static readonly IReadOnlyDictionary<int, MovieParticleSpec> FollowSpecs = new Dictionary<int, MovieParticleSpec>
    {
        [50000] = new(50000, "脚印", "follow", MovieParticleKind.Sound, true),
        [50001] = new(50001, "火焰焚身", "fire2", default, true),
        [50002] = new(50002, "黑烟", "blackfog", default, true),
        [50003] = new(50003, "红烟", "redfog", default, true),
        [50004] = new(50004, "白烟", "whitefog", default, true),
    };

    /// <summary>
    /// Samiller mapres.cfg:把派生 ID 映射到共享特效实体。
    /// </summary>
    public static readonly IReadOnlyDictionary<int, int> SamillerResMap =
        new Dictionary<int, int>
        {
            [10050] = 10046,
            [10051] = 10047,
            [10052] = 10048,
            [10053] = 10049,
        };

    /// <summary>
    /// parres60001~60006 共 6 条屏幕色调 shader(硬编码,非 TCP 表)。
    /// </summary>
    public static readonly IReadOnlyDictionary<int, MovieParticleSpec> ShaderParticles =
        BuildShaderParticles();

    /// <summary>
    /// 官方固定 TCP 目录。
    /// </summary>
    public static readonly IReadOnlyList<OfficialParticleTcpSpec> OfficialTcpParticleSets =
        BuildOfficialTcpParticleSets();

    /// <summary>
    /// 固定 TCP 预加载 key:随机象限全部 preload。
    /// </summary>
    public static readonly IReadOnlyList<string> OfficialTcpParticleKeys =
        BuildOfficialTcpParticleKeys(OfficialTcpParticleSets);

    /// <summary>
    /// Must stay declared after GlobalSpecs and FollowSpecs, because BuildAll reads both while the
    /// type initializes.
    /// </summary>
    private static readonly IReadOnlyDictionary<int, MovieParticleSpec> AllSpecs = BuildAll();

    /// <summary>
    /// Exposes the global table alone, without the follow entries.
    /// </summary>
    public static IReadOnlyDictionary<int, MovieParticleSpec> GlobalParticles => GlobalSpecs;

    public static IReadOnlyDictionary<int, MovieParticleSpec> FollowParticles => FollowSpecs;

    /// <summary>
    /// The merged table that TryGet and GetOrDefault search, so a follow ID such as 50002 is found
    /// here but not in GlobalParticles.
    /// </summary>
    public static IReadOnlyDictionary<int, MovieParticleSpec> All => AllSpecs;

    /// <summary>
    /// A pure range test on 60001 to 60006 inclusive that consults no table; 60000 and 60007 are
    /// false.
    /// </summary>
    public static bool IsShaderParticle(int parType) => parType is >= 60001 and <= 60006;

    /// <summary>
    /// A single step with no chaining: 10052 resolves to 10048, while 10046 and any unmapped ID
    /// come back unchanged.
    /// </summary>
    public static int ResolveSamillerBaseParType(int parType) =>
        SamillerResMap.TryGetValue(parType, out int baseId) ? baseId : parType;

    /// <summary>
    /// Searches both global and follow entries; on a miss it returns false and spec holds its
    /// default value.
    /// </summary>
    public static bool TryGet(int parType, out MovieParticleSpec spec) => AllSpecs.TryGetValue(parType, out spec!);

    /// <summary>
    /// Unknown IDs fall back to the 10007 entry, so that entry must stay in GlobalSpecs or the
    /// fallback would throw KeyNotFoundException.
    /// </summary>
    public static MovieParticleSpec GetOrDefault(int parType) =>
        AllSpecs.TryGetValue(parType, out var spec) ? spec : GlobalSpecs[10007];

    /// <summary>
    /// Walks the same 60001 to 60006 range as IsShaderParticle and copies only the IDs present in
    /// GlobalSpecs. Removing one of them leaves a gap rather than causing an error.
    /// </summary>
    private static IReadOnlyDictionary<int, MovieParticleSpec> BuildShaderParticles()
    {
        var list = new Dictionary<int, MovieParticleSpec>(6);
        for (int id = 60001; id <= 60006; id++)
        {
            if (GlobalSpecs.TryGetValue(id, out var spec))
                list[id] = spec;
        }

        return list;
    }

    /// <summary>
    /// Quadrant arrays are 1-based and choose which numbered files a set uses. The empty fixed0
    /// array is turned by BuildOfficialTcpParticleKeys into a single file with no suffix.
    /// </summary>
    private static IReadOnlyList<OfficialParticleTcpSpec> BuildOfficialTcpParticleSets()
    {
        var full = new[] { 1, 2, 3, 4 };
        // startUp covers quadrants 1 to 3, so carnival_leaves_2 gets three files where
        // carnival_leaves_1 gets four.
        var startUp = new[] { 1, 2, 3 };
        var left = new[] { 1, 2 };
        var right = new[] { 3, 4 };
        // sandLeft and sandRight split the quadrants by parity, 1 and 3 against 2 and 4, unlike
        // left and right, which take 1–2 and 3–4.
        var sandLeft = new[] { 1, 3 };
        var sandRight = new[] { 2, 4 };
        var fixed0 = Array.Empty<int>();

        // The stems here are separate strings rather than lookups into GlobalSpecs. The array
        // order becomes the order of OfficialTcpParticleKeys.
        return new[]
        {
            new OfficialParticleTcpSpec(10001, "rain", full, startDelay: 10, delay: 33),
            new OfficialParticleTcpSpec(10002, "storm", full, startDelay: 10, delay: 19),
            new OfficialParticleTcpSpec(10003, "snow", full, startDelay: 20, delay: 39),
            new OfficialParticleTcpSpec(10004, "blizzard", full, startDelay: 20, delay: 39),
            new OfficialParticleTcpSpec(10006, "cloud", left, startDelay: 20, delay: 39),
            new OfficialParticleTcpSpec(10007, "haze", full, startDelay: 20, delay: 39),
            new OfficialParticleTcpSpec(10008, "smokefog", full, startDelay: 20, delay: 39),
            new OfficialParticleTcpSpec(10010, "firefly", full, startDelay: 20, delay: 39),
            new OfficialParticleTcpSpec(10011, "sandstorm", full, startDelay: 20, delay: 39),
            new OfficialParticleTcpSpec(10012, "flower", full, startDelay: 0, delay: -1),
            new OfficialParticleTcpSpec(10013, "blacksmokefog", full, startDelay: 20, delay: 39),
            new OfficialParticleTcpSpec(10014, "peachblossom", full, startDelay: 29, delay: 48),
            new OfficialParticleTcpSpec(10030, "fly", full, startDelay: 20, delay: 39),

            new OfficialParticleTcpSpec(50001, "fire2", fixed0, startDelay: 0, delay: -1, isFollow: true),
            new OfficialParticleTcpSpec(50002, "blackfog", fixed0, startDelay: 0, delay: -1, isFollow: true),
            new OfficialParticleTcpSpec(50003, "redfog", fixed0, startDelay: 0, delay: -1, isFollow: true),
            new OfficialParticleTcpSpec(50004, "whitefog", fixed0, startDelay: 0, delay: -1, isFollow: true),

            new OfficialParticleTcpSpec(10005, "thunder", full, startDelay: 0, delay: 31, isSound: true),
            new OfficialParticleTcpSpec(10009, "rainbow", left, startDelay: 9, delay: 9),

            new OfficialParticleTcpSpec(10022, "carnival_leaves_1", full, startDelay: 20, delay: 39),
            new OfficialParticleTcpSpec(10023, "carnival_leaves_2", startUp, startDelay: 20, delay: 39),
            new OfficialParticleTcpSpec(10025, "carnival_sand_2", left, startDelay: 20, delay: 39),
            new OfficialParticleTcpSpec(10027, "carnival_snow_2", full, startDelay: 20, delay: 39),
            new OfficialParticleTcpSpec(10033, "fly_cloud1", full, startDelay: 20, delay: 39),

            new OfficialParticleTcpSpec(10042, "tiangangstar_changsheng_max", full, startDelay: 20, delay: 39),
            new OfficialParticleTcpSpec(10044, "tiangangstar_cloud_max", full, startDelay: 20, delay: 39),
            new OfficialParticleTcpSpec(10045, "tiangangstar_cloud_min", full, startDelay: 20, delay: 39),
            new OfficialParticleTcpSpec(10046, "tiangangstar_fire_bottom", right, startDelay: 20, delay: 39),
            new OfficialParticleTcpSpec(10047, "tiangangstar_fire_left", sandLeft, startDelay: 20, delay: 39),
            new OfficialParticleTcpSpec(10048, "tiangangstar_fire_right", sandRight, startDelay: 20, delay: 39),
            new OfficialParticleTcpSpec(10049, "tiangangstar_fire_top", left, startDelay: 20, delay: 39),
            new OfficialParticleTcpSpec(10057, "tiangangstar_sand_max", full, startDelay: 20, delay: 39),
            new OfficialParticleTcpSpec(10059, "tiangangstar_snow_max", full, startDelay: 20, delay: 39),
            new OfficialParticleTcpSpec(10060, "tiangangstar_snow_min", full, startDelay: 20, delay: 59),
            new OfficialParticleTcpSpec(10061, "tiangangstar_thunder_max", left, startDelay: 0, delay: 36, isSound: true),
        };
    }

    /// <summary>
    /// Expands each set into relative paths under particles\tcp. Rain with quadrants 1–4 yields
    /// rain_1.tcp through rain_4.tcp, while fire2 yields only fire2.tcp. The current sets total
    /// exactly 111 keys, which is why the list starts at that capacity; adding sets only makes it
    /// grow.
    /// </summary>
    private static IReadOnlyList<string> BuildOfficialTcpParticleKeys(
        IReadOnlyList<OfficialParticleTcpSpec> sets)
    {
        var keys = new List<string>(111);
        for (int i = 0; i < sets.Count; i++)
        {
            var set = sets[i];
            // Follow sets, and any set without quadrants, get one key with no quadrant suffix.
            if (set.IsFollow || set.Quadrants1Based.Length == 0)
            {
                keys.Add(@"particles\tcp\" + set.Stem + ".tcp");
                continue;
            }

            // Quadrant numbers are used in their stored order, so the left array gives _1 and then
            // _2.
            for (int j = 0; j < set.Quadrants1Based.Length; j++)
                keys.Add(@"particles\tcp\" + $"{set.Stem}_{set.Quadrants1Based[j]}" + ".tcp");
        }

        return keys;
    }

    /// <summary>
    /// Global entries are copied first and follow entries second, so on a shared key the follow
    /// spec would win.
    /// </summary>
    private static IReadOnlyDictionary<int, MovieParticleSpec> BuildAll()
    {
        var dict = new Dictionary<int, MovieParticleSpec>(GlobalSpecs.Count + FollowSpecs.Count);
        foreach (var kv in GlobalSpecs)
            dict[kv.Key] = kv.Value;
        foreach (var kv in FollowSpecs)
            dict[kv.Key] = kv.Value;
        return dict;
    }
}
