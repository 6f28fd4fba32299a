// Stand-in for NGUI: widgets, panels, buttons, toggles, sliders, event listeners, EventDelegate,
// NGUITools and the tweens. Nothing is drawn; a widget keeps what it would show, clicks and drags
// arrive as the OnClick / OnDragStart / OnDrag / OnDragEnd messages that Player sends.
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();
    public Callback callback;

    public EventDelegate(Callback _call) { callback = _call; }

    public void Execute()
    {
        if (callback != null) callback();
    }

    public static EventDelegate Set(List<EventDelegate> _list, Callback _call)
    {
        _list.Clear();
        return Add(_list, _call);
    }

    public static EventDelegate Add(List<EventDelegate> _list, Callback _call)
    {
        EventDelegate d = _list.Find(e => e.callback == _call);
        if (d == null)
        {
            d = new EventDelegate(_call);
            _list.Add(d);
        }
        return d;
    }

    // Runs what the list holds now; delegates added meanwhile wait for the next time.
    public static void Execute(List<EventDelegate> _list)
    {
        foreach (EventDelegate d in _list.ToArray())
        {
            d.Execute();
        }
    }
}

public class UIAtlas : MonoBehaviour { }

public class UIDrawCall
{
    public int renderQueue;
}

public class UIGeometry
{
    public List<Vector3> verts = new List<Vector3>();
    public List<Vector2> uvs = new List<Vector2>();
    public List<Color> cols = new List<Color>();
    public List<Vector3> rtpVerts = new List<Vector3>();

    public void ApplyTransform(Matrix4x4 _widgetToPanel)
    {
        rtpVerts = new List<Vector3>(verts);
    }
}

public class UIWidget : MonoBehaviour
{
    public delegate void OnDimensionsChanged();
    public OnDimensionsChanged onChange;
    public Color color = Color.white;
    public int depth;
    public UIGeometry geometry = new UIGeometry();
    protected bool mChanged = true;
    protected bool fillGeometry = true;
    int mWidth = 100;
    int mHeight = 100;
    Texture mTexture;
    Material mMaterial;

    protected virtual void Awake() { }

    public float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }

    public int width
    {
        get { return mWidth; }
        set { if (mWidth != value) { mWidth = value; DimensionsChanged(); } }
    }

    public int height
    {
        get { return mHeight; }
        set { if (mHeight != value) { mHeight = value; DimensionsChanged(); } }
    }

    void DimensionsChanged()
    {
        if (onChange != null) onChange();
    }

    // The queue of the panel's draw call, after NGUI's starting queue of 3000.
    public UIDrawCall drawCall
    {
        get { return new UIDrawCall { renderQueue = 3000 + Player.PanelDepth(gameObject) + depth }; }
    }

    public virtual Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
    public virtual Material material { get { return mMaterial; } set { mMaterial = value; } }

    public void MarkAsChanged() { mChanged = true; }
    // No atlas holds real sizes, so a widget keeps its size.
    public void MakePixelPerfect() { }
}

public class UISprite : UIWidget
{
    public string spriteName = string.Empty;
    public UIAtlas atlas;
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
}

public class UITexture : UIWidget
{
    public Rect uvRect = new Rect(0, 0, 1, 1);
}

public class UI2DSprite : UIWidget { }

public class UIPanel : MonoBehaviour
{
    public int depth;
    public Texture2D clipTexture;
}

public class UIGrid : MonoBehaviour { }

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();
    public Color defaultColor = Color.white;
    public Color hover = Color.white;
    public Color pressed = Color.white;

    void OnClick() { EventDelegate.Execute(onClick); }
}

public class UIEventTrigger : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    void OnClick() { EventDelegate.Execute(onClick); }
}

public class UIToggle : MonoBehaviour
{
    public static UIToggle current;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    bool mValue;

    // Toggles under one parent form a group (the prefab's group setting): turning one on turns the
    // others off first. Every set runs onChange.
    public bool value
    {
        get { return mValue; }
        set
        {
            if (value && transform.parent != null)
            {
                foreach (Transform sibling in transform.parent.children.ToArray())
                {
                    UIToggle other = (UIToggle)sibling.gameObject.Find(typeof(UIToggle));
                    if (other != null && other != this && other.mValue)
                    {
                        other.value = false;
                    }
                }
            }
            mValue = value;
            UIToggle prev = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = prev;
        }
    }

    void OnClick() { value = true; }
}

public class UIProgressBar : MonoBehaviour
{
    public List<EventDelegate> onChange = new List<EventDelegate>();
    float mValue = 1f;
    UIWidget mForeground;

    public float value
    {
        get { return mValue; }
        set
        {
            mValue = Mathf.Clamp01(value);
            EventDelegate.Execute(onChange);
        }
    }

    public UIWidget foregroundWidget
    {
        get { return mForeground ?? (mForeground = transform.FindChild("Foreground").GetComponent<UISprite>()); }
    }
}

