using System;
using System.Collections.Generic;
using System.Threading;

namespace MRDX.Base.ExtractDataBin.Interface
{
    public interface IExtractDataBin
    {
        OneTimeEvent<string> ExtractComplete { get; }
        string ExtractMr1();
        string ExtractMr2();

        public static string ExtractedPath { get; set; } = ".extracted";
    }

    public class OneTimeEvent<T>
    {
        private readonly Lock _lock = new(); // Guards _hasFired, _eventArgs and _subscribers
        private readonly List<Action<T>> _subscribers = new();
        private T _eventArgs;
        private bool _hasFired;

        /// <summary>Fires the event exactly once, regardless of how many times it is called.</summary>
        public void Fire(T args)
        {
            List<Action<T>> toNotify = null;

            using (var scope = _lock.EnterScope())
            {
                // Later calls are ignored and their args discarded; subscribers only ever see the
                // first args.
                if (_hasFired)
                    return;

                _hasFired = true;
                _eventArgs = args;

                // Snapshot the subscriber list then clear it so we don't hold the lock while invoking callbacks
                toNotify = new List<Action<T>>(_subscribers);
                _subscribers.Clear();
            }

            // Notify outside the lock to avoid potential deadlocks if a callback subscribes/unsubscribes
            foreach (var callback in toNotify)
                callback?.Invoke(args);
        }

        /// <summary>
        /// Subscribes to the event. Receives the event args captured at fire time.
        /// </summary>
        public void Subscribe(Action<T> callback)
        {
            bool alreadyFired;
            T capturedArgs = default;

            using (var scope = _lock.EnterScope())
            {
                // Read under the lock so a subscriber either lands in the list before Fire
                // snapshots it or gets the stored args, never neither.
                alreadyFired = _hasFired;

                if (!alreadyFired)
                {
                    // Null callbacks are accepted and skipped when invoked.
                    _subscribers.Add(callback);
                }
                else
                {
                    capturedArgs = _eventArgs;
                }
            }

            // If the event already fired, invoke immediately with the stored args — subscriber won't miss if the event has already fired
            if (alreadyFired)
                callback?.Invoke(capturedArgs);
        }

        /// <summary>
        /// Removes a previously added subscriber.
        /// </summary>
        public void Unsubscribe(Action<T> callback)
        {
            using var scope = _lock.EnterScope();
            // After Fire the list is empty, so this does nothing; List.Remove drops only the first
            // match, so a callback added twice needs two calls.
            _subscribers.Remove(callback);
        }
    }
}
