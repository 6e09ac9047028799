// Stand-in for the engine's coroutines (UnityEngine): yield instructions and the scheduler the player loop drives.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    // Resources.UnloadUnusedAssets and the like: done at once.
    public class AsyncOperation : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, EndOfFrame, Www, Nested }

        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal Wait wait;
        internal int waitFrame;
        internal float resumeAt;
        internal WWW www;
        internal Coroutine inner;

        internal Coroutine() { }
    }

    // The scheduler. Coroutines resume in the player loop (see EngineHost.Step).
    internal static class Coroutines
    {
        internal static readonly List<Coroutine> all = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            // A null routine gives null here, where Unity's StartCoroutine throws a
            // NullReferenceException.
            if (routine == null) return null;
            if (owner.go == null || owner.destroyed || !owner.go.activeInHierarchy || Engine.IsAsset(owner.go))
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            all.Add(c);
            Advance(c);
            return c;
        }

        // Runs the routine up to its next yield and records what it waits for.
        internal static void Advance(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e)
            {
                Engine.Report(e);
                more = false;
            }
            if (c.done) return;            // stopped from inside its own step
            if (!more) { Finish(c); return; }
            object y = c.routine.Current;
            c.waitFrame = Time.frameCount;
            c.wait = Coroutine.Wait.Frame;
            c.www = null;
            c.inner = null;
            // Yielding an AsyncOperation here is a plain one-frame wait, where Unity waits until
            // the operation is done.
            if (y is WaitForSeconds)
            {
                c.wait = Coroutine.Wait.Seconds;
                c.resumeAt = Time.time + ((WaitForSeconds)y).seconds;
            }
            else if (y is WaitForEndOfFrame) c.wait = Coroutine.Wait.EndOfFrame;
            else if (y is WWW) { c.wait = Coroutine.Wait.Www; c.www = (WWW)y; }
            else if (y is Coroutine) { c.wait = Coroutine.Wait.Nested; c.inner = (Coroutine)y; }
            else if (y is IEnumerator)
            {
                c.inner = Start(c.owner, (IEnumerator)y);
                if (c.inner != null) c.wait = Coroutine.Wait.Nested;
            }
        }

        // A coroutine waiting on this one resumes in the same frame, as in the engine.
        static void Finish(Coroutine c)
        {
            c.done = true;
            foreach (Coroutine w in all.ToArray())
                if (w.wait == Coroutine.Wait.Nested && w.inner == c && Alive(w)) Advance(w);
        }

        static bool Alive(Coroutine c)
        {
            if (c.done) return false;
            if (!c.owner || !c.owner.go.activeInHierarchy) { c.done = true; return false; }
            return true;
        }

        // After Update: everything but end-of-frame waits.
        internal static void ResumeFrame()
        {
            foreach (Coroutine c in all.ToArray())
            {
                if (!Alive(c)) continue;
                bool ready;
                switch (c.wait)
                {
                    case Coroutine.Wait.Frame: ready = Time.frameCount > c.waitFrame; break;
                    case Coroutine.Wait.Seconds: ready = Time.frameCount > c.waitFrame && Time.time >= c.resumeAt; break;
                    case Coroutine.Wait.Www: ready = Time.frameCount > c.waitFrame && c.www.isDone; break;
                    case Coroutine.Wait.Nested: ready = c.inner.done; break;
                    default: ready = false; break;
                }
                if (ready) Advance(c);
            }
            Compact();
        }

        internal static void ResumeEndOfFrame()
        {
            foreach (Coroutine c in all.ToArray())
                if (Alive(c) && c.wait == Coroutine.Wait.EndOfFrame) Advance(c);
            Compact();
        }

        static void Compact() { all.RemoveAll(c => c.done); }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in all)
                if (ReferenceEquals(c.owner, owner)) c.done = true;
        }

        internal static void Clear()
        {
            foreach (Coroutine c in all) c.done = true;
            all.Clear();
        }
    }
}
