// Stand-in for ExitGames.Client.Photon.Protocol: big-endian slot helpers and the byte form of every value Photon sends (built-in types, arrays, Hashtable, Dictionary, registered custom types).
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ExitGames.Client.Photon
{
    public static class Protocol
    {
        sealed class CustomType
        {
            public Type type;
            public byte code;
            public Func<object, byte[]> serialize;
            public Func<byte[], object> deserialize;
        }

        const byte TNull = (byte)'*', TByte = (byte)'b', TBool = (byte)'o', TShort = (byte)'k', TInt = (byte)'i', TLong = (byte)'l',
            TFloat = (byte)'f', TDouble = (byte)'d', TString = (byte)'s', TObject = (byte)'z', TArray = (byte)'y', THashtable = (byte)'h',
            TDictionary = (byte)'D', TCustom = (byte)'c';

        static readonly Dictionary<Type, CustomType> typeDict = new Dictionary<Type, CustomType>();
        static readonly Dictionary<byte, CustomType> codeDict = new Dictionary<byte, CustomType>();

        // PUN registers its own Unity types (Vector2, Vector3, Quaternion, PhotonPlayer) before anything is sent.
        static Protocol() { CustomTypes.Register(); }

        internal static bool TryRegisterType(Type type, byte code, Func<object, byte[]> serialize, Func<byte[], object> deserialize)
        {
            if (typeDict.ContainsKey(type) || codeDict.ContainsKey(code)) return false;
            var ct = new CustomType { type = type, code = code, serialize = serialize, deserialize = deserialize };
            typeDict[type] = ct;
            codeDict[code] = ct;
            return true;
        }

        // ---- fixed-size slots (big-endian), as custom-type serialisers use them ----
        public static void Serialize(short value, byte[] target, ref int targetOffset)
        {
            BinaryPrimitives.WriteInt16BigEndian(target.AsSpan(targetOffset, 2), value);
            targetOffset += 2;
        }

        public static void Serialize(int value, byte[] target, ref int targetOffset)
        {
            BinaryPrimitives.WriteInt32BigEndian(target.AsSpan(targetOffset, 4), value);
            targetOffset += 4;
        }

        public static void Serialize(float value, byte[] target, ref int targetOffset)
        {
            BinaryPrimitives.WriteInt32BigEndian(target.AsSpan(targetOffset, 4), BitConverter.SingleToInt32Bits(value));
            targetOffset += 4;
        }

        public static void Deserialize(out short value, byte[] source, ref int offset)
        {
            value = BinaryPrimitives.ReadInt16BigEndian(source.AsSpan(offset, 2));
            offset += 2;
        }

        public static void Deserialize(out int value, byte[] source, ref int offset)
        {
            value = BinaryPrimitives.ReadInt32BigEndian(source.AsSpan(offset, 4));
            offset += 4;
        }

        public static void Deserialize(out float value, byte[] source, ref int offset)
        {
            value = BitConverter.Int32BitsToSingle(BinaryPrimitives.ReadInt32BigEndian(source.AsSpan(offset, 4)));
            offset += 4;
        }

        // ---- whole values ----
        public static byte[] Serialize(object obj)
        {
            using var ms = new MemoryStream();
            using (var w = new BinaryWriter(ms, Encoding.UTF8, true)) WriteValue(w, obj);
            return ms.ToArray();
        }

        public static object Deserialize(byte[] serializedData)
        {
            if (serializedData == null) throw new ArgumentNullException(nameof(serializedData));
            using var r = new BinaryReader(new MemoryStream(serializedData), Encoding.UTF8);
            return ReadValue(r);
        }

        // What the receiving side of a message gets: the values after a trip through their byte form.
        internal static object[] RoundTrip(object[] values) => (object[])Deserialize(Serialize(values ?? new object[0]));

        static Type Wire(Type t) => t.IsEnum ? Enum.GetUnderlyingType(t) : t;

        static void WriteType(BinaryWriter w, Type t)
        {
            t = Wire(t);
            if (typeDict.TryGetValue(t, out var ct)) { w.Write(TCustom); w.Write(ct.code); return; }
            if (t == typeof(byte)) w.Write(TByte);
            else if (t == typeof(bool)) w.Write(TBool);
            else if (t == typeof(short)) w.Write(TShort);
            else if (t == typeof(int)) w.Write(TInt);
            else if (t == typeof(long)) w.Write(TLong);
            else if (t == typeof(float)) w.Write(TFloat);
            else if (t == typeof(double)) w.Write(TDouble);
            else if (t == typeof(string)) w.Write(TString);
            else if (t == typeof(object)) w.Write(TObject);
            else if (t == typeof(Hashtable)) w.Write(THashtable);
            else if (t.IsArray && t.GetArrayRank() == 1) { w.Write(TArray); WriteType(w, t.GetElementType()); }
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                var args = t.GetGenericArguments();
                w.Write(TDictionary);
                WriteType(w, args[0]);
                WriteType(w, args[1]);
            }
            else throw new InvalidDataException("cannot serialize(): " + t);
        }

        static Type ReadType(BinaryReader r, byte code)
        {
            switch (code)
            {
                case TByte: return typeof(byte);
                case TBool: return typeof(bool);
                case TShort: return typeof(short);
                case TInt: return typeof(int);
                case TLong: return typeof(long);
                case TFloat: return typeof(float);
                case TDouble: return typeof(double);
                case TString: return typeof(string);
                case TObject: return typeof(object);
                case THashtable: return typeof(Hashtable);
                case TArray: return ReadType(r, r.ReadByte()).MakeArrayType();
                case TDictionary:
                    var key = ReadType(r, r.ReadByte());
                    var value = ReadType(r, r.ReadByte());
                    return typeof(Dictionary<,>).MakeGenericType(key, value);
                case TCustom:
                    byte custom = r.ReadByte();
                    if (codeDict.TryGetValue(custom, out var ct)) return ct.type;
                    throw new InvalidDataException("cannot deserialize(): custom type code " + custom + " is not registered");
                default: throw new InvalidDataException("cannot deserialize(): unknown type code " + code);
            }
        }

        static void WriteValue(BinaryWriter w, object obj)
        {
            if (obj == null) { w.Write(TNull); return; }
            Type t = Wire(obj.GetType());
            WriteType(w, t);
            if (typeDict.TryGetValue(t, out var ct))
            {
                byte[] bytes = ct.serialize(obj);
                w.Write(bytes.Length);
                w.Write(bytes);
            }
            else if (t == typeof(byte)) w.Write(Convert.ToByte(obj));
            else if (t == typeof(bool)) w.Write((bool)obj);
            else if (t == typeof(short)) w.Write(Convert.ToInt16(obj));
            else if (t == typeof(int)) w.Write(Convert.ToInt32(obj));
            else if (t == typeof(long)) w.Write(Convert.ToInt64(obj));
            else if (t == typeof(float)) w.Write((float)obj);
            else if (t == typeof(double)) w.Write((double)obj);
            else if (t == typeof(string))
            {
                byte[] bytes = Encoding.UTF8.GetBytes((string)obj);
                w.Write(bytes.Length);
                w.Write(bytes);
            }
            else if (obj is Array array)
            {
                w.Write(array.Length);
                foreach (object item in array) WriteValue(w, item);
            }
            else if (obj is IDictionary dict)
            {
                w.Write(dict.Count);
                foreach (DictionaryEntry e in dict) { WriteValue(w, e.Key); WriteValue(w, e.Value); }
            }
        }

        static object ReadValue(BinaryReader r)
        {
            byte code = r.ReadByte();
            if (code == TNull) return null;
            Type t = ReadType(r, code);
            if (typeDict.TryGetValue(t, out var ct)) return ct.deserialize(r.ReadBytes(r.ReadInt32()));
            if (t == typeof(byte)) return r.ReadByte();
            if (t == typeof(bool)) return r.ReadBoolean();
            if (t == typeof(short)) return r.ReadInt16();
            if (t == typeof(int)) return r.ReadInt32();
            if (t == typeof(long)) return r.ReadInt64();
            if (t == typeof(float)) return r.ReadSingle();
            if (t == typeof(double)) return r.ReadDouble();
            if (t == typeof(string)) return Encoding.UTF8.GetString(r.ReadBytes(r.ReadInt32()));
            if (t.IsArray)
            {
                var array = Array.CreateInstance(t.GetElementType(), r.ReadInt32());
                for (int i = 0; i < array.Length; i++) array.SetValue(ReadValue(r), i);
                return array;
            }
            var dict = (IDictionary)Activator.CreateInstance(t);
            int count = r.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                object key = ReadValue(r);
                dict[key] = ReadValue(r);
            }
            return dict;
        }
    }
}
