/*
 * Converts integer attribute levels to percentages. Seal values also shrink as the character level
 * rises.
 */
namespace Lordemex.SharedLogic.BattleProcess
{
    public static class AttributeRateConverter
    {
        public static double CritPercent(int critLevel) => critLevel / 30.0;
        public static double PiercePercent(int pierceLevel) => pierceLevel * 0.002 * 100.0;
        public static double FrenzyPercent(int frenzyLevel) => frenzyLevel * 100.0 / 1000.0;
        /// <summary>
        /// Example: seal level 50 at character level 25 gives 50 / 50 × 10 = 10 percent.
        /// </summary>
        public static double SealHitPercent(int sealHitLevel, int charLevel) => (double)sealHitLevel / (double)(charLevel + 25) * 10.0;
        public static double SealResistPercent(int sealResistLevel, int charLevel) => (double)sealResistLevel / (double)(charLevel + 25) * 10.0;
    }
}
