/*
 * Holds plain data records for a presentation view: its width and height, a formation scale that
 * defaults to 1.0, home points keyed by integer, and actor definition strings with matching error
 * strings.
 */
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed record PresentationPoint(double X, double Y);

public sealed record PresentationViewContext
{
    public double Width { get; init; }
    public double Height { get; init; }
    public double FormationScale { get; init; } = 1.0;
    public Dictionary<int, PresentationPoint> Homes { get; init; } = new();
    public Dictionary<int, string> ActorDefinitions { get; init; } = new();
    public Dictionary<int, string> ActorDefinitionErrors { get; init; } = new();
}
