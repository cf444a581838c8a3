/*
 * Caches drawing objects per color so repeated paint calls reuse one pen or brush instead of
 * creating a new one each time. ResourceManager maps each requested color, usually forced to full
 * alpha first, to a Resource. That Resource creates native GDI pen and brush handles and managed
 * System.Drawing pens and brushes on first request and keeps them until it is disposed. The
 * returned objects are shared, so disposing one outside would leave a dead object in the cache.
 * Clear, also reached through Dispose, releases every cached object together with the drag-copy
 * cursor.
 */
using System.Collections.Generic;
using System.Drawing;
using qualelia.View.Utility;
using System;
using System.Windows.Forms;
using System.IO;

using qualelia.View.Utility;

namespace qualelia.View.FFT
{
    /// <summary>
    /// Holds the drawing objects for one color. Each getter creates its object on the first call
    /// and returns the same instance afterwards, so Dispose must release all of them.
    /// </summary>
    class Resource : IDisposable
    {
        /// <summary>
        /// Alpha for translucent pens and brushes, 120 out of 255, about 47% opacity.
        /// </summary>
        private const int alphaTrans = 0x78;

        /// <summary>
        /// Native GDI handles. Zero means not created yet, which is what the getters and Dispose
        /// test.
        /// </summary>
        private IntPtr hPen, hPenThick, hBrush;
        /// <summary>
        /// The color in GDI COLORREF layout, with red in the low byte and blue in bits 16 to 23, as
        /// CreatePen and CreateSolidBrush take it.
        /// </summary>
        private readonly int cr;
        private readonly Color c;

        private Pen pen;
        /// <summary>
        /// Pens with a special width or translucency, created by ManagedSpecialPen. The list stays
        /// null until first needed.
        /// </summary>
        private List<Pen> thickOrTransparentPens;

        private Brush transBrush;
        private Brush opaqueBrush;

        public Resource(Color color)
        {
            // Alpha is dropped so every object of this Resource starts opaque. Translucent pens
            // and brushes set their own alpha later.
            this.c = Color.FromArgb(255, color);
            // Packs the channels as 0x00BBGGRR: red 0x12, green 0x34 and blue 0x56 give 0x563412.
            cr = c.R | (c.G << 8) | (c.B << 16);

            this.pen = null;
            this.hPen = this.hBrush = IntPtr.Zero;
            this.transBrush = this.opaqueBrush = null;
        }

        /// <summary>
        /// Releases the native handles with DeleteObject and disposes the managed pens and brushes.
        /// Any of these still held elsewhere can no longer be used after this.
        /// </summary>
        public void Dispose()
        {
            if (hPen != IntPtr.Zero)
                Gdi32.DeleteObject(hPen);
            if (hPenThick != IntPtr.Zero)
                Gdi32.DeleteObject(hPenThick);
            if (hBrush != IntPtr.Zero)
                Gdi32.DeleteObject(hBrush);


            if (pen != null)
                pen.Dispose();
            if (transBrush != null)
                transBrush.Dispose();
            if (opaqueBrush != null)
                opaqueBrush.Dispose();
            if(thickOrTransparentPens != null)
                foreach(var pen in thickOrTransparentPens)
                    pen.Dispose();
        }

        public IntPtr NativePen()
        {
            if (hPen == IntPtr.Zero)
                hPen = Gdi32.CreatePen(GraphicsExtension.PenStyleType.PS_SOLID, 1, cr);
            return hPen;
        }

        public IntPtr NativePenThick()
        {
            if (hPenThick == IntPtr.Zero)
                hPenThick = Gdi32.CreatePen(GraphicsExtension.PenStyleType.PS_SOLID, 3, cr);
            return hPenThick;
        }

        public IntPtr NativeBrush()
        {
            if (hBrush == IntPtr.Zero)
                hBrush = Gdi32.CreateSolidBrush(cr);
            return hBrush;
        }

        public Pen ManagedPen()
        {
            if (pen == null)
                pen = new Pen(Color.FromArgb(255, c), 1);
            return pen;
        }

        /// <summary>
        /// Returns the cached pen that matches both width and translucency, else creates one. A
        /// cached pen matches a transparent request only if its alpha is below 255, and an opaque
        /// request only if its alpha is exactly 255. So width 2 transparent and width 2 opaque
        /// become two separate list entries.
        /// </summary>
        public Pen ManagedSpecialPen(int width, bool transparent)
        {
            if(thickOrTransparentPens == null)
                thickOrTransparentPens = new List<Pen>(1);

            foreach(Pen pen in this.thickOrTransparentPens)
            {
                // Pen.Width is a float, so the int width matches only exact whole values.
                if(pen.Width == width)
                {
                    if (transparent || pen.Color.A != 255)
                    {
                        if (!transparent)
                            continue;
                        if (pen.Color.A < 255)
                            return pen; // only true, if transparent && pen.Color.A < 255
                    }
                    else
                        return pen; // only true, if !(transparent || pen.color.A != 255) -> !transparent && pen.color.A == 255
                }
            }

            // arrived here -> pen not in list
            Pen p = new Pen(Color.FromArgb(transparent ? alphaTrans : 255, c), width);
            // Once added, the next request with the same width and translucency returns this pen.
            this.thickOrTransparentPens.Add(p);

            return p;
        }

