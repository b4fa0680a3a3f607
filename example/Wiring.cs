// The example host: reflection helpers that set serialized fields as a scene file would, and give
// each reference left empty a fresh child object of its type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using Tordalor;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    public static class Wiring
    {
        /// <summary>
        /// DeclaredOnly makes GetField skip inherited members, so base-class private fields are
        /// only found by walking BaseType by hand, as Field and Fill do.
        /// </summary>
        private const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>
        /// Walks from the given type up through its base types and returns the first field with
        /// that name, so a derived field hides a base field of the same name; throws
        /// MissingFieldException if none matches.
        /// </summary>
        public static FieldInfo Field(Type parType, string parName)
        {
            for (Type locType = parType; locType != null; locType = locType.BaseType)
            {
                FieldInfo locField = locType.GetField(parName, FIELDS);
                if (locField != null)
                {
                    return locField;
                }
            }
            throw new MissingFieldException(parType.Name, parName);
        }

        // Sets a field by name, declared on the type or a base type.
        public static T Set<T>(T parTarget, string parName, object parValue)
        {
            FieldInfo locField = Field(parTarget.GetType(), parName);
            locField.SetValue(parTarget, parValue);
            // Returns the same target, so a call can set a field and pass the object on in one
            // expression.
            return parTarget;
        }

        // A list or array field takes the given items (a nested serializable item is given as an
        // object[] of name/value pairs).
        public static void SetList(object parTarget, string parName, params object[] parItems)
        {
            FieldInfo locField = Field(parTarget.GetType(), parName);
            // The field must be an array or a List<>; any other type gives a null element type,
            // and building the list fails.
            Type locElement = ElementType(locField.FieldType);
            // A List of the exact element type is built so it can be assigned straight to a List<>
            // field or copied into a typed array.
            IList locItems = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(locElement));
            foreach (object locItem in parItems)
            {
                // An object[] item becomes a new element object: for example, new object[] {
                // "count", 3 } creates an element whose count field is 3.
                locItems.Add(locItem is object[] ? New(locElement, (object[])locItem) : locItem);
            }
            locField.SetValue(parTarget, locField.FieldType.IsArray ? ToArray(locItems, locElement) : locItems);
        }

        // A plain serializable object of a (possibly private) type, from name/value pairs.
        public static object New(Type parType, params object[] parNameValues)
        {
            // Passing true lets a private parameterless constructor be used.
            object locObject = Activator.CreateInstance(parType, true);
            // Reads name/value pairs; an unpaired trailing name is skipped: with 5 entries i takes
            // 0 and 2, then 4 + 1 < 5 fails.
            for (int i = 0; i + 1 < parNameValues.Length; i += 2)
            {
                Field(parType, (string)parNameValues[i]).SetValue(locObject, parNameValues[i + 1]);
            }
            return locObject;
        }

        // Every game component under the root (inactive ones too) gets its empty references filled.
        public static void FillAll(GameObject parRoot)
        {
            // Passing true includes inactive objects; only MonoBehaviours are visited, so built-in
            // components such as Transform are left alone.
            foreach (MonoBehaviour locComponent in parRoot.GetComponentsInChildren<MonoBehaviour>(true))
            {
                Fill(locComponent);
            }
        }

        public static void Fill(Component parComponent)
        {
            // Stops at the first base type outside the game's assembly, so fields of Unity's own
            // classes are never touched.
            for (Type locType = parComponent.GetType(); locType != null && locType.Assembly == typeof(GameWorld).Assembly; locType = locType.BaseType)
            {
                foreach (FieldInfo locField in locType.GetFields(FIELDS))
                {
                    if (!IsSerialized(locField))
                    {
                        continue;
                    }
                    Type locFieldType = locField.FieldType;
                    object locValue = locField.GetValue(parComponent);
                    // The cast makes the comparison use Unity's equality operator, which also
                    // treats a destroyed object as null.
                    if (typeof(Component).IsAssignableFrom(locFieldType) && (Object)locValue == null)
                    {
                        locField.SetValue(parComponent, NewChild(parComponent.transform, locField.Name, locFieldType));
                    }
                    else if (IsComponentList(locFieldType) && (locValue == null || ((IList)locValue).Count == 0))
                    {
                        Type locElement = ElementType(locFieldType);
                        IList locItems = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(locElement));
                        locItems.Add(NewChild(parComponent.transform, locField.Name, locElement));
                        locField.SetValue(parComponent, locFieldType.IsArray ? ToArray(locItems, locElement) : locItems);
                    }
                }
            }
        }

        private static Component NewChild(Transform parParent, string parFieldName, Type parType)
        {
            // The child is named after the field with its first letter raised, so a field
            // scoreLabel gives a child ScoreLabel.
            GameObject locObject = new GameObject(char.ToUpperInvariant(parFieldName[0]) + parFieldName.Substring(1));
            // Passing false keeps the child's local position, rotation and scale at their defaults
            // under the parent.
            locObject.transform.SetParent(parParent, false);
            Component locComponent = locObject.AddComponent(Concrete(parType));
            // The new component is filled in turn, so nested references grow a tree of child
            // objects.
            Fill(locComponent);
            return locComponent;
        }

        /// <summary>
        /// Picks the type to add for a field type: TMP_Text becomes TextMeshProUGUI, Graphic
        /// becomes Image, a concrete type stays as it is, and an abstract one takes the first
        /// concrete subtype found in its own assembly.
        /// </summary>
        private static Type Concrete(Type parType)
        {
            if (parType == typeof(TMP_Text))
            {
                return typeof(TextMeshProUGUI);
            }
            if (parType == typeof(Graphic))
            {
                return typeof(Image);
            }
            if (!parType.IsAbstract)
            {
                return parType;
            }
            foreach (Type locType in parType.Assembly.GetTypes())
            {
                if (!locType.IsAbstract && parType.IsAssignableFrom(locType))
                {
                    return locType;
                }
            }
            throw new InvalidOperationException("No concrete type for " + parType.Name);
        }

        private static bool IsSerialized(FieldInfo parField)
        {
            // A field counts only if it is an instance field, not readonly, not marked
            // NonSerialized, and either public or marked SerializeField.
            return !parField.IsStatic && !parField.IsInitOnly && !parField.IsDefined(typeof(NonSerializedAttribute), false)
                && (parField.IsPublic || parField.IsDefined(typeof(SerializeField), true));
        }

        private static bool IsComponentList(Type parType)
        {
            Type locElement = ElementType(parType);
            return locElement != null && typeof(Component).IsAssignableFrom(locElement);
        }

        /// <summary>
        /// Only arrays and List&lt;&gt; count as lists; any other type returns null.
        /// </summary>
        private static Type ElementType(Type parType)
        {
            if (parType.IsArray)
            {
                return parType.GetElementType();
            }
            if (parType.IsGenericType && parType.GetGenericTypeDefinition() == typeof(List<>))
            {
                return parType.GetGenericArguments()[0];
            }
            return null;
        }

        private static Array ToArray(IList parItems, Type parElement)
        {
            // The array is created with the element type, so it can be assigned to a typed array
            // field.
            Array locArray = Array.CreateInstance(parElement, parItems.Count);
            parItems.CopyTo(locArray, 0);
            return locArray;
        }
    }
}
