/*
 * Describes an add-status skill effect as a record of optional settings and turns it into an
 * "AddStatus" effect step. The step's parameter map holds only the values that were actually set.
 * ToStep always writes status_name and copies each non-empty string option. It writes the seal
 * parameters only when SealGated is true and omits boolean flags that are false.
 */
namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Skill;

/// <summary>
/// Skill 効果: 状態付与 / add_status。<c>seal_gated</c> は
/// DetermineStatus と等価な魂汚染封印種 (6) の免疫判定（seal=8）で、非魔王専用 SEAL ガード。
/// </summary>
public sealed record AddStatusStep(
    string StatusName,
    string? Duration = null,
    string? Value = null,
    string? ValueKey = null,
    string? Chance = null,
    bool SealGated = false,
    bool StackValue = false,
    bool RefreshIfPresent = false,
    string? Value2 = null,
    string? ValueKey2 = null,
    string? Value3 = null,
    string? ValueKey3 = null,
    // ---- DetermineStatus の seal 判定パラメータ（opponent_mode 専用）----
    int SealBase = 50,
    int SealCapMin = 20,
    int SealCapMax = 90,
    // true なら防側レベル (high_level_data.character_data.level) を使う
    // （誓約デバフの TargetChar 抵抗レベル判定）
    bool SealUseCharLevel = false,
    // true なら加害側 100% をクランプ前に最終命中率へ加算する（被虐誓約デバフ
    // /リベンジャー誓約デバフ =「強制付与」）。
    bool SealForceHit = false,
    // クランプ後の命中率へ加算するパッシブ等のボーナス。
    int SealPostClampAdd = 0,
    // クランプ前の命中率へ乗じる倍率（被虐誓約デバフ×0.7 等）。1 で無効。
    double SealRateMult = 1.0,
    bool SealOnlyVsMonster = false)
    : EffectAuthor
{
    public override EffectStep ToStep()
    {
        var p = new Dictionary<string, System.Text.Json.JsonElement>
        {
            ["status_name"] = J(StatusName),
        };
        // A null string and an empty string are both treated as absent, so the key is left out
        // rather than written with an empty value.
        if (!string.IsNullOrEmpty(Duration)) p["duration"] = J(Duration);
        if (!string.IsNullOrEmpty(Value)) p["value"] = J(Value);
        if (!string.IsNullOrEmpty(ValueKey)) p["value_key"] = J(ValueKey);
        if (!string.IsNullOrEmpty(Value2)) p["value2"] = J(Value2);
        if (!string.IsNullOrEmpty(ValueKey2)) p["value_key2"] = J(ValueKey2);
        if (!string.IsNullOrEmpty(Value3)) p["value3"] = J(Value3);
        if (!string.IsNullOrEmpty(ValueKey3)) p["value_key3"] = J(ValueKey3);
        if (!string.IsNullOrEmpty(Chance)) p["chance"] = J(Chance);
        // Seal settings have no effect on the output unless SealGated is true, even if they were
        // changed from their defaults.
        if (SealGated)
        {
            p["seal_gated"] = J(true);
            // Once the step is gated, the base, both caps and the character-level flag are always
            // written, even at their defaults of 50, 20, 90 and false.
            p["seal_base"] = J(SealBase);
            p["seal_cap_min"] = J(SealCapMin);
            p["seal_cap_max"] = J(SealCapMax);
            p["seal_use_char_level"] = J(SealUseCharLevel);
            // These seal options are written only when they differ from their neutral values:
            // false, 0 or 1.0. For example, SealRateMult 0.7 adds seal_rate_mult, while 1.0 leaves
            // it out.
            if (SealForceHit) p["seal_force_hit"] = J(true);
            if (SealPostClampAdd != 0) p["seal_post_clamp_add"] = J(SealPostClampAdd);
            if (SealRateMult != 1.0) p["seal_rate_mult"] = J(SealRateMult);
            if (SealOnlyVsMonster) p["seal_only_vs_monster"] = J(true);
        }
        if (StackValue) p["stack_value"] = J(true);
        if (RefreshIfPresent) p["refresh_if_present"] = J(true);
        return Step("AddStatus", p);
    }
}
