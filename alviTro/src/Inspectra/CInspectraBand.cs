using System;
using System.Xml;
using qualelia;
using qualelia.Expressions;
using qualelia.Utility;
using cytaRio.Shared.Inspectra;
using System.Collections.Generic;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Definition of a band and its events like alarms and alerts.
    /// </summary>
    [Serializable]
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = false, Feature = "+rename(forceAscii=true, flattenHierarchy=true)")]
    public class CInspectraBand : INameAndNumber, IComparable<CInspectraBand>
    {
        #region Fields

        /// <summary>
        /// The band name.
        /// </summary>
        protected string name;

        /// <summary>
        /// The band number.
        /// </summary>
        protected int bandNumber;

        /// <summary>
        /// Whether the band is used.
        /// </summary>
        protected bool isUsed;

        /// <summary>
        /// The center frequency expression.
        /// </summary>
        protected ExpressionInfo centerFreq;

        /// <summary>
        /// The delta frequency expression.
        /// </summary>
        protected ExpressionInfo deltaFreq;

        /// <summary>
        /// The event mode of this band.
        /// </summary>
        private InspectraEventMode eventMode;

        /// <summary>
        /// The events of this band.
        /// </summary>
        protected List<CBandEvent> bandEvents;

        /// <summary>
        /// The integration/differentiation factor.
        /// </summary>
        protected int integrDiffFactor;

        /// <summary>
        /// Whether the calculation is forced.
        /// </summary>
        protected bool bForceCalculation;

        #endregion

        /// <summary>
        /// The create a band.
        /// </summary>
        /// <param name="bandName">
        /// The band name.
        /// </param>
        /// <param name="bandNumber">
        /// The band number.
        /// </param>
        /// <param name="eventMode">
        /// The event mode of this band.
        /// </param>
        public CInspectraBand(string bandName, int bandNumber, InspectraEventMode eventMode)
            : this(bandName, bandNumber, eventMode, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CInspectraBand"/> class.
        /// </summary>
        public CInspectraBand()
            : this(string.Empty, 0, InspectraEventMode.AlertAlarm, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CInspectraBand"/> class.
        /// </summary>
        /// <param name="bandNumber">
        /// The band number.
        /// </param>
        /// <param name="bAddDefaultBandEvents">
        /// The add default band events.
        /// </param>
        public CInspectraBand(int bandNumber, bool bAddDefaultBandEvents)
            : this(string.Empty, bandNumber, InspectraEventMode.AlertAlarm, bAddDefaultBandEvents)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CInspectraBand"/> class.
        /// </summary>
        /// <param name="bandName">
        /// The band name.
        /// </param>
        /// <param name="bandNumber">
        /// The band number.
        /// </param>
        /// <param name="eventMode">
        /// The event mode of this band.
        /// </param>
        /// <param name="bAddDefaultBandEvents">
        /// The add default band events.
        /// </param>
        public CInspectraBand(string bandName, int bandNumber, InspectraEventMode eventMode, bool bAddDefaultBandEvents)
        {
            // The event mode is set before HelpConstruction runs because AddDefaultEvents reads it
            // to choose between the alert/alarm set and the lower/upper set.
            this.eventMode = eventMode;
            this.name = bandName;
            this.bandNumber = bandNumber;

            HelpConstruction(bAddDefaultBandEvents);
        }

        /// <summary>
        /// The help construction.
        /// </summary>
        /// <param name="bAddDefaultBandEvents">
        /// The add default band events.
        /// </param>
        private void HelpConstruction(bool bAddDefaultBandEvents)
        {
            // Both expressions start as the literal "0" so Expression is never null; SaveToXml,
            // Equals and the placeholder renaming call members on it without checks.
            centerFreq = new ExpressionInfo(null, "0");
            deltaFreq = new ExpressionInfo(null, "0");

            // With defaults the list holds exactly four events; AddDefaultEvents only adds when
            // the count is not four, so an empty list here always gets filled.
            if (bAddDefaultBandEvents)
            {
                bandEvents = new List<CBandEvent>(4);
                AddDefaultEvents();
            }
            else
            {
                bandEvents = new List<CBandEvent>();
            }
        }

        #region Properties

        /// <summary>
        /// Gets Name.
        /// </summary>
        public virtual string Name
        {
            get
            {
                return this.name;
            }
        }

/// <summary>
///  Gets or sets the band number.
/// </summary>
        public virtual int Number
        {
            get
            {
                return this.bandNumber;
            }
            set
            {
                this.bandNumber = value;
            }
        }

        /// <summary>
        /// Gets or sets BandName.
        /// </summary>
        public string BandName
        {
            get
            {
                return this.name;
            }

            set
            {
                // This throws a NullReferenceException if the current name is null, which can
                // happen after LoadFromXml reads a missing BandName element.
                if (!this.name.Equals(value))
                {
                    this.name = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsUsed.
        /// </summary>
        public virtual bool IsUsed
        {
            get
            {
                return this.isUsed;
            }

            set
            {
                this.isUsed = value;
            }
        }

        /// <summary>
        /// Gets or sets CenterExpressionInfo.
        /// </summary>
        public ExpressionInfo CenterExpressionInfo
        {
            get
            {
                return this.centerFreq;
            }

            set
            {
                this.centerFreq = value;
            }
        }

        /// <summary>
        /// Gets or sets CenterExpressionString.
        /// </summary>
        public string CenterExpressionString
        {
            get
            {
                return this.centerFreq.Expression;
            }

            set
            {
                this.centerFreq.Expression = value;
            }
        }

        /// <summary>
        /// Gets or sets DeltaExpressionString.
        /// </summary>
        public string DeltaExpressionString
        {
            get
            {
                return this.deltaFreq.Expression;
            }

            set
            {
                this.deltaFreq.Expression = value;
            }
        }

        /// <summary>
        /// Gets or sets DeltaExpressionInfo.
        /// </summary>
        public ExpressionInfo DeltaExpressionInfo
        {
            get
            {
                return this.deltaFreq;
            }

            set
            {
                this.deltaFreq = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether SomeAlarmDefined.
        /// </summary>
        public bool SomeAlarmDefined
        {
            get
            {
                // returns true, if at least one BandEvent in bandEvents has eventType ALARM and is used
                return this.bandEvents.Find(x => x.Type == BandEventType.ALARM && x.IsUsed) != null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether SomeAlertDefined.
        /// </summary>
        public bool SomeAlertDefined
        {
            get
            {
                // returns true, if at least one BandEvent in bandEvents has eventType ALERT and is used
                return this.bandEvents.Find(x => x.Type == BandEventType.ALERT && x.IsUsed) != null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether SomeLowEventDefined.
        /// </summary>
        public bool SomeLowEventDefined
        {
            get
            {
                // returns true, if at least one BandEvent in bandEvents has eventType LOW and is used
                return this.bandEvents.Find(x => x.Type == BandEventType.LOW && x.IsUsed) != null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether SomeUppEventDefined.
        /// </summary>
        public bool SomeUppEventDefined
        {
            get
            {
                // returns true, if at least one BandEvent in bandEvents has eventType UPP and is used
                return this.bandEvents.Find(x => x.Type == BandEventType.UPP && x.IsUsed) != null;
            }
        }

        /// <summary>
        /// Gets DefinedAlarmsString.
        /// </summary>
        public string DefinedAlarmsString
        {
            get
            {
                // returns a string with a summary of the defined alarms
                string tmpstr = Properties.Resources.Inspectra_DefinedAlarmsAre + "\n";
                bool isFirst = true;
                bool found = false;

                // loops through all alarms and calls their toMonitorString() and limitString() methods
                foreach (CBandEvent temp in bandEvents.FindAll(x => x.Type == BandEventType.ALARM))
                {
                    // Unused events of the matching type are skipped, and the separator is added
                    // only between entries, so the summary never ends with a stray newline.
                    if (temp.isUsed())
                    {
                        if (!isFirst)
                        {
                            tmpstr += "\n";
                        }
                        
                        tmpstr += "\t" + string.Format(Properties.Resources.Inspectra_DefinedAl1, temp.Name, temp.ToMonitorString, Properties.Resources.Inspectra_Alarm, temp.LimitString, temp.DeadBandString, temp.TimeString);
                        
                        isFirst = false;
                        found = true;
                    }
                }

                // If no used alarm exists, the header built above is thrown away and replaced by
                // the separate "none defined" resource text.
                if (!found)
                {
                    tmpstr = Properties.Resources.Inspectra_DefinedAlarmsAre2;
                }

                return tmpstr;
            }
        }

        /// <summary>
        /// Gets DefinedAlertsString.
        /// </summary>
        public string DefinedAlertsString
        {
            get
            {
                // returns a string with a summary of the defined alert limits
                string tmpstr = Properties.Resources.Inspectra_DefinedAlertsAre + "\n";
                bool isFirst = true;
                bool found = false;

                // loops through all alerts and calls their toMonitorString() and limitString() methods
                foreach (CBandEvent temp in bandEvents.FindAll(x => x.Type == BandEventType.ALERT))
                {
                    if (temp.isUsed())
                    {
                        if (!isFirst)
                        {
                            tmpstr += "\n";
                        }
                        
                        tmpstr += "\t" + string.Format(Properties.Resources.Inspectra_DefinedAl1, temp.Name, temp.ToMonitorString, Properties.Resources.Inspectra_Alert, temp.LimitString, temp.DeadBandString, temp.TimeString);
                        
                        isFirst = false;
                        found = true;
                    }
                }

                if (!found)
                {
                    tmpstr = Properties.Resources.Inspectra_DefinedAlertsAre2;
                }

                return tmpstr;
            }
        }

        /// <summary>
        /// Gets AlertBandEvents.
        /// </summary>
        public List<CBandEvent> AlertBandEvents
        {
            get
            {
                // FindAll returns a new list, so adding or removing entries here does not change
                // the band, but the events inside are the same objects and edits to them do.
                return this.bandEvents.FindAll(x => x.Type == BandEventType.ALERT);
            }
        }

        /// <summary>
        /// Gets AlarmBandEvents.
        /// </summary>
        public List<CBandEvent> AlarmBandEvents
        {
            get
            {
                return this.bandEvents.FindAll(x => x.Type == BandEventType.ALARM);
            }
        }

        /// <summary>
        /// Gets or sets IntegrDiffFactor.
        /// </summary>
        public int IntegrDiffFactor
        {
            get
            {
                return this.integrDiffFactor;
            }

            set
            {
                this.integrDiffFactor = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether ForceCalculation.
        /// </summary>
        public virtual bool ForceCalculation
        {
            get
            {
                return this.bForceCalculation;
            }

            set
            {
                this.bForceCalculation = value;
            }
        }

        /// <summary>
        /// Returns the expression info for a certain placeholder type.
        /// </summary>
        public virtual ExpressionInfo GetExpressionInfo(SpecialPlaceholderType placeholderType)
        {
            switch (placeholderType)
            {
                case SpecialPlaceholderType.Center:
                    return this.centerFreq;

                case SpecialPlaceholderType.Delta:
                    return this.deltaFreq;
            }

            return null;
        }
        #endregion

        #region SaveToXml and LoadFromXml

        /// <summary>
        /// The save to xml.
        /// </summary>
        /// <param name="pDoc">
        /// The p doc.
        /// </param>
        /// <returns>
        /// The <see cref="XmlElement"/>.
        /// </returns>
        public virtual XmlElement SaveToXml(XmlDocument pDoc)
        {
            // generate the XmlElement Band
            XmlElement band = pDoc.CreateElement("Band");

            XmlHelper.AddElement(band, "BandNumber", this.bandNumber);
            XmlHelper.AddElement(band, "BandName", this.name);
            XmlHelper.AddElement(band, "IsUsed", this.isUsed);
            XmlHelper.AddElement(band, "CenterFreq", this.centerFreq.Expression);
            XmlHelper.AddElement(band, "DeltaFreq", this.deltaFreq.Expression);
            // A factor of zero is left out of the XML, and LoadFromXml defaults a missing element
            // back to zero, so both forms read back the same.
            if (integrDiffFactor != 0)
                XmlHelper.AddElement(band, "integrDiffFactor", this.integrDiffFactor);
            // The mode is stored as its integer value, so reordering the enum members would change
            // what saved files mean.
            XmlHelper.AddElement(band, "BandEventMode", (int)this.eventMode);

            // if there are some Bandevents saved in the vector bandEvents, further XmlElements are generated
            if (this.bandEvents.Count > 0)
            {
                XmlElement bandevents = pDoc.CreateElement("BandEvents");

                foreach (CBandEvent temp in this.bandEvents)
                {
                    bandevents.AppendChild(temp.SaveToXml(pDoc));
                }

                band.AppendChild(bandevents);
            }

            return band;
        }

        /// <summary>
        /// The load from xml.
        /// </summary>
        /// <param name="bandNode">
        /// The band node.
        /// </param>
        public virtual void LoadFromXml(XmlNode bandNode)
        {
            // loads all values of the members from the XmlNode and assigns them to the current
            // object's properties
            this.bandNumber = XmlHelper.LoadElementInt(bandNode, "BandNumber");
            this.name = XmlHelper.LoadElementString(bandNode, "BandName");
            this.isUsed = XmlHelper.LoadElementBool(bandNode, "IsUsed");
            this.centerFreq.Expression = XmlHelper.LoadElementString(bandNode, "CenterFreq", "0");
            this.deltaFreq.Expression = XmlHelper.LoadElementString(bandNode, "DeltaFreq", "0");
            this.integrDiffFactor = XmlHelper.LoadElementInt(bandNode, "integrDiffFactor", 0);
            // A file without BandEventMode loads as the enum value 0, not as the mode this
            // instance had before.
            this.eventMode = (InspectraEventMode)XmlHelper.LoadElementInt(bandNode, "BandEventMode", 0);

            // den Vektor von bandEvents leeren
            this.bandEvents.Clear();

            // Schleife über alle Child-Nodes von bandNode
            foreach (XmlNode childnode in bandNode.ChildNodes)
            {
                // wenn ein XmlNode mit dem Namen "BandEvents" gefunden wurde werden alle seine Child Nodes
                // mit dem Namen BandEvent gefunden
                if (childnode.Name.Equals("BandEvents"))
                {
                    foreach (XmlNode bandevent_node in childnode.ChildNodes)
                    {
                        // bei jedem gefundenen Node wird ein neues Objekt CBandEvent angelegt,
                        // dessen LoadFromXml-Methode aufgerufen wird, um die Mitgliedsvariablen aus dem
                        // XmlDokument zu lesen, anschließend wird das CBandEvent-Objekt in den Array bandEvents geschrieben
                        if (bandevent_node.Name.Equals("BandEvent"))
                        {
                            // Each loaded event starts from defaults and then takes its number,
                            // type, monitor mode and expressions from the XML node.
                            CBandEvent bRand = new CBandEvent();
                            bRand.LoadFromXml(bandevent_node);

                            this.bandEvents.Add(bRand);
                        }
                    }
                }
            }
        }
        #endregion

        #region other methods

        /// <summary>
        /// Compares an object to a band object by comparing the numbers.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public virtual int CompareTo(CInspectraBand obj)
        {
            if (obj != null)
            {
                return Number.CompareTo(obj.Number);
            }
            else
            {
                // A null band sorts before any band, which matches the IComparable convention.
                return 1;
            }
        }

        /// <summary>
        /// Add the default events to the band
        /// </summary>
        public virtual void AddDefaultEvents()
        {
            // The guard only checks the count: a list with any number other than four, for example
            // three, gets four more events appended, giving seven.
            if (this.bandEvents.Count != 4)
            {
                CBandEvent temp;

                // Event numbers follow a fixed scheme: 0 and 1 are peak alert and alarm, 2 and 3
                // RMS alert and alarm, 4 and 5 peak lower and upper, 6 and 7 RMS lower and upper.
                // GetAnalogEventFunction and GetWhatTheEventMonitors rely on the same numbering.
                if (this.eventMode == InspectraEventMode.AlertAlarm)
                {
                    // Erstelle das BandEvent, welches beim Start jeder neuen Bandes erstellt wird.
                    temp = new CBandEvent(0, BandEventType.ALERT);
                    temp.ToMonitor = InspectraToMonitor.Peak;
                    this.bandEvents.Add(temp);

                    temp = new CBandEvent(2, BandEventType.ALERT);
                    temp.ToMonitor = InspectraToMonitor.RMS;
                    this.bandEvents.Add(temp);

                    temp = new CBandEvent(1, BandEventType.ALARM);
                    temp.ToMonitor = InspectraToMonitor.Peak;
                    this.bandEvents.Add(temp);

                    temp = new CBandEvent(3, BandEventType.ALARM);
                    temp.ToMonitor = InspectraToMonitor.RMS;
                    this.bandEvents.Add(temp);
                }
                else
                {
                    temp = new CBandEvent(4, BandEventType.LOW);
                    temp.ToMonitor = InspectraToMonitor.Peak;
                    this.bandEvents.Add(temp);

                    temp = new CBandEvent(6, BandEventType.LOW);
                    temp.ToMonitor = InspectraToMonitor.RMS;
                    this.bandEvents.Add(temp);

                    temp = new CBandEvent(5, BandEventType.UPP);
                    temp.ToMonitor = InspectraToMonitor.Peak;
                    this.bandEvents.Add(temp);

                    temp = new CBandEvent(7, BandEventType.UPP);
                    temp.ToMonitor = InspectraToMonitor.RMS;
                    this.bandEvents.Add(temp);
                }
            }
        }        

        /// <summary>
        /// Gets or sets the event mode.
        /// </summary>
        public InspectraEventMode EventMode
        {
            get
            {
                return this.eventMode;
            }

            set
            {
                // Changing the mode throws away every event, including its limits and used flags,
                // and rebuilds the four defaults for the new mode; setting the same mode again
                // keeps them.
                if (this.eventMode != value)
                {
                    // new event mode: we have to recreate the band events
                    this.eventMode = value;
                    this.bandEvents.Clear();
                    this.AddDefaultEvents();
                }
            }
        }            
        
        /// <summary>
        /// Gets a band event by event number.
        /// </summary>
        /// <param name="eventNumber">
        /// The event number.
        /// </param>
        /// <returns>
        /// The <see cref="CBandEvent"/>.
        /// </returns>
        public CBandEvent GetBandEvent(int eventNumber)
        {
            // finds and returns a band event with the passed event number
            return this.bandEvents.Find(x => x.EventNumber == eventNumber);
        }

        /// <summary>
        /// Gets a band event by monitoring mode.
        /// </summary>
        /// <param name="toMonitor">
        /// The to monitor.
        /// </param>
        /// <returns>
        /// The <see cref="CBandEvent"/>.
        /// </returns>
        public CBandEvent GetBandEvent(InspectraToMonitor toMonitor, BandEventType eventType)
        {
            // Returns the first match only, and null when the band has no event with that monitor
            // mode and type.
            return this.bandEvents.Find(x => x.ToMonitor == toMonitor && x.Type == eventType);
        }

        /// <summary>
        /// Get List with all band event that are used.
        /// </summary>
        /// <returns>
        /// The <see cref="List"/>.
        /// </returns>
        public List<CBandEvent> GetUsedBandEvents()
        {
            return this.bandEvents.FindAll(
                delegate(CBandEvent x)
                    {
                        return x.IsUsed;
                    });
        }

        /// <summary>
        /// Gets a value indicating whether HasBandEvents.
        /// </summary>
        public bool HasBandEvents
        {
            get
            {
                return this.bandEvents.Count > 0;
            }
        }

        /// <summary>
        /// Configures the band to monitor only one of the events (peak or RMS).
        /// </summary>
        public void UseOnlyBandEvents(InspectraTeachMonitoringMode toMonitor)
        {
            // Any teach mode other than Peak is treated as RMS.
            InspectraToMonitor tm = toMonitor == InspectraTeachMonitoringMode.Peak ? InspectraToMonitor.Peak : InspectraToMonitor.RMS;

            // This turns off every event of the other monitor mode, not only turns on the chosen
            // ones; an event with the Other monitor mode is always turned off.
            this.bandEvents.ForEach(x => x.IsUsed = x.ToMonitor == tm);
        }

        /// <summary>
        /// Copy the alerts and alarms from another band into this one. The limits are not copied.
        /// </summary>
        /// <param name="band"></param>
        public void CopyAlertsAndAlarmsFrom(CInspectraBand band)
        {
            // The mode is copied first so this band gets the same event numbers as the source; if
            // the modes differ, the setter replaces the current events with fresh defaults.
            EventMode = band.EventMode;
            foreach (var bandEvent in bandEvents)
            {
                CBandEvent copyEvent = band.GetBandEvent(bandEvent.EventNumber);
                if (copyEvent != null)
                {
                    // The copy goes through XML so every saved field of the event is taken over,
                    // including the limit, dead band and time expressions and the used flag.
                    XmlDocument tempDoc = new XmlDocument();
                    XmlElement tempElement = copyEvent.SaveToXml(tempDoc);
                    bandEvent.LoadFromXml(tempElement);
                }
            }
        }
        #endregion

        #region special constants

        /// <summary>
        /// get the Analog Expression Function for this band event to calculate the values
        /// </summary>
        public static InspectraAnalogSignalFunction GetAnalogEventFunction(int eventNumber)
        {
            // Numbers outside 0 to 7 fall to the RMS function here, while GetWhatTheEventMonitors
            // returns Other for them.
            if (eventNumber == 0 || eventNumber == 1 || eventNumber == 4 || eventNumber == 5)
            {
                return InspectraAnalogSignalFunction.EventPeak;
            }
            else
            {
                return InspectraAnalogSignalFunction.EventRMS;
            }
        }

        /// <summary>
        /// gets the InspectraToMonitor for the given eventnumber
        /// </summary>
        /// <param name="eventNumber">The event number</param>
        /// <returns></returns>
        public static InspectraToMonitor GetWhatTheEventMonitors(int eventNumber)
        {
            if (eventNumber == 0 || eventNumber == 1 || eventNumber == 4 || eventNumber == 5)
            {
                return InspectraToMonitor.Peak;
            }
            else if (eventNumber == 2 || eventNumber == 3 || eventNumber == 6 || eventNumber == 7)
            {
                return InspectraToMonitor.RMS;
            }
            else
            {
                return InspectraToMonitor.Other;
            }
        }

        #endregion

        /// <summary>
        /// Determines whether the specified <see cref="object"/> is equal to the current <see cref="CInspectraBand"/>.
        /// </summary>
        /// <param name="obj">The <see cref="object"/> to compare with the current object.</param>
        /// <returns>
        /// <c>true</c> if the specified <see cref="object"/> is equal to the current band; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // If parameter is null, return false.
            if (obj == null)
            {
                return false;
            }

            // If parameter cannot be cast to a band, return false.
            CInspectraBand p = obj as CInspectraBand;
            // The cast to object makes this a reference check even if an == operator is defined
            // for the type.
            if ((object)p == null)
            {
                return false;
            }

            // compare number
            if (p.Number != this.Number)
            {
                return false;
            }

            // compare event mode
            if (this.eventMode != p.EventMode)
            {
                return false;
            }

            // compare expressions
            if (!this.centerFreq.Expression.Equals(p.CenterExpressionInfo.Expression) || 
                !this.deltaFreq.Expression.Equals(p.DeltaExpressionInfo.Expression))
            {
                return false;
            }

            // compare events
            List<CBandEvent> usedEventsThis = this.GetUsedBandEvents();
            List<CBandEvent> usedEventsThat = p.GetUsedBandEvents();
            if (usedEventsThis.Count != usedEventsThat.Count)
                return false;
            for (int i = 0; i < usedEventsThis.Count; i++)
            {
                if (!usedEventsThis[i].Equals(usedEventsThat[i]))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// serves as the default hash function
        /// </summary>
        /// <returns>hashcode of the object</returns>
        public override int GetHashCode()
        {
            // The hash is based on the reference while Equals compares content, so two equal bands
            // can have different hash codes in a dictionary or hash set.
            return base.GetHashCode();
        }

        /// <summary>
        /// get all placeholders that are in use
        /// </summary>
        /// <param name="expressionCompiler">the compiler to use</param>
        /// <param name="onlyUsed">only the ones that are used</param>
        public List<string> GetPresentPlaceholderStrings(CExpressionCompilerBase expressionCompiler, bool onlyUsed)
        {
            List<string> tmp = new List<string>();

            //compile all and get the placeholders for all expression infos
            GetPresentPlaceholderStrings(expressionCompiler, this.CenterExpressionInfo, tmp);
            GetPresentPlaceholderStrings(expressionCompiler, this.DeltaExpressionInfo, tmp);

            List<CBandEvent> events;
            // The copy keeps the loop from running over the live field, although the events
            // themselves are shared.
            if (onlyUsed)
                events = this.GetUsedBandEvents();
            else
                events = new List<CBandEvent>(this.bandEvents);
            foreach (CBandEvent be in events)
            {
                GetPresentPlaceholderStrings(expressionCompiler, be.LimitExpressionInfo, tmp);
                GetPresentPlaceholderStrings(expressionCompiler, be.TimeExpressionInfo, tmp);
                GetPresentPlaceholderStrings(expressionCompiler, be.DeadBandExpressionInfo, tmp);
            }

            return tmp;
        }

        /// <summary>
        /// renames the expressions in the band
        /// </summary>
        /// <param name="nameChanges">table of name changes</param>
        public void PerformPlaceholderNameChanges(Dictionary<string, string> nameChanges)
        {
            // Placeholders are renamed in every event, used or not, so unused events stay
            // consistent when they are turned on later.
            this.centerFreq.Expression = ExpressionPlaceholderNameChanger.ChangePlaceholderNames(this.centerFreq.Expression, nameChanges);
            this.deltaFreq.Expression = ExpressionPlaceholderNameChanger.ChangePlaceholderNames(this.deltaFreq.Expression, nameChanges);

            foreach (CBandEvent be in this.bandEvents)
            {
                be.LimitExpressionInfo.Expression = ExpressionPlaceholderNameChanger.ChangePlaceholderNames(be.LimitExpressionInfo.Expression, nameChanges);
                be.TimeExpressionInfo.Expression = ExpressionPlaceholderNameChanger.ChangePlaceholderNames(be.TimeExpressionInfo.Expression, nameChanges);
                be.DeadBandExpressionInfo.Expression = ExpressionPlaceholderNameChanger.ChangePlaceholderNames(be.DeadBandExpressionInfo.Expression, nameChanges);
            }
        }

        /// <summary>
        /// checks whether placeholder renaming would change the band
        /// </summary>
        /// <param name="nameChanges">the rename mapping</param>
        /// <returns>whether renaming would change the band</returns>
        public bool PlaceholderNameChangesRequired(Dictionary<string, string> nameChanges)
        {
            if (ExpressionPlaceholderNameChanger.PlaceholderNameChangedRequired(this.centerFreq.Expression, nameChanges))
                return true;
            if (ExpressionPlaceholderNameChanger.PlaceholderNameChangedRequired(this.deltaFreq.Expression, nameChanges))
                return true;

            foreach (CBandEvent be in this.bandEvents)
            {
                if (ExpressionPlaceholderNameChanger.PlaceholderNameChangedRequired(be.LimitExpressionInfo.Expression, nameChanges))
                    return true;
                if (ExpressionPlaceholderNameChanger.PlaceholderNameChangedRequired(be.TimeExpressionInfo.Expression, nameChanges))
                    return true;
                if (ExpressionPlaceholderNameChanger.PlaceholderNameChangedRequired(be.DeadBandExpressionInfo.Expression, nameChanges))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// compile band
        /// </summary>
        public void Compile(CExpressionCompilerBase compiler)
        {
            // The filter limits compilation to the functions in CBandsAndMarkersFunctions and is
            // reset afterwards so later compiles on the same compiler are not filtered. If a
            // compile throws, the reset is skipped and the filter stays set.
            compiler.FilterFunctions = CBandsAndMarkersFunctions.Instance;
            compiler.CompileExpression(this.CenterExpressionInfo, false, true);
            compiler.CompileExpression(this.DeltaExpressionInfo, false, true);
            
            foreach (CBandEvent be in this.bandEvents)
            {
                // Only used events are compiled; unused events keep whatever compiled state they
                // had before.
                if (be.IsUsed)
                    be.Compile(compiler);
            }
            compiler.FilterFunctions = null;
        }

        /// <summary>
        /// get all expressions inside this band
        /// </summary>
        /// <param name="expressionInfos"></param>
        public void GetAllExpressionInfos(List<ExpressionInfo> expressionInfos)
        {
            expressionInfos.Add(this.centerFreq);
            expressionInfos.Add(this.deltaFreq);
            foreach (CBandEvent be in this.bandEvents)
                be.GetAllExpressionInfos(expressionInfos);
        }

        /// <summary>
        /// checks whether at least one band event is used
        /// </summary>
        /// <returns>true if some band event is used</returns>
        public bool HasUsedEvents()
        {
            foreach (CBandEvent be in this.bandEvents)
            {
                if (be.IsUsed)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Turns this band into an overall band covering the whole frequency range.
        /// </summary>
        public void MakeOverallBand()
        {
            BandName = Properties.Resources.Overall;
            // The center and the half-width are both FMax/2, so the band runs from 0 to FMax.
            string halfMaxFreq = PlaceholderDefinition.GetPlaceholderStringWithBrackets(PlaceholderDefinition.FMaxPlaceholderName) + "/2";
            this.centerFreq.Expression = halfMaxFreq;
            this.deltaFreq.Expression = halfMaxFreq;
            IsUsed = true;
        }

        /// <summary>
        /// get all placeholders that are in use inside the given iexpression
        /// </summary>
        protected static void GetPresentPlaceholderStrings(CExpressionCompilerBase expressionCompiler, ExpressionInfo expressionInfo, List<string> result)
        {
            try
            {
                //first compile the expression
                expressionCompiler.CompileExpression(expressionInfo, false, true);

                // get the placeholders
                if (expressionInfo.Errorpos < 0 && expressionInfo.CompiledExpression != null)
                {
                    foreach (string placeholder in GetPresentPlaceholderStrings(expressionInfo.CompiledExpression))
                    {
                        // The linear Contains keeps the result free of duplicates across all
                        // expressions while keeping first-seen order.
                        if (!result.Contains(placeholder))
                            result.Add(placeholder);
                    }
                }
            }
            catch (Exception) // ignore compile errors
            {
            }
        }

        /// <summary>
        /// get all placeholders inside the given AST item
        /// </summary>
        protected static List<string> GetPresentPlaceholderStrings(IExpressionItem item)
        {
            List<string> retVal = new List<string>();
            HashSet<string> placeholders = new HashSet<string>();
            item.GetPlaceholders(placeholders);

            foreach (string placeholder in placeholders)
            {
                if (!retVal.Contains(placeholder))
                    retVal.Add(placeholder);
            }

            return retVal;
        }

        /// <summary>
        /// Helps to return the correct BandName also if it is empty.
        /// </summary>
        public override string ToString()
        {
            // A band without a name shows as the localized word for band plus its number.
            if (string.IsNullOrEmpty(BandName))
                return Properties.Resources.Band + " " + Number.ToString();
            else
                return BandName;
        }

        /// <summary>
        /// Clones the band to avoid only a reference to be stored.
        /// </summary>
        /// <returns></returns>
        public virtual CInspectraBand Clone()
        {
            // Cloning goes through XML, so the clone gets its own events and expressions, but only
            // fields that SaveToXml writes; compiled expressions and the force-calculation flag
            // are not copied.
            CInspectraBand cloned = new CInspectraBand();
            XmlDocument doc = new XmlDocument();
            XmlNode node = this.SaveToXml(doc);
            cloned.LoadFromXml(node);
            return cloned;
        }
    }
}
