/*
 * Gives a Unity component the same change notification as BindableObject. Setters call
 * SetProperty, which stores a new value and raises PropertyChanged with the calling property's
 * name, so Binding objects following this component walk their paths again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dravetix.DataBinding
{
    /// <summary>
    /// A MonoBehaviour whose properties the bindings follow, as BindableObject's do.
    /// </summary>
    public class BindableMonoBehaviour : MonoBehaviour, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // An equal value returns false and raises nothing, so repeated sets of the same value
            // cause no refresh.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            NotifyPropertyChanged(propertyName);
            return true;
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, propertyName);
        }

        protected void NotifyAllPropertiesChanged()
        {
            // An empty name means every property changed. Binding refreshes on it whatever its
            // path.
            NotifyPropertyChanged(string.Empty);
        }
    }
}
