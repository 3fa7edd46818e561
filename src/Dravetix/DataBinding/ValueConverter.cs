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
        public static ValueConverterProvider Instance { get { return Nested.instance; } }

        /// <summary>
        /// The converter of that name; none is registered, so the value reaches its target as it is.
        /// </summary>
        public IValueConverter GetValueConverter(string name)
        {
            return null;
        }

        class Nested
        {
            internal static readonly ValueConverterProvider instance = new ValueConverterProvider();
        }
    }
}
