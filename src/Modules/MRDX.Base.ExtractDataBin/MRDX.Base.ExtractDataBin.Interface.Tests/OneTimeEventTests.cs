/*
 * Tests for OneTimeEvent: each subscriber runs once, later fires are ignored, late subscribers get
 * the first argument, and unsubscribing works. The last test also checks that subscribing and
 * firing from several threads still runs each callback exactly once.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace MRDX.Base.ExtractDataBin.Interface.Tests
{
    public class OneTimeEventTests
    {
        [Fact]
        public void FireReachesEverySubscriberOnce()
        {
            var ev = new OneTimeEvent<string>();
            var got = new List<string>();
            ev.Subscribe(got.Add);
            // A null subscriber must be tolerated without disturbing the two real ones.
            ev.Subscribe(null);
            ev.Subscribe(got.Add);
            ev.Fire("a");
            ev.Fire("b");
            Assert.Equal(new[] { "a", "a" }, got);
        }

        [Fact]
        public void LateSubscriberGetsFirstArgs()
        {
            var ev = new OneTimeEvent<string>();
            ev.Fire("a");
            ev.Fire("b");
            string got = null;
            // The assert runs right after Subscribe, so the callback must run during that call.
            ev.Subscribe(s => got = s);
            Assert.Equal("a", got);
        }

        [Fact]
        public void UnsubscribedCallbackIsNotCalled()
        {
            var ev = new OneTimeEvent<int>();
            var calls = 0;
            // Each use creates a new delegate, so Unsubscribe must match by delegate equality, not
            // by reference.
            void Callback(int _) => calls++;
            ev.Subscribe(Callback);
            ev.Unsubscribe(Callback);
            ev.Fire(1);
            Assert.Equal(0, calls);
        }

        [Fact]
        public void ConcurrentFireCallsEachCallbackOnce()
        {
            var events = new OneTimeEvent<int>[100000];
            // Indexed by thread then event, so each thread counts its own callback separately.
            var calls = new int[4, events.Length];
            var started = 0;
            for (var e = 0; e < events.Length; e++)
                events[e] = new OneTimeEvent<int>();
            Parallel.For(0, 4, t =>
            {
                // Wait for a second thread so that they fire the same events at the same time
                Interlocked.Increment(ref started);
                // The 5000 ms cap keeps a lone thread from hanging if no second thread starts.
                SpinWait.SpinUntil(() => Volatile.Read(ref started) > 1, 5000);
                for (var e = 0; e < events.Length; e++)
                {
                    // The for variable is shared across iterations, so the copy keeps the lambda
                    // on this event.
                    var i = e;
                    events[i].Subscribe(_ => Interlocked.Increment(ref calls[t, i]));
                    events[i].Fire(t);
                }
            });
            // Each callback fires once, whether its own thread's Fire or another's triggers it.
            Assert.All(calls.Cast<int>(), c => Assert.Equal(1, c));
        }
    }
}
