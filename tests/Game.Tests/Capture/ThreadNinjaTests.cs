/*
 * Checks that StartCoroutineAsync runs a coroutine on another thread after Ninja.JumpBack and back
 * on the main thread after Ninja.JumpToUnity, where WaitForSeconds still waits on game time.
 */
using System;
using System.Collections;
using System.Threading;
using CielaSpike;
using UnityEngine;
using Xunit;

namespace Game.Tests.Capture
{
    public class ThreadNinjaTests : World
    {
        private class Worker : MonoBehaviour { }

        [Fact]
        public void RoutineRunsInTheBackgroundAfterJumpBackAndOnTheMainThreadAfterJumpToUnity()
        {
            int main = Environment.CurrentManagedThreadId, away = 0, back = 0;
            float backAt = 0, doneAt = 0;
            IEnumerator Routine()
            {
                yield return Ninja.JumpBack;
                away = Environment.CurrentManagedThreadId;
                yield return Ninja.JumpToUnity;
                back = Environment.CurrentManagedThreadId;
                backAt = Time.time;
                yield return new WaitForSeconds(0.5f);
                doneAt = Time.time;
            }

            new GameObject("worker").AddComponent<Worker>().StartCoroutineAsync(Routine());
            // Steps the engine up to 2000 times, sleeping 1 ms each time so the background part
            // gets to run, until the wait ends.
            for (var i = 0; i < 2000 && doneAt == 0; i++)
            {
                EngineHost.Step();
                Thread.Sleep(1);
            }

            Assert.NotEqual(main, away);
            Assert.Equal(main, back);
            // The wait must last half a second of game time, within a small margin.
            Assert.InRange(doneAt - backAt, 0.49f, 0.52f);
        }
    }
}
