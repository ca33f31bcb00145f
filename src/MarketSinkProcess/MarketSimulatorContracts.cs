/*
 * Declares the market sink simulator: a request selects one of four simulation kinds, such as
 * forging 100 weapons, and the service returns a report asynchronously, with cancellation
 * supported.
 */
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace Lordemex.SharedLogic.MarketSinkProcess
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum MarketSinkSimulationKind
    {
        Forge100Weapons = 1,
        SynthesizeGemToTargetGrade = 2,
        CookBatch = 3,
        CeilingShopSurgeAndDecay = 4
    }

    public interface IMarketSinkSimulatorService
    {
        ValueTask<MarketSinkSimulationReport> SimulateAsync(MarketSinkSimulationRequest request, CancellationToken ct = default);
    }
}
