// Stand-in for the Unity engine, not Unity's code: the frame loop and coroutines. PlayerLoop is
// the host's side of it (run a frame, quit); the scripts never call it themselves.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingFor;
        float resumeAt;
        internal int steppedFrame = -1;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
            running.Add(this);
        }

        internal void stop()
        {
            done = true;
            running.Remove(this);
        }

        bool waiting()
        {
            switch (waitingFor)
            {
                case WaitForSeconds _: return Time.time < resumeAt;
                case Coroutine c: return !c.done;
                case AsyncOperation op: return !op.isDone;
                case CustomYieldInstruction y: return y.keepWaiting;
                default: return false;
            }
        }

        // Runs the routine until its next yield; nested routines run in place.
        internal void step()
        {
            if (done || waiting()) return;
            steppedFrame = Time.frameCount;
            waitingFor = null;
            while (stack.Count > 0)
            {
                bool more;
                try { more = stack.Peek().MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    stop();
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                object current = stack.Peek().Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    stack.Push(nested);
                    continue;
                }
                waitingFor = current;
                if (current is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                return;
            }
            stop();
        }
    }

    public static class PlayerLoop
    {
        public static bool quitRequested { get; internal set; }

        // No coroutine is left running.
        public static bool idle { get { return Coroutine.running.Count == 0; } }

        // One frame: Start for new behaviours, Update, the coroutines, LateUpdate and OnGUI.
        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.advance(deltaTime);
            List<MonoBehaviour> active = MonoBehaviour.live.Where(m => m.isActiveAndEnabled).ToList();
            foreach (MonoBehaviour m in active.Where(m => !m.started).ToList())
            {
                m.started = true;
                if (m.isActiveAndEnabled) m.call("Start");
            }
            foreach (MonoBehaviour m in active) if (m.isActiveAndEnabled) m.call("Update");
            foreach (Coroutine c in Coroutine.running.ToList())
                if (c.steppedFrame != Time.frameCount && c.owner.gameObject != null && c.owner.gameObject.activeInHierarchy) c.step();
            foreach (MonoBehaviour m in active) if (m.isActiveAndEnabled) m.call("LateUpdate");
            foreach (MonoBehaviour m in active) if (m.isActiveAndEnabled) m.call("OnGUI");
            Input.endFrame();
        }

        // Runs frames until the condition holds or the frames run out; true when it held.
        public static bool RunUntil(Func<bool> condition, int maxFrames = 3000, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Frame(deltaTime);
                System.Threading.Thread.Sleep(1);
            }
            return condition();
        }

        // Destroys every object, for a fresh start (tests).
        public static void Reset()
        {
            foreach (GameObject g in GameObject.all.Where(g => g.transform.parent == null).ToList()) Object.Destroy(g);
            Coroutine.running.Clear();
            quitRequested = false;
        }
    }
}
