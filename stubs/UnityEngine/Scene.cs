// Stands in for the Unity engine's scene: the object registry, activation messages, destruction and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Scene
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        static readonly List<(Object obj, float time)> s_DestroyQueue = new List<(Object, float)>();
        internal static int s_PrefabBuild;

        internal static void Add(GameObject go)
        {
            go.m_IsPrefab = s_PrefabBuild > 0;
            if (!go.m_IsPrefab) s_Objects.Add(go);
        }
        internal static IEnumerable<GameObject> Objects() => s_Objects.Where(g => !g.m_Destroyed).ToArray();

        // Brings one component's Awake / OnEnable / OnDisable up to date with its object's state.
        internal static void Refresh(Component c)
        {
            if (c.m_Destroyed || c.m_GameObject.m_IsPrefab) return;
            bool inHierarchy = c.m_GameObject.activeInHierarchy;
            var mb = c as MonoBehaviour;
            if (inHierarchy && !c.m_Awoken)
            {
                c.m_Awoken = true;
                if (mb != null) { s_Behaviours.Add(mb); Messages.Call(mb, "Awake"); }
                if (c.m_Destroyed) return;
                inHierarchy = c.m_GameObject.activeInHierarchy;
            }
            bool active = inHierarchy && c.IsEnabled && !c.m_Destroyed;
            if (active == c.m_Active) return;
            c.m_Active = active;
            if (mb == null) return;
            if (active)
            {
                Messages.Call(mb, "OnEnable");
                if (!mb.m_Started && !mb.m_StartQueued) { mb.m_StartQueued = true; s_StartQueue.Add(mb); }
            }
            else
            {
                if (!inHierarchy) Coroutines.Stop(mb, co => true);
                Messages.Call(mb, "OnDisable");
            }
        }
        internal static void RefreshTree(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray()) Refresh(c);
            foreach (var child in go.transform.m_Children.ToArray()) RefreshTree(child.gameObject);
        }

        internal static void QueueDestroy(Object obj, float t) => s_DestroyQueue.Add((obj, Time.time + t));
        internal static void FlushDestroys()
        {
            var due = s_DestroyQueue.Where(d => d.time <= Time.time).ToList();
            s_DestroyQueue.RemoveAll(d => d.time <= Time.time);
            foreach (var d in due) if (d.obj) DestroyNow(d.obj);
        }
        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                var comps = new List<Component>();
                Gather(go, comps);
                foreach (var c in comps) Disable(c);
                foreach (var c in comps) Kill(c);
                go.transform.m_Parent?.m_Children.Remove(go.transform);
                MarkDead(go);
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted.");
            else if (obj is Component c)
            {
                Disable(c);
                Kill(c);
                c.m_GameObject.m_Components.Remove(c);
            }
            else { obj.m_Destroyed = true; obj.OnEngineDestroy(); }
        }
        static void Gather(GameObject go, List<Component> list)
        {
            list.AddRange(go.m_Components);
            foreach (var child in go.transform.m_Children) Gather(child.gameObject, list);
        }
        static void MarkDead(GameObject go)
        {
            go.m_Destroyed = true;
            s_Objects.Remove(go);
            foreach (var child in go.transform.m_Children) MarkDead(child.gameObject);
        }
        static void Disable(Component c)
        {
            if (!c.m_Active) return;
            c.m_Active = false;
            if (c is MonoBehaviour mb) { Coroutines.Stop(mb, co => true); Messages.Call(mb, "OnDisable"); }
        }
        static void Kill(Component c)
        {
            if (c.m_Destroyed) return;
            c.m_Destroyed = true;
            if (c is MonoBehaviour mb)
            {
                Coroutines.Stop(mb, co => true);
                Invokes.Cancel(mb, null);
                if (mb.m_Awoken) Messages.Call(mb, "OnDestroy");
            }
            c.OnEngineDestroy();
        }

        internal static void DestroyAll(bool keepDontDestroy)
        {
            foreach (var go in Objects().Where(g => g.transform.parent == null && !(keepDontDestroy && g.m_DontDestroy)))
                if (go) DestroyNow(go);
            if (!keepDontDestroy)
            {
                s_Objects.Clear(); s_Behaviours.Clear(); s_StartQueue.Clear(); s_DestroyQueue.Clear();
            }
        }

        // --- Instantiate: a copy of the tree, its components' serialized fields copied and references into the tree remapped.
        internal static Object Clone(Object original, Transform parent, Vector3? pos, Quaternion? rot)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                var m = new Dictionary<object, object> { [original] = copy };
                CopyFields(original, copy, m, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>();
            var root = CloneTree(srcGo, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map, 0);
            root.name = srcGo.name + "(Clone)";
            var t = root.transform;
            if (parent != null) t.SetParent(parent, false);
            if (pos.HasValue) t.position = pos.Value;
            if (rot.HasValue) t.rotation = rot.Value;
            RefreshTree(root);
            return (Object)map[original];
        }
        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(true) { name = src.name, tag = src.tag, layer = src.layer, m_ActiveSelf = src.m_ActiveSelf };
            Add(go);
            map[src] = go;
            var st = src.transform;
            var t = new Transform { localPosition = st.localPosition, localRotation = st.localRotation, localScale = st.localScale };
            go.AttachTransform(t);
            map[st] = t;
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_GameObject = go;
                go.m_Components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in st.m_Children)
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.m_Parent = t;
                t.m_Children.Add(cc.transform);
            }
            return go;
        }

        static readonly Assembly s_StandIns = typeof(Scene).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        // Game types copy what Unity serializes (public or [SerializeField]); stand-in types copy every field but [NonSerialized].
        internal static FieldInfo[] CopiedFields(Type type)
        {
            if (s_Fields.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                 && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (t.Assembly == s_StandIns || (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))) list.Add(f);
                }
            return s_Fields[type] = list.ToArray();
        }
        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            foreach (var f in CopiedFields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }
        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (depth > 8) return v;
            var type = v.GetType();
            if (v is Array arr)
            {
                var a = (Array)arr.Clone();
                for (int i = 0; i < a.Length; i++) a.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(type);
                foreach (var e in (IList)v) l.Add(CopyValue(e, map, depth + 1));
                return l;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !type.IsValueType && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var copy = Activator.CreateInstance(type);
                CopyFields(v, copy, map, depth + 1);
                return copy;
            }
            // A value of any other type, such as a Dictionary or a class without [Serializable],
            // is shared by reference between the original and the clone. Unity does not serialize
            // such fields, so its clone keeps the value the field was initialized with.
            return v;
        }
    }
}
