/*
 * One substitute partner choice for dispatch: role id, display names, effective skill level, notes
 * count, and whether the partner is already in the active party.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game
{
    public sealed class SubstitutePartnerOptionDto
    {
        public string RoleId { get; set; } = string.Empty;

        public string NameZh { get; set; } = string.Empty;

        public string SectNameZh { get; set; } = string.Empty;

        public int EffectiveSkillLevel { get; set; }

        public int ComprehensionNotesCount { get; set; }

        public bool IsActiveInParty { get; set; }
    }
}
