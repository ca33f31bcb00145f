/*
 * Records for a presentation view: a 2D point and a context holding width, height, a formation
 * scale that defaults to 1.0, and integer-keyed homes and actor definitions with their errors.
 */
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
