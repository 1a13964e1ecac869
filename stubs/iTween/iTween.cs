// Stand-in for iTween (tween library): move, rotate and scale to the end value over the given time on the engine's frame loop, then the oncomplete message by name.
using System;
using System.Collections;
using UnityEngine;

// A tween is a component on the object it moves, as in iTween: it ends with the object.
public class iTween : MonoBehaviour
{
    /// <summary>
    /// Only five of iTween's many ease types exist in this stub.
    /// </summary>
    public enum EaseType
    {
        easeInCubic,
        easeOutCubic,
        easeInOutCubic,
        easeOutExpo,
        linear
    }

    enum Kind
    {
        MoveTo,
        MoveBy,
        ScaleTo,
        ScaleBy,
        RotateTo
    }

    Kind kind;
    Hashtable arguments;
    float delay;
    float time;
    float elapsed;
    EaseType easeType;
    bool isLocal;
    bool running;
    Vector3 from;
    Vector3 to;

    // Name, value, name, value ...; names are matched without regard to case, as iTween does.
    public static Hashtable Hash(params object[] args)
    {
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Tween Error: Hash requires an even number of arguments!");
            return null;
        }
        var hash = new Hashtable(StringComparer.OrdinalIgnoreCase);
        for (int index = 0; index < args.Length; index += 2)
            hash[(string)args[index]] = args[index + 1];
        return hash;
    }

    public static void MoveTo(GameObject target, Hashtable args) => Launch(target, Kind.MoveTo, args);
    public static void MoveBy(GameObject target, Hashtable args) => Launch(target, Kind.MoveBy, args);
    public static void ScaleTo(GameObject target, Hashtable args) => Launch(target, Kind.ScaleTo, args);
    public static void ScaleBy(GameObject target, Hashtable args) => Launch(target, Kind.ScaleBy, args);
    public static void RotateTo(GameObject target, Hashtable args) => Launch(target, Kind.RotateTo, args);

    /// <summary>
    /// Reads only delay, time, islocal and easetype here, and later the target value and oncomplete
    /// keys. iTween's other keys, such as speed, looptype, onstart and onupdate, are ignored in
    /// this stub.
    /// </summary>
    static void Launch(GameObject target, Kind kind, Hashtable args)
    {
        var hash = new Hashtable(args ?? new Hashtable(), StringComparer.OrdinalIgnoreCase);
        var tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.arguments = hash;
        tween.delay = Number(hash, "delay", 0f);
        tween.time = Number(hash, "time", 1f);
        tween.isLocal = hash["islocal"] is bool local && local;
        tween.easeType = hash["easetype"] is EaseType ease ? ease : EaseType.easeOutExpo;
    }

    static float Number(Hashtable hash, string key, float otherwise) =>
        hash[key] == null ? otherwise : Convert.ToSingle(hash[key]);

    // The value named by key (a Vector3 or a Transform's), else the start with each axis that "x", "y", "z" give.
    Vector3 Target(string key, Vector3 start, Func<Transform, Vector3> ofTransform)
    {
        if (arguments[key] is Vector3 vector)
            return vector;
        if (arguments[key] is Transform other)
            return ofTransform(other);
        return new Vector3(Number(arguments, "x", start.x), Number(arguments, "y", start.y), Number(arguments, "z", start.z));
    }

    Vector3 Amount(Vector3 none) => Target("amount", none, other => other.position);

    void Begin()
    {
        running = true;
        switch (kind)
        {
            case Kind.MoveTo:
                from = isLocal ? transform.localPosition : transform.position;
                to = Target("position", from, other => isLocal ? other.localPosition : other.position);
                break;
            case Kind.MoveBy:
                from = transform.position;
                to = from + transform.rotation * Amount(Vector3.zero);
                break;
            case Kind.ScaleTo:
                from = transform.localScale;
                to = Target("scale", from, other => other.localScale);
                break;
            case Kind.ScaleBy:
                from = transform.localScale;
                Vector3 factor = Amount(Vector3.one);
                to = new Vector3(from.x * factor.x, from.y * factor.y, from.z * factor.z);
                break;
            case Kind.RotateTo:
                from = isLocal ? transform.localEulerAngles : transform.eulerAngles;
                to = Target("rotation", from, other => isLocal ? other.localEulerAngles : other.eulerAngles);
                break;
        }
    }

    void Update()
    {
        if (arguments == null)
        {
            Destroy(this);
            return;
        }
        if (!running)
        {
            delay -= Time.deltaTime;
            if (delay > 0f)
                return;
            Begin();
        }
        elapsed += Time.deltaTime;
        bool done = elapsed >= time;
        Apply(done ? to : Value(Ease(elapsed / time)));
        if (!done)
            return;
        Hashtable finished = arguments;
        arguments = null;
        Destroy(this);
        if (finished["oncomplete"] is string message)
        {
            GameObject receiver = finished["oncompletetarget"] as GameObject ?? gameObject;
            receiver.SendMessage(message, finished["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
        }
    }

    Vector3 Value(float eased)
    {
        if (kind != Kind.RotateTo)
            return Vector3.LerpUnclamped(from, to, eased);
        return new Vector3(Angle(from.x, to.x, eased), Angle(from.y, to.y, eased), Angle(from.z, to.z, eased));
    }

    // The shorter way round from one angle to the other.
    static float Angle(float from, float to, float eased)
    {
        float turn = Mathf.Repeat(to - from + 180f, 360f) - 180f;
        return from + turn * eased;
    }

    void Apply(Vector3 value)
    {
        switch (kind)
        {
            case Kind.MoveTo when isLocal:
                transform.localPosition = value;
                break;
            case Kind.MoveTo:
            case Kind.MoveBy:
                transform.position = value;
                break;
            case Kind.ScaleTo:
            case Kind.ScaleBy:
                transform.localScale = value;
                break;
            case Kind.RotateTo when isLocal:
                transform.localEulerAngles = value;
                break;
            case Kind.RotateTo:
                transform.eulerAngles = value;
                break;
        }
    }

    float Ease(float t)
    {
        switch (easeType)
        {
            case EaseType.easeInCubic:
                return t * t * t;
            case EaseType.easeOutCubic:
                return 1f - (1f - t) * (1f - t) * (1f - t);
            case EaseType.easeInOutCubic:
                return t < 0.5f ? 4f * t * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) * (2f - 2f * t) / 2f;
            case EaseType.easeOutExpo:
                return 1f - (float)Math.Pow(2, -10 * t);
            default:
                return t;
        }
    }
}
