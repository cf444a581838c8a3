/*
 * Supplies channel entries for special placeholders bound to a band, marker or computation of a
 * profile. The abstract base keeps the element, profile type and placeholder type, builds the
 * display text and runs diagnosis. Diagnosis adds status nodes to a tree and spots circular
 * references through a shared id history. The three subclasses only give their help text and id,
 * computing the id with the same arguments as the one passed to the base constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Expressions = qualelia.Expressions;

namespace cytaRio.Shared
{
    public abstract class DummySpecialPlaceholderChannelData : DummyChannelData
    {
        protected Inspectra.SpecialPlaceholderType placeholderType;
        protected Inspectra.INameAndNumber element;
        protected ProfileBaseType profileType;

        /// <summary>
        /// Fallback label used by GetString when the element has no name.
        /// </summary>
        protected abstract string GetStringHelp();
        protected abstract string GetId();

        protected DummySpecialPlaceholderChannelData(string id, Inspectra.INameAndNumber element, ProfileBaseType profileType, Inspectra.SpecialPlaceholderType placeholderType)
            : base(id, false, false, 1)
        {
            this.element = element;
            this.profileType = profileType;
            this.placeholderType = placeholderType;
        }

        /// <summary>
        /// Returns whether the placeholder resolves. When Nodes is non-null it also adds one node
        /// describing the result, and idHistory is passed by reference on to the compiled
        /// expression's diagnosis.
        /// </summary>
        public override bool Diagnose(TreeNodeCollection Nodes, ref List<string> idHistory)
        {
            // Example: with history [X, B] and this id X the index is 0, not the last slot, so a
            // loop is reported. With [A, B, X] the index equals Count - 1, which is the current
            // entry and not a loop. A null history skips the check.
            int circIndex = idHistory?.IndexOf(GetId()) ?? -1;
            if (circIndex >= 0 && circIndex != idHistory!.Count - 1)
            {
                Nodes?.Add(new TreeNode(GetString(), Expressions.DiagnoseTreeImageList.CircularRef, Expressions.DiagnoseTreeImageList.CircularRef));
                return false;
            }

            if (Inspectra.SpecialPlaceholderDefinition.RequiresExpression(placeholderType))
            {
                TreeNode? thisNode = null;
                if (Nodes != null)
                {
                    thisNode = new TreeNode(GetString(), Expressions.DiagnoseTreeImageList.Empty, Expressions.DiagnoseTreeImageList.Empty);
                    Nodes.Add(thisNode);
                    // From here on, nodes from the compiled expression are added under this
                    // placeholder's node.
                    Nodes = thisNode.Nodes;
                }

                bool res = false;
                // Without an expression info or a compiled expression the result stays false, and
                // the node gets the not-ok icon.
                if (GetExpressionInfo()?.CompiledExpression != null)
                {
                    res = GetExpressionInfo()!.CompiledExpression!.Diagnose(Nodes, ref idHistory);
                }

                if (thisNode != null)
                {
                    if (res)
                    {
                        thisNode.ImageIndex = Expressions.DiagnoseTreeImageList.PlaceholderOk;
                        thisNode.SelectedImageIndex = Expressions.DiagnoseTreeImageList.PlaceholderOk;
                    }
                    else
                    {
                        thisNode.ImageIndex = Expressions.DiagnoseTreeImageList.PlaceholderNok;
                        thisNode.SelectedImageIndex = Expressions.DiagnoseTreeImageList.PlaceholderNok;
                    }
                }

                return res;
            }
            // Placeholders that need no expression are reported as found without any further
            // check.
            if (Nodes != null)
            {    // simple placeholders are always found:
                int index = Expressions.DiagnoseTreeImageList.TimeAnalogOk;
                Nodes.Add(new TreeNode(GetString(), index, index));
            }
            return true;
        }

        public ExpressionInfo GetExpressionInfo()
        {
            return element.GetExpressionInfo(this.placeholderType);
        }

        protected String GetString()
        {
            // Uses the element name, or the help text plus the element number when the name is
            // empty. For example, help text H and number 3 give "H 3 : " followed by the
            // placeholder type text.
            String str = (string.IsNullOrEmpty(element.Name) ? GetStringHelp() + " " + element.Number.ToString() : element.Name) + " : " + this.GetPlaceholderTypeToString();
            return str;
        }

        protected String GetPlaceholderTypeToString()
        {
            return Inspectra.SpecialPlaceholderDefinition.SpecialPlaceholderTypeToString(this.placeholderType);
        }
    }

    public class DummyBandPlaceholderChannelData : DummySpecialPlaceholderChannelData
    {
        /// <summary>
        /// The id is computed from band, profile type and placeholder type, the same arguments
        /// GetId later reads from the stored fields.
        /// </summary>
        public DummyBandPlaceholderChannelData(Inspectra.CInspectraBand band, ProfileBaseType profileType, Inspectra.SpecialPlaceholderType bandPlaceholderType)
            : base(Inspectra.BandPlaceholderDefinition.GetId(profileType, band, bandPlaceholderType, false), band, profileType, bandPlaceholderType)
        {
        }


        protected override string GetStringHelp()
        {
            return Properties.Resources.Band;
        }

        protected override string GetId()
        {
            return Inspectra.BandPlaceholderDefinition.GetId(profileType, element as Inspectra.CInspectraBand, placeholderType, false);
        }
    }

    public class DummyMarkerPlaceholderChannelData : DummySpecialPlaceholderChannelData
    {
        public DummyMarkerPlaceholderChannelData(Inspectra.CInspectraMarker marker, ProfileBaseType profileType, Inspectra.SpecialPlaceholderType markerPlaceholderType)
            : base(Inspectra.MarkerPlaceholderDefinition.GetId(profileType, marker, markerPlaceholderType, false), marker, profileType, markerPlaceholderType)
        {
        }

        protected override string GetStringHelp()
        {
            return Properties.Resources.Marker;
        }
        protected override string GetId()
        {
            return Inspectra.MarkerPlaceholderDefinition.GetId(profileType, element as Inspectra.CInspectraMarker, placeholderType, false);
        }



    }

    public class DummyComputationPlaceholderChannelData : DummySpecialPlaceholderChannelData
    {
        public DummyComputationPlaceholderChannelData(Inspectra.Computation c, ProfileBaseType profileType, Inspectra.SpecialPlaceholderType markerPlaceholderType)
            : base(Inspectra.ComputationPlaceholderDefinition.GetId(profileType, c, markerPlaceholderType, false), c, profileType, markerPlaceholderType)
        {

        }

        protected override string GetStringHelp()
        {
            return Properties.Resources.Computation;
        }
        protected override string GetId()
        {
            return Inspectra.ComputationPlaceholderDefinition.GetId(profileType, element as Inspectra.Computation, placeholderType, false);
        }
    }


}
