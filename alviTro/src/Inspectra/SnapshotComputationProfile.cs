/*
 * Computation profile for snapshots that adds an ordered, bindable list of Computation indicators
 * to the base profile. Each override first runs the base behavior and then applies the same step
 * to every indicator: collecting placeholder names, saving and loading the Indicators element,
 * renaming placeholders and compiling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using qualelia.Utility;
using qualelia.Data;
using qualelia.Logging;
using System.ComponentModel;

namespace cytaRio.Shared.Inspectra
{
    public class SnapshotComputationProfile : InspectraComputationProfile
    {
        public static int MaxIndicators;
        static SnapshotComputationProfile()
        {
            // Static and mutable, so a change applies to every instance.
            MaxIndicators = 400;
        }

        protected BindingList<Computation> indicators;

        public SnapshotComputationProfile()
            :base(ProfileBaseType.SnapshotComputation)
        {
            indicators = new BindingList<Computation>();
        }
        public BindingList<Computation> Indicators
        {
            get { return indicators; }
        }

        protected override ProfileBase CreateNewProfile()
        {
            return new SnapshotComputationProfile();
        }

        public override List<string> GetUsedPlaceholderStrings(CExpressionCompilerBase compiler, bool onlyUsed, bool bIncludeSpeed = true)
        {
            List<string> result = base.GetUsedPlaceholderStrings(compiler, onlyUsed, bIncludeSpeed);

            foreach (Computation ind in indicators)
            {
                // Double negation: an unused indicator is skipped only when onlyUsed is set.
                if (!(!ind.IsUsed && onlyUsed))
                {
                    foreach (string ss in ind.GetPresentPlaceholderStrings(compiler))
                    {
                        // Computation placeholders, the snapshot duration placeholder and names
                        // already in the result are not added again, so each indicator name is
                        // appended at most once.
                        if ((ComputationPlaceholderDefinition.IsComputationPlaceholder(ss, profileType, null) ||
                            IsSpecialPlaceholder(ss) || result.Contains(ss)))
                            continue;

                        result.Add(ss);
                    }
                }
            }
            
            return result;
        }

        internal override XmlElement SaveToXml(XmlDocument doc, bool bHash, bool bFull)
        {
            XmlElement x = base.SaveToXml( doc, bHash, bFull );
            XmlElement x2 = doc.CreateElement("Indicators");
            // The Indicators element is always written, even when the list is empty.
            x.AppendChild(x2);

            foreach ( Computation ind in indicators )
            {
                x2.AppendChild(ind.SaveToXml(doc));
            }
            return x;
        }

        internal override void LoadFromXml(XmlNode profileNode, bool bCreateNewInternalId, bool bCheckVersionCompatibility)
        {
            base.LoadFromXml(profileNode, bCreateNewInternalId, bCheckVersionCompatibility);
            XmlNode profileXml = profileNode["Indicators"];
            // Cleared before reading so a reload replaces the indicators instead of appending. A
            // missing Indicators element leaves the list empty.
            indicators.Clear();
            if ( profileXml != null )
            {
                foreach ( XmlNode child in profileXml.ChildNodes )
                {
                    // Every child node becomes one Computation whatever its element name, in
                    // document order.
                    Computation i = new Computation();
                    i.LoadFromXml(child,true);
                    indicators.Add(i);
                }
            }
        }


        public override void PerformPlaceholderNameChangesInProfile(Dictionary<string, string> nameChanges)
        {
            base.PerformPlaceholderNameChangesInProfile( nameChanges);
            foreach ( Computation ind in indicators )
            {
                ind.PerformPlaceholderNameChanges(nameChanges);
            }
        }


        public override bool IsSpecialPlaceholder(string name)
        {
            return string.Equals(name, PlaceholderDefinition.SnapshotDurationPlaceholderName, StringComparison.InvariantCultureIgnoreCase);
        }

        public override void Compile(CExpressionCompilerBase compiler)
        {
            //compiler.Profile gets set in IndicatorBase, but re-set it again here because ValueFunctions are inter-dependant
            //and Computations can use ValueFunctions from the other Indicators
            base.Compile(compiler);

            // Profile points at this profile only while the used indicators compile and is reset
            // to null afterwards; unused indicators are not compiled.
            compiler.Profile = this;
            foreach (Computation ind in indicators)
            {
                if (ind.IsUsed)
                    ind.Compile(compiler);
            }
            compiler.Profile = null;
        }
    }
}
