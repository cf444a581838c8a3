/*
 * Caches GDI and GDI+ drawing objects per colour so painting code can ask for pens and brushes
 * repeatedly without creating new ones each time. Callers go through ResourceManager, which forces
 * pen colours to opaque and looks up or creates one Resource per colour key. Each Resource lazily
 * creates native handles and managed objects on first request and keeps them until Dispose.
 * ResourceManager.Clear or Dispose releases every cached object, after which handles or objects
 * returned earlier must not be used. Two drag cursors are loaded once per process and shared
 * through static properties.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using qualelia.Utility;
using qualelia.View.Utility;
using qualelia.View.Utility.Properties;

namespace qualelia.View.Orbit
{
    /// <summary>
    /// Holds the cached drawing objects for one colour, each created on first request and reused
    /// afterwards.
    /// </summary>
    class Resource : IDisposable
    {
        public Resource(Color color)
        {
            hPens = new Dictionary<Int32, IntPtr>();
            pens = new Dictionary<int, Pen>();
            // Alpha is forced to 255, so every pen and the native brush are opaque even when the
            // caller passed a translucent colour.
            c =  Color.FromArgb(255, color);
            // Packs the colour into the Win32 COLORREF layout the native calls expect: red in the
            // low byte, green next, blue in bits 16 to 23. For example, pure red (255, 0, 0) gives
            // 0x0000FF.
            cr = c.R | (c.G << 8) | (c.B << 16);
            hBrush = IntPtr.Zero;
            transBrush = null;
            opaqueBrush = null;
        }


        /// <summary>
        /// Deletes the native handles with DeleteObject and disposes the managed pens and brushes.
        /// The dictionaries keep their entries, so nothing taken from this instance may be used
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            foreach(KeyValuePair<int, IntPtr> P in hPens)
            {
                Gdi32.DeleteObject(P.Value);
            }
            
            if (hBrush != IntPtr.Zero)
                Gdi32.DeleteObject(hBrush);

            foreach (KeyValuePair<int, Pen> P in pens)
            {
                P.Value.Dispose();
            }

            if (transBrush != null) transBrush.Dispose();
            if (opaqueBrush != null) opaqueBrush.Dispose();
        }

        public IntPtr NativePen()
        {
            // Shares key 1 with NativePen(1), so both overloads return the same handle for width
            // 1.
            if (!hPens.TryGetValue(1, out IntPtr p))
            {
                p = Gdi32.CreatePen(0 /*PS_SOLID*/, 1, cr);
                hPens[1] = p;
            }
            return p;
        }
        public IntPtr NativePen(int penWidth)
        {
            if (!hPens.TryGetValue(penWidth, out IntPtr p))
            {
                p = Gdi32.CreatePen(0 /*PS_SOLID*/, penWidth, cr);
                hPens[penWidth] = p;
            }
            return p;
        }
        public IntPtr NativeBrush()
        {
            if (hBrush == IntPtr.Zero)
            {
                hBrush = Gdi32.CreateSolidBrush(cr);
            }
            return hBrush;
        }
        public Pen ManagedPen()
        {
            // Shares key 1 with ManagedPen(1). Round joins keep corners of thick polylines from
            // showing spikes.
            if (!pens.TryGetValue(1, out Pen p))
            {
                p = new Pen(Color.FromArgb(255, c), 1);
                p.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
                pens[1] = p;
            }
            return p;
        }
        public Pen ManagedPen(int penWidth)
        {
            if (!pens.TryGetValue(penWidth, out Pen p))
            {
                p = new Pen(Color.FromArgb(255, c), penWidth);
                p.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
                pens[penWidth] = p;
            }
            return p;
        }
        public Brush ManagedBrush(bool transparant, int opacity)
        {
            // Each brush is built only on the first call. A later call asking for a different
            // opacity still gets the first translucent brush. ResourceManager works around this by
            // putting the opacity into its lookup key.
            if (transparant)
            {
                if (transBrush == null)
                {
                    transBrush = new SolidBrush(Color.FromArgb(opacity, c));
                }
                return transBrush;
            }
            else
            {
                if (opaqueBrush == null)
                {
                    opaqueBrush = new SolidBrush(Color.FromArgb(255, c));
                }
                return opaqueBrush;
            }
        }
        /// <summary>
        /// Uses the default alpha of 120, the same value as ResourceManager's two-argument
        /// ManagedBrush.
        /// </summary>
        public Brush ManagedBrush(bool transparant) { return ManagedBrush(transparant, alphaTrans); }


        // Members
        private const int alphaTrans = 120;
        private readonly int cr;
        private readonly Color c;

        private readonly Dictionary<int, IntPtr> hPens;
        private IntPtr hBrush;

        private readonly Dictionary<int, Pen> pens;
        private Brush transBrush;
        private Brush opaqueBrush;
    }
    /// <summary>
    /// Maps colours to Resource instances. Pen and native-brush lookups strip alpha first, so
    /// colours that differ only in alpha share one entry.
    /// </summary>
    class ResourceManager : IDisposable
    {
        public ResourceManager()
        {
            AllowTransParant = true;
            dict = new Dictionary<Color, Resource>();
        }

        /// <summary>
        /// When false, translucent brush requests are served with an opaque, lightened colour
        /// instead.
        /// </summary>
        public bool AllowTransParant { get; set; }
        public IntPtr NativePen(Color color)
        {
            if (color.A != 255)
            {
                color = Color.FromArgb(255, color);
            }

            // First use of a colour creates its Resource. Later lookups find it, so Add never
            // meets a duplicate key.
            if (!dict.TryGetValue(color, out Resource r))
            {
                r = new Resource(color);
                dict.Add(color, r);
            }
            return r.NativePen();
        }
        public IntPtr NativePen(Color color, int penWidth)
        {
            if (color.A != 255)
            {
                color = Color.FromArgb(255, color);
            }

            if (!dict.TryGetValue(color, out Resource r))
            {
                r = new Resource(color);
                dict.Add(color, r);
            }
            return r.NativePen(penWidth);
        }
        public IntPtr NativeBrush(Color color)
        {
            if (color.A != 255)
            {
                color = Color.FromArgb(255, color);
            }

            if (!dict.TryGetValue(color, out Resource r))
            {
                r = new Resource(color);
                dict.Add(color, r);
            }
            return r.NativeBrush();
        }
        public Pen ManagedPen(Color color)
        {
            if (color.A != 255)
            {
                color = Color.FromArgb(255, color);
            }

            if (!dict.TryGetValue(color, out Resource r))
            {
                r = new Resource(color);
                dict.Add(color, r);
            }
            return r.ManagedPen();
        }
        public Pen ManagedPen(Color color, int penWidth)
        {
            if (color.A != 255)
            {
                color = Color.FromArgb(255, color);
            }

            if (!dict.TryGetValue(color, out Resource r))
            {
                r = new Resource(color);
                dict.Add(color, r);
            }
            return r.ManagedPen(penWidth);
        }
        public Brush ManagedBrush(Color color, bool transparant, int opacity)
        {
            // Unlike the pen methods, the key keeps the opacity as alpha. Each opacity therefore
            // gets its own Resource and its own translucent brush. For example, red at 120 and red
            // at 200 become two separate entries.
            color = Color.FromArgb(opacity, color);
            // With transparency disallowed, the colour is passed through PrintHelper.Lighten and
            // the opaque brush is returned. The lightened colour also becomes the dictionary key.
            if (transparant && !AllowTransParant)
            {
                transparant = false;
                color = PrintHelper.Lighten(color);
            }
            if (!dict.TryGetValue(color, out Resource r))
            {
                r = new Resource(color);
                dict.Add(color, r);
            }
            return r.ManagedBrush(transparant, opacity);
        }
        public Brush ManagedBrush(Color color, bool transparant) { return ManagedBrush(color, transparant, 120); }

        /// <summary>
        /// Disposes every Resource, then empties the map, so the manager can be filled again
        /// afterwards.
        /// </summary>
        public void Clear()
        {
            foreach (KeyValuePair<Color, Resource> P in dict)
            {
                P.Value.Dispose();
            }
            dict.Clear();
        }

        //Dispose
        public void Dispose()
        {
            Clear();
        }


        //members
        private readonly Dictionary<Color, Resource> dict;

        //Cursors
        private static readonly Cursor[] cursors;

        /// <summary>
        /// Builds both cursors once from embedded byte resources, so every ResourceManager shares
        /// the same two Cursor objects.
        /// </summary>
        static ResourceManager()
        {
            cursors = new Cursor[2];
            cursors[0] = new Cursor(new MemoryStream(qualelia.View.Utility.Properties.Resources.drag_mx1_cursor_32));
            cursors[1] = new Cursor(new MemoryStream(qualelia.View.Utility.Properties.Resources.drag_mx2_cursor_32));
        }
        public static Cursor CursorX1
        {
            get { return cursors[0]; }
        }
        public static Cursor CursorX2
        {
            get { return cursors[1]; }
        }


    }
}
