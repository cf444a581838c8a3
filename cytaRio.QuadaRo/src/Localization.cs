using System;
using System.ComponentModel;
using qualelia.Utility;

namespace cytaRio.QuadaRo
{
    /// <summary>Reads this assembly's texts (keys "X.DisplayName", "X.Description", "X.Category").</summary>
    internal static class QuadaRoLocalizer
    {
        public static GenericLocalizer instance = new GenericLocalizer(typeof(QuadaRoLocalizer).Assembly, "cytaRio.QuadaRo.Properties.Resources");
    }

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    internal class LocalizedPropertyAttribute : LocalizedPropertyAttributeBase
    {
        public LocalizedPropertyAttribute(string baseName)
            : base(baseName)
        {
        }
    }

    internal class LocalizedPropertyDescriptor : LocalizedPropertyDescriptorBase
    {
        public LocalizedPropertyDescriptor(PropertyDescriptor baseProp)
            : base(QuadaRoLocalizer.instance, baseProp)
        {
        }

        public LocalizedPropertyDescriptor(PropertyDescriptor baseProp, bool readOnly)
            : base(QuadaRoLocalizer.instance, baseProp, readOnly)
        {
        }

        public LocalizedPropertyDescriptor(PropertyDescriptor baseProp, bool readOnly, TypeConverter converter)
            : base(QuadaRoLocalizer.instance, baseProp, readOnly, converter)
        {
        }

        public LocalizedPropertyDescriptor(PropertyDescriptor baseProp, bool readOnly, TypeConverter converter, string locBaseName)
            : base(QuadaRoLocalizer.instance, baseProp, readOnly, converter, locBaseName)
        {
        }

        public LocalizedPropertyDescriptor(PropertyDescriptor baseProp, bool readOnly, TypeConverter converter, string locBaseName, Attribute[] attributes)
            : base(QuadaRoLocalizer.instance, baseProp, readOnly, converter, locBaseName, attributes)
        {
        }

        public LocalizedPropertyDescriptor(PropertyDescriptor baseProp, bool readOnly, TypeConverter converter, string locBaseName, string forcedDisplayName, string forcedDescription, string forcedCategory)
            : base(QuadaRoLocalizer.instance, baseProp, readOnly, converter, locBaseName, forcedDisplayName, forcedDescription, forcedCategory)
        {
        }
    }
}
