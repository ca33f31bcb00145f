/*
 * Floor affix preview: a title, an effect text and an elite-only flag.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game
{
    public sealed class TowerAffixPreviewDto
    {
        public string TitleZh { get; set; } = string.Empty;

        public string EffectDescZh { get; set; } = string.Empty;

        public bool IsEliteOnly { get; set; }
    }
}
