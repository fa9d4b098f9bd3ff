// Working replacement of the iTween tweening plug-in: MoveTo, ScaleTo, ColorTo and ShakePosition with
// the keys that this game passes. Each tween is a component on its object, run in scaled time.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeOutCubic }

    private string kind;
    private Hashtable args;
    private float delay;
    private float time;
    private float elapsed;
    private bool running;
    private bool done;
    private bool local;
    private EaseType ease;
    private Vector3 from;
    private Vector3 to;
    private SpriteRenderer[] renderers;
    private float[] from_a;

    public static Hashtable Hash(params object[] pairs)
    {
        Hashtable h = new Hashtable();
        for (int i = 0; i + 1 < pairs.Length; i += 2)
        {
            h[pairs[i]] = pairs[i + 1];
        }
        return h;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, "move", args); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, "scale", args); }
    public static void ColorTo(GameObject target, Hashtable args) { Launch(target, "color", args); }
    public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, "shake", args); }

    private static void Launch(GameObject target, string kind, Hashtable args)
    {
        iTween t = target.AddComponent<iTween>();
        t.kind = kind;
        t.args = args;
        t.delay = Get("delay", args, 0);
        // With no easetype the tween is linear here, while iTween's default ease is easeOutExpo.
        t.ease = args["easetype"] is string s ? (EaseType)Enum.Parse(typeof(EaseType), s) : args["easetype"] is EaseType e ? e : EaseType.linear;
    }

    private static float Get(string key, Hashtable args, float otherwise)
    {
        return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : otherwise;
    }

    /// <summary>
    /// The tween starts when its delay has passed: it ends a running tween of its kind on the object
    /// and takes where the object is as its start.
    /// </summary>
    private void Begin()
    {
        running = true;
        foreach (iTween other in gameObject.components.OfType<iTween>().Where(o => o != this && o.running && !o.done && o.kind == kind))
        {
            other.done = true;
            Destroy(other);
        }
        time = Get("time", args, 1);
        local = kind == "shake" && args["islocal"] is bool b && b;
        from = kind == "scale" ? transform.localScale : local ? transform.localPosition : transform.position;
        to = kind == "shake" ? new Vector3(Get("x", args, 0), Get("y", args, 0), 0) : new Vector3(Get("x", args, from.x), Get("y", args, from.y), from.z);
        if (kind == "move" && args.ContainsKey("speed"))
        {
            float dx = to.x - from.x, dy = to.y - from.y;
            time = (float)Math.Sqrt(dx * dx + dy * dy) / Get("speed", args, 1);
        }
        if (kind == "color")
        {
            renderers = GetComponentsInChildren<SpriteRenderer>();
            from_a = renderers.Select(r => r.color.a).ToArray();
        }
    }

    private void Update()
    {
        if (done) return;
        if (!running)
        {
            delay -= Time.deltaTime;
            if (delay > 1e-6f) return;
            Begin();
        }
        elapsed += Time.deltaTime;
        float t = time <= 0 ? 1 : Math.Min(1, elapsed / time);
        float k = ease == EaseType.linear ? t : 1 - (1 - t) * (1 - t) * (1 - t);
        Apply(k, t >= 1);
        if (t >= 1)
        {
            done = true;
            Destroy(this);
            if (args.ContainsKey("oncomplete"))
            {
                GameObject target = args["oncompletetarget"] as GameObject ?? gameObject;
                target.SendMessage((string)args["oncomplete"]);
            }
        }
    }

    private void Apply(float k, bool end)
    {
        Vector3 v = new Vector3(from.x + (to.x - from.x) * k, from.y + (to.y - from.y) * k, from.z);
        switch (kind)
        {
            case "move":
                transform.position = v;
                break;
            case "scale":
                transform.localScale = v;
                break;
            case "color":
                for (int i = 0; i < renderers.Length; i++)
                {
                    Color c = renderers[i].color;
                    // Only the alpha, from the "a" key, is tweened, while iTween's ColorTo also
                    // tweens r, g and b and takes a color key.
                    renderers[i].color = new Color(c.r, c.g, c.b, from_a[i] + (Get("a", args, from_a[i]) - from_a[i]) * k);
                }
                break;
            case "shake":
                // A random offset within the amounts, shrinking to nothing, then the start again.
                float left = end ? 0 : 1 - k;
                Vector3 shaken = from + new Vector3(UnityEngine.Random.Range(-1f, 1f) * to.x * left, UnityEngine.Random.Range(-1f, 1f) * to.y * left, 0);
                if (local)
                {
                    transform.localPosition = shaken;
                }
                else
                {
                    transform.position = shaken;
                }
                break;
        }
    }
}
