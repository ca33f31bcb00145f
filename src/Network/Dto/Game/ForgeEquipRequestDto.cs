/*
 * Forge request: the bag page and slot of the book and of the iron, an enhance flag, a template id
 * and a sub class. Each field has a snake_case JSON name, and ints left unset serialize as zero.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>铸造装备</summary>
public sealed class ForgeEquipRequestDto
{
    [JsonPropertyName("book_page")]
    public int BookPage { get; set; }

    [JsonPropertyName("book_slot")]
    public int BookSlot { get; set; }

    [JsonPropertyName("iron_page")]
    public int IronPage { get; set; }

    [JsonPropertyName("iron_slot")]
    public int IronSlot { get; set; }

    [JsonPropertyName("enhance")]
    public bool Enhance { get; set; }

    [JsonPropertyName("template_id")]
    public int TemplateId { get; set; }

    [JsonPropertyName("sub_class")]
    public int SubClass { get; set; }
}
