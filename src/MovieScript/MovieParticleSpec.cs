namespace Lordemex.SharedLogic.MovieScript;

/// <summary>
/// 粒子的呈现方式。Particle(默认)是普通 TCP 粒子;其余为屏幕 shader、召唤、音效、彩虹等特殊处理。
/// </summary>
public enum MovieParticleKind
{
    /// <summary>
    /// Only Particle has an explicit value. The others count up in declared order, so inserting a
    /// member renumbers every kind after it.
    /// </summary>
    Particle = 0,
    Shader,
    SoftLight,
    Desaturate,
    Darken,
    Summon,
    Sound,
    Rainbow,
}

/// <summary>
/// 官方粒子表的一条:粒子 ID、中文名、资源名(stem)、呈现方式,以及是否跟随角色。
/// </summary>
public sealed record MovieParticleSpec(
    int Id,
    string NameCn,
    string Stem,
    MovieParticleKind Kind = default,
    bool IsFollow = false);

/// <summary>
/// 官方固定 TCP 粒子组:stem、随机象限(1 基)、起始延迟与循环延迟(帧),以及是否跟随/是否带音效。
/// </summary>
public sealed class OfficialParticleTcpSpec
{
    public OfficialParticleTcpSpec(
        int parType,
        string stem,
        int[] quadrants,
        int startDelay,
        int delay,
        bool isFollow = false,
        bool isSound = false)
    {
        ParType = parType;
        Stem = stem;
        Quadrants1Based = quadrants;
        StartDelay = startDelay;
        Delay = delay;
        IsFollow = isFollow;
        IsSound = isSound;
    }

    public int ParType { get; }

    public string Stem { get; }

    /// <summary>
    /// The constructor stores the caller's array itself, not a copy, so later changes to that array
    /// show through here.
    /// </summary>
    public int[] Quadrants1Based { get; }

    public int StartDelay { get; }

    public int Delay { get; }

    public bool IsFollow { get; }

    public bool IsSound { get; }
}
