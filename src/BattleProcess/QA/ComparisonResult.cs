namespace Lordemex.SharedLogic.BattleProcess.QA
{
    /// <summary>
    /// 测试用：snapshot 等值比对结果（Shell 收集 + 等待，本类只做数据搬运）
    /// </summary>
    public record ComparisonResult(bool Equal, string Mismatch);
}
