/*
 * Hosts the area where the active slave panels sit and passes its input, paint and print work to
 * an AllSlavesManager, which owns the slaves and their collapse and drag state. Mouse events go
 * first to the collapse-icon handling and reach the dragging logic only when that handling returns
 * false. Drag-and-drop events from the legend go to the view's manager instead. Painting draws
 * drag lines and collapse icons only while some slave is active. Printing either renders every
 * active slave or, for a print command, only the slave whose Id matches a Guid in the command
 * info, changing slave visibility and collapse states for the print and restoring them afterwards.
 */
using qualelia.View.FFT.Dialogs;
using qualelia.View.Utility;
using qualelia.Client.View;
using qualelia.FFT.Managed;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using qualelia.Utilities.Interfaces;

namespace qualelia.View.FFT
{
    public class AllSlavesControl : CustomPrintControlChild
    {
        /// <summary>
        /// Supplied by the constructor and never replaced; every handler below delegates to it.
        /// </summary>
        private readonly AllSlavesManager allSlavesManager;

        public AllSlavesControl(AllSlavesManager allSlavesManager, CustomPrintControlBase scrollPanel) : base(scrollPanel)
        {
            this.allSlavesManager = allSlavesManager;
            // Needed so the DragEnter, DragOver and DragDrop overrides below receive legend drags
            // at all.
            AllowDrop = true;
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            if (Visible)
            {
                // Showing the control makes the manager show the slaves' sub-controls; hiding it
                // does nothing here.
                allSlavesManager.VisualizeSubControls();
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // A true result from the collapse-icon handling ends the press here, so the drag
            // handling never sees it.
            if (allSlavesManager.OnMouseMoveForCollapsIcon(e))
                return;
            allSlavesManager.OnMouseDownForDragging(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (allSlavesManager.OnMouseMoveForCollapsIcon(e))
                return;
            allSlavesManager.OnMouseMoveForDragging(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (allSlavesManager.OnMouseUpForCollapsIcon(e))
                return;
            allSlavesManager.OnMouseUpForDragging(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // The cursor is reset only when no drag is in progress, so a drag that leaves the
            // control keeps its cursor.
            if (!allSlavesManager.IsDragging())
            {
                Cursor = Cursors.Default;
            }
            allSlavesManager.OnMouseLeaveForCollapsIcon(e);
        }

        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            base.OnDragEnter(drgevent);
            allSlavesManager.View.Manager.OnDragEnterFromLegend(drgevent);
        }

        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
            allSlavesManager.View.Manager.OnDragDropFromLegend(drgevent, null);
        }

        protected override void OnDragOver(DragEventArgs drgEvent)
        {
            base.OnDragOver(drgEvent);
            allSlavesManager.View.Manager.OnDragOverFromLegend(drgEvent);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // With no active slave, neither the drag lines nor the collapse icons are painted.
            if (allSlavesManager.SomeSlaveIsActive())
            {
                allSlavesManager.PaintInternalDraggingLines(e.Graphics);
                allSlavesManager.PaintCollapsedIcon(e);
            }
        }

        protected override void PrintTo(Graphics printGfx, Rectangle printRect)
        {
            // Forwards with PrintCommand.Undefined, which prints all active slaves and leaves
            // their states untouched; the null info array is never read in that case.
            PrintTo(printGfx, printRect, PrintCommand.Undefined, null);
        }

        protected override void PrintTo(Graphics printGfx, Rectangle printRect, PrintCommand printCommand, object[] printCommandInfo)
        {
            base.PrintTo(printGfx, printRect);

            // With no active slaves, nothing beyond the base output is printed and the clip is
            // left unchanged.
            if (allSlavesManager.GetNumberOfActiveSlaves() == 0)
                return;

            Guid spectrumGuidOfInterest = Guid.Empty;
            // For a print command, the first info entry must be a non-empty Guid naming the slave
            // to print; otherwise printing ends before the clip is touched.
            if (printCommand != PrintCommand.Undefined)
            {
                if ((printCommandInfo.Length > 0) && (printCommandInfo[0] is Guid))
                {
                    spectrumGuidOfInterest = (Guid)printCommandInfo[0];
                }
                if (spectrumGuidOfInterest == Guid.Empty)
                {
                    return; // for the printing for now: no printing of slaves
                }
            }

            // The current clip is cloned so it can be restored at the end, after the intersection
            // below narrows it.
            Region tempRegion = (Region)printGfx.Clip.Clone();

            Rectangle clipRect = printRect;
            // printRect is shifted by this control's Location before it narrows the clip.
            clipRect.Offset(Location);
            printGfx.SetClip(clipRect, CombineMode.Intersect);

            List<SlaveManagerBase> slavesToHide = new List<SlaveManagerBase>();
            List<SlaveManagerBase> slavesToDispplay = new List<SlaveManagerBase>();
            // Example: with slaves A, B and C and a target Guid equal to B's Id, A and C go to
            // slavesToHide and B to slavesToDispplay; with Guid.Empty all three are displayed.
            foreach (SlaveManagerBase slMan in allSlavesManager.ActiveSlaves)
            {
                if ((spectrumGuidOfInterest != Guid.Empty) && (slMan.Id != spectrumGuidOfInterest))
                {
                    slavesToHide.Add(slMan);
                }
                else
                {
                    slavesToDispplay.Add(slMan);
                }
            }

            List<SlaveStateBase> activeSlaves = new List<SlaveStateBase>();
            // Each slave's State is captured before hiding or uncollapsing, so
            // RecoverStatesAfterPrinting can put them back.
            foreach (SlaveManagerBase slMan in allSlavesManager.ActiveSlaves)
            {
                activeSlaves.Add(slMan.State);
            }

            if (printCommand != PrintCommand.Undefined)
            {
                allSlavesManager.HideSlavesBeforPrinting(slavesToHide);
                allSlavesManager.UncollapseSlavesBeforePrinting(slavesToDispplay);
            }

            // Set before the loop below, which prints each slave at its own Bounds.
            allSlavesManager.Bounds = printRect;

            foreach (SlaveManagerBase slMan in allSlavesManager.ActiveSlaves)
            {
                // Membership is checked against the list built earlier, because ActiveSlaves is
                // read again after the hide step.
                if (slavesToDispplay.Contains(slMan))
                {
                    slMan.Print(printGfx, slMan.Bounds);
                }
            }
            if (printCommand != PrintCommand.Undefined)
            {
                allSlavesManager.RecoverStatesAfterPrinting(activeSlaves);
            }

            printGfx.Clip = tempRegion;
        }
    }
}
