// Stand-in for iTween: PunchScale, RotateTo (with its oncomplete message) and Stop, each a component
// that the frame loop drives until it is done.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    enum Kind { Punch, Rotate }

    Kind kind;
    float time, elapsed;
    Vector3 from, to, amount;
    Hashtable args;

    // A new punch ends the running one but keeps the scale it started from.
    public static void PunchScale(GameObject _target, Vector3 _amount, float _time)
    {
        iTween old = Running(_target, Kind.Punch);
        iTween tw = _target.AddComponent<iTween>();
        tw.kind = Kind.Punch;
        tw.from = old != null ? old.from : _target.transform.localScale;
        tw.amount = _amount;
        tw.time = _time;
        if (old != null) _target.RemoveComponent(old);
    }

    public static void RotateTo(GameObject _target, Hashtable _args)
    {
        iTween old = Running(_target, Kind.Rotate);
        if (old != null) _target.RemoveComponent(old);
        iTween tw = _target.AddComponent<iTween>();
        tw.kind = Kind.Rotate;
        tw.args = _args;
        tw.from = _target.transform.eulerAngles;
        tw.to = (Vector3)_args["rotation"];
        tw.time = _args.ContainsKey("time") ? (float)_args["time"] : 1f;
    }

    public static void Stop(GameObject _target)
    {
        foreach (Component tw in _target.components.FindAll(c => c is iTween))
        {
            _target.RemoveComponent(tw);
        }
    }

    static iTween Running(GameObject _target, Kind _kind)
    {
        return (iTween)_target.components.Find(c => c is iTween && ((iTween)c).kind == _kind);
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float f = Mathf.Clamp01(elapsed / time);
        if (kind == Kind.Punch)
        {
            transform.localScale = from + amount * (Mathf.Sin(f * Mathf.PI * 3f) * (1f - f));
        }
        else
        {
            // Linear in time. iTween itself eases by default and reads keys such as delay and
            // easetype, which this stub ignores.
            transform.eulerAngles = new Vector3(Mathf.LerpAngle(from.x, to.x, f), Mathf.LerpAngle(from.y, to.y, f), Mathf.LerpAngle(from.z, to.z, f));
        }
        if (f < 1f) return;
        gameObject.RemoveComponent(this);
        if (kind == Kind.Punch)
        {
            transform.localScale = from;
        }
        else if (args.ContainsKey("oncomplete"))
        {
            GameObject target = args.ContainsKey("oncompletetarget") ? (GameObject)args["oncompletetarget"] : gameObject;
            target.SendMessage((string)args["oncomplete"], args["oncompleteparams"]);
        }
    }
}
