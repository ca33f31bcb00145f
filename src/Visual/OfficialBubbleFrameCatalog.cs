using System.Collections.Concurrent;

namespace Lordemex.SharedLogic.Visual;

/// <summary>
/// Chat bubble frames known to the client (eid and whether the frame may be recoloured).
/// The caller registers the frames it ships at start; OfficialBubbleFrameSelection accepts only
/// registered ids.
/// </summary>
public static class OfficialBubbleFrameCatalog
{
    public sealed record Entry(int Eid, bool AllowColor);

    private static readonly ConcurrentDictionary<int, Entry> Frames = new();

    public static void Register(int eid, bool allowColor)
    {
        if (eid > 0)
        {
            Frames[eid] = new Entry(eid, allowColor);
        }
    }

    public static bool TryGet(int eid, out Entry entry)
        => Frames.TryGetValue(eid, out entry!);
}
