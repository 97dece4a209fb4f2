using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RalneLio
{
    /// <summary>
    /// Lets BinaryFormatter build only what a test file (.ttest) holds: the program's own types,
    /// and primitives, strings, arrays, List and Queue of them. Any other type named in a file is
    /// refused with a SerializationException before an object of it is created.
    /// </summary>
    public class DocumentBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !IsAllowed(type))
                throw new SerializationException("Nieprawidłowy typ w pliku: " + typeName);
            return type;
        }

        static bool IsAllowed(Type type)
        {
            if (type.IsArray)
                return IsAllowed(type.GetElementType());
            if (type.IsGenericType)
            {
                Type definition = type.GetGenericTypeDefinition();
                return (definition == typeof(List<>) || definition == typeof(Queue<>) || definition.Assembly == typeof(DocumentBinder).Assembly)
                    && Array.TrueForAll(type.GetGenericArguments(), IsAllowed);
            }
            return type.Assembly == typeof(DocumentBinder).Assembly || type.IsPrimitive || type == typeof(string);
        }
    }
}
