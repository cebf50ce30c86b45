// Stand-in for the Unity engine: MonoBehaviour, coroutines and the script attributes.
// The frame loop (EngineLoop) calls the Unity messages (Awake, Start, Update, ...) by name.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;
        [NonSerialized] internal List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine(this, routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in coroutines)
                if (c.routine == routine) c.done = true;
        }
    }

    // A coroutine resumes once a frame, after Update; one that waits on another resumes when that one ends.
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        internal readonly int frame = Time.frameCount;
        object waitingOn;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

        internal void Step()
        {
            if (done || waitingOn is Coroutine && !((Coroutine)waitingOn).done) return;
            if (!routine.MoveNext()) { done = true; return; }
            waitingOn = routine.Current is IEnumerator ? owner.StartCoroutine((IEnumerator)routine.Current) : routine.Current;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName, int order) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
}
