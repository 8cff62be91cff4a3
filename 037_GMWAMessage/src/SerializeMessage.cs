/*
 * Converts objects to and from bytes with BinaryFormatter. Writing is unrestricted. Reading goes
 * through a nested binder that resolves each type name in the stream against fixed rules and
 * throws SerializationException for any name those rules do not resolve.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace GM_WAMessage
{
    public class SerializeMessage<T>
    {

        public static byte[] Object2ByteArray(T o)
        {
            MemoryStream memoryStream = new MemoryStream();
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            binaryFormatter.Serialize(memoryStream, o);
       
            // ToArray copies only the bytes actually written, not the stream's larger internal
            // buffer.
            return memoryStream.ToArray();
        }




        public static T ByteArray2Object(byte[] b)
        {
            MemoryStream ms = new MemoryStream(b);
            BinaryFormatter bf = new BinaryFormatter();
            // The binder has to be assigned before Deserialize; without it, BinaryFormatter
            // resolves any type named in the stream.
            bf.Binder = new MessageTypeBinder();
            ms.Position = 0;
            
            // The cast throws InvalidCastException if the stream holds a type other than T.
            return (T)bf.Deserialize(ms);
          
        }

        // Only message types, the device SDK enums and a few plain system types may be read back.
        private sealed class MessageTypeBinder : SerializationBinder
        {
            /// <summary>
            /// Names are matched by exact, case-sensitive equality, so array forms other than
            /// System.Byte[] are refused.
            /// </summary>
            private static readonly string[] AllowedSystemTypes = new string[]
            {
                "System.String", "System.DateTime", "System.Byte[]", "System.Boolean",
                "System.Int32", "System.Int64", "System.Single", "System.Double", "System.Decimal"
            };

            public override Type BindToType(string assemblyName, string typeName)
            {
                Assembly ownAssembly = typeof(SerializeMessage<T>).Assembly;
                Assembly systemAssembly = typeof(object).Assembly;
                // Only the simple assembly name is compared, so the version, culture and key token
                // written in the stream do not affect the match.
                string simpleName = new AssemblyName(assemblyName).Name;
                Type type = null;

                if (simpleName == ownAssembly.GetName().Name)
                {
                    // Types from this assembly resolve by full name; an unknown name yields null,
                    // which leads to the exception below.
                    type = ownAssembly.GetType(typeName);
                }
                else if (simpleName == systemAssembly.GetName().Name && AllowedSystemTypes.Contains(typeName))
                {
                    type = systemAssembly.GetType(typeName);
                }
                else if (typeName.StartsWith("MelreFen.", StringComparison.Ordinal))
                {
                    // A name with the MelreFen. prefix is loaded from whichever assembly the
                    // stream names; if it cannot be found, Type.GetType returns null and the
                    // exception below follows.
                    type = Type.GetType(typeName + ", " + assemblyName);
                }

                if (type == null)
                {
                    throw new SerializationException("Type not allowed in message: " + typeName);
                }
                return type;
            }
        }
    }

}
