// Stand-in for the engine's Instantiate (not public in the engine): copies an object, or a GameObject hierarchy, by its serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class ObjectCopier
    {
        private const BindingFlags DeclaredInstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>How deep plain serializable classes nest before copying stops, as the engine limits it.</summary>
        private const int MaxDepth = 10;

        /// <summary>Engine types whose own fields are bookkeeping, not serialized data.</summary>
        private static readonly HashSet<Type> EngineBases = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour),
            typeof(ScriptableObject), typeof(Transform), typeof(RectTransform), typeof(GameObject)
        };

        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace, bool hasPose, Vector3 position, Quaternion rotation)
        {
            if (Object.IsNullOrDestroyed(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceObject = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceObject == null)
            {
                return CopyAsset(original);
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyHierarchy(sourceObject, map);
            copy.name = sourceObject.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component sourceComponent && !(sourceComponent is Transform))
                {
                    CopyFields(sourceComponent, pair.Value, sourceComponent.GetType(), map, 0);
                }
            }

            // Place it (before any message, as the engine does): under the parent, or at the root of
            // the scene new objects go to.
            Transform copyTransform = copy.transform;
            Transform sourceTransform = sourceObject.transform;
            if (sourceTransform.parent != null)
            {
                // A copy of a child starts where the child is in the world.
                copyTransform.m_LocalPosition = sourceTransform.position;
                copyTransform.m_LocalRotation = sourceTransform.rotation;
            }
            if (parent != null)
            {
                Vector3 worldPosition = copyTransform.m_LocalPosition;
                Quaternion worldRotation = copyTransform.m_LocalRotation;
                copyTransform.AttachQuietly(parent);
                if (instantiateInWorldSpace)
                {
                    copyTransform.position = worldPosition;
                    copyTransform.rotation = worldRotation;
                }
            }
            else
            {
                copy.sceneData = SceneManagement.SceneManager.SceneForNewObjects();
            }
            if (hasPose)
            {
                copyTransform.position = position;
                copyTransform.rotation = rotation;
            }
            if (!copy.IsPrefabPart)
            {
                Lifecycle.SetRegistered(copy, true);
                Lifecycle.Refresh(copy);
            }
            return map[original];
        }

        /// <summary>Makes the copied objects and components (not yet in any scene) and maps each original to its copy.</summary>
        private static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, false, source.transform.GetType());
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.SetActiveSelfSilently(source.activeSelf);
            map[source] = copy;
            copy.transform.CopyPlacementFrom(source.transform);
            map[source.transform] = copy.transform;
            foreach (Component component in source.components)
            {
                if (component is Transform || component.isDestroyed)
                {
                    continue;
                }
                Component componentCopy = copy.AddDetachedComponent(component.GetType());
                if (component is Behaviour behaviour)
                {
                    ((Behaviour)componentCopy).SetEnabledSilently(behaviour.enabled);
                }
                map[component] = componentCopy;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CopyHierarchy(child.gameObject, map);
                childCopy.transform.AttachQuietly(copy.transform);
            }
            return copy;
        }

        private static Object CopyAsset(Object original)
        {
            Type type = original.GetType();
            Object copy = (Object)Activator.CreateInstance(type, true);
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance)
            {
                [original] = copy
            };
            CopyFields(original, copy, type, map, 0);
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject asset)
            {
                asset.Wake();
            }
            return copy;
        }

        /// <summary>Copies the serialized fields of the type and its bases (down to the engine's own classes).</summary>
        private static void CopyFields(object source, object target, Type type, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo field in SerializedFields(type))
            {
                object value = field.GetValue(source);
                field.SetValue(target, CopyValue(value, field.FieldType, map, depth + 1));
            }
        }

        private static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] known))
            {
                return known;
            }
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type current = type; current != null && current != typeof(object) && current != typeof(ValueType) && !EngineBases.Contains(current); current = current.BaseType)
            {
                foreach (FieldInfo field in current.GetFields(DeclaredInstanceFields))
                {
                    if (IsSerialized(field))
                    {
                        fields.Add(field);
                    }
                }
            }
            FieldInfo[] result = fields.ToArray();
            fieldCache[type] = result;
            return result;
        }

        /// <summary>Public, or marked [SerializeField]; not static, readonly or [NonSerialized]; of a type the engine stores.</summary>
        private static bool IsSerialized(FieldInfo field)
        {
            if (field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true))
            {
                return false;
            }
            return IsSerializableType(field.FieldType, true);
        }

        private static bool IsSerializableType(Type type, bool allowCollection)
        {
            // Every enum passes this check. The engine stores only enums of 32 bits or smaller, so
            // it would not copy a field whose enum is based on long, but this code copies it.
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsArray)
            {
                return allowCollection && type.GetArrayRank() == 1 && IsSerializableType(type.GetElementType(), false);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return allowCollection && IsSerializableType(type.GetGenericArguments()[0], false);
            }
            if (type.IsValueType)
            {
                return HasSerializable(type) && !type.IsGenericTypeDefinition;
            }
            return IsPlainSerializableClass(type);
        }

        /// <summary>A [Serializable] class of the game's (not of the runtime library, not a delegate).</summary>
        private static bool IsPlainSerializableClass(Type type)
        {
            return type.IsClass && !type.IsAbstract && HasSerializable(type)
                && type.Assembly != typeof(object).Assembly
                && !typeof(Delegate).IsAssignableFrom(type)
                && !typeof(Object).IsAssignableFrom(type);
        }

        private static bool HasSerializable(Type type)
        {
            return type.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>
        /// The value the copy gets: references into the copied hierarchy point at the copies; lists
        /// and arrays are new; plain serializable classes and structs are copied field by field;
        /// nulls become what the engine's serializer makes of them ("" and empty collections).
        /// </summary>
        private static object CopyValue(object value, Type declaredType, Dictionary<Object, Object> map, int depth)
        {
            if (typeof(Object).IsAssignableFrom(declaredType))
            {
                Object reference = value as Object;
                if (!ReferenceEquals(reference, null) && map.TryGetValue(reference, out Object copy))
                {
                    return copy;
                }
                return value;
            }
            if (declaredType == typeof(string))
            {
                return value ?? "";
            }
            if (declaredType.IsPrimitive || declaredType.IsEnum)
            {
                return value;
            }
            if (declaredType.IsArray)
            {
                Type elementType = declaredType.GetElementType();
                Array source = value as Array;
                Array array = Array.CreateInstance(elementType, source == null ? 0 : source.Length);
                for (int i = 0; source != null && i < source.Length; i++)
                {
                    array.SetValue(CopyValue(source.GetValue(i), elementType, map, depth), i);
                }
                return array;
            }
            if (declaredType.IsGenericType && declaredType.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type elementType = declaredType.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(declaredType);
                if (value is IList source)
                {
                    foreach (object item in source)
                    {
                        list.Add(CopyValue(item, elementType, map, depth));
                    }
                }
                return list;
            }
            if (depth > MaxDepth)
            {
                return declaredType.IsValueType ? value : null;
            }
            if (declaredType.IsValueType)
            {
                if (value == null || declaredType.Assembly == typeof(Object).Assembly)
                {
                    // The engine's own structs (vectors, colours) hold no references.
                    return value;
                }
                // The boxed value is already a copy: its fields are remapped in place.
                CopyFields(value, value, declaredType, map, depth);
                return value;
            }
            // The copy keeps the runtime class of the value, so a field declared as a base class
            // that holds a derived one gets a derived copy. The engine's serializer, without
            // [SerializeReference], would build an instance of the declared class and copy only
            // that class's fields.
            Type actualType = value == null ? declaredType : value.GetType();
            object instance = CreatePlain(actualType);
            if (value != null)
            {
                CopyFields(value, instance, actualType, map, depth);
            }
            return instance;
        }

        private static object CreatePlain(Type type)
        {
            ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return constructor != null ? constructor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }
    }
}
