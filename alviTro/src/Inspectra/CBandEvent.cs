/*
 * Holds one event of a band: its kind, its number, what it monitors, whether it is in use, and
 * three expressions (time, limit and dead band), each starting as the text "0". CInspectraBand
 * creates these objects, picks them by EventNumber, Type and ToMonitor, and builds its alarm and
 * alert summaries from their string properties. Clone and CopyAlertsAndAlarmsFrom in
 * CInspectraBand copy an event by passing it through SaveToXml and then LoadFromXml, so a field
 * must be written and read in both methods to survive a copy. Compile and GetAllExpressionInfos
 * both visit the expressions in the order time, dead band, limit.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using qualelia.Expressions;
using qualelia.Utility;
using cytaRio.Shared.Inspectra;

namespace cytaRio.Shared.Inspectra
{    
    [Serializable]
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = false, Feature = "+rename(forceAscii=true, flattenHierarchy=true)")]
    public class CBandEvent
    {
        BandEventType type;
        string name;
        /// <summary>
        /// Looked up by CInspectraBand.GetBandEvent(int); the default events use 0 to 3 in
        /// AlertAlarm mode and 4 to 7 otherwise, and GetAnalogEventFunction maps 0, 1, 4 and 5 to
        /// the peak function.
        /// </summary>
        int bandEventNumber;

        /// <summary>
        /// Never null after construction, because Init creates all three; the string properties and
        /// SaveToXml dereference them without a check.
        /// </summary>
        ExpressionInfo time;
        ExpressionInfo limit;
        ExpressionInfo deadBand;

        InspectraToMonitor toMonitor;
        bool isUsedBoolean;

        /// <summary>
        /// Init runs first and sets the type, fresh expressions and ToMonitor = Other, and only
        /// then is the number stored. For example, (1, ALARM) gives an alarm event numbered 1 with
        /// all expressions "0".
        /// </summary>
        public CBandEvent(int bandEventNumber, BandEventType type)
        {
            Init(type);
            this.bandEventNumber = bandEventNumber;
        }

        public CBandEvent()
        {
            // Passes the field's own current value, which is still its default here, so the type
            // starts as the enum's zero value until LoadFromXml or the Type setter changes it.
            Init(type);
            this.bandEventNumber = 0;
        }

        #region Properties

        public string TypeString
        {
            get
            {
                return EnumUtilityShared.GetStringByEnum(type);
            }
        }       

        public BandEventType Type 
        {
            get
            {
                return type;
            }

            set
            {
                type = value;
            }
        }

        /// <summary>
        /// Text of the monitored quantity, used by CInspectraBand in its defined alarms and alerts
        /// summaries.
        /// </summary>
        public string ToMonitorString
        {
            get
            {
                return EnumUtilityShared.GetStringByEnum(toMonitor);
            }
        }

        public InspectraToMonitor ToMonitor
        {
            get
            {
                return toMonitor;
            }

            set
            {
                toMonitor = value;
            }
        }

        public int EventNumber 
        {
            get
            {
                return bandEventNumber;
            }

            set
            {
                bandEventNumber = value;
            }
        }

        public string Name 
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        public ExpressionInfo LimitExpressionInfo 
        {
            get
            {
                return limit;
            }
            set { limit = value; }
        }

        /// <summary>
        /// Writes into the ExpressionInfo already held rather than replacing it. If
        /// LimitExpressionInfo was set to null, both accessors throw NullReferenceException.
        /// </summary>
        public string LimitExpressionInfoString
        {
            get
            {
                return this.limit.Expression;
            }

            set
            {
                this.limit.Expression = value;
            }
        }

        public ExpressionInfo TimeExpressionInfo 
        {
            get
            {
                return time;
            }

            set
            {
                time = value;
            }
        }

        public string TimeExpressionInfoString
        {
            get
            {
                return this.time.Expression;
            }

            set
            {
                this.time.Expression = value;
            }
        }

        public ExpressionInfo DeadBandExpressionInfo 
        {
            get
            {
                return deadBand;
            }

            set
            {
                deadBand = value;
            }
        }

        public string DeadBandExpressionInfoString
        {
            get
            {
                return this.deadBand.Expression;
            }

            set
            {
                this.deadBand.Expression = value;
            }
        }

        /// <summary>
        /// Read together with TimeString and DeadBandString when CInspectraBand formats one line of
        /// its alarm or alert summary.
        /// </summary>
        public string LimitString
        {
            get
            {
                return this.limit.ToString();
            }
        }

        public string TimeString
        {
            get
            {
                return this.time.ToString();
            }
        }

        public string DeadBandString
        {
            get
            {
                return this.deadBand.ToString();
            }
        }

        /// <summary>
        /// Reads the same field as isUsed(); CInspectraBand calls both forms, so an override of one
        /// does not change what the other returns.
        /// </summary>
        public virtual bool IsUsed
        {
            get
            {
                return isUsedBoolean;
            }
            set
            {
                isUsedBoolean = value;
            }
        }
        #endregion

        #region SaveToXml and LoadFromXml

        /// <summary>
        /// Writes the enums as their integer values, and LoadFromXml casts them back, so reordering
        /// the enum members would change what saved files mean.
        /// </summary>
        public virtual XmlElement SaveToXml(XmlDocument pDoc)
        {
            // generate Xml Element BandEvent
            XmlElement be = pDoc.CreateElement("BandEvent");

            XmlHelper.AddElement(be, "BandEventNumber", this.bandEventNumber);
            XmlHelper.AddElement(be, "BandEventName", this.name);
            XmlHelper.AddElement(be, "Limit", this.limit.Expression);
            XmlHelper.AddElement(be, "DeadBand", this.deadBand.Expression);
            XmlHelper.AddElement(be, "Time", this.time.Expression);
            XmlHelper.AddElement(be, "Type", (int)this.type);
            XmlHelper.AddElement(be, "ToMonitor", (int)this.toMonitor);
            XmlHelper.AddElement(be, "IsUsed", isUsedBoolean);

            return be;
        }

        /// <summary>
        /// The expressions are assigned into the existing ExpressionInfo objects, so Init must
        /// already have run; both constructors make sure of that.
        /// </summary>
        public virtual void LoadFromXml(XmlNode bandEventNode)
        {
            // loads all values of the members from the XmlNode and assigns them to the current
            // object's properties
            this.bandEventNumber = XmlHelper.LoadElementInt(bandEventNode, "BandEventNumber", this.bandEventNumber);
            // "0" as third argument matches the text Init gives each expression.
            this.limit.Expression = XmlHelper.LoadElementString(bandEventNode, "Limit", "0");
            this.deadBand.Expression = XmlHelper.LoadElementString(bandEventNode, "DeadBand", "0");
            this.time.Expression = XmlHelper.LoadElementString(bandEventNode, "Time", "0");
            this.toMonitor = (InspectraToMonitor)XmlHelper.LoadElementInt(bandEventNode, "ToMonitor");
            this.name = XmlHelper.LoadElementString(bandEventNode, "BandEventName");
            this.type = (BandEventType)XmlHelper.LoadElementInt(bandEventNode, "Type");
            this.isUsedBoolean = XmlHelper.LoadElementBool(bandEventNode, "IsUsed");
        }
        #endregion

        #region other methods

        public virtual bool isUsed()
        {
            return isUsedBoolean;
        }

        /// <summary>
        /// Resets only the type, the three expressions and ToMonitor. Name, number and the used
        /// flag keep their values.
        /// </summary>
        public virtual void Init(BandEventType type)
        {
            this.type = type;

            limit = new ExpressionInfo(null, "0");
            time = new ExpressionInfo(null, "0");
            deadBand = new ExpressionInfo(null, "0");

            toMonitor = InspectraToMonitor.Other;
        }

        /// <summary>
        /// Name, ToMonitor and IsUsed are not compared. CInspectraBand.Equals relies on this method
        /// to compare its used events pairwise by list position.
        /// </summary>
        public override bool Equals(object obj)
        {
            // only band events can be equal
            CBandEvent be = obj as CBandEvent;
            if (be == null)
                return false;
            return this.Type == be.Type &&
                   this.TimeExpressionInfoString.Equals(be.TimeExpressionInfoString) &&
                   this.LimitExpressionInfoString.Equals(be.LimitExpressionInfoString) &&
                   this.DeadBandExpressionInfoString.Equals(be.DeadBandExpressionInfoString) &&
                   be.EventNumber == this.EventNumber;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// compile bandevent
        /// </summary>
        public void Compile(CExpressionCompilerBase compiler)
        {
            // When called from CInspectraBand.Compile, the compiler's FilterFunctions is set to
            // CBandsAndMarkersFunctions.Instance, so only the functions listed there are accepted.
            compiler.CompileExpression(this.TimeExpressionInfo, false, true);
            compiler.CompileExpression(this.DeadBandExpressionInfo, false, true);
            compiler.CompileExpression(this.LimitExpressionInfo, false, true);
        }

        /// <summary>
        /// get all expressions inside this event
        /// </summary>
        /// <param name="expressionInfos"></param>
        public void GetAllExpressionInfos(List<ExpressionInfo> expressionInfos)
        {
            // Appends to the caller's list without clearing it; CInspectraBand adds its centre and
            // delta expressions first and then each event's three.
            expressionInfos.Add(this.TimeExpressionInfo);
            expressionInfos.Add(this.DeadBandExpressionInfo);
            expressionInfos.Add(this.LimitExpressionInfo);
        }
        #endregion
    }
}
