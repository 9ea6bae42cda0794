/*
 * Serialization contracts for two cases. Some objects write and read themselves through binary
 * streams. A serializer handles JSON text and byte arrays, can optionally fill an existing object,
 * and accepts types registered under numeric ids.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace eltero.core
{
    public interface ISerializableObject
    {
        public void Serialize(BinaryWriter writer);
        public void Deserialize(BinaryReader reader);
    }

    public interface IObjectSerializer
    {
        public void Init(bool indented = false);

        public string SerializeJson(object obj);

        public byte[] Serialize(object obj);

        public object DeserializeJson(string json, Type type, object obj = null);

        public object Deserialize(byte[] bytes, Type type, object obj = null);

        public void RegisterType<T>(ushort typeId = 0);
    }
}
