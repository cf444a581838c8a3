/*
 * Holds the settings of a profile for HD archiving: a timing mode, an aggregation mode, an ordered
 * list of aggregation layers, and a nested NEProfile. Each XML and comparison hook calls the base
 * first and then handles these parts. Mode decides which timing rules apply, and only Equidistant
 * uses the base timebase logic. The Name setter keeps the nested profile's name in step with the
 * outer one.
 */
using qualelia.HD.Common;
using System;
using System.Collections.Generic;
using System.Xml;
using qualelia.Utility;
using XmlHelper = qualelia.Utility.XmlHelper;

namespace qualelia.Server.Archiver
{
    public class HDTimeProfile : Profile
    {
        public HdTimeMode Mode
        {
            get;
            set;
        }

        public HdAggregationMode AggregationMode
        {
            get;
            set;
        }

        public List<AggregationLayer> Layers { get; }

        public NEProfile NequiProfile
        {
            get;
            private set;
        }

        internal HDTimeProfile(string name)
            : base(name, ProfileType.HDTime)
        {
            Mode = HdTimeMode.Equidistant;
            AggregationMode = HdAggregationMode.Avgerage;

            Layers = new List<AggregationLayer>();

            NequiProfile = new NEProfile(name);
            InitializeDefaultLayers();
        }

        public override bool IsAsIs => Mode == HdTimeMode.AsIs;

        public override bool IsNonEquidistant => base.IsNonEquidistant || Mode == HdTimeMode.NonEquidistant;

        /// <summary>
        /// GetResultingTimebase applies TimeMode only when this is true, so AsIs and NonEquidistant
        /// keep the source timebase there.
        /// </summary>
        protected override bool UseTimeMode => Mode == HdTimeMode.Equidistant;
        
        public override string Name
        {
            set 
            {
                base.Name = value;
                // The base constructor assigns Name through this virtual setter before
                // NequiProfile is created, so it is null on that first call.
                if(NequiProfile != null) //initializer hell
                {
                    NequiProfile.Name = value;
                }
            }
        }

        public override TimeSpan GetProcessingTimebase(TimeSpan srcTimebase)
        {
            if (Mode != HdTimeMode.Equidistant) 
                return srcTimebase; //in all other cases

            // Equidistant uses the base HDTime case. For example, TimeMode Absolute with Timebase
            // 100000 ticks and a 1 ms source gives 10 ms when FilterMode is None, but 1 ms when
            // filtering is on.
            return base.GetProcessingTimebase(srcTimebase);
        }

        protected override void SavePropertiesToXml(XmlWriter xmlOut)
        {
            base.SavePropertiesToXml(xmlOut);
            XmlHelper.AddElementEnum(xmlOut, "HDMode", Mode);
            XmlHelper.AddElementEnum(xmlOut, "AggMode", AggregationMode);
            // Each layer gets its own layer element, which LoadPropertiesFromXml reads back in
            // document order.
            foreach (AggregationLayer layer in Layers)
            {
                xmlOut.WriteStartElement("layer");
                layer.SaveToXml(xmlOut);
                xmlOut.WriteEndElement();
            }

            // The nested profile writes a full Profile element, with type and version, so
            // Profile.LoadFromXml can recreate it from inside the wrapper.
            xmlOut.WriteStartElement("Nequi");
            NequiProfile.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();

        }

        protected override void LoadPropertiesFromXml(XmlNode profileNode, int version)
        {
            base.LoadPropertiesFromXml(profileNode, version);
            Mode = XmlHelper.LoadElementEnum(profileNode, "HDMode", Mode);
            AggregationMode = XmlHelper.LoadElementEnum(profileNode, "AggMode", AggregationMode);

            // Removes the constructor's default layers so that loaded layers are not appended to
            // them.
            Layers.Clear();
            var layers = profileNode.SelectNodes("child::layer");
            if (layers != null)
            {
                foreach (XmlNode node in layers)
                {
                    Layers.Add(AggregationLayer.LoadFromXml(node));
                }
            }

            var nequiNode = profileNode.SelectSingleNode("child::Nequi")?.ChildNodes[0];
            if(nequiNode != null)
            {
                // The stored ProfileType picks the class in CreateProfile. If there is no Nequi
                // element, the constructor's NEProfile stays.
                this.NequiProfile = (NEProfile)Profile.LoadFromXml(nequiNode);
            }

            // A profile saved with no layers loads with the five defaults again, so an empty list
            // does not survive a round trip.
            if (Layers.Count == 0)
            {
                InitializeDefaultLayers();
            }
        }

        private void InitializeDefaultLayers()
        {
            // Appends rather than replaces, so it is called only on an empty list; 200 ms here is
            // 2,000,000 ticks.
            this.Layers.Add(new AggregationLayer(TimeSpan.FromMilliseconds(200).Ticks));
            this.Layers.Add(new AggregationLayer(TimeSpan.FromSeconds(3).Ticks));
            this.Layers.Add(new AggregationLayer(TimeSpan.FromMinutes(5).Ticks));
            this.Layers.Add(new AggregationLayer(TimeSpan.FromHours(2).Ticks));
            this.Layers.Add(new AggregationLayer(TimeSpan.FromHours(24).Ticks));
        }

        protected override bool ArePropertiesTheSame(Profile prof)
        {
            if (!base.ArePropertiesTheSame(prof))
                return false;

            HDTimeProfile other = prof as HDTimeProfile;
            if (other == null)
                return false;
            if (!other.NequiProfile.IsSame(NequiProfile))
                return false;

            if (Mode != other.Mode)
                return false;

            if (Layers.Count != other.Layers.Count)
                return false;

            // Layers must match pairwise in order, and only Tb is compared.
            for (int i = 0; i < Layers.Count; ++i)
            {
                if (Layers[i].Tb != other.Layers[i].Tb)
                    return false;
            }

            return true;
        }

    }
}
