// Stand-in for Data Bind's Context (the Data Bind library is not here): plain C#, headless.
// Paths are dotted member names ("GameStateMachine.LoginState.Email"); on a collection or list a segment
// may be an index ("Levels.0"). Property `Xyz` is watched through its backing field `xyzProperty` (Property<T>).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Slash.Unity.DataBind.Core.Utils;

namespace Slash.Unity.DataBind.Core.Data
{
    public class Context
    {
        /// <summary>Reads the value at a dotted path. Null along the way gives null; an unknown member throws.</summary>
        public object GetValue(string path)
        {
            return PathAccess.Resolve(this, path, true);
        }

        /// <summary>Writes the value at a dotted path, converting it to the member's type (strings are parsed).</summary>
        public void SetValue(string path, object value)
        {
            PathAccess.Assign(this, path, value);
        }

        /// <summary>
        ///   Calls onValueChanged with the new value whenever a Property or a collection along the path changes.
        ///   Dispose the result to stop listening.
        /// </summary>
        public IDisposable RegisterListener(string path, Action<object> onValueChanged)
        {
            return new PathObserver(this, path, onValueChanged);
        }
    }

    /// <summary>Reflection walk over dotted paths, shared by Context and DataBinding.</summary>
    internal static class PathAccess
    {
        internal static string[] Split(string path)
        {
            return string.IsNullOrEmpty(path) ? new string[0] : path.Split('.');
        }

        internal static object Resolve(object root, string path, bool throwOnUnknown)
        {
            object current = root;
            foreach (string segment in Split(path))
            {
                if (current == null)
                {
                    return null;
                }
                current = Step(current, segment, throwOnUnknown);
            }
            return current;
        }

        internal static object Step(object obj, string segment, bool throwOnUnknown)
        {
            int index;
            if (int.TryParse(segment, out index))
            {
                Collection collection = obj as Collection;
                if (collection != null)
                {
                    return collection.GetItem(index);
                }
                IList list = obj as IList;
                if (list != null)
                {
                    return index >= 0 && index < list.Count ? list[index] : null;
                }
            }

            Type type = obj.GetType();
            PropertyInfo property = FindProperty(type, segment);
            if (property != null)
            {
                return Unwrap(property.GetValue(obj, null));
            }
            FieldInfo field = FindField(type, segment, BindingFlags.Public);
            if (field != null)
            {
                return Unwrap(field.GetValue(obj));
            }
            FieldInfo backing = FindBackingField(type, segment);
            if (backing != null)
            {
                Property prop = backing.GetValue(obj) as Property;
                return prop != null ? prop.ValueObject : null;
            }
            if (throwOnUnknown)
            {
                throw new ArgumentException("No member '" + segment + "' on " + type.Name);
            }
            return null;
        }

        internal static void Assign(object root, string path, object value)
        {
            string[] segments = Split(path);
            if (segments.Length == 0)
            {
                throw new ArgumentException("Empty path");
            }
            object target = root;
            for (int i = 0; i < segments.Length - 1; i++)
            {
                target = Step(target, segments[i], true);
                if (target == null)
                {
                    throw new NullReferenceException("'" + segments[i] + "' is null in path " + path);
                }
            }

            string name = segments[segments.Length - 1];
            Type type = target.GetType();
            PropertyInfo property = FindProperty(type, name);
            if (property != null && property.CanWrite && property.GetSetMethod() != null)
            {
                property.SetValue(target, ReflectionUtils.ConvertValue(value, property.PropertyType), null);
                return;
            }
            FieldInfo backing = FindBackingField(type, name);
            Property prop = backing != null ? backing.GetValue(target) as Property : null;
            if (prop != null)
            {
                prop.ValueObject = ReflectionUtils.ConvertValue(value, prop.ValueType);
                return;
            }
            FieldInfo field = FindField(type, name, BindingFlags.Public);
            if (field != null)
            {
                field.SetValue(target, ReflectionUtils.ConvertValue(value, field.FieldType));
                return;
            }
            throw new ArgumentException("No writable member '" + name + "' on " + type.Name);
        }

        /// <summary>The Property<T> that notifies changes of the member, if there is one.</summary>
        internal static Property FindNotifier(object obj, string segment)
        {
            FieldInfo backing = FindBackingField(obj.GetType(), segment);
            if (backing != null)
            {
                return backing.GetValue(obj) as Property;
            }
            // A public field that is itself a Property<T>.
            FieldInfo field = FindField(obj.GetType(), segment, BindingFlags.Public);
            return field != null ? field.GetValue(obj) as Property : null;
        }

        private static object Unwrap(object value)
        {
            Property prop = value as Property;
            return prop != null ? prop.ValueObject : value;
        }

        private static PropertyInfo FindProperty(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                PropertyInfo p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null && p.GetIndexParameters().Length == 0)
                {
                    return p;
                }
            }
            return null;
        }

        private static FieldInfo FindField(Type type, string name, BindingFlags visibility)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, visibility | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    return f;
                }
            }
            return null;
        }

        private static FieldInfo FindBackingField(Type type, string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            string fieldName = char.ToLowerInvariant(name[0]) + name.Substring(1) + "Property";
            FieldInfo field = FindField(type, fieldName, BindingFlags.Public | BindingFlags.NonPublic);
            return field != null && typeof(Property).IsAssignableFrom(field.FieldType) ? field : null;
        }
    }

    /// <summary>Watches every Property and collection along a path and reports the path's new value.</summary>
    internal sealed class PathObserver : IDisposable
    {
        private readonly object root;

        private readonly string[] segments;

        private readonly Action<object> onValueChanged;

        private readonly List<Action> unsubscribers = new List<Action>();

        private bool disposed;

        internal PathObserver(object root, string path, Action<object> onValueChanged)
        {
            this.root = root;
            this.segments = PathAccess.Split(path);
            this.onValueChanged = onValueChanged;
            this.Subscribe();
        }

        public void Dispose()
        {
            this.disposed = true;
            this.Unsubscribe();
        }

        private void Subscribe()
        {
            object current = this.root;
            foreach (string segment in this.segments)
            {
                if (current == null)
                {
                    break;
                }

                Property notifier = PathAccess.FindNotifier(current, segment);
                if (notifier != null)
                {
                    notifier.ValueChanged += this.OnChanged;
                    this.unsubscribers.Add(() => notifier.ValueChanged -= this.OnChanged);
                }

                int index;
                Collection collection = current as Collection;
                if (collection != null && int.TryParse(segment, out index))
                {
                    Action<object> onItem = item => this.OnChanged();
                    collection.ItemAdded += onItem;
                    collection.ItemRemoved += onItem;
                    collection.Cleared += this.OnChanged;
                    this.unsubscribers.Add(() =>
                    {
                        collection.ItemAdded -= onItem;
                        collection.ItemRemoved -= onItem;
                        collection.Cleared -= this.OnChanged;
                    });
                }

                current = PathAccess.Step(current, segment, false);
            }
        }

        private void Unsubscribe()
        {
            foreach (Action unsubscribe in this.unsubscribers)
            {
                unsubscribe();
            }
            this.unsubscribers.Clear();
        }

        private void OnChanged()
        {
            if (this.disposed)
            {
                return;
            }
            this.Unsubscribe();
            this.Subscribe();
            this.onValueChanged(PathAccess.Resolve(this.root, string.Join(".", this.segments), false));
        }
    }
}
