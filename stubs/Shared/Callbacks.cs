// Shared by the in-memory Firebase stand-ins (linked into each of them): how listener callbacks are delivered.
using System;
using System.Collections.Generic;
using System.Threading;

namespace StandIns
{
    /// <summary>
    /// Delivers listener callbacks by Post to the listener's SynchronizationContext, or, where it has none, in order
    /// on the writer's thread once the store's lock is released (Drain).
    /// </summary>
    sealed class Callbacks
    {
        readonly object gate;
        readonly Queue<Action> pending = new Queue<Action>();
        bool draining;

        public Callbacks(object gate) => this.gate = gate;

        /// <summary>Called under the store's lock.</summary>
        public void Deliver(SynchronizationContext context, Action callback)
        {
            if (context != null) context.Post(_ => callback(), null);
            else pending.Enqueue(callback);
        }

        public void Drain()
        {
            while (true)
            {
                Action next;
                lock (gate)
                {
                    if (draining || pending.Count == 0) return;
                    draining = true;
                    next = pending.Dequeue();
                }
                try { next(); }
                finally { lock (gate) draining = false; }
            }
        }
    }
}
