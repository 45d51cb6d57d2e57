// Stand-in for the back-office server's data: its entities (Resto.Data), and an entity manager
// (Resto.Framework.Data) that reads them from a JSON file on this machine, the store.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Resto.Data
{
    public class PluginSettings
    {
        public PluginSettings(Guid id, Guid pluginKey, string name, string rawValue)
        {
            Id = id;
            PluginKey = pluginKey;
            Name = name;
            RawValue = rawValue;
        }

        public Guid Id { get; }

        public Guid PluginKey { get; }

        public string Name { get; }

        public string RawValue { get; set; }
    }

    public class User
    {
        public Guid Id { get; set; }

        public string ChildName { get; set; }

        public string Phone { get; set; }

        public bool Employee { get; set; }

        public bool Deleted { get; set; }
    }
}

namespace Resto.Framework.Data
{
    public class ByValue<T>
    {
        public ByValue(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }

    /// <summary>
    /// Entities of the store, one list a type under the type's name, read when INSTANCE is first used.
    /// </summary>
    public class EntityManager
    {
        /// <summary>
        /// The store's file; the host sets it from its configuration. An absent file is an empty store.
        /// </summary>
        public static string StorePath;

        private static EntityManager instance;

        private readonly JObject entities;

        private EntityManager()
        {
            entities = File.Exists(StorePath) ? JObject.Parse(File.ReadAllText(StorePath)) : new JObject();
        }

        public static EntityManager INSTANCE => instance ?? (instance = new EntityManager());

        public static void ResetInstance()
        {
            instance = null;
        }

        public List<T> GetAll<T>()
        {
            return (entities[typeof(T).Name] as JArray)?.ToObject<List<T>>() ?? new List<T>();
        }

        /// <summary>
        /// Adds each record, or replaces the one with its id, and writes the store.
        /// </summary>
        internal void Update(IEnumerable<Resto.Data.PluginSettings> records)
        {
            var all = GetAll<Resto.Data.PluginSettings>();
            foreach (var record in records)
            {
                all.RemoveAll(r => r.Id == record.Id);
                all.Add(record);
            }
            entities[typeof(Resto.Data.PluginSettings).Name] = JArray.FromObject(all);
            File.WriteAllText(StorePath, entities.ToString());
        }
    }
}
