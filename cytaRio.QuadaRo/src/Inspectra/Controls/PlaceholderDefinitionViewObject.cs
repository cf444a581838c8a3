/*
 * Wraps a PlaceholderDefinition so its fields can be read and edited through plain properties,
 * with each get and set passed straight to the wrapped object. A few properties adapt values on
 * the way. The bracketed string is blanked when the placeholder string is empty, decimal default
 * values are stored as double, and the value type can be set from its display string. The public
 * field must be assigned before any property is used.
 */
using cytaRio.Shared.Inspectra;
using System;
using System.Reflection;

namespace cytaRio.QuadaRo.Inspectra.Controls
{
    [Obfuscation]
    public class PlaceholderDefinitionViewObject
    {
        /// <summary>
        /// Wrapped definition that every property reads and writes; the parameterless constructor
        /// leaves it null, so reading or writing a property before assigning it throws a
        /// NullReferenceException.
        /// </summary>
        public PlaceholderDefinition PlaceholderDefinition;

        public PlaceholderDefinitionViewObject()
        {

        }

        /// <summary>
        /// Name and PlaceholderString both read the same PlaceholderString; only Name can write it.
        /// </summary>
        public string Name
        {
            get { return PlaceholderDefinition.PlaceholderString; }
            set { PlaceholderDefinition.PlaceholderString = value; }
        }

        public string PlaceholderString
        {
            get { return PlaceholderDefinition.PlaceholderString; }
        }

        public string PlaceholderStringWithBrackets
        {
            get 
            {
                // A null or empty placeholder string yields "" instead of asking the definition
                // for its bracketed form.
                if (String.IsNullOrEmpty(PlaceholderString))
                {
                    return ""; 
                }
                else
                {
                    return PlaceholderDefinition.PlaceholderStringWithBrackets;
                }
            }
        }

        public object DefaultValue
        {
            get { return PlaceholderDefinition.DefaultValue.Value; }
            set
            {
                // A decimal such as 2.5m is converted to the double 2.5 before SetValue; values of
                // other types pass through unchanged.
                if (value is decimal)
                {
                    decimal decValue = (decimal)value;
                    value = Decimal.ToDouble(decValue);
                }

                PlaceholderDefinition.DefaultValue.SetValue(value);
            }
        }

        public string Unit
        {
            get { return PlaceholderDefinition.Unit; }
            set { PlaceholderDefinition.Unit = value; }
        }

        public string Comment
        {
            get { return PlaceholderDefinition.Comment; }
            set { PlaceholderDefinition.Comment = value; }
        }

        public PlaceholderValueType PlaceholderType
        {
            get { return PlaceholderDefinition.ValueType; }
            set { PlaceholderDefinition.ValueType = value; }
        }

        public string PlaceholderTypeString
        {
            get { return EnumUtilityShared.GetStringByEnum(PlaceholderDefinition.ValueType); }
            set
            {
                // The incoming text is compared with each type's string from GetStringByEnum; a
                // string that matches none of the six leaves ValueType as it was.
                if (value == EnumUtilityShared.GetStringByEnum(PlaceholderValueType.BIT))
                {
                    PlaceholderDefinition.ValueType = PlaceholderValueType.BIT;
                }
                else if(value == EnumUtilityShared.GetStringByEnum(PlaceholderValueType.BYTE))
                {
                    PlaceholderDefinition.ValueType = PlaceholderValueType.BYTE;
                }
                else if (value == EnumUtilityShared.GetStringByEnum(PlaceholderValueType.BYT38))
                {
                    PlaceholderDefinition.ValueType = PlaceholderValueType.BYT38;
                }
                else if (value == EnumUtilityShared.GetStringByEnum(PlaceholderValueType.DWORD))
                {
                    PlaceholderDefinition.ValueType = PlaceholderValueType.DWORD;
                }
                else if (value == EnumUtilityShared.GetStringByEnum(PlaceholderValueType.FLOAT))
                {
                    PlaceholderDefinition.ValueType = PlaceholderValueType.FLOAT;
                }
                else if (value == EnumUtilityShared.GetStringByEnum(PlaceholderValueType.WORD))
                {
                    PlaceholderDefinition.ValueType = PlaceholderValueType.WORD;
                }
            }
        }
    }

}
