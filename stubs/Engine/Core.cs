// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform
// and coroutines. No scene is written, so a child looked up by path is made when missing and
// GetComponent<T> adds a missing T; the frame loop that drives them is in Player.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Object
    {
        public virtual string name { get; set; }

        public static Object Instantiate(Object _original)
        {
            GameObject go = _original as GameObject;
            if (go == null)
            {
                return _original;
            }
            GameObject clone = new GameObject(go.name + "(Clone)");
            foreach (Type t in go.prefabScripts)
            {
                clone.AddComponent(t);
            }
            return clone;
        }

        // Objects go at the end of the frame, with their children.
        public static void Destroy(Object _obj)
        {
            if (_obj is GameObject)
            {
                Player.destroyQueue.Add((GameObject)_obj);
            }
            else if (_obj is Component)
            {
                ((Component)_obj).gameObject.RemoveComponent((Component)_obj);
            }
        }

        public static void DontDestroyOnLoad(Object _target) { }
    }

    public class ScriptableObject : Object { }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal List<Type> prefabScripts = new List<Type>();
        internal bool destroyed;
        internal int serial;
        bool active = true;

        public GameObject(string _name) : this(_name, true) { }

        internal GameObject(string _name, bool _live)
        {
            name = _name;
            Transform t = new Transform();
            t.gameObject = this;
            components.Add(t);
            if (_live)
            {
                Player.Register(this);
            }
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool _value)
        {
            active = _value;
            if (_value)
            {
                Player.AwakeAll(this);
            }
        }

        public static GameObject Find(string _name)
        {
            return Player.live.Find(g => g.name == _name && g.activeInHierarchy);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type _type)
        {
            Component c = (Component)Activator.CreateInstance(_type, true);
            c.gameObject = this;
            components.Add(c);
            Player.Attach(c);
            return c;
        }

        internal void RemoveComponent(Component _c)
        {
            components.Remove(_c);
            Player.Detach(_c);
        }

        internal Component Find(Type _type)
        {
            return components.Find(c => _type.IsInstanceOfType(c));
        }

        public T GetComponent<T>() where T : Component
        {
            T c = (T)Find(typeof(T));
            return c != null ? c : AddComponent<T>();
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : AddComponent<T>();
        }

        public T[] GetComponentsInChildren<T>() where T : Component
        {
            List<T> list = new List<T>();
            Collect(this, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject _go, List<T> _list) where T : Component
        {
            if (!_go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in _go.components)
            {
                if (c is T)
                {
                    _list.Add((T)c);
                }
            }
            foreach (Transform child in _go.transform.children)
            {
                Collect(child.gameObject, _list);
            }
        }

        // Runs the named method on every script of this object that has it.
        public void SendMessage(string _method, object _value = null)
        {
            foreach (Component c in components.ToArray())
            {
                MethodInfo m = Player.FindMethod(c.GetType(), _method);
                if (m != null)
                {
                    m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { _value });
                }
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() where T : Component { return gameObject.GetComponentsInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        internal bool awoken, started, detached;
    }

    public class YieldInstruction { }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal float waitUntil;
        internal bool done;

        // Runs until the next yield that has to wait, or the end.
        internal void Step()
        {
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                if (!top.MoveNext())
                {
                    stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator)
                {
                    stack.Push((IEnumerator)y);
                    continue;
                }
                waitFor = y;
                if (y is WaitForSeconds)
                {
                    waitUntil = Time.time + ((WaitForSeconds)y).seconds;
                }
                return;
            }
            done = true;
        }

        // WWW is done when made, so only a wait for seconds holds a coroutine past the next frame.
        internal bool Ready()
        {
            return !(waitFor is WaitForSeconds) || Time.time >= waitUntil;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float _seconds) { seconds = _seconds; }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator _routine)
        {
            Coroutine c = new Coroutine();
            c.owner = this;
            c.stack.Push(_routine);
            c.Step();
            if (!c.done)
            {
                Player.coroutines.Add(c);
            }
            return c;
        }
    }

    public class Transform : Component
    {
        Transform mParent;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        // Setting the parent keeps the world pose, as in Unity.
        public Transform parent
        {
            get { return mParent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform _parent, bool _worldPositionStays = true)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            if (mParent != null)
            {
                mParent.children.Remove(this);
            }
            mParent = _parent;
            if (mParent != null)
            {
                mParent.children.Add(this);
            }
            if (_worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = mParent != null ? mParent.lossyScale : Vector3.one;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
        }

        static float Div(float a, float b) { return b == 0 ? a : a / b; }

        public int childCount { get { return children.Count; } }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return mParent != null ? mParent.TransformPoint(localPosition) : localPosition; }
            set { localPosition = mParent != null ? mParent.InverseTransformPoint(value) : value; }
        }

        public Quaternion rotation
        {
            get { return mParent != null ? mParent.rotation * localRotation : localRotation; }
            set { localRotation = mParent != null ? Quaternion.Inverse(mParent.rotation) * value : value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return mParent != null ? Vector3.Scale(mParent.lossyScale, localScale) : localScale; }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 _p)
        {
            Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, _p);
            return mParent != null ? mParent.TransformPoint(local) : local;
        }

        public Vector3 InverseTransformPoint(Vector3 _p)
        {
            Vector3 local = (mParent != null ? mParent.InverseTransformPoint(_p) : _p) - localPosition;
            local = Quaternion.Inverse(localRotation) * local;
            return new Vector3(Div(local.x, localScale.x), Div(local.y, localScale.y), Div(local.z, localScale.z));
        }

        public void Rotate(Vector3 _eulers, Space _relativeTo = Space.Self)
        {
            Quaternion q = Quaternion.Euler(_eulers);
            if (_relativeTo == Space.Self)
            {
                localRotation = localRotation * q;
            }
            else
            {
                rotation = q * rotation;
            }
        }

        public void RotateAround(Vector3 _point, Vector3 _axis, float _angle)
        {
            Quaternion q = Quaternion.AngleAxis(_angle, _axis);
            position = _point + q * (position - _point);
            rotation = q * rotation;
        }

        // A path "A/B/C" below this transform; a missing step is made, since no scene defines them.
        public Transform FindChild(string _path)
        {
            Transform t = this;
            foreach (string part in _path.Split('/'))
            {
                Transform next = t.children.Find(c => c.gameObject.name == part && !c.gameObject.destroyed);
                if (next == null)
                {
                    next = new GameObject(part).transform;
                    next.SetParent(t, false);
                }
                t = next;
            }
            return t;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string _menu) { } }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public RequireComponent(Type _type) { } }
}

