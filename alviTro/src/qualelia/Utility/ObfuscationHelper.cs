using System;
using System.Reflection;

namespace qualelia.Utility
{
    public static class ObfuscationHelper
    {
        /// <summary>
        /// Returns if a class contains post build obfuscation hints for a specific Property
        /// Search for attribute on the Property first, if it contains Obfuscation attributes => return
        /// Then look on class level, if it has an Obfuscation attribute then return 
        /// After that try to find the property in a base class or an interface, and look at obfuscation hints there.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="propName"></param>
        /// <returns></returns>
        public static bool DoesPropertyHaveObfuscatedAttribute(Type type, string propName)
        {
            // Only public instance properties are found by this lookup.
            PropertyInfo pi = type.GetProperty(propName);
            // A property that cannot be found counts as marked, so the check leans toward true.
            if (pi == null) return true; //for safety reasons we do obfuscate if property not found
            
            // search for attribute on the Property
            if (pi.GetCustomAttribute<ObfuscationAttribute>() != null)
                return true; // yes! we have one => obfuscate

            // search for attribute on the Class/Type level
            if (type.GetCustomAttribute<ObfuscationAttribute>() != null)
                return true; // yes! we have one => obfuscate
            
            // check  base classes
            if (FindObfuscationAttributeInBaseType(type, propName))
                return true;

            // check  interface classes for Attribute
            if (FindObfuscationAttributeInInterfaces(type, propName))
                return true;

            //no attribute found
            return false;
        }

        private static bool FindObfuscationAttributeInBaseType(Type type, string propName)
        {
            // Walks up the base-type chain until it reaches a type that does not declare or
            // inherit the property.
            Type tBase = type.BaseType;// go down base classe
            while (tBase != null)
            {
                // look for the proptery
                PropertyInfo pi = tBase.GetProperty(propName);
                // Once a base type lacks the property, none of its own bases can have it either,
                // so the search stops here.
                if (pi == null)
                    break; //Property not found stop searching

                // if we have find the Property => check it for obfuscation hints
                // search for attribute on the Property
                if (pi.GetCustomAttribute<ObfuscationAttribute>() != null)
                    return true; // yes! we have one => obfuscate

                // search for attribute on the Class
                if (tBase.GetCustomAttribute<ObfuscationAttribute>() != null)
                    return true; // yes! we have one => obfuscate

                // Go up to next base class
                tBase = tBase.BaseType;
            }

            return false;
        }

        private static bool FindObfuscationAttributeInInterfaces(Type type, string propName)
        {
            // Interfaces expose their properties only on the interface type, so each one has to be
            // checked separately.
            Type[] interfaces = type.GetInterfaces();

            foreach (Type interfaceType in interfaces)
            {
                // look for the proptery
                PropertyInfo pi = interfaceType.GetProperty(propName);
                // An interface without the property is skipped instead of ending the search.
                if (pi == null)
                    continue; //Property not found, try next interface

                // if we have find the Property => check it for obfuscation hints
                // search for attribute on the Property
                if (pi.GetCustomAttribute<ObfuscationAttribute>() != null)
                    return true; // yes! we have one => obfuscate

                // search for attribute on the Class
                if (interfaceType.GetCustomAttribute<ObfuscationAttribute>() != null)
                    return true; // yes! we have one => obfuscate                
            }
            return false;
        }
    }
}
