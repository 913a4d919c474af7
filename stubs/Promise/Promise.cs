// Replacement for the RSG promise library (NuGet doesn't serve it): only the members FenteVik and QuadaRio call.
using System;
using System.Collections.Generic;

namespace RSG
{
    public interface IPromise
    {
        IPromise Catch(Action<Exception> onRejected);
        void Done(Action onResolved);
    }

    public interface IPromise<T>
    {
        IPromise Then(Action<T> onResolved);
        IPromise<U> Then<U>(Func<T, IPromise<U>> onResolved);
        IPromise<U> Then<U>(Func<T, U> transform);
    }

    /// <summary>
    /// Settles once (later settles are ignored) and may settle on any thread. Handlers added after
    /// settling run at once; a throw inside a callback rejects the promise returned for it.
    /// </summary>
    public class Promise<T> : IPromise<T>
    {
        private readonly object sync = new object();
        private List<Action> handlers = new List<Action>();
        private bool settled, resolved;
        private T value;
        private Exception error;

        public Promise()
        {
        }

        public Promise(Action<Action<T>, Action<Exception>> resolver)
        {
            try
            {
                resolver(Resolve, Reject);
            }
            catch (Exception ex)
            {
                Reject(ex);
            }
        }

        public void Resolve(T result) => Settle(true, result, null);

        public void Reject(Exception ex) => Settle(false, default(T), ex);

        private void Settle(bool ok, T result, Exception ex)
        {
            List<Action> toRun;
            lock (sync)
            {
                // A second Resolve or Reject just returns here, while RSG's Promise throws an
                // exception when a settled promise is resolved or rejected again.
                if (settled)
                {
                    return;
                }
                settled = true;
                resolved = ok;
                value = result;
                error = ex;
                toRun = handlers;
                handlers = null;
            }
            foreach (Action handler in toRun)
            {
                handler();
            }
        }

        internal void Subscribe(Action<T> onResolved, Action<Exception> onRejected)
        {
            Action handler = () =>
            {
                if (resolved) onResolved(value); else onRejected(error);
            };
            lock (sync)
            {
                if (!settled)
                {
                    handlers.Add(handler);
                    return;
                }
            }
            handler();
        }

        public IPromise Then(Action<T> onResolved)
        {
            Promise next = new Promise();
            Subscribe(v => Run(() => onResolved(v), next.Reject, next.Resolve), next.Reject);
            return next;
        }

        public IPromise<U> Then<U>(Func<T, U> transform)
        {
            Promise<U> next = new Promise<U>();
            U result = default(U);
            Subscribe(v => Run(() => result = transform(v), next.Reject, () => next.Resolve(result)), next.Reject);
            return next;
        }

        public IPromise<U> Then<U>(Func<T, IPromise<U>> onResolved)
        {
            Promise<U> next = new Promise<U>();
            IPromise<U> chained = null;
            Subscribe(v => Run(() => chained = onResolved(v), next.Reject, () =>
            {
                // A null promise counts as resolved with the default value.
                if (chained == null) next.Resolve(default(U));
                else chained.Then(r => next.Resolve(r)).Catch(next.Reject);
            }), next.Reject);
            return next;
        }

        internal static void Run(Action callback, Action<Exception> onError, Action onSuccess)
        {
            try
            {
                callback();
            }
            catch (Exception ex)
            {
                onError(ex);
                return;
            }
            onSuccess();
        }
    }

    public class Promise : IPromise
    {
        private readonly Promise<object> inner = new Promise<object>();

        public void Resolve() => inner.Resolve(null);

        public void Reject(Exception ex) => inner.Reject(ex);

        /// <summary>
        /// The returned promise resolves after the handler has run, and also when this one resolved.
        /// </summary>
        public IPromise Catch(Action<Exception> onRejected)
        {
            Promise next = new Promise();
            inner.Subscribe(v => next.Resolve(), e => Promise<object>.Run(() => onRejected(e), next.Reject, next.Resolve));
            return next;
        }

        /// <summary>
        /// A rejection that reaches Done is dropped silently here; RSG's Done instead passes it on
        /// as an unhandled exception through Promise.UnhandledException.
        /// </summary>
        public void Done(Action onResolved) => inner.Subscribe(v => onResolved(), e => { });
    }
}
