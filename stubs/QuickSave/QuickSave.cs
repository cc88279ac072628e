// Small working replacement for the QuickSave library (CI.QuickSave) that SaveSystem uses, storing one JSON file per root.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CI.QuickSave
{
    public class QuickSaveWriter
    {
        private readonly string root;
        private readonly JObject data;

        private QuickSaveWriter(string root)
        {
            this.root = root;
            data = QuickSaveReader.Load(root);
        }

        /// <summary>
        /// Starts from the root's current file; nothing is written until Commit.
        /// </summary>
        public static QuickSaveWriter Create(string root)
        {
            return new QuickSaveWriter(root);
        }

        public QuickSaveWriter Write<T>(string key, T value)
        {
            data[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
            return this;
        }

        public QuickSaveWriter Delete(string key)
        {
            data.Remove(key);
            return this;
        }

        public IEnumerable<string> GetAllKeys()
        {
            return data.Properties().Select(p => p.Name);
        }

        public void Commit()
        {
            string path = QuickSaveReader.FilePath(root);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, data.ToString());
        }
    }

    public class QuickSaveReader
    {
        /// <summary>
        /// Missing members are errors, so TryRead rejects an entry saved as another type.
        /// </summary>
        private static readonly JsonSerializer serializer = new JsonSerializer { MissingMemberHandling = MissingMemberHandling.Error };

        private readonly JObject data;

        private QuickSaveReader(string root)
        {
            data = Load(root);
        }

        public static QuickSaveReader Create(string root)
        {
            return new QuickSaveReader(root);
        }

        public bool Exists(string key)
        {
            return data.ContainsKey(key);
        }

        public T Read<T>(string key)
        {
            JToken token;
            if (!data.TryGetValue(key, out token))
            {
                throw new KeyNotFoundException($"QuickSave key not found: {key}");
            }
            return token.ToObject<T>(serializer);
        }

        /// <summary>
        /// False when the key is missing, the value does not convert to T, or it is null.
        /// </summary>
        public bool TryRead<T>(string key, out T result)
        {
            try
            {
                result = Read<T>(key);
                return result != null;
            }
            catch (Exception)
            {
                result = default(T);
                return false;
            }
        }

        public IEnumerable<string> GetAllKeys()
        {
            return data.Properties().Select(p => p.Name);
        }

        internal static string FilePath(string root)
        {
            return Path.Combine(UnityEngine.Application.persistentDataPath, "QuickSave", root + ".json");
        }

        /// <summary>
        /// A missing file means no keys. Dates are left as strings so saved text reads back unchanged.
        /// </summary>
        internal static JObject Load(string root)
        {
            string path = FilePath(root);
            if (!File.Exists(path))
            {
                return new JObject();
            }
            var settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
            return JsonConvert.DeserializeObject<JObject>(File.ReadAllText(path), settings) ?? new JObject();
        }
    }
}
