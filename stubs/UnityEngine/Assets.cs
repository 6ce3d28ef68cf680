// Stand-in for Unity's asset bundles. Not the real engine: a bundle is a folder under the program's folder, a
// .prefab is the stand-in's plain JSON form of a hierarchy (README), .json/.txt load as TextAsset and
// .wav/.mp3/.ogg as AudioClip.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using LitJson;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class AssetBundle : Object
    {
        string m_Folder;
        readonly Dictionary<string, Object> m_Assets = new Dictionary<string, Object>();

        public static AssetBundle LoadFromFile(string path)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, path);
            return Directory.Exists(folder) ? new AssetBundle { m_Folder = folder, name = path } : null;
        }

        public Object LoadAsset(string name)
        {
            // A name is first looked for inside the bundle folder and otherwise taken relative to
            // the program's folder. So "Assets/AssetBundles/Config/UIConfig.json" resolves from
            // the base folder, and unlike Unity, an asset outside the bundle loads too.
            string file = Path.GetFullPath(Path.Combine(File.Exists(Path.Combine(m_Folder, name)) ? m_Folder : AppContext.BaseDirectory, name));
            if (m_Assets.TryGetValue(file, out Object asset)) return asset;
            if (!File.Exists(file)) return null;
            string baseName = Path.GetFileNameWithoutExtension(file);
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".prefab": asset = Prefab.Load(File.ReadAllText(file), baseName); break;
                case ".json": case ".txt": asset = new TextAsset(File.ReadAllText(file)) { name = baseName }; break;
                // No sound data is loaded, and only a RIFF WAV header yields a length; mp3 and ogg
                // files get 0 s, where Unity reports their real length.
                case ".wav": case ".mp3": case ".ogg": asset = new AudioClip { name = baseName, length = WavLength(File.ReadAllBytes(file)) }; break;
                // Any other extension loads as null here, whereas a Unity bundle also holds
                // textures, materials and other asset types.
                default: return null;
            }
            return m_Assets[file] = asset;
        }

        /// <summary>
        /// Only files directly in the folder are read, not subfolders, while Unity returns every
        /// asset in the bundle.
        /// </summary>
        public Object[] LoadAllAssets() => Directory.GetFiles(m_Folder).Select(LoadAsset).Where(a => a != null).ToArray();

        static float WavLength(byte[] b)
        {
            if (b.Length < 44 || System.Text.Encoding.ASCII.GetString(b, 0, 4) != "RIFF") return 0;
            int byteRate = BitConverter.ToInt32(b, 28);
            for (int i = 12; i + 8 <= b.Length; i += 8 + BitConverter.ToInt32(b, i + 4))
                if (System.Text.Encoding.ASCII.GetString(b, i, 4) == "data") return byteRate > 0 ? (float)BitConverter.ToInt32(b, i + 4) / byteRate : 0;
            return 0;
        }
    }

    /// <summary>Builds a prefab asset from the stand-in's JSON form and binds the fields it leaves out by name.</summary>
    static class Prefab
    {
        static readonly Dictionary<string, Type> s_Types = typeof(Prefab).Assembly.GetTypes()
            .Where(t => typeof(Component).IsAssignableFrom(t)).GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());

        public static GameObject Load(string json, string fileName)
        {
            var nodes = new List<GameObject>();
            var queue = new Queue<Component>();
            var values = new List<(Component, JsonData)>();
            GameObject root = Node(JsonMapper.ToObject(json), null, nodes, values);
            if (root.name == "") root.name = fileName;
            foreach (var (comp, fields) in values)
            {
                foreach (string key in fields.Keys) Set(comp, key, fields[key], nodes, queue);
                queue.Enqueue(comp);
            }
            while (queue.Count > 0) Bind(queue.Dequeue(), nodes, queue);
            return root;
        }

        static GameObject Node(JsonData d, Transform parent, List<GameObject> nodes, List<(Component, JsonData)> values)
        {
            var go = new GameObject(d.ContainsKey("name") ? (string)d["name"] : "", true);
            nodes.Add(go);
            if (d.ContainsKey("active")) go.m_Active = (bool)d["active"];
            if (d.ContainsKey("tag")) go.tag = (string)d["tag"];
            if (d.ContainsKey("position")) go.transform.localPosition = new Vector3(Float(d["position"][0]), Float(d["position"][1]), Float(d["position"][2]));
            Attach(go, parent);
            if (d.ContainsKey("components"))
                foreach (string key in d["components"].Keys)
                    values.Add((Add(go, s_Types[key]), d["components"][key]));
            if (d.ContainsKey("children"))
                for (int i = 0; i < d["children"].Count; i++) Node(d["children"][i], go.transform, nodes, values);
            return go;
        }

        static void Attach(GameObject go, Transform parent)
        {
            if (parent == null) return;
            go.m_Transform.m_Parent = parent;
            parent.m_Children.Add(go.m_Transform);
        }

        static float Float(JsonData d) => d.IsInt ? (int)d : (float)(double)d;

        static bool IsUI(Type t) => typeof(UI.Graphic).IsAssignableFrom(t) || typeof(UI.Selectable).IsAssignableFrom(t) || t == typeof(RectTransform);

        static Component Add(GameObject go, Type type)
        {
            if (IsUI(type)) MakeRect(go);
            return type == typeof(RectTransform) ? go.transform : go.GetComponent(type) ?? go.AddComponent(type);
        }

        static void MakeRect(GameObject go)
        {
            Transform old = go.m_Transform;
            if (old is RectTransform) return;
            var rt = new RectTransform { m_GameObject = go, localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale, m_Parent = old.m_Parent };
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            foreach (Transform child in old.m_Children) { child.m_Parent = rt; rt.m_Children.Add(child); }
            go.m_Components[0] = go.m_Transform = rt;
        }

        static void Set(Component comp, string key, JsonData value, List<GameObject> nodes, Queue<Component> queue)
        {
            FieldInfo field = Field(comp.GetType(), key);
            if (field != null) field.SetValue(comp, Convert(value, field.FieldType, comp.gameObject, nodes, queue));
            else comp.GetType().GetProperty(key).SetValue(comp, Convert(value, comp.GetType().GetProperty(key).PropertyType, comp.gameObject, nodes, queue));
        }

        static FieldInfo Field(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
                if (type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f) return f;
            return null;
        }

        static Type Element(Type type) => type.IsArray ? type.GetElementType() : type.IsGenericType && typeof(IList).IsAssignableFrom(type) ? type.GetGenericArguments()[0] : null;

        static object Convert(JsonData value, Type type, GameObject owner, List<GameObject> nodes, Queue<Component> queue)
        {
            if (Element(type) is Type element)
            {
                var items = Enumerable.Range(0, value.Count).Select(i => Convert(value[i], element, owner, nodes, queue));
                return List(type, element, items);
            }
            if (typeof(Object).IsAssignableFrom(type)) return Resolve((string)value, type, owner, nodes, queue);
            if (type.IsEnum) return Enum.Parse(type, (string)value);
            object raw = value.IsString ? (string)value : value.IsBoolean ? (bool)value : value.IsInt ? (int)value : value.IsLong ? (long)value : (object)(double)value;
            return System.Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
        }

        static object List(Type type, Type element, IEnumerable<object> items)
        {
            object[] all = items.ToArray();
            if (type.IsArray)
            {
                var array = Array.CreateInstance(element, all.Length);
                for (int i = 0; i < all.Length; i++) array.SetValue(all[i], i);
                return array;
            }
            var list = (IList)Activator.CreateInstance(type);
            foreach (object item in all) list.Add(item);
            return list;
        }

        static GameObject FindNode(string name, GameObject owner, List<GameObject> nodes) =>
            owner.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).FirstOrDefault(n => n.name == name) ?? nodes.FirstOrDefault(n => n.name == name);

        /// <summary>An asset type gets a blank asset of that name; otherwise the named node, its transform or its component.</summary>
        static object Resolve(string name, Type type, GameObject owner, List<GameObject> nodes, Queue<Component> queue)
        {
            if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
            {
                // Asset references are not loaded: a blank Material or other asset carrying only
                // the name is made, whereas a Unity prefab points at the real asset.
                var asset = type == typeof(Material) ? new Material((Shader)null) : (Object)Activator.CreateInstance(type);
                asset.name = name;
                return asset;
            }
            GameObject node = FindNode(name, owner, nodes);
            return node == null ? null : Of(node, type, queue);
        }

        static object Of(GameObject node, Type type, Queue<Component> queue)
        {
            if (type == typeof(GameObject)) return node;
            if (type == typeof(Transform)) return node.transform;
            Component comp = node.GetComponent(type);
            if (comp != null && (type != typeof(RectTransform) || comp is RectTransform)) return comp;
            comp = Add(node, type);
            queue.Enqueue(comp);
            return comp;
        }

        /// <summary>Serialized fields of an Object type left null are bound to the node named like the field, made blank if missing.</summary>
        static void Bind(Component comp, List<GameObject> nodes, Queue<Component> queue)
        {
            for (Type type = comp.GetType(); type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType)
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type element = Element(f.FieldType);
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(comp) != null
                        || !typeof(Object).IsAssignableFrom(element ?? f.FieldType)) continue;
                    if (!typeof(Component).IsAssignableFrom(element ?? f.FieldType) && (element ?? f.FieldType) != typeof(GameObject))
                    {
                        if (element == null) f.SetValue(comp, Resolve(f.Name, f.FieldType, comp.gameObject, nodes, queue));
                        continue;
                    }
                    GameObject node = FindNode(f.Name, comp.gameObject, nodes);
                    if (node == null)
                    {
                        // A missing node is created as an empty child named like the field, so
                        // such a field gets a new object instead of staying null as an unassigned
                        // reference does in Unity.
                        node = new GameObject(f.Name, true);
                        nodes.Add(node);
                        Attach(node, comp.transform);
                    }
                    f.SetValue(comp, element == null ? Of(node, f.FieldType, queue)
                        : List(f.FieldType, element, node.transform.m_Children.ToList().Select(c => Of(c.gameObject, element, queue))));
                }
        }
    }
}
