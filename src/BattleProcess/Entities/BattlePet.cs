/*
 * Defines the battle-side pet and builds one from any object by reading that object's properties
 * by name through reflection. The mapper turns each value into text and then parses it to the
 * target type, so missing, null or unparseable values fall back to empty text, zero or false
 * instead of throwing. Properties that hold JSON text are decoded into dictionaries, string lists
 * and the PetAutoCommand, and malformed text gives empty results. The class defaults apply only to
 * pets built directly, because the mapper overwrites them.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.BattleProcess.Entities;

/// <summary>
/// 战斗宠物 · 对应 PetEntity 字段映射
/// </summary>
public class BattlePet : BattleUnit
{
    [JsonPropertyName("auth_code")]
    public string AuthCode { get; set; } = string.Empty;

    [JsonPropertyName("account_id")]
    public long AccountId { get; set; }

    [JsonPropertyName("pet_id")]
    public long PetId { get; set; }

    /// <summary>宠物种类 · 如 "宝宝"|"孩子"</summary>
    [JsonPropertyName("kind")]
    public string Kind { get; set; } = "宝宝";

    [JsonPropertyName("pet_type_id")]
    public int PetTypeId { get; set; }

    [JsonPropertyName("lifespan")]
    public int Lifespan { get; set; } = 5000;

    /// <summary>经验值</summary>
    [JsonPropertyName("exp")]
    public long Exp { get; set; }

    [JsonPropertyName("loyalty")]
    public int Loyalty { get; set; } = 100;

    [JsonPropertyName("allocated_points")]
    public Dictionary<string, int> AllocatedPoints { get; set; } = new();

    [JsonPropertyName("initial_attrs")]
    public Dictionary<string, int> InitialAttrs { get; set; } = new();

    [JsonPropertyName("grade_required")]
    public int GradeRequired { get; set; }

    [JsonPropertyName("owner_character_instance_id")]
    public string OwnerCharacterInstanceId { get; set; } = string.Empty;

    [JsonPropertyName("is_child")]
    public bool IsChild { get; set; }

    [JsonPropertyName("attack_potential")]
    public int AttackPotential { get; set; }

    [JsonPropertyName("defense_potential")]
    public int DefensePotential { get; set; }

    [JsonPropertyName("hp_potential")]
    public int HpPotential { get; set; }

    [JsonPropertyName("mp_potential")]
    public int MpPotential { get; set; }

    [JsonPropertyName("speed_potential")]
    public int SpeedPotential { get; set; }

    [JsonPropertyName("dodge_potential")]
    public int DodgePotential { get; set; }

    /// <summary>展示成长</summary>
    [JsonPropertyName("growth")]
    public double Growth { get; set; }

    /// <summary>高级宝宝</summary>
    [JsonPropertyName("is_advanced")]
    public bool IsAdvanced { get; set; }

    /// <summary>变异宝宝</summary>
    [JsonPropertyName("is_mutated")]
    public bool IsMutated { get; set; }

    [JsonPropertyName("advance_attrs")]
    public Dictionary<string, int> AdvanceAttrs { get; set; } = new();

    [JsonPropertyName("mount_control_attrs")]
    public Dictionary<string, int> MountControlAttrs { get; set; } = new();

    [JsonPropertyName("equipment_attrs")]
    public Dictionary<string, int> EquipmentAttrs { get; set; } = new();

    [JsonPropertyName("magic_certs")]
    public List<string> MagicCerts { get; set; } = new();

    [JsonPropertyName("trait")]
    public string Trait { get; set; } = "无";

    [JsonPropertyName("trait_chance")]
    public int TraitChance { get; set; }

    [JsonPropertyName("super_evolve")]
    public string? SuperEvolve { get; set; }

    [JsonPropertyName("super_bless")]
    public List<string> SuperBless { get; set; } = new();

    [JsonPropertyName("mount_control_id")]
    public long? MountControlId { get; set; }

    [JsonPropertyName("active_status")]
    public int? ActiveStatus { get; set; }

    /// <summary>宠物自动指令</summary>
    [JsonPropertyName("auto_command")]
    public PetAutoCommand AutoCommand { get; set; } = new();

    // PetEntity → BattlePet 映射（按属性名反射读取）
    public static BattlePet MapPetEntityToBattlePet(object petEntity)
    {
        // Only a null argument throws; every later read tolerates absent properties.
        System.ArgumentNullException.ThrowIfNull(petEntity);
        var t = petEntity.GetType();
        // Reads a named property by reflection; a property that does not exist or holds null
        // yields empty text, which the other helpers then parse.
        string EmptyStrIfNull(string prop) => t.GetProperty(prop)?.GetValue(petEntity)?.ToString() ?? "";
        // Parses the text form, so a long value beyond int range, say 3000000000, fails the parse
        // and becomes 0.
        int EmptyIntIfNull(string prop) => int.TryParse(EmptyStrIfNull(prop), out int v) ? v : 0;
        long EmptyLongIfNull(string prop) => long.TryParse(EmptyStrIfNull(prop), out long v) ? v : 0L;
        double EmptyDoubleIfNull(string prop) => double.TryParse(EmptyStrIfNull(prop), out double v) ? v : 0;
        // Relies on bool.ToString giving "True" or "False"; any other text yields false.
        bool EmptyBoolIfNull(string prop) => bool.TryParse(EmptyStrIfNull(prop), out bool v) && v;

        // Missing properties override the class defaults here: Lifespan and Loyalty become 0
        // instead of 5000 and 100, and Kind and Trait become empty text. IsChild is true only when
        // Kind is exactly 孩子, and SuperEvolve turns empty text into null. MountControlId and
        // ActiveStatus are read with as, so only a boxed long or a boxed int, respectively, comes
        // through; any other type gives null.
        var pet = new BattlePet
        {
            Level = EmptyIntIfNull("Level"),
            Name = EmptyStrIfNull("Name"),
            Element = EmptyStrIfNull("Element"),
            Hp = EmptyIntIfNull("Hp"),
            Mp = EmptyIntIfNull("Mp"),
            MaxHp = EmptyIntIfNull("MaxHp"),
            MaxMp = EmptyIntIfNull("MaxMp"),
            AccountId = EmptyLongIfNull("AccountId"),
            PetId = EmptyLongIfNull("Id"),
            IsChild = EmptyStrIfNull("Kind") == "孩子",
            AuthCode = EmptyStrIfNull("AuthCode"),
            Kind = EmptyStrIfNull("Kind"),
            Lifespan = EmptyIntIfNull("Lifespan"),
            Loyalty = EmptyIntIfNull("Loyalty"),
            AttackPotential = EmptyIntIfNull("AttackPotential"),
            DefensePotential = EmptyIntIfNull("DefensePotential"),
            HpPotential = EmptyIntIfNull("HpPotential"),
            MpPotential = EmptyIntIfNull("MpPotential"),
            SpeedPotential = EmptyIntIfNull("SpeedPotential"),
            DodgePotential = EmptyIntIfNull("DodgePotential"),
            Growth = EmptyDoubleIfNull("Growth"),
            IsAdvanced = EmptyBoolIfNull("IsAdvanced"),
            IsMutated = EmptyBoolIfNull("IsMutated"),
            Trait = EmptyStrIfNull("Trait"),
            TraitChance = EmptyIntIfNull("TraitChance"),
            SuperEvolve = EmptyStrIfNull("SuperEvolve") is { Length: >0 } s ? s : null,
            MountControlId = t.GetProperty("MountControlId")?.GetValue(petEntity) as long?,
            ActiveStatus = t.GetProperty("ActiveStatus")?.GetValue(petEntity) as int?,
            AllocatedPoints = DeserializeDict(EmptyStrIfNull("AllocatedPointsJson")),
            InitialAttrs = DeserializeDict(EmptyStrIfNull("InitialAttrsJson")),
            AdvanceAttrs = DeserializeDict(EmptyStrIfNull("AdvanceAttrsJson")),
            MountControlAttrs = DeserializeDict(EmptyStrIfNull("MountControlAttrsJson")),
            EquipmentAttrs = DeserializeDict(EmptyStrIfNull("EquipmentAttrsJson")),
            SuperBless = DeserializeList(EmptyStrIfNull("SuperBlessJson")),
            MagicCerts = DeserializeList(EmptyStrIfNull("MagicCertsJson")),
        };

        // When the text is empty, the pet keeps the default command from the property initializer.
        var autoCmdJson = EmptyStrIfNull("AutoCommandJson");
        if (!string.IsNullOrEmpty(autoCmdJson))
        {
            // A JSON null and malformed text both leave a fresh default command, and the failure
            // is swallowed without the warning that the dictionary and list helpers write.
            try { pet.AutoCommand = JsonSerializer.Deserialize<PetAutoCommand>(autoCmdJson) ?? new PetAutoCommand(); }
            catch { pet.AutoCommand = new PetAutoCommand(); }
        }

        // Logs the source object's Model property, which is read only for this message and is not
        // stored on the pet.
        Lordemex.SharedLogic.BattleProcess.Diagnostics.BattleDiag.V(
            $"[BattlePet] MapPetEntityToBattlePet · pet_id={pet.PetId} auth_code={pet.AuthCode} " +
            $"model={EmptyStrIfNull("Model")}");

        return pet;
    }

    /// <summary>
    /// Decodes a JSON object whose values must all be whole numbers; one non-integer value, for
    /// example {"hp":1.5}, fails the whole parse and yields an empty dictionary, logged as a
    /// warning.
    /// </summary>
    private static Dictionary<string, int> DeserializeDict(string json)
    {
        // Short-circuits empty text and the literal {} so the serializer is skipped; "null" still
        // reaches the serializer and maps to an empty dictionary through ??.
        if (string.IsNullOrEmpty(json) || json == "{}") return new();
        try { return JsonSerializer.Deserialize<Dictionary<string, int>>(json) ?? new(); }
        catch (Exception ex)
        {
            Lordemex.SharedLogic.BattleProcess.Diagnostics.BattleLog.Warn(
                $"[BattlePet] DeserializeDict fail · 返空 Dict", ex);
            return new();
        }
    }

    /// <summary>
    /// Same contract as DeserializeDict, for a JSON array of strings: empty text, [] or JSON null
    /// give an empty list, and a parse failure is logged and gives an empty list.
    /// </summary>
    private static List<string> DeserializeList(string json)
    {
        if (string.IsNullOrEmpty(json) || json == "[]") return new();
        try { return JsonSerializer.Deserialize<List<string>>(json) ?? new(); }
        catch (Exception ex)
        {
            Lordemex.SharedLogic.BattleProcess.Diagnostics.BattleLog.Warn(
                $"[BattlePet] DeserializeList fail · 返空 List", ex);
            return new();
        }
    }
}

/// <summary>
/// 宠物自动指令。
/// </summary>
public sealed class PetAutoCommand
{
    /// <summary>
    /// The JSON keys are the Chinese names given here, so AutoCommandJson must use them; keys that
    /// do not match are ignored and leave the defaults, such as Type 攻击.
    /// </summary>
    [JsonPropertyName("下达")] public bool Issued { get; set; }
    [JsonPropertyName("类型")] public string Type { get; set; } = "攻击";
    [JsonPropertyName("目标")] public int Target { get; set; }
    [JsonPropertyName("敌我")] public int Side { get; set; }
    [JsonPropertyName("参数")] public string Param { get; set; } = string.Empty;
    [JsonPropertyName("附加")] public string Extra { get; set; } = string.Empty;
}
