using System;
using System.Collections.Generic;

namespace Dravetix.DataBinding
{
    /// <summary>
    /// Raised with the name of the property whose value changed; an empty name means all of them.
    /// </summary>
    public delegate void PropertyChangedEventHandler(object sender, string propertyName);

    /// <summary>
    /// An object that tells the bindings when a property's value changes.
    /// </summary>
    public interface INotifyPropertyChanged
    {
        event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// A plain object whose properties the bindings follow.
    /// </summary>
    public class BindableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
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
            NotifyPropertyChanged(string.Empty);
        }
    }
}
