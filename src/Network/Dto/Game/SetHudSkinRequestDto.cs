/*
 * Request with one HUD skin name under hud_skin, defaulting to "现有" when omitted.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public class SetHudSkinRequestDto
{
    /// <summary>
    /// HUD 皮肤名
    /// </summary>
    [JsonPropertyName("hud_skin")]
    public string HudSkin { get; set; } = "现有";
}
