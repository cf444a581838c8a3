using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using qualelia.Client.View;

namespace qualelia.View.Utility
{
    /// <summary>
    /// Base of the view controls that print themselves. Print draws the control into a rectangle of a
    /// printer (or any) Graphics: by default its visible child controls at their scaled places, print
    /// controls through their own PrintTo, others as their screen picture. While printing, Printing is
    /// true for the control and all its print children; PostPrint runs on all of them afterwards.
    /// </summary>
    public class CustomPrintControlBase : UserControl
    {
        private readonly List<CustomPrintControlBase> printChildren = new List<CustomPrintControlBase>();
        private CustomPrintControlBase printParent;
        private bool printing;

        public CustomPrintControlBase()
        {
            DoubleBuffered = true;
        }

        public CustomPrintControlBase(CustomPrintControlBase printParent)
            : this()
        {
            SetPrintParent(printParent);
        }

        /// <summary>True while this control or its print parent prints.</summary>
        public bool Printing => printing || (printParent?.Printing ?? false);

        public CustomPrintControlBase PrintParent => printParent;

        public void SetPrintParent(CustomPrintControlBase parent)
        {
            printParent?.printChildren.Remove(this);
            printParent = parent;
            parent?.printChildren.Add(this);
        }

        public virtual Size PixelSize => Size;

        public void Print(Graphics printGfx, Rectangle printRect)
        {
            Print(() => PrintTo(printGfx, printRect));
        }

        public void Print(Graphics printGfx, Rectangle printRect, PrintCommand printCommand, object[] printCommandInfo)
        {
            Print(() => PrintTo(printGfx, printRect, printCommand, printCommandInfo));
        }

        private void Print(System.Action printTo)
        {
            printing = true;
            try
            {
                printTo();
            }
            finally
            {
                printing = false;
                PostPrintAll();
            }
        }

        private void PostPrintAll()
        {
            foreach (var child in printChildren.ToArray())
                child.PostPrintAll();
            PostPrint();
        }

        protected virtual void PrintTo(Graphics printGfx, Rectangle printRect, PrintCommand printCommand, object[] printCommandInfo)
        {
            PrintTo(printGfx, printRect);
        }

        /// <summary>
        /// Draws the control into printRect, scaled from its client size. A control that prints
        /// itself (overrides PrintTo) and calls this first gets nothing drawn here.
        /// </summary>
        protected virtual void PrintTo(Graphics printGfx, Rectangle printRect)
        {
            if (GetType().GetMethod(nameof(PrintTo), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null,
                    new[] { typeof(Graphics), typeof(Rectangle) }, null).DeclaringType != typeof(CustomPrintControlBase))
                return;
            if (Width <= 0 || Height <= 0 || printRect.Width <= 0 || printRect.Height <= 0)
                return;
            using (var b = new SolidBrush(BackColor))
                printGfx.FillRectangle(b, printRect);
            float sx = printRect.Width / (float)Width;
            float sy = printRect.Height / (float)Height;
            if (Controls.Count == 0)
            {
                DrawScaled(this, printGfx, printRect);
                return;
            }
            for (int i = Controls.Count - 1; i >= 0; i--)
            {
                var c = Controls[i];
                if (!c.Visible || c.Width <= 0 || c.Height <= 0)
                    continue;
                var r = new Rectangle(printRect.X + (int)(c.Left * sx), printRect.Y + (int)(c.Top * sy), (int)(c.Width * sx), (int)(c.Height * sy));
                if (c is CustomPrintControlBase pc)
                    pc.PrintTo(printGfx, r);
                else
                    DrawScaled(c, printGfx, r);
            }
        }

        private static void DrawScaled(Control c, Graphics g, Rectangle r)
        {
            using (var bmp = new Bitmap(c.Width, c.Height))
            {
                c.DrawToBitmap(bmp, new Rectangle(0, 0, c.Width, c.Height));
                g.DrawImage(bmp, r);
            }
        }

        /// <summary>
        /// Runs after printing, to give back what PrintTo changed.
        /// </summary>
        protected virtual void PostPrint()
        {
        }
    }

    /// <summary>
    /// The top print control of a view.
    /// </summary>
    public class CustomPrintControl : CustomPrintControlBase, IPrintable
    {
        public CustomPrintControl()
        {
        }
    }

    /// <summary>
    /// A print control inside another one; it prints as part of its print parent.
    /// </summary>
    public class CustomPrintControlChild : CustomPrintControlBase
    {
        public CustomPrintControlChild()
        {
        }

        public CustomPrintControlChild(CustomPrintControlBase printParent)
            : base(printParent)
        {
        }
    }

    /// <summary>
    /// A print child made with the designer (the view tables).
    /// </summary>
    public class CustomPrintUserControlChild : CustomPrintControlChild
    {
        public CustomPrintUserControlChild()
        {
        }

        public CustomPrintUserControlChild(CustomPrintControlBase printParent)
            : base(printParent)
        {
        }
    }

    /// <summary>
    /// Stacks its visible child controls from top to bottom, sharing the height equally.
    /// </summary>
    public class CustomPrintControlSplitContainer : CustomPrintControlChild
    {
        public CustomPrintControlSplitContainer(CustomPrintControlBase printParent)
            : base(printParent)
        {
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            var visible = new List<Control>();
            foreach (Control c in Controls)
                if (c.Visible)
                    visible.Add(c);
            if (visible.Count == 0)
                return;
            int h = ClientSize.Height / visible.Count;
            for (int i = 0; i < visible.Count; i++)
            {
                visible[i].Dock = DockStyle.None;
                visible[i].SetBounds(0, i * h, ClientSize.Width, i == visible.Count - 1 ? ClientSize.Height - i * h : h);
            }
        }
    }
}
