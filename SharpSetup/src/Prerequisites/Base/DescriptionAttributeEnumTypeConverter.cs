using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace SharpSetup.Prerequisites.Base
{
    /// <summary>
    /// This type converter can work with enum values that have their displayed name
    /// specified as a DescriptionAttribute value. Values without a DescriptionAttribute
    /// are displayed by their enum name.
    /// </summary>
    /// <typeparam name="T">The enum type to be localized.</typeparam>
    public class DescriptionAttributeEnumTypeConverter<T> : TypeConverter
    {
        Dictionary<T, string> stringValues;
        Dictionary<string, T> Tvalues;

        void setup()
        {
            if (stringValues != null)
                return;

            stringValues = new Dictionary<T, string>();
            Tvalues = new Dictionary<string, T>();

            foreach (T val in Enum.GetValues(typeof(T)))
            {
                System.Reflection.MemberInfo[] minf = typeof(T).GetMember(val.ToString());
                var attrs = minf[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
                string desc = val.ToString();
                if (attrs.Length > 0) 
                    desc = ((DescriptionAttribute)attrs[0]).Description;
                stringValues.Add(val, desc);
                Tvalues.Add(desc, val);
            }
        }

        /// <summary>
        /// Indicates whether conversion from the given type is supported.
        /// </summary>
        /// <param name="context">Provides the context for the type conversion.</param>
        /// <param name="sourceType">Type that is to be converted.</param>
        /// <returns><see langword="true" /> if the source type can be converted.</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            setup();
            return sourceType == typeof(string);
        }

        /// <summary>
        /// Indicates whether conversion to the given type is supported.
        /// </summary>
        /// <param name="context">Provides the context for the type conversion.</param>
        /// <param name="destinationType">Type that the value is to be converted to.</param>
        /// <returns><see langword="true" /> if the value can be converted.</returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            setup();
            return destinationType == typeof(string);
        }

        /// <summary>
        /// Converts from string to the enum value.
        /// </summary>
        /// <param name="context">Provides the context for the type conversion.</param>
        /// <param name="culture">Contains the culture information.</param>
        /// <param name="value">The object to convert.</param>
        /// <returns>Returns the converted object.</returns>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            setup();

            if (value is string && Tvalues.ContainsKey((value as string)))
                return Tvalues[(value as string)];

            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Converts from enum type to the <see cref="System.String"/>.
        /// </summary>
        /// <param name="context">Provides the context for the type conversion.</param>
        /// <param name="culture">Contains the culture information.</param>
        /// <param name="value">The object to convert.</param>
        /// <param name="destinationType">Name of the type to convert to.</param>
        /// <returns>Returns the converted string.</returns>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            setup();
            
            if (value.GetType() == typeof(T))
                return stringValues[(T)value];

            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Indicates whether values are exclusive.
        /// </summary>
        /// <param name="context">Provides the context for the type conversion.</param>
        /// <returns>Returns <see langword="true" /> if the value list is exclusive or 
        /// <see langword="false" /> otherwise.</returns>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Indicates whether standard values are used or not.
        /// </summary>
        /// <param name="context">Provides the context for the type conversion.</param>
        /// <returns> Returns <see langword="true" /> if used or <see langword="false" /> otherwise.</returns>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Gets list of standard values.
        /// </summary>
        /// <param name="context">Provides the context for the type conversion.</param>
        /// <returns>Returns collection of standard values.</returns>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            setup();
            return new StandardValuesCollection(Tvalues.Values);
        }
    }
}
