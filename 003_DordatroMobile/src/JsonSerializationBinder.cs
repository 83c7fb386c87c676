/*
 * Maps registered types to bare short names in Newtonsoft.Json type metadata and back, matching
 * names case-insensitively and falling back to default binding for other types.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
namespace Dordatro.Mobile
{
    public class JsonSerializationBinder : SerializationBinder
    {
        private readonly Dictionary<string, Type> types;
        public JsonSerializationBinder(params Type[] types)
        {
            // Two types with the same short name, even differing only in case, make ToDictionary
            // throw.
            this.types = types.ToDictionary(x => x.Name, StringComparer.CurrentCultureIgnoreCase);
        }
        public override void BindToName(Type serializedType, out string assemblyName, out string typeName)
        {
            if (types.ContainsKey(serializedType.Name))
            {
                // A null assembly name means only the short type name is written.
                assemblyName = null;
                typeName = serializedType.Name;
                return;
            }
            base.BindToName(serializedType, out assemblyName, out typeName);
        }
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = null;
            if (!types.TryGetValue(typeName, out type))
            {
                // Unregistered names are resolved as assembly-qualified names, giving null if no
                // such type is found.
                type = Type.GetType(typeName + ", " + assemblyName);
            }
            return type;
        }
    }
}
