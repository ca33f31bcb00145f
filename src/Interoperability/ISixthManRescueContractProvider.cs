using System.Collections.Concurrent;

namespace Lordemex.SharedLogic.Interoperability
{
    /// <summary>
    /// <para><b>[第六人救场契约提供者 / Sixth-Man Rescue Contract Provider]</b></para>
    /// 将数据契约与逻辑实现解耦，使推图副本体系可以安全调用神魔、相位、符宝或联机分身的逻辑。
    /// 当副本出现灭团或放弃通关时，系统会优先询问此契约提供者尝试挂载第六人代打。
    /// </summary>
    public interface ISixthManRescueContractProvider
    {
        /// <summary>
        /// 按玩家账户判定当前是否有可用的血契/分身设施参战位
        /// </summary>
        SixthManRescueContractSnapshot TryGetActiveContract(long accountId);

        /// <summary>
        /// [GM/Store Only] 装备测试设施契约或初始化符宝分身
        /// </summary>
        SixthManRescueContractSnapshot EquipTestContract(long accountId, string heroTemplateId = "hero_sixth_man_swordsman", double statScalingRatio = 0.92, bool isPermanentCollection = false);

        /// <summary>
        /// 当小队全灭导致挑战失败时，尝试消耗并保存当前的血契设施，实现相位重试免死。
        /// </summary>
        bool TryConsumeRescueContractOnWipe(long accountId, string contractInstanceId, string gameplayId, ulong runId, out SixthManRescueContractSnapshot consumedContract);

        /// <summary>
        /// 当玩家灭团受挫时，使用本区块设施契约结算可能的银两、经验与装备扣罚。
        /// Lv.<paramref name="enableWipePenaltyAboveLv"/> 之前保护玩家投入；达到门槛后按相位预设比率扣除。
        /// </summary>
        WipePenaltyCalculationResult CalculateWipePenalty(long accountId, int playerLevel, long currentSilver, long currentExp, int enableWipePenaltyAboveLv = 30, double silverPenaltyRatio = 0.1, double expPenaltyRatio = 0.05, double durabilityLossRatio = 0.03);
    }
}
