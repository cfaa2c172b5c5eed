// Stand-in for UnityEngine.MonoBehaviour: coroutines (stepped once per frame by EngineHost), Invoke and
// the life-cycle messages, which EngineHost calls by name as Unity does. Part of the Unity stand-in.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, startQueued;
        internal List<Coroutine> coroutines = new List<Coroutine>();
        internal List<EngineHost.Invocation> invocations = new List<EngineHost.Invocation>();
        public bool useGUILayout { get; set; } = true;

        internal override void ResetRuntimeState()
        {
            awoken = started = startQueued = false;
            coroutines = new List<Coroutine>();
            invocations = new List<EngineHost.Invocation>();
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            coroutines.Add(c);
            EngineHost.Step(c);
            return c;
        }
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = EngineHost.FindMethod(GetType(), methodName);
            var r = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            var c = StartCoroutine(r);
            if (c != null) c.methodName = methodName;
            return c;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in coroutines.ToArray()) if (c.Root == routine) c.Stop(); }
        public void StopCoroutine(string methodName) { foreach (var c in coroutines.ToArray()) if (c.methodName == methodName) c.Stop(); }
        public void StopAllCoroutines() { foreach (var c in coroutines.ToArray()) c.Stop(); }

        public void Invoke(string methodName, float time) => invocations.Add(new EngineHost.Invocation { method = methodName, due = Time.time + time, repeat = -1 });
        public void InvokeRepeating(string methodName, float time, float repeatRate) => invocations.Add(new EngineHost.Invocation { method = methodName, due = Time.time + time, repeat = repeatRate });
        public void CancelInvoke() => invocations.Clear();
        public void CancelInvoke(string methodName) => invocations.RemoveAll(i => i.method == methodName);
        public bool IsInvoking() => invocations.Count > 0;
        public bool IsInvoking(string methodName) => invocations.Exists(i => i.method == methodName);

        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal IEnumerator Root;
        internal string methodName;
        internal object waiting;
        internal float waitUntil;
        internal bool done;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; Root = routine; stack.Push(routine); }
        internal void Stop() { done = true; stack.Clear(); owner?.coroutines.Remove(this); }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly DateTime end;
        public WaitForSecondsRealtime(float time) { end = DateTime.UtcNow.AddSeconds(time); }
        public override bool keepWaiting => DateTime.UtcNow < end;
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Progress is only ever 0 or 1. Unity reports fractional progress, and for a scene load it
        /// stops at 0.9 while allowSceneActivation is false.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        /// <summary>
        /// This is a plain event, so a handler added after Complete has run is never called. Unity
        /// calls a handler registered on an already finished operation straight away.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Complete() { isDone = true; completed?.Invoke(this); }
    }
}
