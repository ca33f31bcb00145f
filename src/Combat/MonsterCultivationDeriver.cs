using System;

namespace Lordemex.SharedLogic.Combat;

/// <summary>
/// 怪物修炼值派生器。纯静态数学：由等级、难度与负载类型派生怪物的四维修炼值。
/// CultivationCap 是 20 级起按等级成长、钳到 [0, 30] 的封顶曲线。
/// </summary>
public static class MonsterCultivationDeriver
{
    /// <summary>修炼等级上限曲线：level 20 起按 (level-20)/5 成长，
    /// 间距 5 级一档，档位钳到 [0, 30]。</summary>
    public static int CultivationCap(int level)
    {
        // Example: level 57 gives floor(37/5) = 7. Below level 25 the result is 0; from level 175
        // it is capped at 30.
        var cap = (int)Math.Floor((level - 20) / 5.0);
        if (cap < 0) return 0;
        if (cap > 30) return 30;
        return cap;
    }

    /// <summary>怪物难度系数表。
    /// 未提供或非常规难度按普通(0.5)。</summary>
    public static double DifficultyCoef(string? difficulty)
        => difficulty switch
        {
            "中级" => 1.0,
            "高级" => 1.2,
            "困难" => 1.4,
            "顶级" => 1.8,
            _ => 0.5,
        };

    /// <summary>统一计算怪物修炼等级。
    /// 基础 = floor(等级/10)；
    /// 若 难度系数 × 10 > 12 且 基础 > 10，难度系数再扣 0.05 × (基础 - 10)；
    /// 结果 = floor(CultivationCap(level) × 难度系数)，最低为 2。</summary>
    public static int CultivationLevel(int level, string? difficulty = null)
    {
        var coef = DifficultyCoef(difficulty);
        // 等级的十位（等级/10 向下取整）
        var baseW = (int)Math.Floor(level / 10.0);
        // 高难度且等级十位超过 10 时的系数折扣
        if (coef * 10 > 12 && baseW > 10)
            coef -= 0.05 * (baseW - 10);
        // 统一封顶：CultivationCap(level) × DifficultyCoef
        var value = (int)Math.Floor(CultivationCap(level) * coef);
        // Floor of 2, so monsters below level 30 still get 2 even though the cap is 0 there.
        return value < 2 ? 2 : value;
    }

    /// <summary>从等级 + 难度派生四维修炼值（cbg/物理/法系/治疗），按负载类型
    /// 重分配。四维默认都取 CultivationLevel 的结果；
    /// 负载类型再按比例改写其中几维。</summary>
    public static (int cbg, int physical, int magic, int curative) DeriveAll(
        int level, string? difficulty = null, string? loadType = null)
    {
        var cw = CultivationLevel(level, difficulty);
        var cbg       = cw;
        var physical  = cw;
        var magic     = cw;
        var curative  = cw;

        // Integer division rounds down: with cw = 3, the halves are 1 and the quarters are 0.
        switch (loadType)
        {
            case "法术":   // 纯术法
                cbg = cw / 2; magic = cw / 2; break;
            case "点杀":   // 单体物理
                physical = cw / 2; curative = cw / 2; break;
            case "群杀":   // 群体混合
                cbg = cw / 2; magic = cw / 4; physical = cw / 2; curative = cw / 4; break;
            case "辅助":   // 状态辅助
                cbg = cw / 4; magic = cw / 2; physical = cw / 4; curative = cw / 2; break;
            case "固伤":   // 固定伤害
                cbg = cw / 4; magic = cw; physical = cw / 4; curative = cw; break;
            case "封印":   // 封印妖力
                cbg = cw / 4; magic = cw / 2; physical = cw / 4; curative = cw / 2; break;
            // "均衡" 或其他/空：四维均等 cw
        }
        return (cbg, physical, magic, curative);
    }
}
