/*
 * Request for an escort action; unless set, it uses the precious silver grade and a step delta of
 * 50.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game
{
    /// <summary>护送事件：补给 / 推镖前进。</summary>
    public sealed class EscortActionRequestDto
    {
        /// <summary>refresh | advance</summary>
        public string Action { get; set; } = string.Empty;

        /// <summary>jingtiao（精挑）| precious（珍品）。</summary>
        public string SilverGradeKey { get; set; } = "precious";

        public int StepDelta { get; set; } = 50;
    }
}
