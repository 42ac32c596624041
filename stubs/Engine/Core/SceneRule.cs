// Stand-in for what Unity's scene and prefab files held: serialized fields filled by rule or from views, placeholder prefabs and art, Instantiate's copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    static class SceneRule
    {
        static readonly Assembly Engine = typeof(SceneRule).Assembly;
        static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();
        [ThreadStatic] static string _pendingView;
        [ThreadStatic] static JObject _pendingJson;

        internal static void Clear() { _prefabs.Clear(); _assets.Clear(); }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        static IEnumerable<FieldInfo> GameFields(Type t)
        {
            for (; t != null && t.Assembly != Engine && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Reflect.All | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) yield return f;
        }

        internal static bool IsArt(Type t)
        {
            return typeof(Object).IsAssignableFrom(t) && !t.IsAbstract && !typeof(Component).IsAssignableFrom(t)
                && t != typeof(GameObject) && !typeof(ScriptableObject).IsAssignableFrom(t) && t != typeof(TextAsset) && t != typeof(Object);
        }
        internal static Object Blank(Type t, string name)
        {
            var o = (Object)Activator.CreateInstance(t, true);
            o.name = name;
            return o;
        }

        static GameObject NewPrefab(string name)
        {
            var go = new GameObject(name, false) { _isAsset = true, _placeholder = true };
            return go;
        }

        /// <summary>The prefab at a Resources path: from the view of that path or of its file name where there is one, else a placeholder; optionally the given component on it.</summary>
        internal static Object Prefab(string path, Type component)
        {
            if (!_prefabs.TryGetValue(path, out var go))
            {
                var name = Path.GetFileName(path);
                // A path with no view still gets a placeholder prefab here, which is marked as an
                // asset and kept per path, whereas Unity's Resources.Load gives null when no asset
                // exists at the path.
                _prefabs[path] = go = ReadView(path) != null ? ViewPrefab(path) : ReadView(name) != null ? ViewPrefab(name) : NewPrefab(name);
            }
            return component == null ? go : (Object)go.GetComponent(component);
        }

        internal static Object LoadAsset(string path, Type type)
        {
            if (!_assets.TryGetValue(path, out var o))
            {
                // Any path gives a new asset of the requested type, cached by path, whereas
                // Unity's Resources.Load gives null for a path with no asset.
                o = ScriptableObject.CreateInstance(type);
                o.name = Path.GetFileName(path);
                _assets[path] = o;
            }
            return type.IsInstanceOfType(o) ? o : null;
        }

        static GameObject ViewPrefab(string view)
        {
            var key = "view:" + view;
            if (_prefabs.TryGetValue(key, out var go)) return go;
            _prefabs[key] = go = NewPrefab(Path.GetFileName(view));
            var json = ReadView(view);
            var cls = (string)json?["class"];
            if (cls != null)
            {
                _pendingView = view;
                go.AddComponent(ClassNamed(cls));
            }
            return go;
        }

        static Type ClassNamed(string cls)
        {
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(cls)).FirstOrDefault(t => t != null)
                ?? throw new InvalidOperationException("A view names unknown class " + cls);
        }

        static JObject ReadView(string view)
        {
            var file = Path.Combine(Resources.Folder, "Views", view + ".json");
            return File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : null;
        }

        /// <summary>Fills a new component's or asset's serialized fields: from its class's view, then from the part of a view it was made for, then by rule.</summary>
        internal static void Fill(Object owner)
        {
            var view = _pendingView ?? owner.GetType().Name;
            var part = _pendingJson;
            _pendingView = null;
            _pendingJson = null;
            if (owner.GetType().Assembly == Engine)
            {
                // An engine part of a view's object: the values it held, such as an image's sprite, and the objects under it ("children").
                if (part != null)
                    foreach (var p in part.Properties())
                    {
                        if (p.Name == "children") { foreach (JObject c in p.Value) Child(c, typeof(GameObject), (Component)owner, null); continue; }
                        var prop = owner.GetType().GetProperty(p.Name) ?? throw new InvalidOperationException("View value " + p.Name + " not on " + owner.GetType().Name);
                        prop.SetValue(owner, FromView(p.Value, prop.PropertyType, owner as Component, p.Name));
                    }
                return;
            }
            var json = ReadView(view);
            // A popup's parts sit under its MainGroup, the group it shows and hides, hidden until the code shows it.
            var main = owner is Component ? MainGroupField(owner.GetType()) : null;
            if (main != null && main.GetValue(owner) == null)
            {
                var root = ((Component)owner).gameObject;
                // Part of a placeholder prefab, it answers for what it held as the prefab does.
                var group = new GameObject("MainGroup") { _placeholder = root._placeholder };
                group.transform.SetParent(root.transform, false);
                group.SetActive(false);
                main.SetValue(owner, group);
            }
            if (json != null) ApplyView(owner, json, owner as Component);
            if (part != null) ApplyView(owner, part, owner as Component);
            // A reference a view sets to null stays empty, as "None" in the editor.
            var none = new HashSet<string>(new[] { json, part }.Where(j => j != null).SelectMany(j => j.Properties()).Where(p => p.Value.Type == JTokenType.Null).Select(p => p.Name));
            foreach (var f in GameFields(owner.GetType()))
                if (f.GetValue(owner) == null && !none.Contains(f.Name)) f.SetValue(owner, Default(f.FieldType, f.Name, owner, 0));
        }

        static FieldInfo MainGroupField(Type t)
        {
            var f = GameFields(t).FirstOrDefault(g => g.Name == "MainGroup");
            return f != null && f.FieldType == typeof(GameObject) ? f : null;
        }

        /// <summary>Where a component's parts are created: under its MainGroup where it has one in the scene, else under its own object.</summary>
        static Transform PartRoot(Component owner)
        {
            var main = MainGroupField(owner.GetType())?.GetValue(owner) as GameObject;
            return main != null && main.transform.IsChildOf(owner.transform) ? main.transform : owner.transform;
        }

        static readonly HashSet<string> ObjectKeys = new HashSet<string> { "class", "name", "active", "also", "with", "in", "at", "click", "of" };

        static void ApplyView(object target, JObject json, Component tree)
        {
            foreach (var p in json.Properties())
            {
                if (ObjectKeys.Contains(p.Name)) continue;
                // Objects the prefab holds that no field points at.
                if (p.Name == "children" && tree != null) { foreach (JObject c in p.Value) Child(c, typeof(GameObject), tree, null); continue; }
                FieldInfo f = null;
                for (var t = target.GetType(); t != null && f == null; t = t.BaseType)
                    f = t.GetField(p.Name, Reflect.All | BindingFlags.DeclaredOnly);
                if (f == null) throw new InvalidOperationException("View field " + p.Name + " not on " + target.GetType().Name);
                f.SetValue(target, FromView(p.Value, f.FieldType, tree, f.Name));
            }
        }

        // An object given in a view is a child of the owner's object carrying that component, as a scene or prefab holds its parts:
        // "name" (else the field's name, with its index in a list, else the class's), "class", "active", "also"/"with" (more components),
        // "in" (the path of the object it sits in, under the owner's parts), the rest its values. "at" names instead the path of an
        // object already there: the field is that object, or its component of the field's type (one object read as a button and its image).
        // "click" names the method of the view's component that the scene bound to the object's button. "of" names another
        // component's field ("Class.field") whose object this field shares.
        static object Child(JObject json, Type type, Component owner, string name, Component binder = null)
        {
            binder = binder ?? owner;
            var cls = (string)json["class"];
            var ct = cls != null ? ClassNamed(cls) : type;
            if (json["of"] != null)
            {
                // One scene object that two components point at: the object another component's field holds, that component made
                // as its own class first uses it where the scene has none yet.
                var of = ((string)json["of"]).Split('.');
                var holder = ClassNamed(of[0]);
                var live = (Component)Resources.FindObjectsOfTypeAll(holder).FirstOrDefault() ?? new GameObject(holder.ToString()).AddComponent(holder);
                var held = holder.GetField(of[1], Reflect.All).GetValue(live);
                return type == typeof(GameObject) ? (held as Component)?.gameObject ?? held : (held as GameObject)?.GetComponent(type) ?? held;
            }
            if (json["at"] != null)
            {
                var at = PartRoot(owner).Find((string)json["at"]) ?? throw new InvalidOperationException("View path " + json["at"] + " not under " + owner.name);
                return type == typeof(GameObject) ? at.gameObject : (object)(at.GetComponent(ct) ?? at.gameObject.AddComponent(ct));
            }
            var go = new GameObject((string)json["name"] ?? name ?? ct.Name);
            if (json["active"]?.Type == JTokenType.Boolean && !(bool)json["active"]) go.SetActive(false);
            var parent = owner == null ? null : json["in"] != null ? PartRoot(owner).Find((string)json["in"]) : PartRoot(owner);
            if (owner != null) go.transform.SetParent(parent ?? throw new InvalidOperationException("View path " + json["in"] + " not under " + owner.name), false);
            else go._isAsset = go._placeholder = true;
            foreach (var more in (json["also"] ?? json["with"] ?? new JArray())) go.AddComponent(ClassNamed((string)more));
            if (json["click"] != null) (go.GetComponent<UI.Button>() ?? go.AddComponent<UI.Button>()).onClick.AddPersistent(binder, (string)json["click"]);
            if (ct == typeof(GameObject) || typeof(Transform).IsAssignableFrom(ct))
            {
                // A plain object: the objects under it.
                foreach (JObject inner in json["children"] ?? new JArray()) Child(inner, typeof(GameObject), go.transform, null, binder);
                return type == typeof(GameObject) ? go : (object)go.transform;
            }
            _pendingJson = new JObject(json.Properties().Where(p => !ObjectKeys.Contains(p.Name)));
            var c = go.GetComponent(ct) ?? go.AddComponent(ct);
            _pendingJson = null;
            if (type == typeof(GameObject)) return go;
            return type.IsInstanceOfType(c) ? c : go.GetComponent(type) ?? go.AddComponent(type);
        }

        static object FromView(JToken value, Type type, Component owner, string name)
        {
            if (value.Type == JTokenType.Null) return null;
            if ((typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) && value is JObject child) return Child(child, type, owner, name);
            if (typeof(Object).IsAssignableFrom(type))
            {
                var view = (string)value;
                if (IsArt(type)) return Blank(type, view);
                var go = ViewPrefab(view);
                return type == typeof(GameObject) ? go : (object)go.GetComponent(type);
            }
            var elem = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            if (elem != null && value is JArray arr)
            {
                var items = arr.Select((v, i) => FromView(v, elem, owner, name == null ? null : name + i)).ToArray();
                if (type.IsArray) { var a = Array.CreateInstance(elem, items.Length); for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i); return a; }
                var list = (IList)Activator.CreateInstance(type);
                foreach (var i in items) list.Add(i);
                return list;
            }
            if (value is JObject obj && !type.IsPrimitive && type != typeof(string) && GameFields(type).Any(f => typeof(Object).IsAssignableFrom(f.FieldType)))
            {
                var o = Activator.CreateInstance(type, true);
                ApplyView(o, obj, owner);
                foreach (var f in GameFields(type))
                    if (f.GetValue(o) == null) f.SetValue(o, Default(f.FieldType, f.Name, owner, 1));
                return o;
            }
            if (value is JValue) return value.ToObject(type);
            return JsonUtility.FromJson(value.ToString(), type) ?? value.ToObject(type);
        }

        static object Default(Type type, string name, Object owner, int depth)
        {
            // Unity leaves an unassigned GameObject or component reference null. Here it gets a
            // placeholder object instead. For a game component type, that is the first live
            // instance found, unless the owner sits on an asset; otherwise it is a new object
            // under the owner's parts.
            if (type == typeof(GameObject)) return NewPrefab(name);
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                if (type.Assembly != Engine)
                {
                    var live = Resources.FindObjectsOfTypeAll(type).FirstOrDefault();
                    if (live != null && !(owner is Component oc && oc.gameObject._isAsset)) return live;
                }
                var child = new GameObject(name);
                var parent = owner is Component oc2 ? PartRoot(oc2) : null;
                if (parent != null) child.transform.SetParent(parent, false);
                else child._isAsset = child._placeholder = true;
                return child.AddComponent(type);
            }
            if (typeof(Object).IsAssignableFrom(type)) return null;
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            // Plain serializable classes are filled in at most seven levels deep here (depths 0 to
            // 6), fewer than the ten levels Unity's serializer allows.
            if (type.IsClass && !type.IsAbstract && type.IsSerializable && depth < 7 && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var o = Activator.CreateInstance(type);
                foreach (var f in GameFields(type))
                    if (f.GetValue(o) == null) f.SetValue(o, Default(f.FieldType, f.Name, owner, depth + 1));
                return o;
            }
            return null;
        }

        // Instantiate: copies a GameObject tree with its serialized state, references inside the tree pointing at the copies.
        internal static GameObject CloneGameObject(GameObject original, Transform parent, bool worldStays)
        {
            var map = new Dictionary<Object, Object>();
            var clone = CloneTree(original, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, c.GetType(), map);
            if (parent != null) clone.transform.SetParent(parent, worldStays);
            return clone;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            // The copy keeps the original's name, whereas Unity's Instantiate adds "(Clone)" to
            // it.
            var go = new GameObject(src.name, true) { tag = src.tag, layer = src.layer, _activeSelf = src._activeSelf, _placeholder = src._placeholder };
            map[src] = go;
            var st = (RectTransform)src.transform;
            var t = (RectTransform)go.transform;
            map[st] = t;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            t.anchorMin = st.anchorMin; t.anchorMax = st.anchorMax; t.pivot = st.pivot; t.sizeDelta = st.sizeDelta;
            foreach (var c in src._components)
            {
                if (c is Transform || c._destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc._gameObject = go;
                go._components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in src.transform._children)
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform._parent = t;
                t._children.Add(cc.transform);
            }
            return go;
        }

        static readonly HashSet<Type> Internal = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

        static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map)
        {
            for (var t = type; t != null && !Internal.Contains(t) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Reflect.All | BindingFlags.DeclaredOnly))
                {
                    if (f.IsStatic || f.IsLiteral) continue;
                    if (t.Assembly == Engine)
                    {
                        var ft = f.FieldType;
                        if (ft.IsValueType || ft == typeof(string) || typeof(Object).IsAssignableFrom(ft))
                            f.SetValue(dst, Copy(f.GetValue(src), map));
                        else if (f.GetValue(src) is Events.UnityEventBase e && f.GetValue(dst) is Events.UnityEventBase de)
                            de.CopyPersistent(e, o => (Object)Copy(o, map));
                    }
                    else if (IsSerialized(f)) f.SetValue(dst, Copy(f.GetValue(src), map));
                }
        }

        static object Copy(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map), i);
                    return na;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var i in l) nl.Add(Copy(i, map));
                    return nl;
            }
            var type = v.GetType();
            if (type.IsValueType) return v;
            if (type.IsSerializable && type.GetConstructor(Reflect.All, null, Type.EmptyTypes, null) != null)
            {
                var n = Activator.CreateInstance(type, true);
                CopyFields(v, n, type, map);
                return n;
            }
            return v;
        }
    }
}
