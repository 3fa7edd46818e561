using System.Collections.Generic;

namespace Dravetix.DataBinding
{
    /// <summary>
    /// Turns a bound value into what its target shows.
    /// </summary>
    public interface IValueConverter
    {
        object Convert(object value);
    }

    /// <summary>
    /// The value converters by name.
    /// </summary>
    public class ValueConverterProvider
    {
        private static ValueConverterProvider instance;
        public static ValueConverterProvider Instance => instance ?? (instance = new ValueConverterProvider());

        private readonly Dictionary<string, IValueConverter> converters = new Dictionary<string, IValueConverter>();

        /// <summary>
        /// The converter of that name, or null: the value then reaches its target as it is.
        /// </summary>
        public IValueConverter GetValueConverter(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            converters.TryGetValue(name, out var converter);
            return converter;
        }
    }
}
