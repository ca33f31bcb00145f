/*
 * Tracks which visual ids are alive and lets callers defer work until an id first appears.
 * Register adds or refreshes an id; on first activation it runs and discards the callbacks that
 * WaitFor queued for that id. Unregister removes the id and raises OnLifecycleEnded. A separate
 * set remembers every id ever registered until it is cleared explicitly. The static DetectCycle
 * checks an id-to-anchor binding map for loops and does not touch instance state.
 */
using System;
using System.Collections.Generic;
using Lordemex.SharedLogic.BattleProcess.Diagnostics;

namespace Lordemex.SharedLogic.BattleProcess.Visual
{
    public sealed class LifecycleRegistry
    {
        private readonly Dictionary<string, LifecycleEntry> _active
            = new Dictionary<string, LifecycleEntry>();

        private readonly Dictionary<string, List<Action>> _waitFor
            = new Dictionary<string, List<Action>>();

        /// <summary>
        /// Unregister does not touch this set, so an id remains here after its entry ends; only
        /// ClearEverRegistered or Clear empty it.
        /// </summary>
        private readonly HashSet<string> _everRegistered = new HashSet<string>();

        public void Register(string id, object metadata = null)
        {
            if (string.IsNullOrEmpty(id))
                throw new ArgumentException("LifecycleRegistry.Register: id 0 可空");

            if (_active.ContainsKey(id))
            {
                // Re-registering a live id replaces the metadata and raises StartTick by one, so
                // three Register calls without Unregister give 3; waiters are not re-run.
                _active[id] = new LifecycleEntry(id, metadata, _active[id].StartTick + 1);
            }
            else
            {
                // A fresh registration, including one after Unregister, restarts StartTick at 1.
                _active[id] = new LifecycleEntry(id, metadata, 1);
                _everRegistered.Add(id);

                if (_waitFor.TryGetValue(id, out var callbacks))
                {
                    // Queued callbacks run in the order they were added; an exception from one is
                    // swallowed so the rest still run.
                    foreach (var cb in callbacks)
                    {
                        try
                        {
                            cb?.Invoke();
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // Removed after the loop, so these callbacks never fire again on a later
                    // registration of the same id.
                    _waitFor.Remove(id);
                }
            }
        }

        public void Unregister(string id)
        {
            if (string.IsNullOrEmpty(id)) return;

            // Unknown ids return early, so OnLifecycleEnded fires only for an id that was active.
            if (!_active.Remove(id)) return;

            OnLifecycleEnded?.Invoke(id);
        }

        public bool Alive(string id)
            => !string.IsNullOrEmpty(id) && _active.ContainsKey(id);

        public bool IsEmpty() => _active.Count == 0;

        public int AliveCount() => _active.Count;

        public bool WasEverRegistered(string id)
            => !string.IsNullOrEmpty(id) && _everRegistered.Contains(id);

        public void ClearEverRegistered()
        {
            _everRegistered.Clear();
        }

        public void WaitFor(string id, Action callback)
        {
            if (string.IsNullOrEmpty(id) || callback == null)
                throw new ArgumentException("LifecycleRegistry.WaitFor: id 或 callback 0 可空");

            // When the id is already alive, the callback runs synchronously with its exception
            // swallowed, and nothing is queued.
            if (_active.ContainsKey(id))
            {
                try
                {
                    callback();
                }
                catch (Exception)
                {
                }
                return;
            }

            // Callbacks queue per id; duplicates are kept and each copy runs once.
            if (!_waitFor.TryGetValue(id, out var list))
            {
                list = new List<Action>();
                _waitFor[id] = list;
            }
            list.Add(callback);
        }

        public event Action<string> OnLifecycleEnded;

        public void Clear()
        {
            _active.Clear();
            _waitFor.Clear();
            _everRegistered.Clear();
            // Also drops every OnLifecycleEnded subscriber, so listeners must subscribe again
            // after Clear.
            OnLifecycleEnded = null;
        }

        public IEnumerable<string> ActiveIds => _active.Keys;

        public int ActiveCount => _active.Count;

        /// <summary>
        /// Counts ids that have waiters, not individual callbacks.
        /// </summary>
        public int PendingWaitCount => _waitFor.Count;

        /// <summary>
        /// Each key binds to at most one anchor, so the walk follows single chains and returns the
        /// first loop as a closed path, or an empty list. For example, with bindings a→b, b→c, c→b
        /// and a walk starting at a, the stack is [a, b, c] when c's anchor b is found on it, and
        /// the result is [b, c, b].
        /// </summary>
        public static List<string> DetectCycle(Dictionary<string, string> bindings)
        {
            if (bindings == null || bindings.Count == 0)
                return new List<string>();

            var visited = new HashSet<string>();
            var onStack = new HashSet<string>();
            var stack = new List<string>();

            foreach (var key in bindings.Keys)
            {
                if (visited.Contains(key)) continue;

                var cycle = DfsForCycle(key, bindings, visited, onStack, stack);
                if (cycle.Count > 0) return cycle;
            }

            return new List<string>();
        }

        private static List<string> DfsForCycle(string node, Dictionary<string, string> bindings,
            HashSet<string> visited, HashSet<string> onStack, List<string> stack)
        {
            visited.Add(node);
            onStack.Add(node);
            stack.Add(node);

            // A missing or empty anchor ends the chain; an anchor that is not itself a key is
            // visited as a leaf.
            if (bindings.TryGetValue(node, out var anchor) && !string.IsNullOrEmpty(anchor))
            {
                if (onStack.Contains(anchor))
                {
                    // Starts the slice where the loop begins, so any tail leading into the loop is
                    // left out.
                    var cycleStart = stack.IndexOf(anchor);
                    var cycle = stack.GetRange(cycleStart, stack.Count - cycleStart);
                    cycle.Add(anchor);
                    return cycle;
                }
                else if (!visited.Contains(anchor))
                {
                    var cycle = DfsForCycle(anchor, bindings, visited, onStack, stack);
                    if (cycle.Count > 0) return cycle;
                }
            }

            // On backtrack the node leaves the stack but stays visited, so a later key reaching it
            // stops there without scanning it again.
            onStack.Remove(node);
            stack.RemoveAt(stack.Count - 1);
            return new List<string>();
        }
    }

    /// <summary>
    /// Immutable record of one active id; Register replaces the entry rather than changing it.
    /// </summary>
    public sealed class LifecycleEntry
    {
        public string Id { get; }
        public object Metadata { get; }
        public int StartTick { get; }

        public LifecycleEntry(string id, object metadata, int startTick)
        {
            Id = id;
            Metadata = metadata;
            StartTick = startTick;
        }
    }
}
