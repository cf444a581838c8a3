using qualelia.View.TimePeriodsTable.Data;
using qualelia.View.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace qualelia.View.TimePeriodsTable.Rules
{
    /// <summary>
    /// A rule that opens the listed views for matching periods, manually or automatically on period
    /// start, end, or both.
    /// </summary>
    public class CommandRule : Rule
    {
        #region Ctor

        public CommandRule(string name, IEnumerable<RuleExpression> expressions, bool or, AutoTriggerType autoTriggerType, IEnumerable<string> viewIds, string focusViewId) :
            base(name, expressions, or)
        {
            AutoTriggerType = autoTriggerType;
            FocusViewId = focusViewId;
            // The list is copied so later changes to the caller's sequence do not affect the rule.
            ViewIds = new List<string>(viewIds);
        }

        public CommandRule(CommandRule other) : base(other)
        {
            AutoTriggerType = other.AutoTriggerType;
            FocusViewId = other.FocusViewId;
            ViewIds = new List<string>(other.ViewIds);
        }

        #endregion

        #region Properties

        // Command part
        public AutoTriggerType AutoTriggerType { get; set; }

        public string FocusViewId { get; set; }
        
        public List<string> ViewIds { get; set; }
        #endregion

        public CommandRule Clone()
        {
            return new CommandRule(this);
        }

        /// <summary>
        /// Does the given operation represent the same settings as this.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public override bool IsSame(Rule other)
        {
            CommandRule casted = other as CommandRule;

            if (casted == null)
                return false;

            // FocusViewId is compared as a string, so null and empty count as different.
            if (AutoTriggerType != casted.AutoTriggerType || FocusViewId != casted.FocusViewId)
                return false;

            // View ids must match in the same order; the same ids in another order are not the
            // same.
            if (ViewIds.Count != casted.ViewIds.Count || Enumerable.SequenceEqual(ViewIds, casted.ViewIds) == false)
                return false;

            // Base checks run last, after the cheaper command-specific checks have passed.
            return base.IsSame(other);
        }

        #region Serialization

        /// <summary>
        /// Saves the rule to a given XmlWriter
        /// </summary>
        /// <param name="xmlOut">The writer to which the XML data is written.</param>
        /// <param name="outerTag">true to output the enclosing Xml tag, false to only output the values.</param>
        public void SaveToXml(XmlWriter xmlOut, bool outerTag)
        {
            if (outerTag)
                xmlOut.WriteStartElement("Rule");

            if (Name != null)
                XmlHelper.AddElement(xmlOut, "Name", Name);

            if (Or)
                XmlHelper.AddElement(xmlOut, "Or", 1);

            // The boolean AutoTrigger is true only for StartTimeAndEndTime; readers that know only
            // this element see start-only or end-only rules as not triggered.
            foreach (var exp in Expressions)
                exp.SaveToXml(xmlOut, true);

            // LEGACY: Storing AutoTrigger as boolean for backwards compatibility
            XmlHelper.AddElement(xmlOut, "AutoTrigger", AutoTriggerType == AutoTriggerType.StartTimeAndEndTime);

            // New Trigger type that subsumes storing of the boolean AutoTrigger
            XmlHelper.AddElementEnum<AutoTriggerType>(xmlOut, "AutoTriggerType", AutoTriggerType);

            // Store the view ids of the commands
            XmlHelper.AddElement(xmlOut, "JumpToId", FocusViewId);

            // Each view id is written as its own repeated ViewId element; order is kept on load.
            foreach (string id in ViewIds)
                XmlHelper.AddElement(xmlOut, "ViewId", id);

            if (outerTag)
                xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Returns null when outerTag is set and no Rule child exists.
        /// </summary>
        public static CommandRule LoadFromXml(XmlNode xmlIn, bool outerTag)
        {
            if (outerTag)
                xmlIn = xmlIn["Rule"];

            if (xmlIn == null)
                return null;

            string name = XmlHelper.LoadElementString(xmlIn, "Name", null);

            bool or = XmlHelper.LoadElementInt(xmlIn, "Or", 0) == 1;

            List<string> viewIds = new List<string>();

            List<RuleExpression> expressions = new List<RuleExpression>();

            XmlNodeList expressionList = xmlIn.SelectNodes("child::Expression");

            if (expressionList != null)
            {
                foreach (XmlNode node in expressionList)
                    expressions.Add(RuleExpression.LoadFromXml(node, false));
            }

            // LEGACY: Indicate whether to perform an automatic trigger (fallback in case that no trigger type is specified)
            bool autoTrigger = XmlHelper.LoadElementBool(xmlIn, "AutoTrigger", false);

            // New Trigger type that subsumes storing of the boolean AutoTrigger
            // If autoTrigger is true and old bool AutoTrigger is specified, we should specify StartTimeAndEndType
            AutoTriggerType autoTriggerType = XmlHelper.LoadElementEnum<AutoTriggerType>(xmlIn, "AutoTriggerType", autoTrigger ? AutoTriggerType.StartTimeAndEndTime : AutoTriggerType.None);

            // the id of the command to jump into
            string focusViewId = XmlHelper.LoadElementString(xmlIn, "JumpToId", null);

            // view id's that belong to this rule
            expressionList = xmlIn.SelectNodes("child::ViewId");

            if (expressionList != null)
            {
                foreach (XmlNode node in expressionList)
                {
                    try
                    {
                        viewIds.Add(node.InnerText);
                    }
                    catch { } 
                }
            }

            // LEGACY: In case no focus view id is used, take the last view id in the list as the focus one
            if (focusViewId == null)
                focusViewId = viewIds.Count > 0 ? viewIds[viewIds.Count - 1] : string.Empty;

            // When JumpToId is absent the last view id becomes the focus, or an empty string if
            // there are no view ids.
            return new CommandRule(name, expressions, or, autoTriggerType, viewIds, focusViewId);
        }

        #endregion
    }
}
