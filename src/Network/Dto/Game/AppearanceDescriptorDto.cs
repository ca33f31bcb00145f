/*
 * Data shapes for requesting an appearance descriptor and receiving it, serialized with
 * System.Text.Json under snake_case wire names set on each property. The request names a unit,
 * model, direction, action and selection, plus flags that ask for action or icon lists.
 * BundleItems can list extra action and direction slices. The response's BundleDescriptors entries
 * carry the same action, direction and loop keys beside a descriptor. The response also holds dye
 * and style options, a retry delay and optional raw source bytes as Base64.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class AppearanceDescriptorRequestDto
{
	[JsonPropertyName("uid")]
	public long Uid { get; set; }

	[JsonPropertyName("direction")]
	public int Direction { get; set; }

	[JsonPropertyName("model")]
	public string Model { get; set; } = "";

	/// <summary>
	/// Selection travels as a JSON string rather than a nested object, and its default is the text
	/// of an empty JSON object.
	/// </summary>
	[JsonPropertyName("selection_json")]
	public string SelectionJson { get; set; } = "{}";

	[JsonPropertyName("context")]
	public string Context { get; set; } = "map";

	[JsonPropertyName("action")]
	public string Action { get; set; } = "stand";

	[JsonPropertyName("loop")]
	public bool Loop { get; set; } = true;

	[JsonPropertyName("list_actions")]
	public bool ListActions { get; set; }

	[JsonPropertyName("list_icons")]
	public bool ListIcons { get; set; }

	[JsonPropertyName("try_on_preview")]
	public bool TryOnPreview { get; set; }

	[JsonPropertyName("changed_item")]
	public string ChangedItem { get; set; } = "";

	[JsonPropertyName("garment_scope")]
	public int GarmentScope { get; set; } = 2;

	[JsonPropertyName("mount_scope")]
	public int MountScope { get; set; } = 2;

	[JsonPropertyName("is_owner")]
	public bool IsOwner { get; set; } = true;

	[JsonPropertyName("bundle_items")]
	public AppearanceBundleSliceDto[]? BundleItems { get; set; }

	[JsonPropertyName("fetch_source_sha")]
	public string FetchSourceSha { get; set; } = "";
}

/// <summary>
/// Loop is an optional constructor parameter, so a slice built or deserialized without loop is
/// looped.
/// </summary>
public sealed record AppearanceBundleSliceDto(
	[property: JsonPropertyName("action")] string Action,
	[property: JsonPropertyName("direction")] int Direction,
	[property: JsonPropertyName("loop")] bool Loop = true);

/// <summary>
/// Unlike the slice, Loop has no default here, and Descriptor keeps the raw JSON untyped.
/// </summary>
public sealed record AppearanceBundleEntryDto(
	[property: JsonPropertyName("action")] string Action,
	[property: JsonPropertyName("direction")] int Direction,
	[property: JsonPropertyName("loop")] bool Loop,
	[property: JsonPropertyName("descriptor")] JsonElement Descriptor);

/// <summary>
/// These three records have no JsonPropertyName attributes, so their wire names follow the naming
/// policy of the serializer options in use, PascalCase by default.
/// </summary>
public sealed record OfficialDunhuangPresetDto(
	string Item,
	int Part,
	string[] Names);

public sealed record OfficialMountAccessoryStyleDto(
	int DefaultIndex,
	int[] Hues);

public sealed record OfficialWeaponStyleDto(
	string Id,
	string Name);

public sealed class AppearanceDescriptorResponseDto
{
	[JsonPropertyName("success")]
	public bool Success { get; set; }

	[JsonPropertyName("retry_after_ms")]
	public int RetryAfterMs { get; set; }

	[JsonPropertyName("reason")]
	public string? Reason { get; set; }

	/// <summary>
	/// SerializeToElement of null yields an element of kind Null rather than the default
	/// JsonElement, whose kind is Undefined and which cannot be written. Actions and Icons use the
	/// same default, so an unset value serializes as JSON null.
	/// </summary>
	[JsonPropertyName("descriptor")]
	public JsonElement Descriptor { get; set; } = JsonSerializer.SerializeToElement<object?>(null);

	[JsonPropertyName("actions")]
	public JsonElement Actions { get; set; } = JsonSerializer.SerializeToElement<object?>(null);

	[JsonPropertyName("bundle_descriptors")]
	public AppearanceBundleEntryDto[]? BundleDescriptors { get; set; }

	[JsonPropertyName("dunhuang_presets")]
	public Dictionary<string, OfficialDunhuangPresetDto> DunhuangPresets { get; set; } = [];

	/// <summary>
	/// Defaults to three false entries; a payload that supplies this array replaces it with
	/// whatever length it holds.
	/// </summary>
	[JsonPropertyName("weapon_dye_parts")]
	public bool[] WeaponDyeParts { get; set; } = new bool[3];

	[JsonPropertyName("weapon_dye_saturation_max")]
	public int WeaponDyeSaturationMax { get; set; } = 0;

	[JsonPropertyName("weapon_styles")]
	public OfficialWeaponStyleDto[] WeaponStyles { get; set; } = [];

	[JsonPropertyName("weapon_style_items")]
	public string[] WeaponStyleItems { get; set; } = [];

	/// <summary>
	/// Defaults to four zero counts.
	/// </summary>
	[JsonPropertyName("garment_dye_segments")]
	public int[] GarmentDyeSegments { get; set; } = new int[4];

	[JsonPropertyName("mount_accessory_styles")]
	public OfficialMountAccessoryStyleDto[] MountAccessoryStyles { get; set; } = [];

	[JsonPropertyName("mount_body_dye_segments")]
	public int MountBodyDyeSegments { get; set; }

	[JsonPropertyName("mount_body_dye_saturation_max")]
	public int MountBodyDyeSaturationMax { get; set; }

	[JsonPropertyName("is_war_ride")]
	public bool IsWarRide { get; set; }

	/// <summary>
	/// Nullable here, unlike the request's SelectionJson, so a response may leave it out.
	/// </summary>
	[JsonPropertyName("selection_json")]
	public string? SelectionJson { get; set; }

	[JsonPropertyName("icons")]
	public JsonElement Icons { get; set; } = JsonSerializer.SerializeToElement<object?>(null);

	[JsonPropertyName("source_bytes_base64")]
	public string? SourceBytesBase64 { get; set; }
}
