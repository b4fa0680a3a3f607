// Stand-in for the Unity engine: Unity's serialization rules, used by Instantiate (copy serialized
// fields, remapping references) and by Resources (fill serialized fields from JSON). Not Unity API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    internal static class Serializer
    {
        /// <summary>
        /// This stub stops nesting serializable classes at seven levels, and deeper defaults and
        /// copies become null. Unity's serializer goes to ten levels before it stops with a
        /// depth-limit warning.
        /// </summary>
        private const int MaxDepth = 7;
        private static readonly Dictionary<Type, List<FieldInfo>> vFields = new Dictionary<Type, List<FieldInfo>>();

        // Public or [SerializeField] instance fields, base classes included, not [NonSerialized],
        // not readonly, of a type Unity serializes.
        internal static List<FieldInfo> GetFields(Type parType)
        {
            List<FieldInfo> locFields;
            if (vFields.TryGetValue(parType, out locFields))
            {
                return locFields;
            }
            locFields = new List<FieldInfo>();
            for (Type locType = parType; locType != null && locType != typeof(object) && locType != typeof(ValueType) && locType != typeof(Object); locType = locType.BaseType)
            {
                foreach (FieldInfo locField in locType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!locField.IsInitOnly && !locField.IsDefined(typeof(NonSerializedAttribute), false)
                        && (locField.IsPublic || locField.IsDefined(typeof(SerializeField), true))
                        && IsSerializable(locField.FieldType))
                    {
                        locFields.Add(locField);
                    }
                }
            }
            vFields[parType] = locFields;
            return locFields;
        }

        private static bool IsSerializable(Type parType)
        {
            if (parType.IsPrimitive || parType.IsEnum || parType == typeof(string) || typeof(Object).IsAssignableFrom(parType))
            {
                return true;
            }
            if (parType.IsArray)
            {
                return parType.GetArrayRank() == 1 && IsSerializable(parType.GetElementType());
            }
            // A list or array whose element is itself a list or array passes here, because only
            // the element type is tested. Unity does not serialize nested collections such as
            // List<List<int>> or int[][].
            if (IsList(parType))
            {
                return IsSerializable(parType.GetGenericArguments()[0]);
            }
            if (parType.IsPointer || typeof(Delegate).IsAssignableFrom(parType) || parType.IsAbstract || parType.IsInterface
                || (parType.Namespace != null && parType.Namespace.StartsWith("System", StringComparison.Ordinal)))
            {
                return false;
            }
            // Any struct outside the System namespaces counts as serializable here, even without
            // [Serializable]. Unity requires that attribute on user-defined structs, just as on
            // classes.
            return parType.IsValueType || parType.IsDefined(typeof(SerializableAttribute), false);
        }

        private static bool IsList(Type parType)
        {
            return parType.IsGenericType && parType.GetGenericTypeDefinition() == typeof(List<>);
        }

        // The value Unity's serializer gives a missing field: "" for strings, empty lists and arrays,
        // new instances of serializable classes; null for object references.
        private static object DefaultFor(Type parType, int parDepth)
        {
            if (parType == typeof(string))
            {
                return "";
            }
            if (parType.IsArray)
            {
                return Array.CreateInstance(parType.GetElementType(), 0);
            }
            if (IsList(parType))
            {
                return Activator.CreateInstance(parType);
            }
            if (parType.IsClass && !typeof(Object).IsAssignableFrom(parType) && parDepth < MaxDepth)
            {
                object locInstance = New(parType);
                InitDefaults(locInstance, parDepth + 1);
                return locInstance;
            }
            return null;
        }

        // A serializable class may lack a parameterless constructor; Unity then skips the constructor too.
        private static object New(Type parType)
        {
            return parType.IsValueType || parType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(parType, true) : RuntimeHelpers.GetUninitializedObject(parType);
        }

        internal static void InitDefaults(object parTarget) { InitDefaults(parTarget, 0); }

        private static void InitDefaults(object parTarget, int parDepth)
        {
            foreach (FieldInfo locField in GetFields(parTarget.GetType()))
            {
                if (!locField.FieldType.IsValueType && locField.GetValue(parTarget) == null)
                {
                    locField.SetValue(parTarget, DefaultFor(locField.FieldType, parDepth));
                }
            }
        }

        // Copies the serialized fields deeply; object references found in parMap are replaced by their clones.
        internal static void CopyFields(object parSource, object parTarget, IDictionary<Object, Object> parMap)
        {
            foreach (FieldInfo locField in GetFields(parSource.GetType()))
            {
                object locValue = CopyValue(locField.GetValue(parSource), parMap, 0);
                locField.SetValue(parTarget, locValue ?? DefaultFor(locField.FieldType, 0));
            }
        }

        /// <summary>
        /// Inside arrays, lists and nested classes, a null is copied as null. Unity's serializer
        /// gives such null strings, lists, arrays and serializable class instances their empty
        /// values. Here only top-level fields get that treatment, through DefaultFor in CopyFields.
        /// </summary>
        private static object CopyValue(object parValue, IDictionary<Object, Object> parMap, int parDepth)
        {
            if (parValue == null || parValue is string || parValue.GetType().IsPrimitive || parValue.GetType().IsEnum)
            {
                return parValue;
            }
            Object locObject = parValue as Object;
            if ((object)locObject != null)
            {
                Object locClone;
                return parMap != null && parMap.TryGetValue(locObject, out locClone) ? locClone : parValue;
            }
            Type locType = parValue.GetType();
            if (locType.IsArray)
            {
                Array locSource = (Array)parValue;
                Array locCopy = Array.CreateInstance(locType.GetElementType(), locSource.Length);
                for (int i = 0; i < locSource.Length; i++)
                {
                    locCopy.SetValue(CopyValue(locSource.GetValue(i), parMap, parDepth), i);
                }
                return locCopy;
            }
            if (IsList(locType))
            {
                IList locCopy = (IList)Activator.CreateInstance(locType);
                foreach (object locItem in (IList)parValue)
                {
                    locCopy.Add(CopyValue(locItem, parMap, parDepth));
                }
                return locCopy;
            }
            if (parDepth >= MaxDepth)
            {
                return null;
            }
            object locInstance = locType.IsValueType ? parValue : New(locType);
            foreach (FieldInfo locField in GetFields(locType))
            {
                locField.SetValue(locInstance, CopyValue(locField.GetValue(parValue), parMap, parDepth + 1));
            }
            return locInstance;
        }

        // Fills the serialized fields present in the JSON object (by field name, case-insensitively as a fallback).
        internal static void FillFromJson(object parTarget, JsonElement parJson)
        {
            foreach (FieldInfo locField in GetFields(parTarget.GetType()))
            {
                JsonElement locValue;
                if (FindProperty(parJson, locField, out locValue))
                {
                    locField.SetValue(parTarget, FromJson(locValue, locField.FieldType));
                }
            }
        }

        private static bool FindProperty(JsonElement parJson, FieldInfo parField, out JsonElement parValue)
        {
            if (parJson.TryGetProperty(parField.Name, out parValue))
            {
                return true;
            }
            foreach (JsonProperty locProperty in parJson.EnumerateObject())
            {
                if (string.Equals(locProperty.Name, parField.Name, StringComparison.OrdinalIgnoreCase))
                {
                    parValue = locProperty.Value;
                    return true;
                }
            }
            return false;
        }

        private static object FromJson(JsonElement parJson, Type parType)
        {
            if (parJson.ValueKind == JsonValueKind.Null)
            {
                return parType.IsValueType ? Activator.CreateInstance(parType) : DefaultFor(parType, 0);
            }
            if (parType == typeof(string))
            {
                return parJson.ValueKind == JsonValueKind.String ? parJson.GetString() : parJson.GetRawText();
            }
            if (parType == typeof(bool))
            {
                return parJson.ValueKind == JsonValueKind.True || (parJson.ValueKind == JsonValueKind.Number && parJson.GetDouble() != 0)
                    || (parJson.ValueKind == JsonValueKind.String && bool.Parse(parJson.GetString()));
            }
            if (parType.IsEnum)
            {
                return parJson.ValueKind == JsonValueKind.String ? Enum.Parse(parType, parJson.GetString(), true) : Enum.ToObject(parType, parJson.GetInt64());
            }
            if (parType.IsPrimitive)
            {
                double locNumber = parJson.ValueKind == JsonValueKind.String
                    ? double.Parse(parJson.GetString(), CultureInfo.InvariantCulture) : parJson.GetDouble();
                return Convert.ChangeType(locNumber, parType, CultureInfo.InvariantCulture);
            }
            if (typeof(Object).IsAssignableFrom(parType))
            {
                return Resources.ResolveReference(parJson.GetString(), parType);
            }
            if (parType.IsArray || IsList(parType))
            {
                Type locElementType = parType.IsArray ? parType.GetElementType() : parType.GetGenericArguments()[0];
                IList locItems = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(locElementType));
                foreach (JsonElement locItem in parJson.EnumerateArray())
                {
                    locItems.Add(FromJson(locItem, locElementType));
                }
                if (!parType.IsArray)
                {
                    return locItems;
                }
                Array locArray = Array.CreateInstance(locElementType, locItems.Count);
                locItems.CopyTo(locArray, 0);
                return locArray;
            }
            object locInstance = New(parType);
            if (!parType.IsValueType)
            {
                InitDefaults(locInstance);
            }
            FillFromJson(locInstance, parJson);
            return locInstance;
        }
    }
}