        /// <summary>
        /// Keeps at most one translucent and one opaque brush, each built on its first request.
        /// </summary>
        public Brush ManagedBrush(bool transparant)
        {
            Brush result;

            if (transparant)
            {
                if (transBrush == null)
                    transBrush = new SolidBrush(Color.FromArgb(alphaTrans, c));
                result = transBrush;
            }
            else
            {
                if (opaqueBrush == null)
                    opaqueBrush = new SolidBrush(Color.FromArgb(255, c));
                result = opaqueBrush;
            }

            return result;
        }
    }

    /// <summary>
    /// Front end of the cache. Each getter normalizes the color, finds or creates its Resource in
    /// the dictionary, then delegates to it.
    /// </summary>
    public class ResourceManager : IDisposable
    {
        /// <summary>
        /// When false, ManagedBrush replaces translucent brushes with opaque, lightened ones.
        /// </summary>
        private bool allowTransparant;
        private readonly Dictionary<Color, Resource> dict;
        /// <summary>
        /// Built from an embedded byte resource when the manager is constructed.
        /// </summary>
        private readonly Cursor dragCopyCursor = new Cursor(new MemoryStream(qualelia.View.Utility.Properties.Resources.drag_copy_cursor_32));

        public ResourceManager()
        {
            this.allowTransparant = true;
            this.dict = new Dictionary<Color, Resource>();
        }

        public bool AllowTransParant
        {
            get
            {
                return allowTransparant;
            }
            set
            {
                allowTransparant = value;
            }
        }

        #region Dispose

        public void Dispose()
        {
            // dispose of resources
            Clear();
        }
        #endregion

        #region members

        public Cursor DragCopyCursor
        {
            get
            {
                return dragCopyCursor;
            }
        }

        public IntPtr NativePen(Color color)
        {
            // Forcing alpha to 255 makes colors that differ only in alpha share one Resource key.
            if (color.A != 255)
                color = Color.FromArgb(255, color);

            Resource res;
            if (this.dict.TryGetValue(color, out res)) return res.NativePen();

            Resource resource = new Resource(color);
            dict.Add(color, resource);
            return resource.NativePen();
        }

        public IntPtr NativeThickPen(Color color)
        {
            if (color.A != 255)
                color = Color.FromArgb(255, color);

            Resource res;
            if (this.dict.TryGetValue(color, out res)) return res.NativePenThick();

            Resource resource = new Resource(color);
            dict.Add(color, resource);
            return resource.NativePenThick();
        }

        public IntPtr NativeBrush(Color color)
        {
            if (color.A != 255)
                color = Color.FromArgb(255, color);

            Resource res;
            if (this.dict.TryGetValue(color, out res)) return res.NativeBrush();

            Resource resource = new Resource(color);
            dict.Add(color, resource);
            return resource.NativeBrush();
        }

        public Pen ManagedPen(Color color)
        {
            if (color.A != 255)
              color = Color.FromArgb(255, color);

            Resource res;
            if (this.dict.TryGetValue(color, out res)) return res.ManagedPen();

            Resource resource = new Resource(color);
            dict.Add(color, resource);
            return resource.ManagedPen();
        }

        /// <summary>
        /// Unlike the other getters, this one does not normalize alpha. A translucent input color
        /// is therefore its own dictionary key, although the Resource built for it still drops the
        /// alpha.
        /// </summary>
        public Pen ManagedSpecialPen(Color color, int width, bool transparent)
        {
            Resource res;
            if (this.dict.TryGetValue(color, out res)) return res.ManagedSpecialPen(width, transparent);

            Resource resource = new Resource(color);
            dict.Add(color, resource);
            return resource.ManagedSpecialPen(width, transparent);
        }

        public Brush ManagedBrush(Color color, bool transparant = false)
        {
            if (color.A != 255)
                color = Color.FromArgb(255, color);

            // With transparency disallowed, a translucent request gets the opaque brush of the
            // lightened color, and the lightened color becomes the dictionary key.
            if (transparant && !allowTransparant)
            {
                transparant = false;
                color = PrintHelper.Lighten(color);
            }

            Resource res;
            if (this.dict.TryGetValue(color, out res)) return res.ManagedBrush(transparant);

            Resource resource = new Resource(color);
            dict.Add(color, resource);
            return resource.ManagedBrush(transparant);
        }

        public Color Lighten(Color color)
        {
            return PrintHelper.Lighten(color);
        }

        /// <summary>
        /// Scales each RGB channel by 1 + percentageLighter, caps it at 255 and keeps alpha. Values
        /// below -1 are raised to -1 so channels never go negative. Example: R 100 gives 150 with
        /// 0.5, 50 with -0.5, 255 with 2 and 0 with -3. The cast truncates fractions.
        /// </summary>
        public Color GetColorVariation(Color color, double percentageLighter)
        {
            if (percentageLighter < -1) percentageLighter = -1;

            int r = (int)Math.Min(255, color.R * (1 + percentageLighter));
            int g = (int)Math.Min(255, color.G * (1 + percentageLighter));
            int b = (int)Math.Min(255, color.B * (1 + percentageLighter));
            return Color.FromArgb((int)color.A, r, g, b);
        }

        /// <summary>
        /// Disposes each cached Resource, empties the dictionary so later calls build fresh
        /// objects, and disposes the cursor.
        /// </summary>
        public void Clear()
        {
            foreach (KeyValuePair<Color, Resource> kvp in dict)
                kvp.Value.Dispose();

            dict.Clear();
            dragCopyCursor.Dispose();
        }
        #endregion
    }
}
