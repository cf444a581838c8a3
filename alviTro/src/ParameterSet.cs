/*
 * Models parameter sets. Signal descriptors come in two kinds: digital ones carry only a name and
 * comments, and analog ones add a unit and a data type. A set holds one value per analog signal
 * and one per digital signal, plus a text condition and a numeric min/max condition. Each class
 * writes and reads its own fields as attributes or child elements on a node its caller creates.
 * ParameterSet keeps positional value lists whose lengths must match the signal counts.
 * UpdateValues enforces those lengths, and LoadFromXml only fills slots that already exist, so a
 * set must be sized before it is loaded.
 */
using System.Collections.Generic;
using System.Xml;
using qualelia;
using qualelia.Utility;
using System;

namespace cytaRio.Shared
{
    public class ParameterSignal
    {
        #region Fields
        private string name;
        private string comment1;
        private string comment2;
        #endregion // Fields

        public ParameterSignal()
        {
            name = "";
            comment1 = "";
            comment2 = "";
        }

        /// <summary>
        /// The setters turn null into an empty string, so Name and the comments are never null.
        /// </summary>
        public string Name { get => name; set => name = value ?? ""; }
        public string Comment1 { get => comment1; set => comment1 = value ?? ""; }
        public string Comment2 { get => comment2; set => comment2 = value ?? ""; }
        /// <summary>
        /// A plain signal has no unit or type: the getters return an empty string and 0, and the
        /// setters discard what they are given. Assigning or loading these on a ParameterSignal
        /// therefore has no effect; ParameterAnalogSignal overrides both with stored values.
        /// </summary>
        public virtual string Unit { get => ""; set { } }
        public virtual DataType DataType { get => 0; set { } }
        /// <summary>
        /// Text form of DataType, built with DataTypeExt. Setting it parses the string, ignores the
        /// out result, and assigns through the virtual DataType setter.
        /// </summary>
        public string DataTypeAsString { get => qualelia.DataTypeExt.ConvertToString(DataType);
            set => DataType = DataTypeExt.ConvertFromString(value, out _); }
        //7.1.1: separated text/int and digital signals
        public virtual bool IsText => false;
        /// <summary>
        /// The base class reports itself as digital and never as text. The analog subclass returns
        /// false for IsDigital and derives IsText from its data type.
        /// </summary>
        public virtual bool IsDigital => true;

        #region Load/Save xml

        /// <summary>
        /// Writes only the name and comments. Overrides call this first, then add their own
        /// attributes to the same node.
        /// </summary>
        public virtual void SaveToXml(XmlNode signalNode)
        {
            XmlHelper.WriteAttribute(signalNode, nameof(Name), Name);
            XmlHelper.WriteAttribute(signalNode, nameof(Comment1), Comment1);
            XmlHelper.WriteAttribute(signalNode, nameof(Comment2), Comment2);
        }

        public virtual void LoadFromXml(XmlNode signalNode)
        {
            Name = XmlHelper.LoadAttributeString(signalNode, nameof(Name), Name);
            Comment1 = XmlHelper.LoadAttributeString(signalNode, nameof(Comment1), Comment1);
            Comment2 = XmlHelper.LoadAttributeString(signalNode, nameof(Comment2), Comment2);
        }
        #endregion // Load/Save xml
    }

    // 7.1.1: refactored part of ParameterSignal into this new class
    public class ParameterAnalogSignal : ParameterSignal
    {
        #region Fields
        private string unit;
        private DataType type;
        #endregion // Fields

        public ParameterAnalogSignal()
        {
            unit = "";
            // A new analog signal starts with a 64-bit integer type and an empty unit.
            type = DataType.dtInt64;
        }

        public override string Unit { get => unit; set => unit = value ?? ""; }
        public override DataType DataType { get => type; set => type = value; }

        //7.1.1: separated text/int and digital signals
        public override bool IsText => DataTypeExt.IsText(type);
        public override bool IsDigital => false;

        #region Load/Save xml

        public override void SaveToXml(XmlNode signalNode)
        {
            base.SaveToXml(signalNode);
            XmlHelper.WriteAttribute(signalNode, nameof(Unit), Unit);
            // The type is stored in its string form, so LoadFromXml can parse it back through
            // DataTypeAsString.
            XmlHelper.WriteAttribute(signalNode, nameof(DataType), DataTypeAsString);
        }

        public override void LoadFromXml(XmlNode signalNode)
        {
            base.LoadFromXml(signalNode);
            Unit = XmlHelper.LoadAttributeString(signalNode, nameof(Unit), Unit);
            // The current DataTypeAsString is the fallback, so a missing attribute keeps the
            // existing type.
            DataTypeAsString = XmlHelper.LoadAttributeString(signalNode, nameof(DataType), DataTypeAsString);
        }

        #endregion // Load/Save xml
    }

    public class ParameterAnalogValue
    {
        public double NumericValue;
        public string TextValue;

        public ParameterAnalogValue()
        {
            NumericValue = 0;
            TextValue = "";
        }

        /// <summary>
        /// Maps a digital flag to numeric 1 for true or 0 for false.
        /// </summary>
        public ParameterAnalogValue(bool digVal)
        {
            NumericValue = digVal ? 1 : 0;
            TextValue = "";
        }
    }

    public class ParameterSet
    {
        #region Fields
        public string Name;
        private string textCondition;
        public double NumericMinCondition;
        public double NumericMaxCondition;
        #endregion // Fields

        #region Constructor
        /// <summary>
        /// Creates an empty set with no analog or digital values.
        /// </summary>
        public ParameterSet() : this(0,0)
        {
        }

