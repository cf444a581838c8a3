using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using qualelia.Utility;
using qualelia.Data;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Holds the signal names used for learning and shows each one as its own row in a
    /// PropertyGrid.
    /// </summary>
    public class LearningInfo : ICustomTypeDescriptor
    {
        /// <summary>
        /// Upper limit enforced by UpdateNrSignalNames; names loaded from XML are not limited.
        /// </summary>
        public const int MaximumNrSignalNames = 10;

        private readonly ITeachProfile teachProfile;
        /// <summary>
        /// Signal names
        /// </summary>
        public List<string> SignalNames = new List<string>();

        #region constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="p">teachprofile pointer</param>
        public LearningInfo(ITeachProfile p)
        {
            this.teachProfile = p;
        }

        /// <summary>
        /// Dummy signal name used for custom property descriptor
        /// </summary>
        public string DummySignalProperty
        {
            // Always empty and ignores writes; it only supplies the template descriptor for the
            // per-signal rows.
            get { return string.Empty; }
            set { }
        }
        #endregion

        /// <summary>
        /// Clone this object
        /// </summary>
        /// <returns></returns>
        public LearningInfo Clone()
        {
            // Copies the name list but shares the teach profile.
            return new LearningInfo(this.teachProfile)
            {
                SignalNames = new List<string>( SignalNames )
            };
        }

        /// <summary>
        /// Update nr of signal names after a resize of number of signals
        /// </summary>
        /// <param name="count"></param>
        public void UpdateNrSignalNames( int count )
        {
            count = Math.Min(MaximumNrSignalNames, count);
            while (SignalNames.Count > count)
            {
                SignalNames.RemoveAt(SignalNames.Count - 1);
            }
            while ( count > SignalNames.Count )
            {
                SignalNames.Add(string.Empty);
            }
        }

        #region properties exposed to PropertyGrid
        /// <summary>
        /// Retrieve the collection of properties
        /// </summary>
        /// <param name="attributes">attributes</param>
        /// <returns>collection of property descriptors</returns>
        public virtual PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            PropertyDescriptorCollection modifiedPropertyDescriptorCollection = null;
            PropertyDescriptorCollection origPropertyDescriptorCollection = null;

            origPropertyDescriptorCollection = TypeDescriptor.GetProperties(this, attributes, true);

            // construct the collection that we need.
            modifiedPropertyDescriptorCollection = new PropertyDescriptorCollection(new PropertyDescriptor[] { });

            // The dummy descriptor is the template for each signal name row; it must keep this
            // property name.
            PropertyDescriptor dummy = origPropertyDescriptorCollection[nameof(DummySignalProperty)];
            

            // add the properties in this collection...
            for ( int i=0; i<SignalNames.Count; i++ )
            {
                // Rows are labeled from 1 while the list index starts at 0.
                LocalizedPropertyDescriptorSignalName local = new LocalizedPropertyDescriptorSignalName(Properties.Resources.SignalName + " " + (i+1), string.Empty, SignalNames, i, dummy, false);
                modifiedPropertyDescriptorCollection.Add(local);
            }

            return modifiedPropertyDescriptorCollection;
        }
        #endregion

        /// <summary>
        /// Save to xml
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public XmlElement SaveToXml(XmlDocument doc)
        {
            // Returns null when there are no names, so no element is written.
            if (this.SignalNames.Count > 0)
            {
                XmlElement learningInfoElem = doc.CreateElement("LearningInfo");
                for (int i=0; i<SignalNames.Count; i++)
                {
                    string sn = this.SignalNames[i];
                    // Elements are named info0, info1, … so the loader can read them back in
                    // order.
                    XmlElement info = doc.CreateElement("info" + i.ToString() );
                    XmlHelper.AddElement(info, "Name", sn);
                    learningInfoElem.AppendChild(info);
                }
                return learningInfoElem;
            }
            return null;
        }

        /// <summary>
        /// Load from xml
        /// </summary>
        /// <param name="profileNode"></param>
        public void LoadFromXml(XmlNode profileNode)
        {
            XmlElement learningInfoElem = profileNode["LearningInfo"];
            if (learningInfoElem == null) { return; }

            this.SignalNames.Clear();
            for (int i=0; ; i++)
            {
                XmlElement info = learningInfoElem["info" + i.ToString()];
                if (info == null ) { break; }
                //read name
                string name = XmlHelper.LoadElementString(info, "Name");
                SignalNames.Add(name);
            }
        }

        #region ICustomTypeDescriptor
        /// <summary>
        /// Get properties
        /// </summary>
        /// <returns></returns>
        public PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null);
        }

        /// <summary>
        /// Get ClassName
        /// </summary>
        /// <returns></returns>
        public String GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        /// <summary>
        /// Get attributes
        /// </summary>
        /// <returns></returns>
        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        /// <summary>
        /// Get componentName
        /// </summary>
        /// <returns></returns>
        public String GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        /// <summary>
        /// Get converter
        /// </summary>
        /// <returns></returns>
        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        /// <summary>
        /// Get default event
        /// </summary>
        /// <returns></returns>
        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        /// <summary>
        /// Get default property
        /// </summary>
        /// <returns></returns>
        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        /// <summary>
        /// Get editor
        /// </summary>
        /// <param name="editorBaseType"></param>
        /// <returns></returns>
        public Object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        /// <summary>
        /// Get events
        /// </summary>
        /// <param name="attributes"></param>
        /// <returns></returns>
        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        /// <summary>
        /// Get events
        /// </summary>
        /// <returns></returns>
        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        /// <summary>
        /// propertyowner
        /// </summary>
        /// <param name="pd">property</param>
        /// <returns></returns>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }
        #endregion
    }


}
