using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json.Serialization;

namespace DORNEMEX.Utility.FileIO
{
    /// <summary>
    /// Resolves the type names written in a save file, and refuses any type that a save of the game
    /// can't hold: only the game's and the engine's types, objects, strings and the plain value
    /// types, and the generic collections of those.
    /// </summary>
    public class SaveTypeBinder : SerializationBinder, ISerializationBinder
    {
        static readonly DefaultSerializationBinder s_default_binder = new DefaultSerializationBinder();

        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = s_default_binder.BindToType(assemblyName, typeName);
            if(!is_save_type(type))
            {
                throw new SerializationException(string.Format("Type '{0}' can't be loaded from a save.", type.FullName));
            }
            return type;
        }

        void ISerializationBinder.BindToName(Type serializedType, out string assemblyName, out string typeName)
        {
            s_default_binder.BindToName(serializedType, out assemblyName, out typeName);
        }

        static bool is_save_type(Type type)
        {
            if(type.IsArray)
            {
                return is_save_type(type.GetElementType());
            }
            if(type.IsGenericType)
            {
                foreach(Type arg in type.GetGenericArguments())
                {
                    if(!is_save_type(arg))
                    {
                        return false;
                    }
                }
            }

            if(type.Assembly == typeof(SaveTypeBinder).Assembly || type.Assembly == typeof(UnityEngine.Object).Assembly)
            {
                return true;
            }
            if(type.Namespace == "System.Collections.Generic")
            {
                return type.Assembly == typeof(object).Assembly || type.Assembly == typeof(Queue<object>).Assembly;
            }
            if(type.Assembly != typeof(object).Assembly)
            {
                return false;
            }
            return type == typeof(object) || type == typeof(string) || (type.Namespace == "System" && type.IsValueType);
        }
    }
}
