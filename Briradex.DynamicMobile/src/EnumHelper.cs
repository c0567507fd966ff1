using System;
using System.Collections.Generic;
using System.Reflection;
using System.Collections.ObjectModel;

namespace Briradex.DynamicMobile
{
    /// <summary>
    /// Special helper-class to build lists from all values in an enum.
    /// </summary>
    [Serializable]
    public static class EnumHelper
    {
        /// <summary>
        /// Builds a pair of id and name for each value in the specified enum-type.
        /// </summary>
        /// <param name="type">Type of enumeration.</param>
        /// <returns>List of values.</returns>
        public static ReadOnlyCollection<KeyValuePair<int, string>> GetValues(Type type)
        {
            if (type == null)
                throw new ArgumentNullException("type");
            // Only enum types are accepted; anything else throws before reflection runs.
            if (!type.IsEnum)
                throw new InvalidOperationException("ButtonType must be enumeration type.");

            IList<KeyValuePair<int, string>> results = GetValuesInternal(type);
            return new ReadOnlyCollection<KeyValuePair<int, string>>(results);

        }

        /// <summary>
        /// Builds a pair of id and name for each value in the specified enum-type.
        /// </summary>
        /// <param name="type">Type of enumeration.</param>
        /// <returns>List of values.</returns>
        private static List<KeyValuePair<int, string>> GetValuesInternal(Type type)
        {
            // Get all public fields; only the literal ones are used.
            FieldInfo[] fields = type.GetFields();

            int count = fields.GetLength(0);
            // Capacity is an upper bound, since the enum's non-literal value field is counted too.
            var values = new List<KeyValuePair<int, string>>(count);

            for (int i = 0; i < count; i++)
            {
                FieldInfo field = fields[i];

                // Only named members are literal fields. The instance field that holds the
                // underlying value is skipped here.
                if (field.IsLiteral && !String.IsNullOrEmpty(field.Name))
                {
                    string s = field.GetValue(null).ToString();

                    // Unboxing to int only works for enums whose underlying type is int; other
                    // enums throw InvalidCastException. Members sharing a value can yield the same
                    // pair more than once.
                    values.Add(new KeyValuePair<int, string>((int)Enum.Parse(type, s, true), s));
                }
            }

            return values;
        }
    }
}
