// Stand-in for iTween (the global iTween class): the calls the client makes. Each tween is an
// iTween component on the animated object that moves a value from its start to its end over the
// given time, frame by frame, eased; at the end it sets the end value exactly, sends the
// "oncomplete" message (to "oncompletetarget", else to the object itself) and removes itself.
// "...From" tweens jump to the given value and go back to the present one; punch and shake tweens
// swing around the present value and come back to it. A new tween of one kind on an object stops
// the one of that kind still running there (without its message). Paths are Catmull-Rom curves through the
// points.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
        easeInQuad,
        easeOutQuad
    }

    private enum Kind
    {
        Scale,
        Rotate,
        Move,
        Audio,
        PunchPosition,
        PunchRotation,
        PunchScale,
        ShakeScale
    }

    private Kind _kind;
    private Vector3 _from;
    private Vector3 _to;
    private float _time;
    private float _elapsed;
    private bool _isLocal;
    private EaseType _ease;
    private string _onComplete;
    private GameObject _onCompleteTarget;
    private AudioSource _audio;
    private bool _stopped;

    /// <summary>Pairs of key and value, e.g. Hash("time", 1f, "islocal", true).</summary>
    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0)
        {
            Debug.LogError("iTween.Hash needs an even number of arguments.");
            return table;
        }
        for (int i = 0; i < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    // Scale

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Vector3 current = target.transform.localScale;
        Start(target, Kind.Scale, current, Target(args, "scale", current), args);
    }

    public static void ScaleFrom(GameObject target, Hashtable args)
    {
        Vector3 current = target.transform.localScale;
        Start(target, Kind.Scale, Target(args, "scale", current), current, args);
    }

    public static void ScaleFrom(GameObject target, Vector3 scale, float time)
    {
        ScaleFrom(target, Hash("scale", scale, "time", time));
    }

    // Rotation (Euler angles in degrees)

    public static void RotateTo(GameObject target, Hashtable args)
    {
        Vector3 current = Angles(target.transform, IsLocal(args));
        Vector3 end = Target(args, "rotation", current);
        Start(target, Kind.Rotate, current, NearAngles(current, end), args);
    }

    public static void RotateFrom(GameObject target, Hashtable args)
    {
        Vector3 current = Angles(target.transform, IsLocal(args));
        Vector3 start = Target(args, "rotation", current);
        Start(target, Kind.Rotate, NearAngles(current, start), current, args);
    }

    // Position

    public static void MoveTo(GameObject target, Hashtable args)
    {
        bool isLocal = IsLocal(args);
        Vector3 current = isLocal ? target.transform.localPosition : target.transform.position;
        Start(target, Kind.Move, current, Target(args, "position", current), args);
    }

    // Punch and shake: "amount" is the largest swing

    public static void PunchPosition(GameObject target, Hashtable args)
    {
        Vector3 current = target.transform.localPosition;
        Start(target, Kind.PunchPosition, current, Amount(args), args);
    }

    public static void PunchRotation(GameObject target, Vector3 amount, float time)
    {
        Vector3 current = target.transform.localEulerAngles;
        Start(target, Kind.PunchRotation, current, amount, Hash("time", time));
    }

    public static void PunchScale(GameObject target, Vector3 amount, float time)
    {
        Vector3 current = target.transform.localScale;
        Start(target, Kind.PunchScale, current, amount, Hash("time", time));
    }

    public static void ShakeScale(GameObject target, Vector3 amount, float time)
    {
        Vector3 current = target.transform.localScale;
        Start(target, Kind.ShakeScale, current, amount, Hash("time", time));
    }

    // Audio: x is the volume, y the pitch of the object's AudioSource

    public static void AudioTo(GameObject target, float volume, float pitch, float time)
    {
        AudioSource source = target.GetComponent<AudioSource>();
        if (source == null)
        {
            Debug.LogError("iTween.AudioTo: no AudioSource on " + target.name);
            return;
        }
        Start(target, Kind.Audio, new Vector3(source.volume, source.pitch, 0f), new Vector3(volume, pitch, 0f), Hash("time", time));
    }

    public static void AudioFrom(GameObject target, float volume, float pitch, float time)
    {
        AudioSource source = target.GetComponent<AudioSource>();
        if (source == null)
        {
            Debug.LogError("iTween.AudioFrom: no AudioSource on " + target.name);
            return;
        }
        Vector3 current = new Vector3(source.volume, source.pitch, 0f);
        source.volume = volume;
        source.pitch = pitch;
        Start(target, Kind.Audio, new Vector3(volume, pitch, 0f), current, Hash("time", time));
    }

    // Paths

    /// <summary>The point at percent (0 to 1) along the curve through the path's points.</summary>
    public static Vector3 PointOnPath(Transform[] path, float percent)
    {
        var points = new Vector3[path.Length];
        for (int i = 0; i < path.Length; i++)
        {
            points[i] = path[i].position;
        }
        return PointOnCurve(points, percent);
    }

    public static void PutOnPath(GameObject target, Transform[] path, float percent)
    {
        target.transform.position = PointOnPath(path, percent);
    }

    /// <summary>Turns the object toward the point, covering the turn in about the given time.</summary>
    public static void LookUpdate(GameObject target, Vector3 looktarget, float time)
    {
        Transform transform = target.transform;
        Vector3 direction = looktarget - transform.position;
        if (direction.sqrMagnitude < 1e-10f)
            return;
        Quaternion wanted = Quaternion.LookRotation(direction);
        float t = time > 0f ? Mathf.Clamp01(Time.deltaTime / time) : 1f;
        transform.rotation = Quaternion.Slerp(transform.rotation, wanted, t);
    }

    /// <summary>Editor gizmo drawing; nothing is drawn here.</summary>
    public static void DrawPath(Transform[] path, Color color)
    {
    }

    // Running tweens

    private static void Start(GameObject target, Kind kind, Vector3 from, Vector3 to, Hashtable args)
    {
        foreach (iTween running in target.GetComponents<iTween>())
        {
            if (running._kind == kind && !running._stopped)
            {
                running.Stop();
            }
        }

        iTween tween = target.AddComponent<iTween>();
        tween._kind = kind;
        tween._from = from;
        tween._to = to;
        tween._time = args.ContainsKey("time") ? ToFloat(args["time"]) : 1f;
        tween._isLocal = IsLocal(args);
        tween._ease = args.ContainsKey("easetype") ? ToEase(args["easetype"]) : EaseType.easeOutQuad;
        tween._onComplete = args.ContainsKey("oncomplete") ? (string)args["oncomplete"] : null;
        tween._onCompleteTarget = args.ContainsKey("oncompletetarget") ? (GameObject)args["oncompletetarget"] : target;
        tween._audio = kind == Kind.Audio ? target.GetComponent<AudioSource>() : null;
        tween.Apply(0f);
    }

    private void Update()
    {
        if (_stopped)
            return;
        if (_time <= 0f)
        {
            Finish();
            return;
        }
        _elapsed += Time.deltaTime;
        if (_elapsed >= _time)
        {
            Finish();
            return;
        }
        Apply(_elapsed / _time);
    }

    private void Finish()
    {
        Apply(1f);
        Stop();
        if (_onComplete != null && _onCompleteTarget != null)
        {
            _onCompleteTarget.SendMessage(_onComplete, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>Ends the tween where it is, without its message.</summary>
    private void Stop()
    {
        _stopped = true;
        Destroy(this);
    }

    /// <summary>Sets the animated value for progress t (0 to 1).</summary>
    private void Apply(float t)
    {
        Transform transform = gameObject.transform;
        switch (_kind)
        {
            case Kind.Scale:
                transform.localScale = Vector3.LerpUnclamped(_from, _to, Ease(t));
                break;
            case Kind.Rotate:
                Vector3 angles = Vector3.LerpUnclamped(_from, _to, Ease(t));
                if (_isLocal)
                    transform.localEulerAngles = angles;
                else
                    transform.eulerAngles = angles;
                break;
            case Kind.Move:
                Vector3 position = Vector3.LerpUnclamped(_from, _to, Ease(t));
                if (_isLocal)
                    transform.localPosition = position;
                else
                    transform.position = position;
                break;
            case Kind.Audio:
                if (_audio != null)
                {
                    Vector3 values = Vector3.LerpUnclamped(_from, _to, Ease(t));
                    _audio.volume = values.x;
                    _audio.pitch = values.y;
                }
                break;
            case Kind.PunchPosition:
                transform.localPosition = _from + _to * Punch(t);
                break;
            case Kind.PunchRotation:
                transform.localEulerAngles = _from + _to * Punch(t);
                break;
            case Kind.PunchScale:
                transform.localScale = _from + _to * Punch(t);
                break;
            case Kind.ShakeScale:
                Vector3 shake = t >= 1f ? Vector3.zero : Vector3.Scale(_to, UnityEngine.Random.insideUnitSphere) * (1f - t);
                transform.localScale = _from + shake;
                break;
        }
    }

    private float Ease(float t)
    {
        switch (_ease)
        {
            case EaseType.easeInQuad:
                return t * t;
            case EaseType.easeOutQuad:
                return t * (2f - t);
            default:
                return t;
        }
    }

    /// <summary>A swing that dies away: three half waves, 0 at both ends.</summary>
    private static float Punch(float t)
    {
        if (t <= 0f || t >= 1f)
            return 0f;
        return Mathf.Sin(t * Mathf.PI * 3f) * (1f - t);
    }

    // Arguments

    private static bool IsLocal(Hashtable args)
    {
        return args.ContainsKey("islocal") && (bool)args["islocal"];
    }

    /// <summary>The end value: the Vector3 under key, else the current value with any of "x", "y", "z" replaced.</summary>
    private static Vector3 Target(Hashtable args, string key, Vector3 current)
    {
        if (args.ContainsKey(key))
            return (Vector3)args[key];
        Vector3 result = current;
        if (args.ContainsKey("x"))
            result.x = ToFloat(args["x"]);
        if (args.ContainsKey("y"))
            result.y = ToFloat(args["y"]);
        if (args.ContainsKey("z"))
            result.z = ToFloat(args["z"]);
        return result;
    }

    private static Vector3 Amount(Hashtable args)
    {
        return Target(args, "amount", Vector3.zero);
    }

    private static Vector3 Angles(Transform transform, bool isLocal)
    {
        return isLocal ? transform.localEulerAngles : transform.eulerAngles;
    }

    /// <summary>The end angles moved by whole turns to lie within half a turn of the start, so the shorter way is taken.</summary>
    private static Vector3 NearAngles(Vector3 start, Vector3 end)
    {
        return new Vector3(
            start.x + Mathf.DeltaAngle(start.x, end.x),
            start.y + Mathf.DeltaAngle(start.y, end.y),
            start.z + Mathf.DeltaAngle(start.z, end.z));
    }

    private static float ToFloat(object value)
    {
        return Convert.ToSingle(value);
    }

    private static EaseType ToEase(object value)
    {
        if (value is EaseType)
            return (EaseType)value;
        return (EaseType)Enum.Parse(typeof(EaseType), value.ToString(), true);
    }

    /// <summary>Catmull-Rom curve through the points, with the end points doubled.</summary>
    private static Vector3 PointOnCurve(Vector3[] points, float percent)
    {
        if (points.Length == 0)
            return Vector3.zero;
        if (points.Length == 1)
            return points[0];

        int sections = points.Length - 1;
        float u = Mathf.Clamp01(percent) * sections;
        int i = Mathf.Min(Mathf.FloorToInt(u), sections - 1);
        float t = u - i;

        Vector3 p0 = points[Mathf.Max(i - 1, 0)];
        Vector3 p1 = points[i];
        Vector3 p2 = points[i + 1];
        Vector3 p3 = points[Mathf.Min(i + 2, points.Length - 1)];

        float t2 = t * t;
        float t3 = t2 * t;
        return 0.5f * ((2f * p1) + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
    }
}
