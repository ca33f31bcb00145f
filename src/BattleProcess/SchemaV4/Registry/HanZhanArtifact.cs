/*
 * Constants shared with the 战意 consume effect, plus a helper that turns a unit's stored stack
 * count and per-level amount into a crit-level bonus.
 */
using Lordemex.SharedLogic.BattleProcess.Entities;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Registry
{
    public static class HanZhanArtifact
    {
        public const string Name = "酣战";
        public const int DamagePerLevel = 30;
        public const int MaxStacks = 6;
        public const string AmountKey = "_酣战数额";
        public const string StackKey = "_酣战层数";

        /// <summary>
        /// Multiplies the amount by the stacks, so 3 stacks with amount 30 give 90; missing or
        /// non-positive stacks return 0 before the amount is read.
        /// </summary>
        public static int CritLevelBonus(BattleUnit u)
        {
            int stacks = u.ExtraData.TryGetValue(StackKey, out var s) ? s : 0;
            if (stacks <= 0) return 0;
            int amount = u.ExtraData.TryGetValue(AmountKey, out var a) ? a : 0;
            return amount * stacks;
        }
    }
}