public class UISlider : UIProgressBar { }

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);
    public VoidDelegate onClick;
    public VoidDelegate onDragStart;
    public VectorDelegate onDrag;
    public VoidDelegate onDragEnd;

    public static UIEventListener Get(GameObject _go) { return _go.GetComponent<UIEventListener>(); }

    void OnClick() { if (onClick != null) onClick(gameObject); }
    void OnDragStart() { if (onDragStart != null) onDragStart(gameObject); }
    void OnDrag(Vector2 _delta) { if (onDrag != null) onDrag(gameObject, _delta); }
    void OnDragEnd() { if (onDragEnd != null) onDragEnd(gameObject); }
}

public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public Vector2 pos;
    }

    public static MouseOrTouch currentTouch = new MouseOrTouch();
}

public class UIPlaySound : MonoBehaviour
{
    public AudioClip audioClip;

    void OnClick() { NGUITools.PlaySound(audioClip); }
}

public static class NGUITools
{
    public static void SetActive(GameObject _go, bool _state)
    {
        if (_go != null) _go.SetActive(_state);
    }

    public static bool GetActive(GameObject _go) { return _go != null && _go.activeInHierarchy; }

    public static T AddChild<T>(GameObject _parent) where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.transform.SetParent(_parent.transform, false);
        return go.AddComponent<T>();
    }

    public static void MarkParentAsChanged(GameObject _go) { }

    // Plays on a source of the first camera, where NGUI keeps its listener.
    public static AudioSource PlaySound(AudioClip _clip)
    {
        Camera cam = Camera.main;
        if (_clip == null || cam == null) return null;
        AudioSource source = cam.GetComponent<AudioSource>();
        source.clip = _clip;
        source.loop = false;
        source.Play();
        return source;
    }
}

public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, BounceOut }
    public enum Style { Once, Loop, PingPong }

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public float delay;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    float elapsed;

    // Reuses the object's tween of that kind: it starts again from where the object is now.
    public static T Begin<T>(GameObject _go, float _duration) where T : UITweener
    {
        T tw = _go.GetComponent<T>();
        tw.duration = _duration;
        tw.style = Style.Once;
        tw.elapsed = 0f;
        tw.enabled = true;
        return tw;
    }

    public void SetOnFinished(EventDelegate.Callback _call) { EventDelegate.Set(onFinished, _call); }

    public void ResetToBeginning()
    {
        elapsed = 0f;
        OnUpdate(0f);
    }

    public void PlayForward() { enabled = true; }

    void Update()
    {
        elapsed += Time.deltaTime;
        if (elapsed < delay) return;
        float t = duration > 0f ? (elapsed - delay) / duration : 1f;
        if (style == Style.Loop)
        {
            OnUpdate(Mathf.Repeat(t, 1f));
        }
        else if (style == Style.PingPong)
        {
            float p = Mathf.Repeat(t, 2f);
            OnUpdate(p > 1f ? 2f - p : p);
        }
        else if (t < 1f)
        {
            OnUpdate(t);
        }
        else
        {
            OnUpdate(1f);
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
    }

    protected abstract void OnUpdate(float _factor);
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;

    public static TweenPosition Begin(GameObject _go, float _duration, Vector3 _pos)
    {
        TweenPosition tw = Begin<TweenPosition>(_go, _duration);
        tw.from = _go.transform.localPosition;
        tw.to = _pos;
        return tw;
    }

    protected override void OnUpdate(float _f) { transform.localPosition = Vector3.Lerp(from, to, _f); }
}

public class TweenScale : UITweener
{
    public Vector3 from, to;

    public static TweenScale Begin(GameObject _go, float _duration, Vector3 _scale)
    {
        TweenScale tw = Begin<TweenScale>(_go, _duration);
        tw.from = _go.transform.localScale;
        tw.to = _scale;
        return tw;
    }

    protected override void OnUpdate(float _f) { transform.localScale = Vector3.Lerp(from, to, _f); }
}

public class TweenAlpha : UITweener
{
    public float from = 1f, to = 1f;

    public static TweenAlpha Begin(GameObject _go, float _duration, float _alpha)
    {
        TweenAlpha tw = Begin<TweenAlpha>(_go, _duration);
        tw.from = _go.GetComponent<UIWidget>().alpha;
        tw.to = _alpha;
        return tw;
    }

    protected override void OnUpdate(float _f) { GetComponent<UIWidget>().alpha = Mathf.Lerp(from, to, _f); }
}

// Moves the object from where it stood at Begin to wherever the target stands now.
public class TweenTransform : UITweener
{
    public Transform to;
    Vector3 fromPos, fromScale;
    Quaternion fromRot;

    public static TweenTransform Begin(GameObject _go, float _duration, Transform _to)
    {
        TweenTransform tw = Begin<TweenTransform>(_go, _duration);
        tw.to = _to;
        tw.fromPos = _go.transform.position;
        tw.fromRot = _go.transform.rotation;
        tw.fromScale = _go.transform.localScale;
        return tw;
    }

    protected override void OnUpdate(float _f)
    {
        if (to == null) return;
        transform.position = Vector3.Lerp(fromPos, to.position, _f);
        transform.localScale = Vector3.Lerp(fromScale, to.localScale, _f);
        if (_f >= 1f) transform.rotation = to.rotation;
        else if (_f <= 0f) transform.rotation = fromRot;
    }
}