        public ParameterSet(int nrAnalog, int nrDigital)
        {
            // Analog slots start at numeric 0 with empty text, and digital slots start at false.
            // Each list's capacity matches its requested count.
            AnalogValues = new List<ParameterAnalogValue>(nrAnalog);
            for (int i = 0; i < nrAnalog; ++i)
                AnalogValues.Add(new ParameterAnalogValue());
            DigitalValues = new List<bool>(nrDigital);
            for (int i = 0; i < nrDigital; ++i)
                DigitalValues.Add(false);

            Name = "";
            TextCondition = "";
            NumericMinCondition = 0;
            NumericMaxCondition = 0;
        }
        #endregion // Constructor

        #region Properties
        //8.0: store the upper case version; this will avoid runtime overhead
        public string TextCondition
        {
            get { return textCondition; }
            set 
            {
                textCondition = value;
                // The upper-case copy is refreshed on every assignment, so it always tracks
                // TextCondition; a null value stays null in both.
                UpperCaseTextCondition = value?.ToUpper();
            }
        }
        public string UpperCaseTextCondition { get; private set; }
        public List<ParameterAnalogValue> AnalogValues;
        public List<bool> DigitalValues;

        #endregion
        #region Methods

        // makes sure that the right number of elements are stored
        public void UpdateValues(int nrAnalog, int nrDigital)
        {
            // Uses the same rule as for lookup rows: trim from the end, or pad with default
            // values. Existing values keep their indexes; for example, 3 analog values resized to
            // 5 gain zero/empty values at indexes 3 and 4.
            while (AnalogValues.Count > nrAnalog)
                AnalogValues.RemoveAt(AnalogValues.Count - 1);
            while (AnalogValues.Count < nrAnalog)
                AnalogValues.Add(new ParameterAnalogValue());
            while (DigitalValues.Count > nrDigital)
                DigitalValues.RemoveAt(DigitalValues.Count - 1);
            while (DigitalValues.Count < nrDigital)
                DigitalValues.Add(false);

        }
        #endregion

        #region Load/Save xml
        
        public void SaveToXml(XmlNode setNode)
        {
            // Children are created through the node's owner document, so setNode must belong to a
            // document.
            XmlDocument doc = setNode.OwnerDocument;
            XmlHelper.WriteAttribute(setNode, "Name", Name);
            XmlHelper.AddElement(setNode, "TextCondition", TextCondition);
            XmlHelper.AddElement(setNode, "NumericMinCondition", NumericMinCondition);
            XmlHelper.AddElement(setNode, "NumericMaxCondition", NumericMaxCondition);

            XmlNode analogNode = doc.CreateElement("AnalogValues");
            setNode.AppendChild(analogNode);
            // The Count attribute is written out, but LoadFromXml here does not read it; it sizes
            // from the existing lists instead.
            XmlHelper.WriteAttribute(analogNode, "Count", AnalogValues.Count);
            foreach (ParameterAnalogValue par in AnalogValues)
            {
                XmlNode node = doc.CreateElement("Value");
                analogNode.AppendChild(node);
                // Numeric 0 and empty text are omitted. On load, a missing attribute leaves the
                // slot's current value in place.
                if (par.NumericValue != 0)
                    XmlHelper.WriteAttribute(node, "Numeric", par.NumericValue);
                if (!string.IsNullOrEmpty(par.TextValue))
                    XmlHelper.WriteAttribute(node, "Text", par.TextValue);
            }
            XmlNode digitalNode = doc.CreateElement("DigitalValues");
            setNode.AppendChild(digitalNode);
            XmlHelper.WriteAttribute(digitalNode, "Count", DigitalValues.Count);
            foreach (bool digital in DigitalValues)
            {
                XmlNode node = doc.CreateElement("Value");
                digitalNode.AppendChild(node);
                // Every digital value is written, whether true or false, unlike analog values.
                XmlHelper.WriteAttribute(node, "Numeric", digital);
            }
        }

        public void LoadFromXml(XmlNode setNode)
        {
            Name = XmlHelper.LoadAttributeString(setNode, "Name", Name);
            TextCondition = XmlHelper.LoadElementString(setNode, "TextCondition", TextCondition);
            NumericMinCondition = XmlHelper.LoadElementDouble(setNode, "NumericMinCondition", NumericMinCondition);
            NumericMaxCondition = XmlHelper.LoadElementDouble(setNode, "NumericMaxCondition", NumericMaxCondition);

            // The indexer returns the first child element named AnalogValues, or null. When it is
            // null, the analog values are left unchanged.
            XmlNode analogNode = setNode["AnalogValues"];
            if (analogNode != null)
            {
                int i = 0;
                foreach (XmlNode node in analogNode.ChildNodes)
                {
                    // Reading stops at the first child not named Value, or once every existing
                    // slot is filled. Extra XML entries are ignored, and slots beyond the XML keep
                    // their values; for example, 3 slots and 5 Value children fill slots 0 to 2
                    // only.
                    if (node.Name != "Value")
                        break;
                    if (i >= AnalogValues.Count)
                        break;
                    ParameterAnalogValue par = AnalogValues[i];
                    par.NumericValue = XmlHelper.LoadAttributeDouble(node, "Numeric", par.NumericValue);
                    par.TextValue = XmlHelper.LoadAttributeString(node, "Text", par.TextValue);
                    ++i;
                }
            }

            XmlNode digitalNode = setNode["DigitalValues"];
            if (digitalNode != null)
            {
                int i = 0;
                foreach (XmlNode node in digitalNode.ChildNodes)
                {
                    if (node.Name != "Value")
                        break;
                    if (i >= DigitalValues.Count)
                        break;
                    // Digital slots are filled the same way, in place by index.
                    DigitalValues[i] = XmlHelper.LoadAttributeBool(node, "Numeric", DigitalValues[i]);
                    ++i;
                }
            }
        }
        #endregion // Load/Save xml
    }
}
