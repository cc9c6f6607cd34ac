// Stand-in for the iTween tweening plug-in, written from the game's callers in src/ (not from the
// plug-in's source). A working replacement: MoveTo, ScaleTo, ValueTo and AudioTo add an iTween
// component to the target, which runs the tween in Update over Time.deltaTime; Stop removes them.
// Keys read (as the callers use them; key case is ignored, so islocal and isLocal are the same):
// position (Vector3 or Transform), x, y, islocal, time (default 1 s), delay, scale, volume,
// easetype (linear, easeOutQuad, easeInCubic, easeOutElastic, easeOutBounce; default linear),
// from, to, onupdate, onupdatetarget, oncomplete, oncompletetarget.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    enum Kind { Move, Scale, Value, Audio }

    Kind kind;
    Dictionary<string, object> args;
    float time = 1f, delay, waited, elapsed;
    bool running, done, isLocal;
    Func<float, float> ease;
    Vector3 startVector, endVector;
    float startValue, endValue;
    AudioSource audioSource;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
            table[args[i]] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Add(target, Kind.Move, args); }

    public static void ScaleTo(GameObject target, Hashtable args) { Add(target, Kind.Scale, args); }

    public static void ValueTo(GameObject target, Hashtable args) { Add(target, Kind.Value, args); }

    public static void AudioTo(GameObject target, Hashtable args) { Add(target, Kind.Audio, args); }

    /// <summary>Stops and removes every tween on the target.</summary>
    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            tween.done = true;
            Destroy(tween);
        }
    }

    static void Add(GameObject target, Kind kind, Hashtable table)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        foreach (DictionaryEntry entry in table)
            tween.args[entry.Key.ToString()] = entry.Value;
        if (tween.args.ContainsKey("time")) tween.time = tween.Number("time");
        if (tween.args.ContainsKey("delay")) tween.delay = tween.Number("delay");
        tween.isLocal = tween.args.TryGetValue("islocal", out object local) && local is bool b && b;
        tween.ease = Easing(tween.args.TryGetValue("easetype", out object name) ? name.ToString() : null);
    }

    float Number(string key) { return Convert.ToSingle(args[key], System.Globalization.CultureInfo.InvariantCulture); }

    void Update()
    {
        if (done) return;
        if (!running)
        {
            waited += Time.deltaTime;
            if (waited < delay) return;
            Begin();
            running = true;
            elapsed = waited - delay;
        }
        else
        {
            elapsed += Time.deltaTime;
        }

        if (elapsed >= time)
        {
            Finish();
            return;
        }
        Apply(ease(elapsed / time));
    }

    /// <summary>Reads the start values when the delay ends, and the end values.</summary>
    void Begin()
    {
        switch (kind)
        {
            case Kind.Move:
                startVector = isLocal ? transform.localPosition : transform.position;
                endVector = startVector;
                if (args.TryGetValue("position", out object position))
                {
                    if (position is Transform t) endVector = isLocal ? t.localPosition : t.position;
                    else endVector = (Vector3)position;
                }
                if (args.ContainsKey("x")) endVector.x = Number("x");
                if (args.ContainsKey("y")) endVector.y = Number("y");
                break;
            case Kind.Scale:
                startVector = transform.localScale;
                endVector = args.TryGetValue("scale", out object scale) ? (Vector3)scale : startVector;
                break;
            case Kind.Value:
                startValue = args.ContainsKey("from") ? Number("from") : 0f;
                endValue = args.ContainsKey("to") ? Number("to") : 0f;
                break;
            case Kind.Audio:
                audioSource = GetComponent<AudioSource>();
                startValue = audioSource ? audioSource.volume : 0f;
                endValue = args.ContainsKey("volume") ? Number("volume") : startValue;
                break;
        }
    }

    /// <summary>Sets the tweened value at eased progress e (0 = start, 1 = end).</summary>
    void Apply(float e)
    {
        switch (kind)
        {
            case Kind.Move:
                Vector3 position = startVector + (endVector - startVector) * e;
                if (isLocal) transform.localPosition = position;
                else transform.position = position;
                break;
            case Kind.Scale:
                transform.localScale = startVector + (endVector - startVector) * e;
                break;
            case Kind.Value:
                Send("onupdate", "onupdatetarget", startValue + (endValue - startValue) * e);
                break;
            case Kind.Audio:
                if (audioSource) audioSource.volume = startValue + (endValue - startValue) * e;
                break;
        }
    }

    /// <summary>Sets the exact end value, sends oncomplete and removes the tween.</summary>
    void Finish()
    {
        done = true;
        switch (kind)
        {
            case Kind.Move:
                if (isLocal) transform.localPosition = endVector;
                else transform.position = endVector;
                break;
            case Kind.Scale:
                transform.localScale = endVector;
                break;
            case Kind.Value:
                Send("onupdate", "onupdatetarget", endValue);
                break;
            case Kind.Audio:
                if (audioSource) audioSource.volume = endValue;
                break;
        }
        Send("oncomplete", "oncompletetarget", null);
        Destroy(this);
    }

    /// <summary>Sends the method named under key to the GameObject under targetKey (default: the tweened one).</summary>
    void Send(string key, string targetKey, object value)
    {
        if (!args.TryGetValue(key, out object method) || method == null) return;
        GameObject target = args.TryGetValue(targetKey, out object t) && t is GameObject go ? go : gameObject;
        target.SendMessage(method.ToString(), value, SendMessageOptions.DontRequireReceiver);
    }

    // Easing curves by name: progress t in [0, 1] to eased progress (0 at start, 1 at end).
    static Func<float, float> Easing(string name)
    {
        switch (name)
        {
            case "easeOutQuad": return t => 1f - (1f - t) * (1f - t);
            case "easeInCubic": return t => t * t * t;
            case "easeOutElastic": return EaseOutElastic;
            case "easeOutBounce": return EaseOutBounce;
            default: return t => t;
        }
    }

    // A sine wave of period 0.3 decaying as 2^(-10t) around the end value.
    static float EaseOutElastic(float t)
    {
        if (t <= 0f) return 0f;
        if (t >= 1f) return 1f;
        const float period = 0.3f;
        return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - period / 4f) * (2 * Math.PI) / period) + 1);
    }

    // Parabolic bounces of shrinking height: the first arc reaches 1 at t = 1/2.75.
    static float EaseOutBounce(float t)
    {
        const float k = 7.5625f, d = 2.75f;
        if (t < 1f / d) return k * t * t;
        if (t < 2f / d) { t -= 1.5f / d; return k * t * t + 0.75f; }
        if (t < 2.5f / d) { t -= 2.25f / d; return k * t * t + 0.9375f; }
        t -= 2.625f / d;
        return k * t * t + 0.984375f;
    }
}
