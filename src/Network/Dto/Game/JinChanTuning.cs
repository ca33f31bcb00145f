/*
 * Maps a tier to a damage fraction: tier 1 gives 0.3, tier 2 gives 0.45, any other tier gives 0.0.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game;

public static class JinChanTuning
{
    public const double LowDamagePct = 0.3;

    public const double HighDamagePct = 0.45;

    public static double DamagePctForTier(int tier) => tier switch
    {
        1 => LowDamagePct,
        2 => HighDamagePct,
        _ => 0.0
    };
}
