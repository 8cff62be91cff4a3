/*
 * Turns messages into bytes and back with BinaryFormatter, for any type T. Deserialization goes
 * through a private binder that resolves each type named in the stream and rejects any not on its
 * list. The list covers types from this assembly and a fixed set of basic types from the assembly
 * that defines object. A rejected or unresolvable type raises SerializationException before any
 * object of that type is created.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace ZalsaNex
{
    public class SerializeMessage<T>
    {
        public static byte[] Object2ByteArray(T o)
        {
            MemoryStream stream = new MemoryStream();

            // Serialize the object into the memory stream.
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, o);

            // ToArray returns only the bytes written, not the stream's whole internal buffer.
            return stream.ToArray();
        }
        public static T ByteArray2Object(byte[] b)
        {
            MemoryStream stream = new MemoryStream(b);

            // Deserialize the object from the memory stream.
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new MessageTypeBinder();
            stream.Position = 0;
            // The cast throws InvalidCastException if the stream's root object is an allowed type
            // other than T.
            return (T)formatter.Deserialize(stream);
        }

        private sealed class MessageTypeBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Passing false makes GetType return null instead of throwing, so an unknown type
                // reaches the single rejection path below.
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !IsAllowed(type))
                {
                    throw new SerializationException("Type not allowed: " + typeName);
                }
                return type;
            }

            private static bool IsAllowed(Type type)
            {
                // Arrays are judged by their element type, so int[] passes because int is
                // primitive.
                if (type.IsArray)
                {
                    return IsAllowed(type.GetElementType());
                }
                // Every generic argument must pass, so Dictionary<string, T> passes only if T also
                // passes.
                if (type.IsGenericType && !type.GetGenericArguments().All(IsAllowed))
                {
                    return false;
                }
                if (type.Assembly == typeof(MessageTypeBinder).Assembly)
                {
                    return true;
                }
                // Outside this assembly, only the assembly that defines object is considered; a
                // type from any other assembly is rejected here.
                if (type.Assembly != typeof(object).Assembly)
                {
                    return false;
                }
                // List<int> passes when List<> shares object's assembly: its argument is primitive
                // and its namespace matches.
                return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                    || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid)
                    || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                    || type.Namespace == "System.Collections.Generic";
            }
        }
    
    }
}
