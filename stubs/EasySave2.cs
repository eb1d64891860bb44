// Stand-in for Easy Save 2's user-type API (ES2Type, ES2Writer, ES2Reader): the writer puts each
// value on a stream in order, as JSON, and the reader takes them back typed. Engine objects
// (materials, game objects, transforms) are written by name and read back as new objects of that name.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public abstract class ES2Type
{
    public readonly Type type;
    protected ES2Type(Type type) { this.type = type; }

    public abstract void Write(object obj, ES2Writer writer);
    public abstract object Read(ES2Reader reader);
    public abstract void Read(ES2Reader reader, object c);

    /// <summary>A new object holding a T: a component on a new game object, or a new plain object.</summary>
    public static T GetOrCreate<T>() where T : class
    {
        if (typeof(Component).IsAssignableFrom(typeof(T)))
            return new GameObject(typeof(T).Name).GetComponent<T>();
        return (T)Activator.CreateInstance(typeof(T));
    }

    internal static readonly JsonSerializer Json = JsonSerializer.Create(new JsonSerializerSettings
    {
        Converters = { new ByName() },
    });

    class ByName : JsonConverter
    {
        public override bool CanConvert(Type t) => typeof(UnityEngine.Object).IsAssignableFrom(t);
        public override void WriteJson(JsonWriter w, object value, JsonSerializer s) => w.WriteValue(((UnityEngine.Object)value)?.name);
        public override object ReadJson(JsonReader r, Type t, object existing, JsonSerializer s)
        {
            if (r.TokenType == JsonToken.Null) return null;
            var name = (string)r.Value;
            if (t == typeof(GameObject)) return new GameObject(name);
            if (typeof(Component).IsAssignableFrom(t)) { var c = new GameObject(name).GetComponent(t); return c; }
            var o = (UnityEngine.Object)Activator.CreateInstance(t);
            o.name = name;
            return o;
        }
    }
}

public class ES2Writer
{
    readonly BinaryWriter writer;
    public ES2Writer(Stream stream) { writer = new BinaryWriter(stream); }

    public void Write<T>(T value)
    {
        writer.Write(JToken.FromObject((object)value ?? JValue.CreateNull(), ES2Type.Json).ToString(Formatting.None));
        writer.Flush();
    }
}

public class ES2Reader
{
    readonly BinaryReader reader;
    public ES2Reader(Stream stream) { reader = new BinaryReader(stream); }

    public T Read<T>() => JToken.Parse(reader.ReadString()).ToObject<T>(ES2Type.Json);
    public T[] ReadArray<T>() => Read<T[]>();
}
