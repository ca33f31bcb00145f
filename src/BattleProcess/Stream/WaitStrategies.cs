/*
 * Wait strategy names as snake_case strings. Three begin with block_until and name what they wait
 * for, while parallel and no_wait do not.
 */
namespace Lordemex.SharedLogic.BattleProcess.Stream;

public static class WaitStrategies
{
    public const string BlockUntilAnimEnd = "block_until_anim_end";
    public const string BlockUntilPhase = "block_until_phase";
    public const string BlockUntilEventId = "block_until_event_id";
    public const string Parallel = "parallel";
    public const string NoWait = "no_wait";
}
