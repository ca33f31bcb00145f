/*
 * Routes domain events to asynchronous handlers registered per event type. Subscribe files a
 * handler in a per-type bucket and returns a token whose disposal removes it. PublishAsync finds
 * the bucket by the generic TEvent, not the event's runtime type, and awaits each handler in turn
 * in subscription order. Buckets swap in a new array on every change, so a publish walks a fixed
 * snapshot while subscriptions change concurrently.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Lordemex.SharedLogic.Interoperability;

public sealed class InMemoryDomainEventBus : IDomainEventBus
{
    private readonly ConcurrentDictionary<Type, HandlerBucket> _buckets =
        new ConcurrentDictionary<Type, HandlerBucket>();

    public IDisposable Subscribe<TEvent>(Func<TEvent, CancellationToken, ValueTask> handler)
        where TEvent : IDomainEvent
    {
        if (handler is null)
        {
            throw new ArgumentNullException(nameof(handler));
        }

        HandlerBucket bucket = _buckets.GetOrAdd(typeof(TEvent), static _ => new HandlerBucket());
        // Each call gets its own token, so subscribing the same delegate twice runs it twice per
        // publish.
        SubscriptionToken token = new SubscriptionToken(bucket, handler);
        bucket.Add(token);
        return token;
    }

    public async ValueTask PublishAsync<TEvent>(TEvent evt, CancellationToken ct = default)
        where TEvent : IDomainEvent
    {
        if (evt is null)
        {
            throw new ArgumentNullException(nameof(evt));
        }

        ct.ThrowIfCancellationRequested();

        if (!_buckets.TryGetValue(typeof(TEvent), out HandlerBucket? bucket))
        {
            return;
        }

        SubscriptionToken[] snapshot = bucket.GetSnapshot();
        for (int index = 0; index < snapshot.Length; index++)
        {
            // Checked before every handler, so cancellation skips the remaining handlers but not
            // one already running; a handler exception also ends the loop.
            ct.ThrowIfCancellationRequested();

            // The cast holds because the token sits in the bucket keyed by this same TEvent.
            Func<TEvent, CancellationToken, ValueTask> typedHandler =
                (Func<TEvent, CancellationToken, ValueTask>)snapshot[index].Handler;
            await typedHandler(evt, ct).ConfigureAwait(false);
        }
    }

    private sealed class HandlerBucket
    {
        private readonly object _gate = new object();
        private SubscriptionToken[] _tokens = Array.Empty<SubscriptionToken>();

        public void Add(SubscriptionToken token)
        {
            lock (_gate)
            {
                SubscriptionToken[] next = new SubscriptionToken[_tokens.Length + 1];
                Array.Copy(_tokens, next, _tokens.Length);
                next[_tokens.Length] = token;
                _tokens = next;
            }
        }

        public void Remove(SubscriptionToken token)
        {
            lock (_gate)
            {
                // Tokens compare by reference; a token already removed is not found and returns
                // early.
                int index = Array.IndexOf(_tokens, token);
                if (index < 0)
                {
                    return;
                }

                if (_tokens.Length == 1)
                {
                    _tokens = Array.Empty<SubscriptionToken>();
                    return;
                }

                // Example: removing B at index 1 from [A, B, C] copies A, then the one element
                // after B, giving [A, C].
                SubscriptionToken[] next = new SubscriptionToken[_tokens.Length - 1];
                if (index > 0)
                {
                    Array.Copy(_tokens, 0, next, 0, index);
                }

                if (index < _tokens.Length - 1)
                {
                    Array.Copy(_tokens, index + 1, next, index, _tokens.Length - index - 1);
                }

                _tokens = next;
            }
        }

        public SubscriptionToken[] GetSnapshot()
        {
            lock (_gate)
            {
                // Returning the live array needs no copy because Add and Remove build a new array
                // rather than writing into this one.
                return _tokens;
            }
        }
    }

    private sealed class SubscriptionToken : IDisposable
    {
        private HandlerBucket? _bucket;

        public SubscriptionToken(HandlerBucket bucket, Delegate handler)
        {
            _bucket = bucket;
            Handler = handler;
        }

        public Delegate Handler { get; }

        public void Dispose()
        {
            // Swapping in null lets only the first Dispose reach the bucket; later calls find null
            // and do nothing.
            HandlerBucket? bucket = Interlocked.Exchange(ref _bucket, null);
            bucket?.Remove(this);
        }
    }
}
