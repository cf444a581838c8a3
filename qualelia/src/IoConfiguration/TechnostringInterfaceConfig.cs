/*
 * Holds the settings for one technostring input interface, plus an optional nested shift-register
 * source, and moves them to and from XML and binary serialization. The interface constructor fills
 * defaults that depend on the interface type, and LoadFromXml uses the current field values as
 * fallbacks for missing elements, so a config has to be built with its interface type before it is
 * loaded. UseSameHardware and IsInterfaceEqual compare two configs of the same type on a per-type
 * subset of fields. The first looks only at the fields that identify the hardware resource; the
 * second also looks at the communication and decoding parameters. SaveToXml writes one flat set of
 * elements whatever the type, and writes the nested shift-register and extra settings only when
 * those objects exist.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using qualelia.Utility;
using qualelia.Utility.CommBase;
using JetBrains.Annotations;

namespace qualelia.IoConfiguration
{
    /// <summary>
    /// Shift-register-over-technostring configuration class
    /// </summary>
    [Serializable]
    public class CShiftRegisterTechnoConfig
    {
        /// <summary>
        /// Compared as an exact, case-sensitive string in IsEqual and stored under an element of
        /// the same name.
        /// </summary>
        public string SourceTechnostring;

        public SignalId TriggerSignal;

        public SignalId ResetSignal;

        /// <summary>
        /// No range check is applied, so any integer read from XML is accepted.
        /// </summary>
        public int Depth;

        /// <summary>
        /// Empty source, unassigned signals and a depth of 8 are the values that remain when
        /// LoadFromXml finds no matching elements.
        /// </summary>
        public CShiftRegisterTechnoConfig()
        {
            SourceTechnostring = "";
            TriggerSignal = SignalId.Unassigned;
            ResetSignal = SignalId.Unassigned;
            Depth = 8;
        }

        /// <summary>
        /// Compares all four settings and returns at the first mismatch; settings is dereferenced,
        /// so it must not be null.
        /// </summary>
        public bool IsEqual(CShiftRegisterTechnoConfig settings)
        {
            if (this.SourceTechnostring != settings.SourceTechnostring)
                return false;
            if (this.TriggerSignal != settings.TriggerSignal)
                return false;
            if (this.ResetSignal != settings.ResetSignal)
                return false;
            if (this.Depth != settings.Depth)
                return false;

            return true;
        }

        /// <summary>
        /// Appends a single ShiftRegisterTechno child under itfNode; signals are written as their
        /// ToString text and read back with SignalId.Parse, so those two must stay round-trip
        /// compatible.
        /// </summary>
        public void SaveToXml([NotNull] XmlElement itfNode)
        {
            XmlDocument ownerDocument = itfNode.OwnerDocument;
            // A node with no owner document cannot create elements, so nothing is written and no
            // error is raised.
            if (ownerDocument == null)
                return;
            XmlElement e = ownerDocument.CreateElement("ShiftRegisterTechno");
            itfNode.AppendChild(e);
            XmlHelper.AddElement(e, "SourceTechnostring", this.SourceTechnostring);
            XmlHelper.AddElement(e, "TriggerSignal", this.TriggerSignal.ToString());
            XmlHelper.AddElement(e, "ResetSignal", this.ResetSignal.ToString());
            XmlHelper.AddElement(e, "Depth", this.Depth);
        }

        /// <summary>
        /// The relative XPath finds only a direct ShiftRegisterTechno child of itfNode; without
        /// one, every current value is kept.
        /// </summary>
        public void LoadFromXml([NotNull] XmlElement itfNode)
        {
            XmlElement e = itfNode.SelectSingleNode("ShiftRegisterTechno") as XmlElement;
            if (e == null)
                return;
            this.SourceTechnostring = XmlHelper.LoadElementString(e, "SourceTechnostring", this.SourceTechnostring);
            // The fallback is the current signal's text, so a missing element parses back to the
            // signal already held.
            this.TriggerSignal = SignalId.Parse(XmlHelper.LoadElementString(e, "TriggerSignal", this.TriggerSignal.ToString()));
            this.ResetSignal = SignalId.Parse(XmlHelper.LoadElementString(e, "ResetSignal", this.ResetSignal.ToString()));
            this.Depth = XmlHelper.LoadElementInt(e, "Depth", this.Depth);
        }
    }

    /// <summary>
    /// One instance per interface; the fields are shared by all interface types and each type reads
    /// only its own subset in the comparison and hardware methods.
    /// </summary>
    [System.Serializable]
    public class CTechnostringInterfaceConfig : ISerializable
    {
        #region definitions

        public TechnostringInterfaceType ItfType;       // type of interface
        public bool Enabled;                            // user-settable

        /// <summary>
        /// Backing field for PortNr, kept within 0..65535 by the property setter.
        /// </summary>
        private int portNr;              // port number for COM or TCP/IP
        public int PortNr
        {
            get { return portNr; }
            // Clamps rather than rejects, e.g. 70000 becomes 65535 and -3 becomes 0; LoadFromXml
            // assigns through this property, so loaded values are clamped too.
            set { portNr = Math.Max(0, Math.Min(65535, value)); }
        }

        public int Baudrate;             // COM port baudrate
        public int DataBits;             // RS232 parity settings

        public StopBits StopBits;         // RS232 parity settings.
        public Parity Parity;             // RS232 parity settings.

        public string FileName;
        public int DataOffset;          // for RM Board
        public int CounterOffset;
        public COPCTechnoSettings OPCSettings;// for OPC
        public int BoardIndex;          // used by RMBoard,Scramnet,OPC-Server and Eip
        public int SwapMode;            // swapmode for long variables
        public CustomTechnoSettings CustomSettings; // custom settings
        public bool Active;             // active TCP/IP from client or not. Used by Bucherer.
        public string Address;          // used by QSSP
        public string AlternativeAddress;// used by QSSP
        public SignalId SendSignal;     // used by Custom
        public CM1TechnoSettings M1Settings; // used by M1
        /// <summary>
        /// Null after construction; the S7Analyzer, MachineVision, TwinCATXplorer, PVIXplorer and
        /// OpcUAClient comparisons call into it, so it must be set before those types are compared.
        /// </summary>
        public ITechnoItfSettings ExtraSettings;
        public int DeadTime;            // Minimal time interval between two telegrams. If a telegram arrives with less distance from the previous one, it will be ignored
        public CShiftRegisterTechnoConfig ShiftRegisterSettings; // used by ShiftRegister

        public int Terminator;
        public bool CharacterSpacing;
        public int DataLength;          // for Scramnet
        /// <summary>
        /// Backing field for NonPrintableReplaceChar, held at 32 or above by its setter.
        /// </summary>
        protected int nonPrintableReplaceChar;
        public bool FilterNewLineCharacters;
        public bool UseSystemCodePage;
        public bool RememberLastValue;
        /// <summary>
        /// Saved only when non-empty and loaded only when the stored RememberLastValue is true.
        /// </summary>
        public string LastValue; 

        /// <summary>
        /// Passed to SerializationHelper.Serialize in GetObjectData as the format version.
        /// </summary>
        private const int Version = 2; //added M1settings//added Eip, Opc settings moved

        #endregion

        #region constructor / destructor

        /// <summary>
        /// PortNr defaults to 1500 for TCPIP, 1 for COM and 0 for every other type;
        /// ShiftRegisterSettings exists only for the ShiftRegister type, and ExtraSettings starts
        /// null.
        /// </summary>
        public CTechnostringInterfaceConfig(TechnostringInterfaceType itfType)
        {
            ItfType = itfType;
            Enabled = true;
            if (itfType == TechnostringInterfaceType.TCPIP)
                PortNr = 1500;
            else if (itfType == TechnostringInterfaceType.COM)
                PortNr = 1;
            else
                PortNr = 0;

            Baudrate = 9600;
            DataBits = 8;

            StopBits = StopBits.one;
            Parity = Parity.none;

            FileName = "c:\\dat\\techno.txt";

            DataOffset = 4096;
            CounterOffset = 8192;
            OPCSettings = new COPCTechnoSettings();
            CustomSettings = new CustomTechnoSettings();
            M1Settings = new CM1TechnoSettings();
            ExtraSettings = null;

            Terminator = 0x0D;

            CharacterSpacing = false;
            DataLength = 100;
            BoardIndex = 0;
            SwapMode = 0;

            // Must run after the common defaults above it, which it overrides for Eip (DataOffset
            // 4096 becomes 0, BoardIndex 0 becomes 1).
            if (itfType == TechnostringInterfaceType.Eip)
            {
                DataOffset = 0;
                BoardIndex = 1;
            }

            Active = false;

            Address = "";
            AlternativeAddress = "";

            SendSignal = SignalId.Unassigned;

            DeadTime = 50;
            // Assigned through the property, so the floor of 32 applies here as well.
            NonPrintableReplaceChar = 120; //'x'
            FilterNewLineCharacters = true;
            UseSystemCodePage = true;

            // All other types keep a null ShiftRegisterSettings, which SaveToXml and LoadFromXml
            // check before using it.
            if (itfType == TechnostringInterfaceType.ShiftRegister)
            {
                ShiftRegisterSettings = new CShiftRegisterTechnoConfig();
            }
            
            RememberLastValue = false;
            LastValue = "";
        }

        /// <summary>
        /// Values below 32 are raised to 32, e.g. 10 becomes 32 while the default 120 is kept.
        /// </summary>
        public int NonPrintableReplaceChar
        {
            get
            {
                return this.nonPrintableReplaceChar;
            }
            set
            {
                this.nonPrintableReplaceChar = Math.Max(32, value);
            }
        }

        #endregion

        #region serialization

        /// <summary>
        /// Delegates to SerializationHelper with this type and Version; the protected constructor
        /// below is the matching entry point for ISerializable deserialization.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Serialize(this, typeof(CTechnostringInterfaceConfig), info, Version);
        }

        /// <summary>
        /// The public constructor's defaults do not run on this path, so every field's value comes
        /// from SerializationHelper.Deserialize.
        /// </summary>
        protected CTechnostringInterfaceConfig(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Deserialize(this, typeof(CTechnostringInterfaceConfig), info);
        }
        #endregion
        /// <summary>
        /// Returns false for the eleven types listed and true for every other type, such as COM,
        /// TCPIP, Text, OPC, Simadyn_D, TDC and QPanel.
        /// </summary>
        public bool IsHardwareExclusive()
        {
            switch (ItfType)
            {
                case TechnostringInterfaceType.RM:
                case TechnostringInterfaceType.ScramNet:
                case TechnostringInterfaceType.Eip:
                case TechnostringInterfaceType.Custom:
                case TechnostringInterfaceType.BachmannM1:
                case TechnostringInterfaceType.S7Analyzer:
                case TechnostringInterfaceType.ShiftRegister:
                case TechnostringInterfaceType.MachineVision:
                case TechnostringInterfaceType.TwinCATXplorer:
                case TechnostringInterfaceType.PVIXplorer:
                case TechnostringInterfaceType.OpcUAClient:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Configs of different types never share hardware; within a type only identifying fields
        /// are compared, and any type not listed falls through to false.
        /// </summary>
        public bool UseSameHardware( CTechnostringInterfaceConfig itf2 )
        {
			if (this.ItfType != itf2.ItfType)
                return false;
            switch (this.ItfType)
            {
                case TechnostringInterfaceType.COM:
                    return PortNr == itf2.PortNr;
                case TechnostringInterfaceType.TCPIP:
                    // An active TCPIP config matches on port and both addresses; passive configs
                    // match on port alone, so two passive configs on port 1500 share hardware
                    // whatever their Address.
                    if (this.Active != itf2.Active)
                        return false;
                    if (this.Active)
                        return this.PortNr == itf2.PortNr && this.Address == itf2.Address && this.AlternativeAddress == itf2.AlternativeAddress;
                    else
                        return this.PortNr == itf2.PortNr;
                case TechnostringInterfaceType.Text:
                    // File names are compared case-insensitively, so two paths differing only in
                    // letter case count as the same file.
                    return string.Compare(this.FileName, itf2.FileName, true) == 0;
                case TechnostringInterfaceType.RM:
                    // Both counter offsets non-negative compares board, data offset and counter
                    // offset; both negative compares board and data offset; mixed signs, e.g. 8192
                    // and -1, never match.
                    if (this.CounterOffset >= 0 && itf2.CounterOffset >= 0) //counter at the end
                        return this.BoardIndex == itf2.BoardIndex && this.DataOffset == itf2.DataOffset && this.CounterOffset == itf2.CounterOffset;
                    else if (this.CounterOffset < 0 && itf2.CounterOffset < 0) // counter in the beginning
                        return (this.BoardIndex == itf2.BoardIndex && this.DataOffset == itf2.DataOffset);
                    return false;
                case TechnostringInterfaceType.ScramNet:
                    return (this.DataOffset == itf2.DataOffset && this.BoardIndex == itf2.BoardIndex);
                case TechnostringInterfaceType.Simadyn_D:
                case TechnostringInterfaceType.TDC:
                    return BoardIndex == itf2.BoardIndex;
                case TechnostringInterfaceType.OPC:
                    return this.OPCSettings.ComputerName == itf2.OPCSettings.ComputerName
                        && this.OPCSettings.OPCServerId == itf2.OPCSettings.OPCServerId
                        && this.OPCSettings.OPCItemTag == itf2.OPCSettings.OPCItemTag;
                case TechnostringInterfaceType.Eip:
                    return this.DataOffset == itf2.DataOffset && this.BoardIndex == itf2.BoardIndex;
                case TechnostringInterfaceType.QPanel:
                    return this.Address == itf2.Address;
                case TechnostringInterfaceType.BachmannM1:
                    return this.M1Settings.IPaddress == itf2.M1Settings.IPaddress;
                case TechnostringInterfaceType.S7Analyzer:
                case TechnostringInterfaceType.MachineVision:
                case TechnostringInterfaceType.TwinCATXplorer:
                case TechnostringInterfaceType.PVIXplorer:
                case TechnostringInterfaceType.OpcUAClient:
                    // Delegates to the type-specific settings; this.ExtraSettings must be non-null
                    // here.
                    return ExtraSettings.UseSameHardware(itf2.ExtraSettings);
                case TechnostringInterfaceType.Custom: //for the time being no idea
                    return false;
                case TechnostringInterfaceType.ShiftRegister:
                    // Shared hardware for ShiftRegister requires fully equal nested settings, so
                    // both configs need a ShiftRegisterSettings.
                    return ShiftRegisterSettings.IsEqual(itf2.ShiftRegisterSettings);
            }
            return false;
        }
		        
        /// <summary>
        /// Checks the type-independent fields first, then a per-type field set broader than
        /// UseSameHardware's; unlisted types return false.
        /// </summary>
        public bool IsInterfaceEqual(CTechnostringInterfaceConfig itf2)
        {
            if (this.ItfType != itf2.ItfType)
                return false;
            if (this.Enabled != itf2.Enabled)
                return false;
            if (this.NonPrintableReplaceChar != itf2.NonPrintableReplaceChar)
                return false;
            if (this.FilterNewLineCharacters != itf2.FilterNewLineCharacters)
                return false;
            if (this.UseSystemCodePage != itf2.UseSystemCodePage)
                return false;

            switch (this.ItfType)
            {
                case TechnostringInterfaceType.COM:
                    return this.PortNr == itf2.PortNr &&
                           this.CharacterSpacing == itf2.CharacterSpacing &&
                           this.DataBits == itf2.DataBits &&
                           this.StopBits == itf2.StopBits &&
                           this.Parity == itf2.Parity &&
                           this.Baudrate == itf2.Baudrate &&
                           this.Terminator == itf2.Terminator;

                case TechnostringInterfaceType.TCPIP:
                    if (this.Active != itf2.Active)
                        return false;
                    if (this.Active)
                        return this.PortNr == itf2.PortNr 
                            && this.Address == itf2.Address && this.AlternativeAddress == itf2.AlternativeAddress
                            && this.Terminator == itf2.Terminator;
                    else
                        return this.PortNr == itf2.PortNr && this.Terminator == itf2.Terminator;

                // Text configs also compare the OPC user name and password, alongside the
                // case-insensitive file name, terminator and character spacing.
                case TechnostringInterfaceType.Text:
                    return string.Compare(this.FileName, itf2.FileName, true) == 0
                        && this.Terminator == itf2.Terminator && this.CharacterSpacing == itf2.CharacterSpacing
                        && this.OPCSettings.UserName == itf2.OPCSettings.UserName && this.OPCSettings.Password == itf2.OPCSettings.Password;

                // With non-negative counter offsets, terminator and swap mode are compared; with
                // negative ones, DataLength and swap mode are compared instead, and mixed signs
                // give false.
                case TechnostringInterfaceType.RM:
                    if (this.CounterOffset >= 0 && itf2.CounterOffset >= 0) //counter at the end
                        return this.BoardIndex == itf2.BoardIndex && this.DataOffset == itf2.DataOffset && this.CounterOffset == itf2.CounterOffset
                            && this.Terminator == itf2.Terminator && this.SwapMode == itf2.SwapMode;
                    else if (this.CounterOffset < 0 && itf2.CounterOffset < 0) // counter in the beginning
                        return (this.BoardIndex == itf2.BoardIndex && this.DataOffset == itf2.DataOffset &&
                            this.DataLength == itf2.DataLength && this.SwapMode == itf2.SwapMode);
                    return false;

                case TechnostringInterfaceType.ScramNet:
                    return (this.BoardIndex == itf2.BoardIndex
                            && this.DataOffset == itf2.DataOffset
                            && this.DataLength == itf2.DataLength
                            && this.SwapMode == itf2.SwapMode);
                case TechnostringInterfaceType.Simadyn_D:
                case TechnostringInterfaceType.TDC:
                    return (this.BoardIndex == itf2.BoardIndex) && Terminator == itf2.Terminator;
                case TechnostringInterfaceType.OPC:
                    return this.OPCSettings.ComputerName == itf2.OPCSettings.ComputerName
                        && this.OPCSettings.OPCServerId == itf2.OPCSettings.OPCServerId
                        && this.OPCSettings.OPCItemTag == itf2.OPCSettings.OPCItemTag
                        && this.OPCSettings.UserName == itf2.OPCSettings.UserName
                        && this.OPCSettings.DomainName == itf2.OPCSettings.DomainName
                        && this.OPCSettings.Password == itf2.OPCSettings.Password
                        && this.OPCSettings.ForceDatatype == itf2.OPCSettings.ForceDatatype
                        && this.OPCSettings.DoInitialRead == itf2.OPCSettings.DoInitialRead
                        && this.OPCSettings.AddItemRetries == itf2.OPCSettings.AddItemRetries;
                case TechnostringInterfaceType.Eip:
                    return this.DataOffset == itf2.DataOffset && this.BoardIndex == itf2.BoardIndex
                        && this.DataLength == itf2.DataLength;

                // Compares the send signal, dead time and custom settings, even though
                // UseSameHardware always reports false for Custom.
                case TechnostringInterfaceType.Custom:
                    return this.SendSignal == itf2.SendSignal && this.DeadTime == itf2.DeadTime && this.CustomSettings.IsEqual(itf2.CustomSettings);
                case TechnostringInterfaceType.QPanel:
                    return this.Address == itf2.Address;
                case TechnostringInterfaceType.BachmannM1:
                    return this.M1Settings.IPaddress == itf2.M1Settings.IPaddress &&
                            this.M1Settings.ConnMode == itf2.M1Settings.ConnMode &&
                            this.M1Settings.Username == itf2.M1Settings.Username &&
                            this.M1Settings.Password == itf2.M1Settings.Password &&
                            this.M1Settings.TimeOut == itf2.M1Settings.TimeOut &&
                            this.M1Settings.Symbol == itf2.M1Settings.Symbol &&
                            this.M1Settings.RefreshTime == itf2.M1Settings.RefreshTime;
                case TechnostringInterfaceType.S7Analyzer:
                case TechnostringInterfaceType.MachineVision:
                case TechnostringInterfaceType.TwinCATXplorer:
                case TechnostringInterfaceType.PVIXplorer:
                case TechnostringInterfaceType.OpcUAClient:
                    // Delegates to the type-specific settings, which must be non-null on this
                    // instance.
                    return ExtraSettings.IsInterfaceEqual(itf2.ExtraSettings);
                case TechnostringInterfaceType.ShiftRegister:
                    return ShiftRegisterSettings.IsEqual(itf2.ShiftRegisterSettings);
            }
            return false;
        }
		
        /// <summary>
        /// Returns a new InterfaceConfig element that is created but not appended, so the caller
        /// must attach it; ItfType and Enabled are not among the elements written.
        /// </summary>
        public XmlElement SaveToXml( XmlDocument doc )
        {
            XmlElement itfNode = doc.CreateElement( "InterfaceConfig" );

            XmlHelper.AddElement( itfNode, "Terminator", this.Terminator );
            XmlHelper.AddElement( itfNode, "CharacterSpacing", this.CharacterSpacing );

            XmlHelper.AddElement( itfNode, "PortNr", this.PortNr );
            XmlHelper.AddElement( itfNode, "Baudrate", this.Baudrate );
            XmlHelper.AddElement( itfNode, "DataBits", this.DataBits );
            // Enum values are stored as integers and cast back to their enum types in LoadFromXml.
            XmlHelper.AddElement( itfNode, "StopBits", (int)this.StopBits );
            XmlHelper.AddElement( itfNode, "Parity", (int)this.Parity );
            XmlHelper.AddElement( itfNode, "FileName", this.FileName );

            XmlHelper.AddElement( itfNode, "DataOffset", this.DataOffset );
            XmlHelper.AddElement(itfNode, "CounterOffset", this.CounterOffset);

            XmlHelper.AddElement(itfNode, "OPC.ComputerName", this.OPCSettings.ComputerName);
            XmlHelper.AddElement(itfNode, "OPC.OPCServerId", this.OPCSettings.OPCServerId);
            XmlHelper.AddElement(itfNode, "OPC.OPCItemTag", this.OPCSettings.OPCItemTag);
            // User name and password go through AddElementCrypted and are read with the matching
            // crypted loaders, so the write and read helpers must be changed together.
            XmlHelper.AddElementCrypted(itfNode, "OPC.UserName", this.OPCSettings.UserName);
            XmlHelper.AddElement(itfNode, "OPC.DomainName", this.OPCSettings.DomainName);
            XmlHelper.AddElementCrypted(itfNode, "OPC.Password", this.OPCSettings.Password);
            XmlHelper.AddElement(itfNode, "OPC.ForceDatatype", this.OPCSettings.ForceDatatype);
            XmlHelper.AddElement(itfNode, "OPC.DoInitialRead", this.OPCSettings.DoInitialRead);
            XmlHelper.AddElement(itfNode, "OPC.AddItemRetries", this.OPCSettings.AddItemRetries);

            XmlHelper.AddElement( itfNode, "DataLength", this.DataLength );
            XmlHelper.AddElement( itfNode, "BoardIndex", this.BoardIndex );
            XmlHelper.AddElement(itfNode, "SwapMode", this.SwapMode);
            XmlHelper.AddElement(itfNode, "Active", this.Active);
            XmlHelper.AddElement(itfNode, "Address", this.Address);
            XmlHelper.AddElement(itfNode, "AlternativeAddress", this.AlternativeAddress);
            // The send signal is stored as its numeric CompactNr and read back with
            // LoadElementUInt64.
            XmlHelper.AddElement(itfNode, "SendSignal", this.SendSignal.CompactNr);
            XmlHelper.AddElement(itfNode, "DeadTime", this.DeadTime);

            XmlHelper.AddElement(itfNode, "NonPrintableReplaceChar", NonPrintableReplaceChar);
            XmlHelper.AddElement(itfNode, "FilterNewLineCharacters", FilterNewLineCharacters);
            XmlHelper.AddElement(itfNode, "UseSystemCodePage", UseSystemCodePage);

            XmlHelper.AddElement(itfNode, "M1.IPAddress", M1Settings.IPaddress);
            XmlHelper.AddElement(itfNode, "M1.ConnMode", M1Settings.ConnMode);
            XmlHelper.AddElement(itfNode, "M1.Username", M1Settings.Username);
            XmlHelper.AddElement(itfNode, "M1.Password", M1Settings.Password);
            XmlHelper.AddElement(itfNode, "M1.TimeOut", M1Settings.TimeOut);
            XmlHelper.AddElement(itfNode, "M1.Symbol", M1Settings.Symbol);
            XmlHelper.AddElement(itfNode, "M1.RefreshTime", M1Settings.RefreshTime);

            XmlHelper.AddElement(itfNode, "RememberLastValue", RememberLastValue);
            if (!string.IsNullOrEmpty(LastValue)) //does not need to be saved if it's empty
                XmlHelper.AddElement(itfNode, "LastValue", LastValue);

            // CustomSettings is always written because the constructor always creates it; the
            // extra and shift-register settings are written only when present.
            CustomSettings.SaveToXml(itfNode);
            if(ExtraSettings != null) ExtraSettings.SaveToXml(itfNode);
            if(ShiftRegisterSettings != null) ShiftRegisterSettings.SaveToXml(itfNode);

			return itfNode;
        }

        /// <summary>
        /// Reads from the InterfaceConfig child of node; most values fall back to the current
        /// field, so constructor defaults survive for missing elements.
        /// </summary>
        public void LoadFromXml( XmlNode node )
        {
            XmlElement itfNode = node.SelectSingleNode( "InterfaceConfig" ) as XmlElement;

            Terminator = XmlHelper.LoadElementInt(itfNode, "Terminator", Terminator);
            CharacterSpacing = XmlHelper.LoadElementBool(itfNode, "CharacterSpacing", CharacterSpacing);

            // Assigned through the property, so an out-of-range stored port is clamped into
            // 0..65535.
            PortNr = XmlHelper.LoadElementInt(itfNode, "PortNr", PortNr);

            Baudrate = XmlHelper.LoadElementInt(itfNode, "Baudrate", Baudrate);
            DataBits = XmlHelper.LoadElementInt(itfNode, "DataBits", DataBits);

            StopBits = (StopBits)XmlHelper.LoadElementInt(itfNode, "StopBits", (int)StopBits);
            Parity = (qualelia.Utility.CommBase.Parity)XmlHelper.LoadElementInt(itfNode, "Parity", (int)Parity);

            FileName = XmlHelper.LoadElementString(itfNode, "FileName", FileName);

            DataOffset = XmlHelper.LoadElementInt(itfNode, "DataOffset", DataOffset);
            CounterOffset = XmlHelper.LoadElementInt(itfNode, "CounterOffset", CounterOffset);

            // Unlike most fields, the OPC strings and flags fall back to empty or false, so a
            // missing element clears any value set before loading.
            OPCSettings.ComputerName = XmlHelper.LoadElementString(itfNode, "OPC.ComputerName", "");
            OPCSettings.OPCServerId = XmlHelper.LoadElementString(itfNode, "OPC.OPCServerId", "");
            OPCSettings.OPCItemTag = XmlHelper.LoadElementString(itfNode, "OPC.OPCItemTag", "");
            OPCSettings.UserName = XmlHelper.LoadElementStringCryptedUser(itfNode, "OPC.UserName", "");//can be domain\user preceeded by '='
            OPCSettings.DomainName = XmlHelper.LoadElementString(itfNode, "OPC.DomainName", "");
            OPCSettings.Password = XmlHelper.LoadElementStringCrypted(itfNode, "OPC.Password", "");
            OPCSettings.ForceDatatype = XmlHelper.LoadElementBool(itfNode, "OPC.ForceDatatype", false);
            OPCSettings.DoInitialRead = XmlHelper.LoadElementBool(itfNode, "OPC.DoInitialRead", false);
            // AddItemRetries, by contrast, falls back to the value currently held.
            OPCSettings.AddItemRetries = XmlHelper.LoadElementInt(itfNode, "OPC.AddItemRetries", OPCSettings.AddItemRetries);//legacy

            DataLength = XmlHelper.LoadElementInt(itfNode, "DataLength", DataLength);
            BoardIndex = XmlHelper.LoadElementInt(itfNode, "BoardIndex", BoardIndex);
            SwapMode = XmlHelper.LoadElementInt(itfNode, "SwapMode", SwapMode);
            Active = XmlHelper.LoadElementBool(itfNode, "Active", Active);
            Address = XmlHelper.LoadElementString(itfNode, "Address", Address);
            AlternativeAddress = XmlHelper.LoadElementString(itfNode, "AlternativeAddress", AlternativeAddress);
            // Only the CompactNr of the existing SendSignal field is replaced; the field is not
            // reassigned.
            SendSignal.CompactNr = XmlHelper.LoadElementUInt64(itfNode, "SendSignal", SendSignal.CompactNr);
            DeadTime = XmlHelper.LoadElementInt(itfNode, "DeadTime", DeadTime);

            // Assigned through the property, so a stored value below 32 is raised to 32.
            NonPrintableReplaceChar = XmlHelper.LoadElementInt(itfNode, "NonPrintableReplaceChar", NonPrintableReplaceChar);
            FilterNewLineCharacters = XmlHelper.LoadElementBool(itfNode, "FilterNewLineCharacters", FilterNewLineCharacters);

            M1Settings.IPaddress = XmlHelper.LoadElementString(itfNode, "M1.IPAddress", M1Settings.IPaddress);
            M1Settings.ConnMode = XmlHelper.LoadElementInt(itfNode, "M1.ConnMode", M1Settings.ConnMode);
            M1Settings.Username = XmlHelper.LoadElementString(itfNode, "M1.Username", M1Settings.Username);
            M1Settings.Password = XmlHelper.LoadElementString(itfNode, "M1.Password", M1Settings.Password);
            M1Settings.TimeOut = XmlHelper.LoadElementInt(itfNode, "M1.TimeOut", M1Settings.TimeOut);
            M1Settings.Symbol = XmlHelper.LoadElementString(itfNode, "M1.Symbol", M1Settings.Symbol);
            M1Settings.RefreshTime = XmlHelper.LoadElementInt(itfNode, "M1.RefreshTime", M1Settings.RefreshTime);


            RememberLastValue = XmlHelper.LoadElementBool(itfNode, "RememberLastValue", RememberLastValue);
            // LastValue is read only when the freshly loaded flag is true; otherwise it keeps its
            // current value, an empty string after construction.
            if(RememberLastValue)
                LastValue = XmlHelper.LoadElementString(itfNode, "LastValue", LastValue);

            // Read last with a type-dependent default: true for S7Analyzer, BachmannM1 and OPC,
            // false otherwise. A TCPIP config loaded from XML without this element ends with
            // false, replacing the constructor's true.
            bool SystemCodePageDefault = this.ItfType == TechnostringInterfaceType.S7Analyzer || this.ItfType == TechnostringInterfaceType.BachmannM1 || this.ItfType == TechnostringInterfaceType.OPC;
            this.UseSystemCodePage = XmlHelper.LoadElementBool(itfNode, "UseSystemCodePage", SystemCodePageDefault);

            // Nested settings read their own child elements from the same InterfaceConfig node;
            // the optional ones are read only if they exist.
            this.CustomSettings.LoadFromXml(itfNode);
            if (ExtraSettings != null) ExtraSettings.LoadFromXml(itfNode);
            if(ShiftRegisterSettings != null) ShiftRegisterSettings.LoadFromXml(itfNode);
        }
    }
}
