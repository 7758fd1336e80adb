// Stand-in for iTween and iTweenExtensions (the tween library). A tween moves, scales or rotates its
// object, or interpolates a value, from its start to its end over "time" after "delay" (game time),
// then sends "oncomplete" (with "oncompleteparams") to "oncompletetarget". Easing is linear: nothing
// is drawn. A tween only advances while its object is active and goes with its object.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum EaseType
{
    linear,
    easeInQuart
}

public enum LoopType
{
    none,
    loop,
    pingPong
}

public class iTween
{
    public enum LoopType
    {
        none,
        loop,
        pingPong
    }

    public enum EaseType
    {
        linear,
        easeInCubic,
        easeInOutQuint
    }

    private enum Kind
    {
        Move,
        Scale,
        ScaleFrom,
        Value,
        Punch,
        Shake
    }

    private sealed class Tween
    {
        public Kind kind;
        public GameObject target;
        public Hashtable args;
        public string name;
        public float time;
        public float delay;
        public LoopType loop;
        public float elapsed;
        public bool started;
        public bool paused;
        public bool removed;
        public bool forward = true;
        public object from;
        public object to;

        public object Arg(string key)
        {
            return args[key];
        }
    }

    private static readonly List<Tween> tweens = new List<Tween>();

    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable();
        // An odd last argument is silently dropped here, whereas iTween's Hash logs an error and
        // returns null for an odd count.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            hash[args[i]] = args[i + 1];
        }
        return hash;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Add(Kind.Move, target, args);
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Add(Kind.Scale, target, args);
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        Add(Kind.Scale, target, Hash("scale", scale, "time", time));
    }

    public static void ScaleFrom(GameObject target, Hashtable args)
    {
        Add(Kind.ScaleFrom, target, args);
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        Add(Kind.Value, target, args);
    }

    /// <summary>Swells by "amount" and ends at the scale it began with.</summary>
    public static void PunchScale(GameObject target, Hashtable args)
    {
        Add(Kind.Punch, target, args);
    }

    /// <summary>Shakes by up to amount degrees and ends at the rotation it began with.</summary>
    public static void ShakeRotation(GameObject target, Vector3 amount, float time)
    {
        Add(Kind.Shake, target, Hash("amount", amount, "time", time));
    }

    public static void Stop()
    {
        foreach (Tween t in tweens)
        {
            t.removed = true;
        }
        tweens.Clear();
    }

    public static void Stop(GameObject target)
    {
        RemoveWhere(t => ReferenceEquals(t.target, target));
    }

    public static void StopByName(string name)
    {
        RemoveWhere(t => t.name == name);
    }

    public static void Pause()
    {
        tweens.ForEach(t => t.paused = true);
    }

    public static void Resume()
    {
        tweens.ForEach(t => t.paused = false);
    }

    public static int Count()
    {
        return tweens.Count;
    }

    private static void RemoveWhere(Predicate<Tween> match)
    {
        foreach (Tween t in tweens)
        {
            if (match(t))
            {
                t.removed = true;
            }
        }
        tweens.RemoveAll(t => t.removed);
    }

    private static void Add(Kind kind, GameObject target, Hashtable args)
    {
        Hashtable lower = new Hashtable();
        foreach (DictionaryEntry e in args)
        {
            lower[e.Key.ToString().ToLowerInvariant()] = e.Value;
        }
        Tween t = new Tween { kind = kind, target = target, args = lower };
        t.name = lower["name"] as string;
        t.time = lower.ContainsKey("time") ? Convert.ToSingle(lower["time"]) : 1.0f;
        t.delay = lower.ContainsKey("delay") ? Convert.ToSingle(lower["delay"]) : 0.0f;
        t.loop = lower.ContainsKey("looptype") ? (LoopType)Enum.Parse(typeof(LoopType), lower["looptype"].ToString()) : LoopType.none;
        tweens.Add(t);
    }

    /// <summary>Start values are taken when the delay is over; a started move, scale, punch or shake replaces an older one of its kind.</summary>
    private static void Begin(Tween t)
    {
        t.started = true;
        Transform tr = t.target.transform;
        switch (t.kind)
        {
            case Kind.Move:
                t.from = tr.position;
                // Only the "position" key is read; iTween's MoveTo also accepts x, y, z, a path
                // and islocal, which this stub ignores.
                t.to = t.Arg("position");
                break;
            case Kind.Scale:
                t.from = tr.localScale;
                t.to = t.Arg("scale");
                break;
            case Kind.ScaleFrom:
                t.from = t.Arg("scale");
                t.to = tr.localScale;
                break;
            case Kind.Value:
                t.from = t.Arg("from");
                t.to = t.Arg("to");
                return;
            case Kind.Punch:
                t.from = tr.localScale;
                break;
            case Kind.Shake:
                t.from = tr.localRotation;
                break;
        }
        Kind group = t.kind == Kind.ScaleFrom ? Kind.Scale : t.kind;
        foreach (Tween other in tweens)
        {
            Kind otherGroup = other.kind == Kind.ScaleFrom ? Kind.Scale : other.kind;
            if (other != t && other.started && ReferenceEquals(other.target, t.target) && otherGroup == group)
            {
                other.removed = true;
            }
        }
    }

    private static void Apply(Tween t, float p)
    {
        Transform tr = t.target.transform;
        float wave = (float)Math.Sin(p * Math.PI * 4) * (1 - p);
        switch (t.kind)
        {
            case Kind.Move:
                tr.position = Vector3.Lerp((Vector3)t.from, (Vector3)t.to, p);
                break;
            case Kind.Scale:
            case Kind.ScaleFrom:
                tr.localScale = Vector3.Lerp((Vector3)t.from, (Vector3)t.to, p);
                break;
            case Kind.Punch:
                tr.localScale = (Vector3)t.from + (Vector3)t.Arg("amount") * wave;
                break;
            case Kind.Shake:
                // The shake here is a fixed sine that fades to zero, with no randomness, while
                // iTween's shake uses random offsets.
                tr.localRotation = (Quaternion)t.from * Quaternion.Euler((Vector3)t.Arg("amount") * wave);
                break;
            case Kind.Value:
                object value = t.from is Color ? Color.Lerp((Color)t.from, (Color)t.to, p)
                    : Convert.ToSingle(t.from) + (Convert.ToSingle(t.to) - Convert.ToSingle(t.from)) * p;
                Send(t, "onupdate", value, true);
                break;
        }
    }

    private static void Send(Tween t, string key, object value, bool hasValue)
    {
        string method = t.Arg(key) as string;
        GameObject receiver = t.Arg(key + "target") as GameObject;
        receiver = null != receiver ? receiver : t.target;
        if (!string.IsNullOrEmpty(method) && null != receiver)
        {
            if (hasValue)
            {
                receiver.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                receiver.SendMessage(method, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>Advances every tween by dt; called once a frame by the engine stand-in.</summary>
    internal static void Step(float dt)
    {
        foreach (Tween t in tweens.ToArray())
        {
            if (t.removed || t.paused)
            {
                continue;
            }
            if (null == t.target)
            {
                t.removed = true;
                continue;
            }
            if (!t.target.activeInHierarchy)
            {
                continue;
            }
            t.elapsed += dt;
            if (!t.started)
            {
                if (t.elapsed < t.delay)
                {
                    continue;
                }
                t.elapsed -= t.delay;
                Begin(t);
            }
            float p = t.time <= 0 ? 1 : Math.Min(1, t.elapsed / t.time);
            Apply(t, t.forward ? p : 1 - p);
            if (p < 1 || t.removed)
            {
                continue;
            }
            t.elapsed = 0;
            if (t.loop == LoopType.pingPong)
            {
                t.forward = !t.forward;
            }
            else if (t.loop == LoopType.none)
            {
                t.removed = true;
                Send(t, "oncomplete", t.Arg("oncompleteparams"), t.args.ContainsKey("oncompleteparams"));
            }
        }
        tweens.RemoveAll(t => t.removed);
    }
}

/// <summary>Shortcuts that hand on to the same tweens.</summary>
public static class iTweenExtensions
{
    public static void Init(GameObject target)
    {
    }

    public static void PunchScale(GameObject target, Vector3 amount, float time, float delay)
    {
        iTween.PunchScale(target, iTween.Hash("amount", amount, "time", time, "delay", delay));
    }

    public static void MoveTo(GameObject target, Vector3 position, float time, float delay, EaseType easeType = EaseType.linear, LoopType loopType = LoopType.none)
    {
        iTween.MoveTo(target, iTween.Hash("position", position, "time", time, "delay", delay, "easetype", easeType, "looptype", loopType));
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time, float delay)
    {
        iTween.ScaleTo(target, iTween.Hash("scale", scale, "time", time, "delay", delay));
    }
}
