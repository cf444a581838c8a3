using System;
using System.Windows.Forms;

namespace qualelia.Utility
{
    /// <summary>
    /// Meant for a using block: the cursor in effect at construction is restored on Dispose.
    /// </summary>
    public class WaitCursor : IDisposable
    {
        private readonly Cursor savedCursor;

        public WaitCursor()
        {
            savedCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
        }
        public void Dispose()
        {
            Cursor.Current = savedCursor;
        }
    }
    /// <summary>
    /// Converts between paths stored relative to the application data root and absolute paths.
    /// </summary>
    public static class ClientPath
    {
        static string rootPath;

        static ClientPath()
        {
            rootPath =
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // The root always ends in a backslash, so relative paths are simply appended to it.
            rootPath += @"\qualelia\cytaRio\";
        }

        /// <summary>
        /// Strips the first occurrence of the root, with a case-sensitive match; a path that does
        /// not contain the root is returned unchanged.
        /// </summary>
        public static string GetRelativePath(string absPath)
        {
            if (absPath == null)
                return null;      

            int index = absPath.IndexOf(rootPath);
            
            return index == -1 ? absPath : absPath.Remove(index, rootPath.Length);
        }

        /// <summary>
        /// Gets an absolute Path. But only for files in the cytaRio root directory.
        /// Files outside of this directory will always get the path they had been saved with. 
        /// Relative paths will always be appended to the cytaRio root directory
        /// </summary>
        /// <param name="relPath"> The relative path or absolute path saved</param>
        /// <returns>The reconstructed absolute path</returns>
        public static string GetAbsolutePath(string relPath)
        {
            if (relPath == null)
                return null;
            
            // An empty relative path stands for the root folder itself.
            if (relPath.Length == 0)
                return rootPath;

            // A colon or a leading backslash is taken as rooted, so drive and UNC paths are
            // returned as they are.
            if (relPath.IndexOf(':') != -1 || relPath[0] == '\\')
                return relPath; //It is a rooted path 
            else
                return rootPath + relPath; //relative path: add cytaRio root directory
        }

        /// <summary>
        /// Makes sure the root ends in a backslash, so that appending in GetAbsolutePath and
        /// stripping in GetRelativePath stay consistent.
        /// </summary>
        public static string SetRootPath(string path)
        {
            if (!path.EndsWith(@"\"))
                rootPath = path + @"\";
            else
                rootPath = path;
            return rootPath;
        }

    }
    
    public static class ComboBoxHelper
    {
        /// <summary>
        /// Clamps the index to the range -1 to Count-1; -1 clears the selection and also covers an
        /// empty list.
        /// </summary>
        public static void SetSelectedIndex(this ComboBox cb, int value)
        {
            cb.SelectedIndex = Math.Min(cb.Items.Count-1, Math.Max(-1, value));
        }        
    }
}
