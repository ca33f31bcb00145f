/*
 * Damage kind strings in lower case. Matching is by exact text, so "physical" and "magic" equal
 * any other key spelled the same way.
 */
namespace Lordemex.SharedLogic.BattleProcess.Stream;

public static class DamageKinds
{
    public const string Physical = "physical";
    public const string Magic = "magic";
    public const string Dot = "dot";
    public const string Reflect = "reflect";
    public const string Counter = "counter";
    public const string HealNeg = "heal_neg";
}
