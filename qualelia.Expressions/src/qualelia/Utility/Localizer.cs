/*
 * Static facade that forwards string lookup and formatting to one GenericLocalizer bound to this
 * assembly's ExpressionResources, and loads embedded images by name.
 */
using System.Drawing;
using System.IO;

namespace qualelia.Utility
{
    class Localizer
    {
        public static string GetString(string id)
        {
            return localizer.GetString(id);
        }

        public static string Format(string fmt, object obj1)
        {
            return localizer.Format(fmt, obj1);
        }

        public static string Format(string fmt, object obj1, object obj2)
        {
            return localizer.Format(fmt, obj1, obj2);
        }

        public static string Format(string fmt, object obj1, object obj2, object obj3)
        {
            return localizer.Format(fmt, obj1, obj2, obj3);
        }

        public static string Format(string fmt, params object[] args)
        {
            return localizer.Format(fmt, args);
        }

        /// <summary>
        /// As a static field initializer it runs before any static member is first used, even
        /// though it is declared after the methods that read it.
        /// </summary>
        private static readonly GenericLocalizer localizer = new GenericLocalizer(typeof(Localizer).Assembly, "qualelia.Expressions.ExpressionResources");

        public static bool IsBitmapAvailable(string name)
        {
            // Names are relative to the qualelia.Expressions namespace. For example, "a.png" is
            // looked up as "qualelia.Expressions.a.png".
            Stream str = localizer.GetResourceStream($"qualelia.Expressions.{name}");
            return str != null;
        }

        public static Image GetBitmap(string name)
        {
            // Returns null both when no resource has that name and when the stream cannot be
            // turned into a Bitmap, because any exception is caught here.
            try
            {
                Stream str = localizer.GetResourceStream($"qualelia.Expressions.{name}");
                if (str == null)
                    return null;
                return new Bitmap(str);
            }
            catch (System.Exception )
            {
                return null;
            }
        }
    }
}
