/*
 * Provides a panel that never docks and supports offline printing by handing the print job to its
 * first child control that can print itself. It reports its client size as its pixel size and
 * offers one print-only object labelled with the Recorder resource.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using qualelia.Client.View;
using qualelia.View.Properties;

namespace qualelia.View.GraphMan
{
    [Docking(DockingBehavior.Never)]
    public class GraphManagerPanel : System.Windows.Forms.Panel, IPrintableOffline, IPrintable
    {

        #region IPrintableOffline Members

        public Size PixelSize
        {
            get { return ClientSize; }
        }

        /// <summary>
        /// Only the first IPrintable child in Controls order prints and later ones are skipped. If
        /// no child is printable, nothing is drawn.
        /// </summary>
        public void Print(Graphics printGfx, Rectangle printRect)
        {
            foreach (Control ctrl in Controls)
            {
                IPrintable printable = ctrl as IPrintable;
                if (printable != null)
                {
                    printable.Print(printGfx, printRect);
                    break;
                }
            }
        }

        public List<PrintObject> GetPrintableObjects()
        {
            List<PrintObject> objs = new List<PrintObject>();
            PrintObject obj = new PrintObject(PrintCommand.PrintOnly, Guid.Empty, Resources.Recorder);
            objs.Add(obj);
            return objs;
        }
        #endregion

        #region IPrintable Members

        /// <summary>
        /// The command and its info are ignored, so every command prints the same way as the
        /// offline overload.
        /// </summary>
        public void Print(Graphics printGfx, Rectangle printRect, PrintCommand printCommand, object[] printCommandInfo)
        {
            Print(printGfx, printRect);
        }

        #endregion

    }
}
