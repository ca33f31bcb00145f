/*
 * Persists a pet auto command asynchronously, keyed by authCode. The token defaults to none, so
 * callers may leave it out.
 */
using System.Threading;
using System.Threading.Tasks;
using Lordemex.SharedLogic.BattleProcess.Entities;

namespace Lordemex.SharedLogic.BattleProcess.Service;

public interface IPetAutoCommandPersister
{
    Task PersistAutoCommandAsync(string authCode, PetAutoCommand command, CancellationToken ct = default);
}
