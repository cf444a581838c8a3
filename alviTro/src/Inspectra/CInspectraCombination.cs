/*
 * Models one numbered combination: an expression string plus up to two band events, an alert kept
 * as event number 0 and an alarm kept as event number 1. It also provides XML persistence,
 * ordering, equality, placeholder discovery and compilation for that combination. Every
 * constructor goes through `HelpConstruction`, which resets the fields, creates an
 * `ExpressionInfo` holding "0" and can add both default events. `Clone` makes its copy by a
 * `SaveToXml` and `LoadFromXml` round trip. `Compile` and the placeholder helpers both run the
 * shared expression compiler over the combination's own expression and its band events'
 * expressions.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using qualelia;
using qualelia.Expressions;
using qualelia.Utility;
using cytaRio.Shared.Inspectra;

namespace cytaRio.Shared.Inspectra
{
    [Serializable, System.Reflection.Obfuscation]
    public class CInspectraCombination : INameAndNumber, IComparable<CInspectraCombination>
    {		
        #region Fields
        /// <summary>
        /// The alert event, reachable as event number 0. It stays null unless defaults were added
        /// or an XML load supplied an event of a non-alarm type.
        /// </summary>
        private CBandEvent alertBandEvent = null;
        /// <summary>
        /// The alarm event, reachable as event number 1. It is filled only by `AddDefaultAlarm` or
        /// by loading a `BandEvent` whose type is `ALARM`.
        /// </summary>
        private CBandEvent alarmBandEvent = null;
        private string name;
        private string unit;
        /// <summary>
        /// The key that `CompareTo` sorts by. It is also the number that `ToString` shows when the
        /// combination has no name.
        /// </summary>
        private int combinationNumber = 0;
        private bool isUsed = false;
        /// <summary>
        /// Created in `HelpConstruction` and then edited in place by `ExpressionString`,
        /// `LoadFromXml` and the placeholder renaming. Any other holder of this object therefore
        /// sees those edits.
        /// </summary>
        private ExpressionInfo expressionInfo;
        #endregion Fields
		
        /// <summary>
        /// `HelpConstruction` resets the name and number to defaults, so the parameters are
        /// assigned only after it runs. Swapping the order would lose them.
        /// </summary>
        public CInspectraCombination(string combinationName, int combinationNumber, bool bAddDefaults)
        {
            HelpConstruction(bAddDefaults);
            name = combinationName;
            this.combinationNumber = combinationNumber;
        }

        public CInspectraCombination(string combinationName, int combinationNumber)
            : this(combinationName, combinationNumber, true) { }
		
        /// <summary>
        /// `Clone` uses this constructor, so a clone starts with both default band events before
        /// its XML is loaded.
        /// </summary>
        public CInspectraCombination() : this(String.Empty, 0, true) { }

        public virtual string Name { get => name; }
        public virtual int Number { get => combinationNumber; }

        /// <summary>
        /// Returns null for every placeholder type. A combination never exposes its expression
        /// through this lookup.
        /// </summary>
        public virtual ExpressionInfo GetExpressionInfo(SpecialPlaceholderType placeholderType)
        {
            return null;
        }
		
        private void HelpConstruction(bool bAddDefaults)
        {
            name = string.Empty;
            unit = string.Empty;
            combinationNumber = 0;
            // A new combination's expression is the constant "0" until it is set or loaded.
            expressionInfo = new ExpressionInfo(null, "0");

            // Alarm first, then alert. Each add method creates its event only when that slot is
            // still empty.
            if (bAddDefaults)
            {
                AddDefaultAlarm();
                AddDefaultAlert();
            }           
        }
		#region Properties

        public string Unit
        {
            get { return unit; }
            set { unit = value; }
        }

        public string CombinationName
        {
            get { return name; }
            set
            {
                // The value is stored only when it differs from the current name. A null value is
                // not equal to any string, so null is stored.
                if (!name.Equals(value))
                {
                    name = value;
                }
            }
        }

        public int CombinationNumber
        {
            get { return combinationNumber; }
            set { combinationNumber = value; }
        }

        public virtual bool IsUsed 
        { 
            get { return isUsed; } 
            set { isUsed = value; }
        }

        public ExpressionInfo ExpressionInfo
        {
            get { return expressionInfo; }
            set { expressionInfo = value; }
        }

        /// <summary>
        /// Reads and writes through the current `ExpressionInfo` instead of replacing it, so
        /// compiled state attached to that object stays with the object.
        /// </summary>
        public String ExpressionString 
        { 
            get 
            { 
                return expressionInfo.Expression; 
            }
            set 
            {
                expressionInfo.Expression = value;
            }
        }

		#endregion Properties

        #region Xml - Read - Write
        /// <summary>
        /// Writes the number, name, used flag, expression and unit as child elements. An `Events`
        /// element is added only when at least one band event exists, so a combination without
        /// events saves no `Events` element.
        /// </summary>
        public virtual XmlElement SaveToXml(XmlDocument pDoc)
        {
            XmlElement combinationRoot = pDoc.CreateElement("Combination");

            XmlHelper.AddElement(combinationRoot, "CombinationNumber", combinationNumber);
            XmlHelper.AddElement(combinationRoot, "CombinationName", name);
            XmlHelper.AddElement(combinationRoot, "IsUsed", isUsed);
            XmlHelper.AddElement(combinationRoot, "Expression", expressionInfo.Expression);
            XmlHelper.AddElement(combinationRoot, "Unit", unit);
			
            XmlElement pEvents = pDoc.CreateElement("Events");

            if (alertBandEvent != null)
            {
                pEvents.AppendChild(alertBandEvent.SaveToXml(pDoc));
            }

            if (alarmBandEvent != null)
            {
                pEvents.AppendChild(alarmBandEvent.SaveToXml(pDoc));
            }

            if (pEvents.HasChildNodes)
            {
                combinationRoot.AppendChild(pEvents);
            }


            return combinationRoot;
        }
		
        /// <summary>
        /// Loads into the existing object, so fields not present in the node are handled by the
        /// defaults passed to `XmlHelper`. A missing expression becomes "0", and a missing unit
        /// becomes empty.
        /// </summary>
        public virtual void LoadFromXml(XmlNode combinationNode)
        {
            combinationNumber = XmlHelper.LoadElementInt(combinationNode, "CombinationNumber");
            name = XmlHelper.LoadElementString(combinationNode, "CombinationName");
            isUsed = XmlHelper.LoadElementBool(combinationNode, "IsUsed");
            // Writes into the existing `ExpressionInfo` instead of replacing it, which keeps any
            // outside reference to it valid.
            expressionInfo.Expression = XmlHelper.LoadElementString(combinationNode, "Expression", "0");
            unit = XmlHelper.LoadElementString(combinationNode, "Unit", string.Empty);
			
            // Only the band events found in the XML replace the current ones. A slot with no
            // matching `BandEvent` keeps whatever event it already held, such as a default from
            // the constructor.
            foreach (XmlNode node in combinationNode.ChildNodes)
            {
                if (node.Name.Equals("Events"))
                {
                    foreach (XmlNode eventNode in node.ChildNodes)
                    {
                        if (eventNode.Name.Equals("BandEvent"))
                        {
                            CBandEvent pBandEvent = new CBandEvent();
                            pBandEvent.LoadFromXml(eventNode);
                            // Any type other than `ALARM` lands in the alert slot. If two
                            // `BandEvent` nodes map to the same slot, the later one wins.
                            if (pBandEvent.Type == BandEventType.ALARM)
                            {
                                alarmBandEvent = pBandEvent;
                            }
                            else
                            {
                                alertBandEvent = pBandEvent;
                            }		
                        }
                    }
                }
            }
        }
        #endregion Xml - Read - Write

        #region IComparer<CInspectraCombination> Members

        /// <summary>
        /// Orders ascending by `CombinationNumber`. For example, `this` = 3 and `obj` = 5 gives -1,
        /// so 3 sorts first. A null `obj` throws when its number is read.
        /// </summary>
        public virtual int CompareTo(CInspectraCombination obj)
        {
            if (obj.CombinationNumber > this.CombinationNumber)
            {
                return -1;
            }
            else if (obj.CombinationNumber < this.CombinationNumber)
            {
                return 1;
            }
            return 0;
        }
        #endregion

        /// <summary>
        /// Compares field by field and stops at the first difference. Band events are compared only
        /// among the used ones, in alert-then-alarm order, using `CBandEvent.Equals`. Unused events
        /// therefore never make two combinations differ.
        /// </summary>
        public bool EqualsNotOverride(Object obj)
        {
            if (obj == null)
            {
                return false;
            }

            CInspectraCombination pComp = (obj as CInspectraCombination);

            if (pComp == null)
            {
                return false;
            }

            if (pComp.CombinationNumber != this.combinationNumber)
            {
                return false;
            }

            if (!expressionInfo.Expression.Equals(pComp.ExpressionInfo.Expression))
            {
                return false;
            }
			
            if (this.isUsed != pComp.IsUsed)
            {
                return false;
            }

            if (this.name != pComp.CombinationName)
            {
                return false;
            }

            if (this.unit != pComp.Unit)
            {
                return false;
            }

            List<CBandEvent> bandEventInfoList = pComp.GetUsedBandEvents();

            // A differing count of used events settles the result before any pairwise comparison.
            // For example, one side with only its alert used and the other with both events used
            // are unequal.
            if (bandEventInfoList.Count != this.GetUsedBandEvents().Count)
            {
                return false;
            }

            // `GetUsedBandEvents` builds a fresh list on every call. Index n refers to the same
            // slot on both sides because both lists are ordered alert then alarm.
            for (int n = 0; n < bandEventInfoList.Count; n++)
            {
                if (!bandEventInfoList[n].Equals(GetUsedBandEvents()[n]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Collects placeholder names in first-seen order without duplicates. The combination's own
        /// expression comes first, then each event's limit, time and dead-band expressions. With
        /// `onlyUsed` set, events that are not in use are skipped.
        /// </summary>
        public List<string> GetPresentPlaceholderStrings(CExpressionCompilerBase expressionCompiler, bool onlyUsed)
        {
            List<string> result = new List<string>();
            // Each lookup compiles the expression it inspects, so this call also refreshes
            // `Errorpos` and `CompiledExpression` on every `ExpressionInfo` it touches.
            GetPresentPlaceholderStrings(expressionCompiler, expressionInfo, result);
            List<CBandEvent> bandEvents;
            if (onlyUsed)
                bandEvents = GetUsedBandEvents();
            else
                bandEvents = GetBandEvents();
            foreach (CBandEvent bandEvent in bandEvents)
            {
                GetPresentPlaceholderStrings(expressionCompiler, bandEvent.LimitExpressionInfo, result);
                GetPresentPlaceholderStrings(expressionCompiler, bandEvent.TimeExpressionInfo, result);
                GetPresentPlaceholderStrings(expressionCompiler, bandEvent.DeadBandExpressionInfo, result);
            }
            return result;
        }

        /// <summary>
        /// Only the combination's own expression is rewritten. The band event expressions are not
        /// touched here.
        /// </summary>
        public void PerformPlaceholderNameChanges(Dictionary<string, string> nameChanges)
        {
            expressionInfo.Expression = ExpressionPlaceholderNameChanger.ChangePlaceholderNames(expressionInfo.Expression, nameChanges);
        }

        /// <summary>
        /// Checks only the combination's own expression, in step with
        /// `PerformPlaceholderNameChanges`.
        /// </summary>
        public bool PlaceholderNameChangesRequired(Dictionary<string, string> nameChanges)
        {
            if (ExpressionPlaceholderNameChanger.PlaceholderNameChangedRequired(expressionInfo.Expression, nameChanges))
                return true;
            return false;
        }
		
        /// <summary>
        /// `FilterFunctions` is state on the shared compiler. It is set to the combination
        /// whitelist just for this compile and then cleared. Combinations always pass false as the
        /// second argument, where `Computation` passes `!Analog`.
        /// </summary>
        public void Compile(CExpressionCompilerBase compiler)
        {
            compiler.FilterFunctions = CCombinationFunctions.Instance;
            compiler.CompileExpression(expressionInfo, false, true);
            compiler.FilterFunctions = null;
        }

        /// <summary>
        /// Appends to the caller's list without clearing it. The order is the combination's
        /// expression, then the alert's expressions, then the alarm's expressions.
        /// </summary>
        public void GetAllExpressionInfos(List<ExpressionInfo> expressionInfos)
        {
            expressionInfos.Add(expressionInfo);
            if (alertBandEvent != null)
                alertBandEvent.GetAllExpressionInfos(expressionInfos);
            if (alarmBandEvent != null)
                alarmBandEvent.GetAllExpressionInfos(expressionInfos);
        }

		/// <summary>
		/// Overrides the ToString method.
		/// </summary>
		public override string ToString()
		{
            // An unnamed combination shows as the localized combination label plus its number, for
            // example the label followed by " 4".
            if (string.IsNullOrEmpty(name))
            {
                return cytaRio.Shared.Properties.Resources.Inspectra_Combination + " " + CombinationNumber;
            }
            else
            {
                return CombinationName;
            }
		}

		/// <summary>
        /// Deep copies the combination
		/// </summary>
		public virtual CInspectraCombination Clone()
		{
            // Round-tripping through a scratch `XmlDocument` produces a copy that shares no
            // objects with the original. The copy still keeps the default events for any slot the
            // XML leaves out.
            CInspectraCombination pComb = new CInspectraCombination();
            XmlDocument pdoc = new XmlDocument();
            XmlNode pNode = this.SaveToXml(pdoc);

            pComb.LoadFromXml(pNode);
            return pComb;
		}
		
		/// <summary>
		/// Returns a string containing all inspectra Alarms
		/// </summary>
		public string DefinedAlarmsString
		{
			get
			{
                // When an alarm is in use, the result is the header, a newline, a tab and one
                // formatted line. Otherwise the header is thrown away and replaced by the
                // alternative resource text.
                string alarmString = cytaRio.Shared.Properties.Resources.Inspectra_DefinedAlarmsAre + "\n";
				
				if (null != alarmBandEvent && alarmBandEvent.isUsed())
				{
					alarmString += "\t" + string.Format(cytaRio.Shared.Properties.Resources.Inspectra_DefinedAl1, 
						alarmBandEvent.Name, alarmBandEvent.ToMonitorString, cytaRio.Shared.Properties.Resources.Inspectra_Alarm, alarmBandEvent.LimitString, alarmBandEvent.DeadBandString, alarmBandEvent.TimeString);
				}
				else
				{
					alarmString = cytaRio.Shared.Properties.Resources.Inspectra_DefinedAlarmsAre2;
				}
				return alarmString;
			}
		}

		/// <summary>
		/// Returns a string containing all inspectra Alerts
		/// </summary>
		public string DefinedAlertsString
		{
			get
			{
                // Follows the same pattern as `DefinedAlarmsString`, but for the alert slot and
                // with the alert label.
                string alertString = cytaRio.Shared.Properties.Resources.Inspectra_DefinedAlertsAre + "\n";
				
				if (null != alertBandEvent && alertBandEvent.isUsed() )
				{
					alertString += "\t" + string.Format(cytaRio.Shared.Properties.Resources.Inspectra_DefinedAl1, 
						alertBandEvent.Name, alertBandEvent.ToMonitorString, cytaRio.Shared.Properties.Resources.Inspectra_Alert, alertBandEvent.LimitString, alertBandEvent.DeadBandString, alertBandEvent.TimeString);
				}
				else
				{
					alertString = cytaRio.Shared.Properties.Resources.Inspectra_DefinedAlertsAre2;
				}
				return alertString;
			}
		}

        public CBandEvent AlertBandEvent
        {
            get
            {
                return alertBandEvent;
            }
        }

        public CBandEvent AlarmBandEvent
        {
            get
            {
                return alarmBandEvent;
            }
        }

        /// <summary>
		/// Adds a alert event to the combination if it does not exist already
		/// </summary>
        public virtual void AddDefaultAlert()
		{
			// Event number 0 here matches what `GetBandEvent(0)` returns.
			if (alertBandEvent == null)
			{
				alertBandEvent = new CBandEvent(0, BandEventType.ALERT);
                alertBandEvent.ToMonitor = InspectraToMonitor.Combination;
			}
		}
		
        /// <summary>
		/// Adds a alarm event to the combination if it does not exist already
		/// </summary>
        public virtual void AddDefaultAlarm()
		{
			if (alarmBandEvent == null)
			{
				// Event number 1 here matches what `GetBandEvent(1)` returns.
				alarmBandEvent = new CBandEvent(1, BandEventType.ALARM);
                alarmBandEvent.ToMonitor = InspectraToMonitor.Combination;
			}
		}
		
		/// <summary>
		/// Returns a band event with a certain event number
		/// </summary>
		/// <param name="eventNumber"></param>
		public CBandEvent GetBandEvent(int eventNumber)
		{
			// Only 0 and 1 are valid. Any other number yields null, and a valid number can also
			// yield null when that slot is empty.
			if (eventNumber == 0)
			{
				return this.alertBandEvent;
			}
			else if (eventNumber == 1)
			{
				return alarmBandEvent;
			}
			else
			{
				return null;
			}
		}

        /// <summary>
        /// Returns a band event with a certain type
        /// </summary>
        /// <param name="toMonitor"></param>
        /// <param name="eventType"></param>
        public CBandEvent GetBandEvent(InspectraToMonitor toMonitor, BandEventType eventType)
        {
            // Any monitor target other than `Combination` yields null. Any event type other than
            // `ALERT` yields the alarm slot.
            if (toMonitor != InspectraToMonitor.Combination)
                return null;

            if (eventType == BandEventType.ALERT)
            {
                return alertBandEvent;
            }
            return alarmBandEvent;
        }

        /// <summary>
		/// Gets a list with all band events that are used.
		/// </summary>
        public List<CBandEvent> GetUsedBandEvents()
		{
            // Includes only non-null events whose `isUsed()` is true, always ordered alert before
            // alarm. `EqualsNotOverride` relies on this order.
            List<CBandEvent> usedBandEvents = new List<CBandEvent>();

			if (null != alertBandEvent && alertBandEvent.isUsed() )
			{
				usedBandEvents.Add(alertBandEvent);
			}
			if (null != alarmBandEvent && alarmBandEvent.isUsed() )
			{
				usedBandEvents.Add(alarmBandEvent);
			}
			return usedBandEvents;
		}

        /// <summary>
		/// Gets a list with all band events.
		/// </summary>
        public List<CBandEvent> GetBandEvents()
		{
            // Includes every non-null event, whether or not it is used, in the same
            // alert-then-alarm order.
            List<CBandEvent> usedBandEvents = new List<CBandEvent>();

			if (null != alertBandEvent)
			{
				usedBandEvents.Add(alertBandEvent);
			}
			if (null != alarmBandEvent)
			{
				usedBandEvents.Add(alarmBandEvent);
			}
			return usedBandEvents;
		}
       
        /// <summary>
        /// Compiles the expression, then harvests its placeholders only when there is no error
        /// position (`Errorpos` &lt; 0) and a compiled tree exists. Any exception is swallowed, so
        /// a broken expression adds nothing to `result` and does not stop the caller.
        /// </summary>
        private static void GetPresentPlaceholderStrings(CExpressionCompilerBase expressionCompiler, ExpressionInfo expressionInfo, List<string> result)
        {
           try
           {
               expressionCompiler.CompileExpression(expressionInfo, false, true);
               if ((expressionInfo.Errorpos<0) && (expressionInfo.CompiledExpression != null))
               {
                   foreach (string placeholder in GetPresentPlaceholderStrings(expressionInfo.CompiledExpression))
                   {
                       if (!result.Contains(placeholder))
                           result.Add(placeholder);
                   }
               }
           }
           catch (Exception)
           {
           }
        }

        /// <summary>
        /// Gathers the names through the expression tree's `GetPlaceholders` into a `HashSet`, then
        /// copies them into a list. The order of this list follows the set's enumeration.
        /// </summary>
        private static List<string> GetPresentPlaceholderStrings(IExpressionItem item)
        {
            List<string> result = new List<string>();
            HashSet<string> placeholders = new HashSet<string>();
            item.GetPlaceholders(placeholders);
            foreach (string placeholder in placeholders)
            {
                if (!result.Contains(placeholder))
                    result.Add(placeholder);
            }
            return result;
        }
    }

}
