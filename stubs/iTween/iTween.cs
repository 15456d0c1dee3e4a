// Stand-in for the iTween plug-in (global iTween): MoveTo along a path at a speed or straight to a
// position in a time, RotateTo, and Hash. Written from the scripts' use. An iTween component on
// the moved object is driven by the engine's frame loop (Update with Time.deltaTime); it holds one
// move and one rotation, and a new MoveTo/RotateTo replaces the one of its kind.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
        easeInSine,
        easeOutSine,
    }

    class Move
    {
        public Vector3[] points;      // start position, then the path nodes
        public float[] cumulative;    // distance from points[0] to each point
        public float duration, elapsed;
        public EaseType ease;
        public bool orientToPath;
        public string onComplete;
    }

    class Rotate
    {
        public Vector3 from, to;
        public float duration, elapsed;
    }

    Move move;
    Rotate rotate;

    /// <summary>Builds the argument table from name/value pairs.</summary>
    public static Hashtable Hash(params object[] args)
    {
        if (args.Length % 2 != 0)
            throw new ArgumentException("iTween.Hash needs name/value pairs");
        var table = new Hashtable(args.Length / 2);
        for (int i = 0; i < args.Length; i += 2)
            table[args[i]] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        MoveTo(target, Hash("position", position, "time", time));
    }

    /// <summary>
    /// "path" (Vector3[]) with "speed" (units a second) or "time", or "position" with "time";
    /// optional "orienttopath", "easetype", "oncomplete" (message sent to the object at the end).
    /// </summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        Vector3 start = target.transform.position;
        Vector3[] points;
        if (args.ContainsKey("path"))
        {
            var path = args["path"] as Vector3[];
            if (path == null || path.Length == 0)
            {
                Debug.LogError("iTween.MoveTo: empty or missing path for " + target.name);
                return;
            }
            points = new Vector3[path.Length + 1];
            points[0] = start;
            Array.Copy(path, 0, points, 1, path.Length);
        }
        else if (args.ContainsKey("position"))
        {
            points = new[] { start, (Vector3)args["position"] };
        }
        else
        {
            Debug.LogError("iTween.MoveTo: neither path nor position given for " + target.name);
            return;
        }

        var m = new Move { points = points, cumulative = new float[points.Length] };
        for (int i = 1; i < points.Length; i++)
            m.cumulative[i] = m.cumulative[i - 1] + Distance(points[i - 1], points[i]);
        float length = m.cumulative[points.Length - 1];

        if (args.ContainsKey("time")) m.duration = Number(args["time"]);
        else if (args.ContainsKey("speed"))
        {
            float speed = Number(args["speed"]);
            m.duration = speed > 0 ? length / speed : 0;
        }
        else m.duration = 1;

        m.ease = Ease(args["easetype"]);
        m.orientToPath = args["orienttopath"] is bool b && b;
        m.onComplete = args["oncomplete"] as string;

        Of(target).move = m;
    }

    public static void RotateTo(GameObject target, Vector3 eulerAngles, float time)
    {
        Of(target).rotate = new Rotate { from = target.transform.eulerAngles, to = eulerAngles, duration = time };
    }

    static iTween Of(GameObject target)
    {
        var tween = target.GetComponent<iTween>();
        if (tween == null) tween = target.AddComponent<iTween>();
        return tween;
    }

    void Update()
    {
        float dt = Time.deltaTime;
        if (rotate != null) StepRotate(dt);
        if (move != null) StepMove(dt);
    }

    void StepMove(float dt)
    {
        Move m = move;
        m.elapsed += dt;
        float t = m.duration > 0 ? Math.Min(m.elapsed / m.duration, 1f) : 1f;
        Vector3 before = transform.position;
        Vector3 now = t >= 1f ? m.points[m.points.Length - 1] : PointAt(m, Apply(m.ease, t));
        transform.position = now;
        if (m.orientToPath)
        {
            Vector3 dir = now - before;
            if (dir.x * dir.x + dir.z * dir.z < 1e-10f && t >= 1f && m.points.Length > 1)
                dir = m.points[m.points.Length - 1] - m.points[m.points.Length - 2];
            Face(dir);
        }
        if (t < 1f) return;

        // Done: clear first, so the oncomplete handler may start the next move.
        move = null;
        if (!string.IsNullOrEmpty(m.onComplete))
            gameObject.SendMessage(m.onComplete);
    }

    void StepRotate(float dt)
    {
        Rotate r = rotate;
        r.elapsed += dt;
        float t = r.duration > 0 ? Math.Min(r.elapsed / r.duration, 1f) : 1f;
        if (t >= 1f)
        {
            transform.eulerAngles = r.to;
            rotate = null;
            return;
        }
        transform.eulerAngles = new Vector3(
            LerpAngle(r.from.x, r.to.x, t), LerpAngle(r.from.y, r.to.y, t), LerpAngle(r.from.z, r.to.z, t));
    }

    /// <summary>Turns the object about the y axis to face the horizontal direction dir.</summary>
    void Face(Vector3 dir)
    {
        if (dir.x * dir.x + dir.z * dir.z < 1e-10f) return;
        float yaw = (float)(Math.Atan2(dir.x, dir.z) * 180.0 / Math.PI);
        Vector3 e = transform.eulerAngles;
        transform.eulerAngles = new Vector3(e.x, yaw, e.z);
    }

    static Vector3 PointAt(Move m, float fraction)
    {
        float length = m.cumulative[m.cumulative.Length - 1];
        float d = fraction * length;
        for (int i = 1; i < m.points.Length; i++)
        {
            if (d <= m.cumulative[i])
            {
                float seg = m.cumulative[i] - m.cumulative[i - 1];
                float u = seg > 0 ? (d - m.cumulative[i - 1]) / seg : 1f;
                Vector3 a = m.points[i - 1], b = m.points[i];
                return new Vector3(a.x + (b.x - a.x) * u, a.y + (b.y - a.y) * u, a.z + (b.z - a.z) * u);
            }
        }
        return m.points[m.points.Length - 1];
    }

    static float Apply(EaseType ease, float t)
    {
        switch (ease)
        {
            case EaseType.easeInSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
            case EaseType.easeOutSine: return (float)Math.Sin(t * Math.PI / 2);
            default: return t;
        }
    }

    static EaseType Ease(object value)
    {
        if (value is EaseType e) return e;
        if (value is string s && Enum.TryParse(s, out EaseType parsed)) return parsed;
        return EaseType.linear;
    }

    static float Number(object value)
    {
        return Convert.ToSingle(value);
    }

    static float Distance(Vector3 a, Vector3 b)
    {
        float dx = b.x - a.x, dy = b.y - a.y, dz = b.z - a.z;
        return (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
    }

    static float LerpAngle(float from, float to, float t)
    {
        float delta = ((to - from) % 360f + 540f) % 360f - 180f;
        return from + delta * t;
    }
}
