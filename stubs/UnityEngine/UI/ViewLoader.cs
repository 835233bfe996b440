// Stand-in for Unity's asset loading from the project folder: finds files under Application.dataPath by the paths the
// code names and builds views (prefabs) from their text form; the stand-in's own, Unity has no such class.
//
// A view is a text file "<name>.prefab", one line per GameObject:
//     <path> [Component [field=value ...]] ... [active=false]
// The first line is the root (its path is its name); the other paths are relative to the root ("Content/Text"), and
// parents not listed are made empty. A component is named by its type's name (or full name) in the loaded
// assemblies; "RectTransform" or "Transform" picks the object's transform (else it is that of its parent, a root's
// being a RectTransform). field=value sets a field or property of the component before it, or of the GameObject for
// active. Values: numbers, true/false, enum names, strings ("..." with \" and \n), colors as r,g,b[,a] or #RRGGBB[AA],
// vectors as x,y[,z]; a GameObject, Transform or component as the path of an object of the view ("." is the root); a
// call set in the inspector on an event (onClick, onValueChanged) as <path>:<Component>.<Method>;
// another view or asset as @<asset path>; arrays and lists with ';' between the items. Lines starting with "//" are
// comments.
// A material is a text file "<name>.mat" (art is not shipped): lines "keyword NAME" (enabled) and "texture NAME WIDTH HEIGHT"
// (a blank texture of that size).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static class ViewLoader
    {
        private static readonly string[] TextExtensions = { ".txt", ".bytes", ".xml", ".json", ".csv" };
        private static readonly Dictionary<string, GameObject> s_views = new Dictionary<string, GameObject>();

        // What a path under the Assets folder answers for a type: a view (or its root's component), a text
        // asset, or, for art (not shipped), a blank placeholder; null when there is nothing.
        public static Object Load(string path, Type type)
        {
            string file = FindFile(path);
            string extension = file == null ? string.Empty : Path.GetExtension(file).ToLowerInvariant();
            string name = Path.GetFileNameWithoutExtension(path);
            bool gameObjectType = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            if (extension == ".prefab" && (type == typeof(Object) || gameObjectType))
            {
                GameObject view = LoadView(file);
                return typeof(Component).IsAssignableFrom(type) ? view.GetComponent(type) : view;
            }
            if (extension == ".mat" && (type == typeof(Object) || type == typeof(Material)))
            {
                var material = new Material(Shader.Find("Standard")) { name = name };
                foreach (string[] words in File.ReadAllLines(file).Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
                {
                    if (words.Length == 2 && words[0] == "keyword")
                        material.EnableKeyword(words[1]);
                    else if (words.Length == 4 && words[0] == "texture")
                        material.SetTexture(words[1], new Texture2D(int.Parse(words[2]), int.Parse(words[3])));
                }
                return material;
            }
            if (TextExtensions.Contains(extension) && (type == typeof(Object) || type == typeof(TextAsset)))
            {
                return new TextAsset(File.ReadAllBytes(file)) { name = name };
            }
            if (type == typeof(Object))
            {
                type = ArtType(Path.GetExtension(path).ToLowerInvariant());
            }
            return type == typeof(Object) || gameObjectType || type == typeof(TextAsset) ? null : Resources.Placeholder(type, name);
        }

        private static Type ArtType(string extension)
        {
            switch (extension)
            {
                case ".mat":
                    return typeof(Material);
                case ".png":
                case ".jpg":
                case ".tga":
                case ".exr":
                    return typeof(Texture2D);
                case ".ttf":
                    return typeof(Font);
                case ".mp3":
                case ".wav":
                case ".ogg":
                    return typeof(AudioClip);
                default:
                    return typeof(Object);
            }
        }

        // The file at the path, matched case-insensitively, a leading "Assets/" and a missing extension allowed.
        public static string FindFile(string path)
        {
            string[] parts = path.Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            int first = parts.Length > 1 && parts[0].Equals("assets", StringComparison.OrdinalIgnoreCase) ? 1 : 0;
            string dir = Application.dataPath;
            for (int i = first; i < parts.Length - 1; i++)
            {
                dir = Directory.Exists(dir) ? Directory.GetDirectories(dir).FirstOrDefault(d => Path.GetFileName(d).Equals(parts[i], StringComparison.OrdinalIgnoreCase)) : null;
                if (dir == null)
                {
                    return null;
                }
            }
            if (parts.Length == 0 || !Directory.Exists(dir))
            {
                return null;
            }
            string last = parts[parts.Length - 1];
            string[] files = Directory.GetFiles(dir);
            return files.FirstOrDefault(f => Path.GetFileName(f).Equals(last, StringComparison.OrdinalIgnoreCase))
                ?? files.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f).Equals(last, StringComparison.OrdinalIgnoreCase));
        }

        // A view is built once and kept as a prefab: never awake, outside the scene; Instantiate makes live copies.
        private static GameObject LoadView(string file)
        {
            if (s_views.TryGetValue(file, out GameObject cached))
            {
                return cached;
            }
            var objects = new Dictionary<string, GameObject>();
            var assignments = new List<Tuple<object, string, string>>();
            GameObject root = null;
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("//"))
                {
                    continue;
                }
                List<string> tokens = Tokenize(line);
                string path = root == null ? "." : tokens[0];
                bool active = !tokens.Contains("active=false");
                bool? rect = tokens.Contains("RectTransform") ? true : tokens.Contains("Transform") ? false : (bool?)null;
                GameObject go = root == null ? NewObject(tokens[0], null, active, rect ?? true)
                    : objects.TryGetValue(path, out GameObject made) ? Reuse(made, active, rect) : Child(objects, root, path, active, rect);
                root = root ?? go;
                objects[path] = go;
                object target = go;
                foreach (string token in tokens.Skip(1))
                {
                    int eq = token.IndexOf('=');
                    if (eq < 0)
                    {
                        Type type = FindType(token, file);
                        target = type == typeof(Transform) || type == typeof(RectTransform) ? go.transform : go.AttachComponent(type);
                    }
                    else if (token.Substring(0, eq) != "active")
                    {
                        assignments.Add(Tuple.Create(target, token.Substring(0, eq), token.Substring(eq + 1)));
                    }
                }
            }
            foreach (Tuple<object, string, string> a in assignments)
            {
                Set(a.Item1, a.Item2, a.Item3, root, file);
            }
            s_views[file] = root;
            return root;
        }

        private static GameObject NewObject(string name, GameObject parent, bool active, bool rect)
        {
            var go = new GameObject(name, active, rect);
            GameObject.s_all.Remove(go);
            if (parent != null)
            {
                go.transform.AttachTo(parent.transform);
            }
            return go;
        }

        // An object made earlier as the parent of a listed one.
        private static GameObject Reuse(GameObject go, bool active, bool? rect)
        {
            go.SetActive(active);
            if (rect == true && !(go.transform is RectTransform))
            {
                go.transform.ReplaceWith(typeof(RectTransform));
            }
            return go;
        }

        private static GameObject Child(Dictionary<string, GameObject> objects, GameObject root, string path, bool active, bool? rect)
        {
            int slash = path.LastIndexOf('/');
            string parentPath = slash < 0 ? "." : path.Substring(0, slash);
            if (!objects.TryGetValue(parentPath, out GameObject parent))
            {
                parent = Child(objects, root, parentPath, true, null);
                objects[parentPath] = parent;
            }
            return NewObject(path.Substring(slash + 1), parent, active, rect ?? parent.transform is RectTransform);
        }

        private static Type FindType(string name, string file)
        {
            Type[] found = FindTypes(name);
            if (found.Length == 0)
            {
                // The game's assembly is loaded on first use; a view may come before that.
                try
                {
                    Assembly.Load("Assembly-CSharp");
                }
                catch (FileNotFoundException)
                {
                }
                found = FindTypes(name);
            }
            if (found.Length != 1)
            {
                throw new InvalidDataException(file + ": component type '" + name + "' " + (found.Length == 0 ? "not found" : "is ambiguous"));
            }
            return found[0];
        }

        private static ILookup<string, Type> s_componentTypes;
        private static int s_assemblyCount;

        // Component types by name and by full name, built anew when more assemblies are loaded.
        private static Type[] FindTypes(string name)
        {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (s_componentTypes == null || assemblies.Length != s_assemblyCount)
            {
                s_assemblyCount = assemblies.Length;
                s_componentTypes = assemblies.SelectMany(LoadableTypes)
                    .Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
                    .SelectMany(t => new[] { Tuple.Create(t.Name, t), Tuple.Create(t.FullName, t) })
                    .Distinct()
                    .ToLookup(p => p.Item1, p => p.Item2);
            }
            return s_componentTypes[name].ToArray();
        }

        private static Type[] LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }

        private static void Set(object target, string member, string text, GameObject root, string file)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                FieldInfo field = t.GetField(member, flags);
                if (field != null)
                {
                    field.SetValue(target, Convert(text, field.FieldType, root, file));
                    return;
                }
                PropertyInfo property = t.GetProperty(member, flags);
                if (property != null && property.GetValue(target) is Events.UnityEventBase unityEvent)
                {
                    // "path:Component.Method": a call set in the inspector.
                    int colon = text.LastIndexOf(':'), dot = text.LastIndexOf('.');
                    Type type = FindType(text.Substring(colon + 1, dot - colon - 1), file);
                    unityEvent.m_persistent.Add(new KeyValuePair<Object, string>((Object)Convert(text.Substring(0, colon), type, root, file), text.Substring(dot + 1)));
                    return;
                }
                if (property != null && property.CanWrite)
                {
                    property.SetValue(target, Convert(text, property.PropertyType, root, file));
                    return;
                }
            }
            throw new InvalidDataException(file + ": " + target.GetType().Name + " has no field '" + member + "'");
        }

        private static object Convert(string text, Type type, GameObject root, string file)
        {
            Type item = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            if (item != null)
            {
                string[] parts = text.Length == 0 ? new string[0] : text.Split(';');
                IList list = type.IsArray ? (IList)Array.CreateInstance(item, parts.Length) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < parts.Length; i++)
                {
                    object value = Convert(parts[i], item, root, file);
                    if (type.IsArray)
                    {
                        list[i] = value;
                    }
                    else
                    {
                        list.Add(value);
                    }
                }
                return list;
            }
            if (text.StartsWith("@") && typeof(Object).IsAssignableFrom(type))
            {
                return Load(text.Substring(1), type);
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                Transform found = text == "." ? root.transform : root.transform.Find(text);
                if (found == null)
                {
                    throw new InvalidDataException(file + ": no object '" + text + "' in the view");
                }
                return type == typeof(GameObject) ? found.gameObject : (object)found.GetComponent(type);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return Resources.Placeholder(type, text);
            }
            if (type == typeof(string))
            {
                return text;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }
            if (type.IsPrimitive)
            {
                return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            if (type == typeof(Color) && text.StartsWith("#"))
            {
                int rgba = int.Parse(text.Substring(1).PadRight(8, 'F'), NumberStyles.HexNumber);
                return (Color)new Color32((byte)(rgba >> 24), (byte)(rgba >> 16), (byte)(rgba >> 8), (byte)rgba);
            }
            float[] v = text.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            if (type == typeof(Color))
            {
                return new Color(v[0], v[1], v[2], v.Length > 3 ? v[3] : 1f);
            }
            if (type == typeof(Vector2))
            {
                return new Vector2(v[0], v[1]);
            }
            if (type == typeof(Vector3))
            {
                return new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0f);
            }
            throw new InvalidDataException(file + ": no value of type " + type.Name + " can be written");
        }

        // Splits at spaces outside double quotes; the quotes go, \" and \n inside them are unescaped.
        private static List<string> Tokenize(string line)
        {
            var tokens = new List<string>();
            var current = new StringBuilder();
            bool quoted = false;
            bool any = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (quoted && c == '\\' && i + 1 < line.Length)
                {
                    char next = line[++i];
                    current.Append(next == 'n' ? '\n' : next);
                }
                else if (c == '"')
                {
                    quoted = !quoted;
                    any = true;
                }
                else if (!quoted && char.IsWhiteSpace(c))
                {
                    if (any || current.Length > 0)
                    {
                        tokens.Add(current.ToString());
                    }
                    current.Clear();
                    any = false;
                }
                else
                {
                    current.Append(c);
                }
            }
            if (any || current.Length > 0)
            {
                tokens.Add(current.ToString());
            }
            return tokens;
        }
    }
}
