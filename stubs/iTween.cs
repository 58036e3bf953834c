// Replaces iTween, the tweening script for Unity that no registry serves: a tween is a component
// on its object that moves, scales or turns it over "time" seconds of the engine's frames
// (linear), and sends "onstart" and "oncomplete" by name to their targets.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear }

    string kind;
    Hashtable args;
    float time;
    float elapsed;
    Vector3[] points;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            hash[args[i]] = args[i + 1];
        }
        return hash;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, "move", args);
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, "scale", args);
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        Launch(target, "scale", Hash("scale", scale, "time", time));
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        Launch(target, "rotate", args);
    }

    // A new tween of the same kind on the same object replaces the running one.
    static void Launch(GameObject target, string kind, Hashtable args)
    {
        foreach (iTween running in target.GetComponents<iTween>())
        {
            if (running.kind == kind)
            {
                running.enabled = false;
                Destroy(running);
            }
        }
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = args;
        tween.time = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1;
    }

    void Start()
    {
        if (kind == "move")
        {
            Vector3[] path = args["path"] as Vector3[] ?? new[] { (Vector3)args["position"] };
            points = new Vector3[path.Length + 1];
            points[0] = transform.position;
            path.CopyTo(points, 1);
        }
        else if (kind == "scale")
        {
            points = new[] { transform.localScale, (Vector3)args["scale"] };
        }
        else
        {
            points = new[] { transform.rotation.eulerAngles, (Vector3)args["rotation"] };
        }
        Send("onstart");
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        // Always linear, whatever easetype is given; iTween itself defaults to easeOutExpo.
        float t = elapsed >= time ? 1 : elapsed / time;
        float along = t * (points.Length - 1);
        int i = Math.Min((int)along, points.Length - 2);
        Vector3 at = points[i] + (points[i + 1] - points[i]) * (along - i);
        if (kind == "move")
        {
            transform.position = at;
        }
        else if (kind == "scale")
        {
            transform.localScale = at;
        }
        else
        {
            transform.rotation = Quaternion.Euler(at);
        }
        if (t >= 1)
        {
            enabled = false;
            Destroy(this);
            Send("oncomplete");
        }
    }

    void Send(string callback)
    {
        if (args.Contains(callback))
        {
            GameObject target = args[callback + "target"] as GameObject ?? gameObject;
            target.SendMessage((string)args[callback], args[callback + "params"]);
        }
    }
}
