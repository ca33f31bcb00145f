/*
 * Positional record bundling a meridian node's name, grouping fields, coordinates and kind.
 */
namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.Registry
{
    public sealed record MeridianNodeInfo(
        string Name,
        string Menpai,
        string Stream,
        int Z,
        int X,
        string Kind);
}
