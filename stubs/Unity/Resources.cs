/*
 * Stand-in for UnityEngine.Resources and TextAsset. Text files that ship in src/Resources (copied
 * beside the build, or the folder named by UNITY_RESOURCES_PATH) load as TextAssets by their path
 * without extension. There are no other assets: any other path gives a blank placeholder, made
 * once and kept, as Unity keeps a loaded asset (see Placeholder).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        [SerializeField] private string m_text = string.Empty;

        public TextAsset()
        {
        }

        public TextAsset(string text)
        {
            m_text = text;
        }

        public string text
        {
            get { return m_text; }
        }

        public override string ToString()
        {
            return m_text;
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        private static string Root
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
                return string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "Resources") : path;
            }
        }

        private static string FindFile(string path)
        {
            string folder = Path.Combine(Root, Path.GetDirectoryName(path) ?? string.Empty);
            if (!Directory.Exists(folder))
                return null;
            string name = Path.GetFileName(path);
            return Directory.GetFiles(folder).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
        }

        internal static void Clear()
        {
            s_loaded.Clear();
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = path + "|" + systemTypeInstance.FullName;
            if (s_loaded.TryGetValue(key, out Object loaded) && loaded)
                return loaded;

            Object asset;
            string file = FindFile(path);
            if (file != null && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
                asset = new TextAsset(File.ReadAllText(file));
            else
                asset = Placeholder.Asset(path, systemTypeInstance);
            if (asset != null && asset.name.Length == 0)
                asset.name = Path.GetFileName(path);
            s_loaded[key] = asset;
            return asset;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation operation = new AsyncOperation();
            operation.SetDone();
            return operation;
        }

        /// <summary>As in Unity, the array is made of the type asked for, so it can be cast to it.</summary>
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            Object[] found = Engine.AllObjects(type).ToArray();
            Array typed = Array.CreateInstance(type, found.Length);
            Array.Copy(found, typed, found.Length);
            return (Object[])typed;
        }
    }
}
