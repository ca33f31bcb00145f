/*
 * Declares domain events that carry an occurrence time, and a bus on which handlers subscribe per
 * event type and publishers push events asynchronously, with cancellation supported.
 */
using System;
using System.Collections.Concurrent;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace Lordemex.SharedLogic.Interoperability
{
    public interface IDomainEvent
    {
        DateTimeOffset OccurredAtUtc { get; }
    }

    public interface IDomainEventBus
    {
        IDisposable Subscribe<TEvent>(Func<TEvent, CancellationToken, ValueTask> handler) where TEvent : IDomainEvent;
        ValueTask PublishAsync<TEvent>(TEvent evt, CancellationToken ct = default) where TEvent : IDomainEvent;
    }
}
