/*
 * Connects a dotted property path to a member of a target object by reflection. Bind stores the
 * source, or for null subscribes to BindingManager and resolves the first part as a named source.
 * Refresh then walks the path, subscribes to each notifying object it passes, and writes the end
 * value into the target member, through the converter when one is given. A notification naming a
 * path part, or carrying an empty name, repeats the whole walk, and Unbind removes every
 * subscription.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Dravetix.DataBinding
{
    public interface IBinding
    {
        /// <summary>
        /// Binds the path to a source object; null binds it to the BindingManager's named sources.
        /// </summary>
        void Bind(object source);

        void Unbind();
    }

    /// <summary>
    /// Follows a dotted property path from its source and writes the value at its end to a
    /// property of its target, again whenever an object on the path tells of a change.
    /// </summary>
    public class Binding : IBinding
    {
        [Flags]
        public enum ControlFlags
        {
            None = 0,
            /// <summary>
            /// The target only reads from the source.
            /// </summary>
            GetOnly = 1,
        }

        private readonly string[] parts;
        private readonly object target;
        private readonly string propertyName;
        private readonly IValueConverter converter;
        private readonly List<INotifyPropertyChanged> followed = new List<INotifyPropertyChanged>();
        private object source;
        private bool bound;
        private bool fromManager;

        public Binding(string path, object target, string propertyName, IValueConverter converter = null)
        {
            this.converter = converter;
            // A null or empty path has no parts. With an explicit source the value is the source
            // itself, and with the manager it is the "Empty path" error.
            parts = string.IsNullOrEmpty(path) ? new string[0] : path.Split('.');
            this.target = target;
            this.propertyName = propertyName;
        }

        public ControlFlags Flags { get; set; }

        public bool IsBound => bound;

        /// <summary>
        /// The value at the end of the path, or null while the path can't be followed to its end.
        /// </summary>
        public object Value { get; private set; }

        /// <summary>
        /// Why the path can't be followed, or null.
        /// </summary>
        public string Error { get; private set; }

        public void Bind(object source)
        {
            // Rebinding first drops the old subscriptions, so the binding never listens twice to
            // the manager or to the path.
            Unbind();
            this.source = source;
            bound = true;
            fromManager = source == null;
            if (fromManager)
            {
                BindingManager.Instance.SourceChanged += OnSourceChanged;
            }
            Refresh();
        }

        public void Unbind()
        {
            if (fromManager)
            {
                BindingManager.Instance.SourceChanged -= OnSourceChanged;
                fromManager = false;
            }
            Unfollow();
            bound = false;
        }

        /// <summary>
        /// Follows the path again and writes its value to the target.
        /// </summary>
        public void UpdateTarget()
        {
            if (bound)
            {
                Refresh();
            }
        }

        private void Refresh()
        {
            // Each walk unsubscribes from the previous path first, because objects on it may have
            // been replaced.
            Unfollow();
            Error = null;
            object current = source;
            int start = 0;
            if (fromManager)
            {
                if (parts.Length == 0)
                {
                    Error = "Empty path";
                    return;
                }
                current = BindingManager.Instance.GetSource(parts[0]);
                if (current == null)
                {
                    // A missing source leaves current null, so the loop is skipped. Value becomes
                    // null and the error blocks the write, so the target keeps its old value.
                    Error = $"No source named {parts[0]}";
                }
                start = 1;
            }
            for (int i = start; i < parts.Length && current != null; i++)
            {
                // Subscribes to each object before reading its member, so a later change there
                // triggers a new walk. The value at the end of the path is not followed.
                Follow(current);
                var next = GetMember(current, parts[i], out var found);
                if (!found)
                {
                    Error = $"{current.GetType().Name} has no member {parts[i]}";
                    current = null;
                    break;
                }
                current = next;
            }
            Value = current;
            // A null reached midway without an error still writes null to the target. Only errors
            // skip the write.
            if (target != null && Error == null)
            {
                SetMember(target, propertyName, converter == null ? current : converter.Convert(current));
            }
        }

        private void Follow(object item)
        {
            if (item is INotifyPropertyChanged notify)
            {
                notify.PropertyChanged += OnPropertyChanged;
                followed.Add(notify);
            }
        }

        private void Unfollow()
        {
            foreach (var item in followed)
            {
                item.PropertyChanged -= OnPropertyChanged;
            }
            followed.Clear();
        }

        private void OnPropertyChanged(object sender, string changed)
        {
            // The changed name is matched against all parts, whichever object sent it, so a
            // matching name anywhere on the path refreshes the walk.
            if (bound && (string.IsNullOrEmpty(changed) || Array.IndexOf(parts, changed) >= 0))
            {
                Refresh();
            }
        }

        private void OnSourceChanged(string name)
        {
            // Only a change to the source named by the first part restarts the walk.
            if (bound && parts.Length > 0 && parts[0] == name)
            {
                Refresh();
            }
        }

        private static object GetMember(object item, string name, out bool found)
        {
            // Reads only public instance members, and a readable property wins over a field of the
            // same name. found tells a member holding null apart from no member at all.
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
            var type = item.GetType();
            var property = type.GetProperty(name, flags);
            if (property != null && property.GetGetMethod() != null)
            {
                found = true;
                return property.GetValue(item);
            }
            var field = type.GetField(name, flags);
            found = field != null;
            return field?.GetValue(item);
        }

        private static void SetMember(object item, string name, object value)
        {
            // Writes can also reach non-public members. A property without a setter falls back to
            // a field, and when no member matches nothing is written.
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            var type = item.GetType();
            var property = type.GetProperty(name, flags);
            if (property != null && property.CanWrite)
            {
                property.SetValue(item, Convert(value, property.PropertyType));
                return;
            }
            var field = type.GetField(name, flags);
            field?.SetValue(item, Convert(value, field.FieldType));
        }

        private static object Convert(object value, Type type)
        {
            // Null and values already of the target type pass unchanged. Strings use ToString, and
            // anything else goes through ChangeType, so an int 5 bound to a float property becomes
            // 5f.
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type == typeof(string))
            {
                return value.ToString();
            }
            return System.Convert.ChangeType(value, type);
        }
    }
}
