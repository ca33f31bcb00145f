/*
 * Unit material modes and tint blend kinds; None and Tint, both zero, are the defaults.
 */
namespace Lordemex.SharedLogic.Network.Dto.Game;

public enum BattleUnitMaterialMode
{
    None = 0,
    ChangePP,
    Red,
    ChangeColor,
    Gray,
    Freeze,
    Stone
}

public enum BattleUnitTintBlendKind
{
    Tint = 0,
    Multiply,
    Add,
    Overlay
}
