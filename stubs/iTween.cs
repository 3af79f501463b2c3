// Stand-in for iTween: MoveTo moves the target's position linearly over "time" seconds of scaled
// time, then sends "oncomplete" to "oncompletetarget"; Stop, Pause and Resume act on the target.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear }

    private Vector3 from, to;
    private float duration, elapsed;
    private bool paused;
    private GameObject completeTarget;
    private string complete;

    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable();
        for (var i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
        return hash;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        var tween = target.AddComponent<iTween>();
        tween.from = target.transform.position;
        tween.to = (Vector3)args["position"];
        tween.duration = Convert.ToSingle(args["time"]);
        tween.completeTarget = args["oncompletetarget"] as GameObject ?? target;
        tween.complete = args["oncomplete"] as string;
    }

    private void Update()
    {
        if (paused) return;
        elapsed += Time.deltaTime;
        // Progress here is always linear and any "easetype" entry is ignored. Real iTween eases
        // every move, using easeOutExpo unless another ease is given.
        var k = duration <= 0f ? 1f : Mathf.Min(1f, elapsed / duration);
        transform.position = from + (to - from) * k;
        if (k < 1f) return;
        Destroy(this);
        if (complete != null) completeTarget.SendMessage(complete);
    }

    public static void Stop(GameObject target) { foreach (var t in target.GetComponents<iTween>()) Destroy(t); }
    public static void Pause(GameObject target) { foreach (var t in target.GetComponents<iTween>()) t.paused = true; }
    public static void Resume(GameObject target) { foreach (var t in target.GetComponents<iTween>()) t.paused = false; }
}
