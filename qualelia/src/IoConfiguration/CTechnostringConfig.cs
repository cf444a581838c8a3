/*
 * Describes one technostring: its name, module number, database id, an interface configuration
 * that also holds the enabled flag, and a list of named sections. Each section is an inclusive
 * index range into the received string. Entries order by ModuleNr, and CGlobalTechnostringConfig
 * sorts by that order after loading. Static helpers split a full name at dots into technostring
 * and section parts, while the Name setters replace dots with underscores, so stored names never
 * contain the separator. For shift-register interfaces, UpdateShiftRegisterSections rebuilds the
 * sections by repeating a source entry's sections once per register.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Xml;

using qualelia.Utility;



namespace qualelia.IoConfiguration
{
    [Serializable]
    public class CTechnostringConfig : ISerializable, IComparable, IComparable<CTechnostringConfig>
    {
        private const int Version = 1;

        #region Variables

        protected bool bEnabled;
        protected int id;              // Database-ID
        protected string name;         // Name of technostring for configuration interface
        protected CTechnostringInterfaceConfig itfConfig; //Technostring interface configuration
        /// <summary>
        /// ContainsSection, GetSectionIndex and GetSection throw NullReferenceException while this
        /// is null.
        /// </summary>
        protected ArrayList sections;  // Array of CTechnostringSections; could be null!
        /// <summary>
        /// Stays -1 until a caller sets it or XML supplies it. Because CompareTo subtracts module
        /// numbers, entries still at -1 sort before those set to 0 or higher.
        /// </summary>
        protected int moduleNr;


        #endregion

       #region Constructor

        #region standard

        /// <summary>
        /// Creates a fresh interface config of the given type. The other constructor instead keeps
        /// the passed config by reference.
        /// </summary>
        public CTechnostringConfig(string name, TechnostringInterfaceType itfType)
            : this(name, new CTechnostringInterfaceConfig(itfType))
        {
        }

        /// <summary>
        /// Standard constructor for creating CTechnostringConfig objects.
        /// </summary>
        public CTechnostringConfig(string name, CTechnostringInterfaceConfig itfConfig)
        {
            id = 0;
            Name = name;
            this.itfConfig = itfConfig;
            sections = new ArrayList();
            moduleNr = -1;
        }

        #endregion

        #region serialization

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Serialize(this, typeof(CTechnostringConfig), info, Version);
        }

        /// <summary>
        /// deserialization constructor required by ISerializable.
        /// </summary>
        protected CTechnostringConfig(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Deserialize(this, typeof(CTechnostringConfig), info);
        }

        #endregion

        #endregion

        #region Properties

        public bool Enabled
        {
            // The flag lives in the interface config, so two entries sharing one
            // CTechnostringInterfaceConfig also share their enabled state.
            get { return itfConfig.Enabled; }
            set { itfConfig.Enabled = value; }
        }
        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        public string Name
        {
            get { return name; }
            set { name = value.Trim().Replace('.', '_'); }
        }
        public CTechnostringInterfaceConfig ItfConfig
        {
            get { return itfConfig; }
            set { itfConfig = value; }
        }
        public ArrayList Sections
        {
            get { return sections; }
            set { sections = value; }
        }
        public int ModuleNr
        {
            get { return moduleNr; }
            set { moduleNr = value; }
        }

        #endregion

        #region MethodsPublic



        /// <summary>
        /// Writes Name and the interface type as attributes, which
        /// CGlobalTechnostringConfig.LoadFromXml reads before it calls LoadFromXml here. Enabled,
        /// ModuleNr, the interface config and each section's name, indices and filter flag become
        /// child elements.
        /// </summary>
        public XmlElement SaveToXml(XmlDocument doc)
        {
            XmlElement root = doc.CreateElement("Technostring");
            root.SetAttribute("Name", name);
            root.SetAttribute("Type", ((int)itfConfig.ItfType).ToString());
            XmlHelper.AddElement(root, "Enabled", Enabled);
            XmlHelper.AddElement(root, "ModuleNr", moduleNr);
            root.AppendChild(itfConfig.SaveToXml(doc));
            XmlElement sectionsRoot = doc.CreateElement("Sections");
            root.AppendChild(sectionsRoot);
            foreach (CTechnostringSection section in sections)
            {
                XmlElement sectionNode = doc.CreateElement("Section");
                sectionsRoot.AppendChild(sectionNode);
                XmlHelper.AddElement(sectionNode, "Name", section.Name);
                XmlHelper.AddElement(sectionNode, "StartIndex", section.StartIndex);
                XmlHelper.AddElement(sectionNode, "StopIndex", section.StopIndex);
                XmlHelper.AddElement(sectionNode, "Filter", section.Filter);
            }


            return root;
        }

        /// <summary>
        /// Reads the child elements that SaveToXml writes. Enabled and ModuleNr keep their current
        /// values when their elements are absent. Sections are appended to the current list, so
        /// loading twice into one object duplicates them.
        /// </summary>
        public void LoadFromXml(XmlNode node)
        {
            Enabled = XmlHelper.LoadElementBool(node, "Enabled", Enabled);
            moduleNr = XmlHelper.LoadElementInt(node, "ModuleNr", moduleNr);
            itfConfig.LoadFromXml(node);

            // Without a Sections element, the sections list is left unchanged.
            if (!(node.SelectSingleNode("Sections") is XmlElement sectionsRoot)) return;
            XmlNodeList sectionsNodes = sectionsRoot.GetElementsByTagName("Section");
            foreach (XmlNode sectionNode in sectionsNodes)
            {
                CTechnostringSection section = new CTechnostringSection();
                section.Name = XmlHelper.LoadElementString(sectionNode, "Name");
                // The clamping setters keep StopIndex at or above StartIndex. Stored start 5 and
                // stop 9 give 5..9, start 5 and stop 3 give 5..5, and missing elements leave
                // -1..-1.
                section.StartIndex = XmlHelper.LoadElementInt(sectionNode, "StartIndex", -1);
                section.StopIndex = XmlHelper.LoadElementInt(sectionNode, "StopIndex", -1);
                section.Filter = XmlHelper.LoadElementBool(sectionNode, "Filter", false);
                sections.Add(section);
            }
        }

        #endregion

        #region other

        /// <summary>
        /// An exact, case-sensitive comparison with the stored name. Stored names have no dots, so
        /// a name containing a dot never matches.
        /// </summary>
        public bool ContainsSection(string sectionName)
        {
            foreach (CTechnostringSection section in Sections)
                if (section.Name == sectionName)
                    return true;
            return false;
        }

        /// <summary>
        /// Returns the position in Sections, or -1 if no section has the name. With duplicate
        /// names, the first one wins.
        /// </summary>
        public int GetSectionIndex(string sectionName)
        {
            for (int i = 0; i < Sections.Count; i++)
            {
                if (((CTechnostringSection)Sections[i]).Name == sectionName)
                    return i;
            }
            return -1;
        }

        public CTechnostringSection GetSection(string sectionName)
        {
            foreach (CTechnostringSection section in Sections)
                if (section.Name == sectionName)
                    return section;
            return null;
        }
        

        /// <summary>
        /// Returns everything before the first dot, or the whole string if there is none, so
        /// "A.B.C" gives "A". A null fullName throws NullReferenceException.
        /// </summary>
        public static string GetTechnostringName(string fullName)
        {
            string[] split = fullName.Split('.');
            return split[0];
        }

        /// <summary>
        /// "A.B.C" gives "B", and anything after a second dot is dropped. "A" gives String.Empty,
        /// and so does "A.", since the part after its dot is empty.
        /// </summary>
        public static string GetTechnostringSectionName(string fullName)
        {
            string[] split = fullName.Split('.');
            if (split.Length > 1)
                return split[1];
            return String.Empty;
        }

        /// <summary>
        /// Combines the two helpers above in one split and gives the same results.
        /// </summary>
        public static void SplitSectionName(string fullName, out string technostring, out string section)
        {
            string[] split = fullName.Split('.');
            technostring = split[0];
            if (split.Length > 1)
                section = split[1];
            else
                section = String.Empty;
        }

        /// <summary>
        /// ("Line1", "Width") gives "Line1.Width". An empty section still adds a trailing dot,
        /// giving "Line1.", which GetTechnostringSectionName reads back as empty.
        /// </summary>
        public static string CreateFullTechnostringName(string technoName, string sectionName)
        {
            return technoName + "." + sectionName;
        }

        public int CompareTo(object obj)
        {
            // Anything that is not a CTechnostringConfig becomes null here and compares as -1.
            return CompareTo(obj as CTechnostringConfig);
        }
        public int CompareTo(CTechnostringConfig other)
        {
            if (other == null)
                return -1;

            // Module numbers 3 and 7 give -4, so the entry with 3 sorts first. Equal numbers give
            // 0.
            return ModuleNr - other.ModuleNr;
        }

        /// <summary>
        /// Does nothing unless this entry's interface is ShiftRegister. For that type it clears the
        /// sections first, so a null source leaves the entry with no sections at all.
        /// </summary>
        public void UpdateShiftRegisterSections(CTechnostringConfig sourceTechno)
        {
            if(ItfConfig.ItfType != TechnostringInterfaceType.ShiftRegister)
                return;

            sections.Clear();
            if(sourceTechno == null)
                return;

            // The register length is one past the highest StopIndex in the source: sections 0..3
            // and 4..9 give a length of 10.
            int shiftRegisterLen = 0;
            foreach(CTechnostringSection section in sourceTechno.Sections)
            {
                if(section.StopIndex >= shiftRegisterLen)
                    shiftRegisterLen = section.StopIndex + 1;
            }

            // Each source section is copied Depth times, once per register. Each copy's indices
            // are shifted by i * length, and its name gets a 1-based suffix. With length 10 and
            // Depth 3, section "A" at 4..9 yields A[1] 4..9, A[2] 14..19 and A[3] 24..29. The
            // copies are grouped by source section, and Filter is not copied, so every copy starts
            // with Filter false. A Depth of 0 or less leaves no sections.
            int numShiftRegisters =  ItfConfig.ShiftRegisterSettings.Depth;
            foreach(CTechnostringSection section in sourceTechno.Sections)
            {
                for(int i = 0; i < numShiftRegisters; i++)
                {
                    int offset = i * shiftRegisterLen;
                    var c = new CTechnostringSection();
                    c.Name = section.Name + "[" + (i + 1).ToString() + "]";
                    c.StartIndex = offset + section.StartIndex;
                    c.StopIndex = offset + section.StopIndex;
                    sections.Add(c);
                }
            }
        }

        #endregion

        /// <summary>
        /// A named, inclusive index range into a technostring, plus a filter flag. The setters keep
        /// StopIndex from falling below StartIndex, and a new section starts at -1..-1 with a
        /// Length of 1.
        /// </summary>
        [Serializable]
        public class CTechnostringSection
        {
            protected string name = string.Empty;
            protected int startIndex = -1;
            protected int stopIndex = -1;
            protected bool filter;

            /// <summary>
            /// Get or set the name of the section. If Name contains '.', it is replaced by '_'.
            /// </summary>
            public string Name
            {
                get { return name; }
                set { name = value.Trim().Replace('.', '_'); }
            }

            /// <summary>
            /// Get or set the start index of the section inclusive.
            /// </summary>
            public int StartIndex
            {
                get { return startIndex; }
                set
                {
                    startIndex = value;
                    // Moving the start past the stop drags the stop along: from 2..5, setting
                    // StartIndex to 8 gives 8..8, while setting it to 3 gives 3..5.
                    if (startIndex >= stopIndex)
                    {
                        stopIndex = startIndex;
                    }
                }
            }
            /// <summary>
            /// Get the length of the section.
            /// </summary>
            public int Length
            {
                // At least 1 while the setters keep the stop at or above the start; 4..9 gives 6.
                get { return stopIndex - startIndex + 1; }
            }
            /// <summary>
            /// Get or set the stop index of the section inclusive.
            /// </summary>
            public int StopIndex
            {
                get { return stopIndex; }
                set
                {
                    // A stop below the start is raised to the start instead of failing: with start
                    // 5, setting 3 gives 5..5.
                    if(value >= startIndex)
                    {
                        stopIndex = value;
                    }
                    else
                    {
                        stopIndex = startIndex;
                    }
                }
            }

            /// <summary>
            /// Get or set whether to filter this section.
            /// </summary>
            public bool Filter
            {
                get { return filter; }
                set { filter = value; }
            }

            /// <summary>
            /// Get the string for this section from the last available technostring.
            /// </summary>
            /// <param name="techno">Last received technostring</param>
            public string GetString(string techno)
            {
                // Returns empty for a null string or a start outside it. A range running past the
                // end is cut short, so section 4..9 of the seven-character "ABCDEFG" gives "EFG".
                if (techno == null) return string.Empty;
                if (startIndex < 0 || techno.Length <= startIndex) return string.Empty;
                int length = Math.Min(Length, techno.Length - startIndex);
                return techno.Substring(startIndex, length);
            }
        }
    }
}
