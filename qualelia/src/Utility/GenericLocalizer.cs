/*
 * Looks up localized strings and other objects through a ResourceManager built from a base
 * resource name and an assembly. The manager is held only through a WeakReference, so every lookup
 * except GetResourceStream first reuses the live target and otherwise rebuilds the manager and
 * replaces the shared weakRef field. String lookups turn the literal two-character sequences \r\n
 * and \t in resource text into real CR LF and tab characters. The lookups differ in what they give
 * back for empty, missing or failing ids: the id itself, false, or null. The Format overloads
 * resolve their format string through GetString before passing it to TextHelper.SafeFormat.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Drawing;
using System.IO;
using System.Windows;

using qualelia.Logging;




namespace qualelia.Utility
{
	/// <summary>
	/// Retrieves localized strings, images, text files and streams from an assembly's resources.
	/// </summary>
	public class GenericLocalizer
	{
        private readonly string resourceName;
        private readonly Assembly assembly;
        /// <summary>
        /// Not readonly because a lookup replaces it whenever the garbage collector has reclaimed
        /// the previous manager.
        /// </summary>
        private WeakReference weakRef;

        public GenericLocalizer(string assemblyName, string resourceName)
            : this(Assembly.Load(assemblyName), resourceName)
        {
        }

        public GenericLocalizer(Assembly assembly, string resourceName)
        {
            this.assembly = assembly;
            this.resourceName = resourceName;
            var rm = CreateResourceManager();
            // Only a weak reference is kept, so the manager may be reclaimed between calls and is
            // rebuilt on demand by the lookups.
            weakRef = new WeakReference(rm);
        }

        private ResourceManager CreateResourceManager()
        {
            return new ResourceManager(resourceName, assembly);
        }
        
        public string GetString(string id)
		{
			if (String.IsNullOrEmpty(id))
			{
				return string.Empty;
			}

            try
            {
                ResourceManager rm = null;
                if (weakRef.IsAlive)
                    rm = (ResourceManager)weakRef.Target;

                // Target can become null even after IsAlive returned true, so this null check, not
                // IsAlive, decides whether a new manager is needed.
                if (rm == null)
                {
                    rm = CreateResourceManager();
                    weakRef = new WeakReference(rm);
                }

                string s = rm.GetString(id);

                if (s != null)
                    return s.Replace("\\r\\n", "\r\n").Replace("\\t", "\t");

                // A missing key yields the id itself; for example, GetString("BtnOk") returns
                // "BtnOk" when no entry exists.
                return id;
            }
            catch (Exception e)
            {
                // Failures such as an unfindable resource set are passed to garroVik.DebugFormat
                // with the exception text, and the id is returned like a missing key.
                garroVik.DebugFormat("Error trying to retrieve resource {0}: {1}", id == null ? "NULL" : id, e.ToString());
                return id;
            }
        }

        /// <summary>
        /// Has the same contract as GetString: empty for an empty id, otherwise the id itself when
        /// the key is missing or the lookup fails.
        /// </summary>
        public string TryGetString(string id)
        {
            if (String.IsNullOrEmpty(id))
            {
                return string.Empty;
            }

            try
            {
                ResourceManager rm = null;
                if (weakRef.IsAlive)
                    rm = (ResourceManager)weakRef.Target;

                if (rm == null)
                {
                    rm = CreateResourceManager();
                    weakRef = new WeakReference(rm);
                }

                string s = rm.GetString(id);

                if (s != null)
                    return s.Replace("\\r\\n", "\r\n").Replace("\\t", "\t");

                return id;
            }
            catch (Exception e)
            {
                garroVik.DebugFormat("Error trying to retrieve resource {0}: {1}", id == null ? "NULL" : id, e.ToString());
                return id;
            }
        }

        public bool TryGetString(string id, out string result)
        {
            // Set to the id first, so on every false return the caller still receives the id as
            // text.
            result = id;
            if (String.IsNullOrEmpty(id))
            {
                return false;
            }

            try
            {
                ResourceManager rm = null;
                if (weakRef.IsAlive)
                    rm = (ResourceManager)weakRef.Target;

                if (rm == null)
                {
                    rm = CreateResourceManager();
                    weakRef = new WeakReference(rm);
                }

                string s = rm.GetString(id);

                if (s != null)
                {
                    string res = s.Replace("\\r\\n", "\r\n");
                    result = res.Replace("\\t", "\t");
                    return true;
                }

                return false;
            }
            catch (Exception e)
            {
                garroVik.DebugFormat("Error trying to retrieve resource {0}: {1}", id == null ? "NULL" : id, e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Returns null for empty, missing and failing ids alike, so callers can tell a real entry
        /// from a fallback.
        /// </summary>
        public string GetStringOrNull(string id)
        {
            if (String.IsNullOrEmpty(id))
            {
                return null;
            }

            try
            {
                ResourceManager rm = null;
                if (weakRef.IsAlive)
                    rm = (ResourceManager)weakRef.Target;

                if (rm == null)
                {
                    rm = CreateResourceManager();
                    weakRef = new WeakReference(rm);
                }

                string s = rm.GetString(id);

                if (s != null)
                    return s.Replace("\\r\\n", "\r\n").Replace("\\t", "\t");

                return null;
            }
            catch (Exception e)
            {
                garroVik.DebugFormat("Error trying to retrieve resource {0}: {1}", id == null ? "NULL" : id, e.ToString());
                return null;
            }
        }


        // Format helpers
        public string Format(string fmt, object obj1)
		{
            // If the format key is missing, the key itself is used as the format text.
            return TextHelper.SafeFormat(GetString(fmt), obj1);
		}
		public string Format(string fmt, object obj1, object obj2)
		{
            return TextHelper.SafeFormat(GetString(fmt), obj1, obj2);
        }
		public string Format(string fmt, object obj1, object obj2, object obj3)
		{
            return TextHelper.SafeFormat(GetString(fmt), obj1, obj2, obj3);
        }
        /// <summary>
        /// Serves any call with four or more arguments, or with an explicit array.
        /// </summary>
        public string Format(string fmt, params object[] args)
        {
            return TextHelper.SafeFormat(GetString(fmt), args);
        }

		/// <summary>
		/// Return image from resourcefile associated with the string 'id'.
		/// </summary>
		/// <param name="id">Name of the resource string.</param>
		/// <returns>Image</returns>
        public Image GetImage(string id)
        {
            ResourceManager rm = null;
            if (weakRef.IsAlive)
                rm = (ResourceManager)weakRef.Target;

            if (rm == null)
            {
                rm = CreateResourceManager();
                weakRef = new WeakReference(rm);
            }
            // No try/catch here, so lookup exceptions reach the caller; an entry that is not an
            // Image gives null.
            return rm.GetObject(id) as Image;
        }

		/// <summary>
		/// Return textfile as a string from resourcefile associated with string 'textFileName'.
		/// </summary>
		/// <param name="textFileName">Name of the resource string.</param>
		/// <returns>Textfile as a sting</returns>
        public string GetTextFileString(string textFileName)
        {
            if (String.IsNullOrEmpty(textFileName))
            {
                return (string.Empty);
            }


            try
            {
                ResourceManager rm = null;
                if (weakRef.IsAlive)
                    rm = (ResourceManager)weakRef.Target;

                if (rm == null)
                {
                    rm = CreateResourceManager();
                    weakRef = new WeakReference(rm);
                }

                // A missing entry, or one that is not a string, gives null; only an exception
                // makes this return the file name.
                return rm.GetObject(textFileName) as string;
            }
            catch (Exception e)
            {
                garroVik.DebugFormat("Error trying to retrieve resource {0}: {1}", textFileName == null ? "NULL" : textFileName, e.ToString());
                return textFileName;
            }
        }

        public Stream GetResourceStream(string id)
        {
            // Reads an embedded manifest resource by its full name and bypasses the
            // ResourceManager; it returns null when no such resource exists.
            return assembly.GetManifestResourceStream(id);
        }
    }
}
