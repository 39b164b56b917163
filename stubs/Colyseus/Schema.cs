// Replaces the Colyseus client's schema types (namespace Colyseus.Schema): state applied from the room server's JSON through the [Type] fields.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace Colyseus.Schema
{
    [AttributeUsage(AttributeTargets.Field)]
    public class TypeAttribute : Attribute
    {
        public readonly Type ChildType;

        /// <summary>
        /// Index and type name are ignored and only the child type is kept, so fields match the
        /// JSON by field name; in the Colyseus client they drive the binary decoding.
        /// </summary>
        public TypeAttribute(int index, string type, Type childType = null) { ChildType = childType; }
    }

    public class DataChange
    {
        public string Field;
        public object Value;
    }

    public class Schema
    {
        public event Action<List<DataChange>> OnChange;

        internal static IEnumerable<FieldInfo> Fields(Type t) =>
            t.GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.IsDefined(typeof(TypeAttribute), true));

        // "number" fields get float values (the game's fields are floats), "ref"/"map"/"array" are applied in place.
        internal void Apply(JsonElement state)
        {
            var changes = new List<DataChange>();
            foreach (var f in Fields(GetType()))
            {
                if (!state.TryGetProperty(f.Name, out var v)) continue;
                object old = f.GetValue(this);
                if (typeof(Schema).IsAssignableFrom(f.FieldType) || typeof(SchemaCollection).IsAssignableFrom(f.FieldType))
                {
                    if (v.ValueKind == JsonValueKind.Null) continue;
                    if (old == null)
                    {
                        old = Activator.CreateInstance(f.GetCustomAttribute<TypeAttribute>(true).ChildType ?? f.FieldType);
                        f.SetValue(this, old);
                        changes.Add(new DataChange { Field = f.Name, Value = old });
                    }
                    if (old is Schema s) s.Apply(v); else ((SchemaCollection)old).Apply(v);
                    continue;
                }
                object value = Read(v, f.FieldType);
                if (Equals(value, old)) continue;
                f.SetValue(this, value);
                changes.Add(new DataChange { Field = f.Name, Value = value });
            }
            if (changes.Count > 0) OnChange?.Invoke(changes);
        }

        internal static object Read(JsonElement v, Type type)
        {
            if (typeof(Schema).IsAssignableFrom(type) || typeof(SchemaCollection).IsAssignableFrom(type))
            {
                object o = Activator.CreateInstance(type);
                if (o is Schema s) s.Apply(v); else ((SchemaCollection)o).Apply(v);
                return o;
            }
            if (v.ValueKind == JsonValueKind.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            return v.Deserialize(type);
        }
    }

    public abstract class SchemaCollection
    {
        internal abstract void Apply(JsonElement state);
    }

    public class MapSchema<T> : SchemaCollection
    {
        readonly Dictionary<string, T> items = new Dictionary<string, T>();
        Action<string, T> onAdd;

        // A handler added later still hears the entries already there, so a room's first state is not missed.
        public event Action<string, T> OnAdd
        {
            add { onAdd += value; foreach (var kv in items.ToList()) value(kv.Key, kv.Value); }
            remove { onAdd -= value; }
        }
        public event Action<string, T> OnRemove;

        public ICollection<T> Values => items.Values;

        internal override void Apply(JsonElement state)
        {
            foreach (var key in items.Keys.Where(k => !state.TryGetProperty(k, out _)).ToList())
            {
                var gone = items[key];
                items.Remove(key);
                OnRemove?.Invoke(key, gone);
            }
            foreach (var p in state.EnumerateObject())
            {
                if (items.TryGetValue(p.Name, out var cur) && cur is Schema s) { s.Apply(p.Value); continue; }
                var value = (T)Schema.Read(p.Value, typeof(T));
                bool had = items.ContainsKey(p.Name);
                if (had && Equals(cur, value)) continue;
                // A changed value is replaced with no event; the Colyseus MapSchema raises
                // OnChange for it.
                items[p.Name] = value;
                if (!had) onAdd?.Invoke(p.Name, value);
            }
        }
    }

    /// <summary>
    /// Has no events, indexer or count, unlike the Colyseus ArraySchema, so game code can neither
    /// observe nor read its items.
    /// </summary>
    public class ArraySchema<T> : SchemaCollection
    {
        readonly List<T> items = new List<T>();

        internal override void Apply(JsonElement state)
        {
            int n = state.GetArrayLength();
            if (items.Count > n) items.RemoveRange(n, items.Count - n);
            for (int i = 0; i < n; i++)
            {
                if (i < items.Count && items[i] is Schema s) s.Apply(state[i]);
                else if (i < items.Count) items[i] = (T)Schema.Read(state[i], typeof(T));
                else items.Add((T)Schema.Read(state[i], typeof(T)));
            }
        }
    }
}
