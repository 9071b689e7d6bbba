// Stands in for uPromise: a small replacement with deferreds, Then/Fail chains and sequential runs.
using System;
using System.Collections.Generic;

namespace uPromise
{
    public class Promise
    {
        bool settled, resolved;
        object value;
        readonly List<Action> waiting = new List<Action>();

        protected void Settle(bool ok, object result)
        {
            if (settled) return;
            settled = true;
            resolved = ok;
            value = result;
            foreach (Action a in waiting) a();
            waiting.Clear();
        }

        void When(Action a) { if (settled) a(); else waiting.Add(a); }

        public Promise Then(Func<object, object> onResolved)
        {
            var next = new Promise();
            When(() => next.Settle(resolved, resolved ? onResolved(value) : value));
            return next;
        }

        // The handler runs on a rejection; the promise itself is returned, still rejected.
        public Promise Fail(Action onRejected)
        {
            When(() => { if (!resolved) onRejected(); });
            return this;
        }

        // Each function starts after the promise of the one before resolved; the first rejection ends the run.
        public static Promise AllSequentially(params Func<Promise>[] functions)
        {
            var all = new Promise();
            int i = 0;
            Action next = null;
            next = () => {
                if (i == functions.Length) { all.Settle(true, null); return; }
                Promise p = functions[i++]();
                p.When(() => { if (p.resolved) next(); else all.Settle(false, p.value); });
            };
            next();
            return all;
        }
    }

    public class Deferred<T> : Promise
    {
        public void Resolve(T result) { Settle(true, result); }
        public void Reject() { Settle(false, null); }
    }
}
