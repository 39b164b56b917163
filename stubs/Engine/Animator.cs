// Stand-in for Unity's Animator: a state machine the host defines as data (states, clip lengths, animation events, transitions), written for this game's scripts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Host-facing: one controller asset, shared by every Animator that uses it (an Object, so Instantiate keeps the reference).
    public class AnimatorController : Object
    {
        public class Clip { public string name, onEnd, next; public float length; }
        public class Transition { public string from, to, trigger, param; public float value; }

        public string defaultState;
        public readonly Dictionary<string, Clip> states = new Dictionary<string, Clip>();
        public readonly List<Transition> transitions = new List<Transition>();

        public AnimatorController(string defaultState) { this.defaultState = defaultState; State(defaultState); }

        // A state whose clip lasts `length` seconds (0: no end); at its end `onEnd` is sent to the object's behaviours and the state goes on to `next`.
        public AnimatorController State(string name, float length = 0, string onEnd = null, string next = null)
        {
            states[name] = new Clip { name = name, length = length, onEnd = onEnd, next = next };
            return this;
        }

        // From `from` (null: any state) to `to` when the trigger is set.
        public AnimatorController Trigger(string trigger, string to, string from = null)
        {
            transitions.Add(new Transition { trigger = trigger, to = to, from = from });
            return this;
        }

        // From `from` (null: any other state) to `to` when a bool (1/0) or int parameter equals value.
        public AnimatorController When(string param, float value, string to, string from = null)
        {
            transitions.Add(new Transition { param = param, value = value, to = to, from = from });
            return this;
        }

        internal Clip Get(string name) =>
            name != null && states.TryGetValue(name, out var s) ? s : new Clip { name = name };
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        public bool IsName(string name) => this.name == name;
    }

    public class Animator : Behaviour
    {
        static readonly List<Animator> all = new List<Animator>();
        static Animator() { Loop.LateStep += dt => { foreach (var a in all.ToArray()) a.Step(Time.deltaTime); }; }

        public AnimatorController controller;
        public float speed = 1f;

        AnimatorController.Clip current;
        float time;
        bool ended;
        string pendingPlay;
        Dictionary<string, float> parameters;
        HashSet<string> triggers;
        Dictionary<string, float> Params => parameters ??= new Dictionary<string, float>();
        HashSet<string> Triggers => triggers ??= new HashSet<string>();

        // Host-facing: the current state's name.
        public string CurrentState => current?.name;

        internal override void OnAddedInternal() { if (!all.Contains(this)) all.Add(this); }
        internal override void OnDestroyedInternal() => all.Remove(this);

        public void Play(string stateName) => pendingPlay = stateName;
        public void SetTrigger(string name) => Triggers.Add(name);
        public void ResetTrigger(string name) => Triggers.Remove(name);
        public void SetBool(string name, bool value) => Params[name] = value ? 1 : 0;
        public void SetInteger(string name, int value) => Params[name] = value;

        public void Rebind()
        {
            Params.Clear(); Triggers.Clear(); pendingPlay = null;
            Enter(controller?.defaultState);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { name = (current ?? controller?.Get(controller.defaultState))?.name };

        void Enter(string name)
        {
            current = name == null ? null : (controller ?? new AnimatorController(name)).Get(name);
            time = 0; ended = false;
        }

        void Step(float dt)
        {
            if (IsDestroyed || !isActiveAndEnabled || controller == null && pendingPlay == null && current == null) return;
            if (pendingPlay != null) { Enter(pendingPlay); pendingPlay = null; }
            else if (current == null) Enter(controller.defaultState);
            if (controller != null)
                foreach (var t in controller.transitions)
                {
                    if (t.from != null && t.from != current.name) continue;
                    if (t.trigger != null ? !Triggers.Remove(t.trigger)
                        : t.from == null && t.to == current.name || (Params.TryGetValue(t.param, out var v) ? v : 0) != t.value) continue;
                    Enter(t.to);
                    break;
                }
            time += dt * speed;
            if (ended || current.length <= 0 || time < current.length) return;
            ended = true;
            var state = current;
            if (state.onEnd != null) gameObject.SendToBehaviours(state.onEnd);
            if (state.next != null && current == state) Enter(state.next);
        }
    }
}
