/*
 * Represents a numbered, named marker whose only expression is a center frequency, held in an
 * ExpressionInfo that starts as "0". The marker round-trips through XML with SaveToXml and
 * LoadFromXml, and Clone uses that same round trip to build a copy. The placeholder helpers
 * compile the center expression with a compiler the caller supplies and collect the placeholder
 * strings it references. The rename helpers rewrite the text of that same expression. Ordering
 * uses MarkerNumber alone, while EqualsNotOverride compares the number, the center expression
 * text, the used flag and the name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using cytaRio.Shared.Properties;
using qualelia;
using qualelia.Expressions;
using qualelia.Logging;
using qualelia.Processing;
using qualelia.Processing.Runtime;
using qualelia.Utility;


namespace cytaRio.Shared.Inspectra
{
    [Serializable, Obfuscation]
    public class CInspectraMarker : INameAndNumber, IComparable<CInspectraMarker>
    {
        private string name;
        private int markerNumber;
        private bool isUsed;
        private ExpressionInfo centerFreq;

        public CInspectraMarker(string markerName, int markerNumber)
        {
            // Both constructors go through HelpConstruction, so name is not null when MarkerName's
            // setter calls Equals on it, and centerFreq exists before any expression accessor is
            // used.
            HelpConstruction();
            name = markerName;
            this.markerNumber = markerNumber;
        }

        public CInspectraMarker()
        {
            HelpConstruction();
        }

        #region INameAndNumber Members

        public virtual string Name
        {
            get { return name; }
        }

        public virtual int Number
        {
            get { return markerNumber; }
        }

        /// <summary>
        /// Only the CenterFreq placeholder type maps to an expression; every other type yields
        /// null.
        /// </summary>
        public virtual ExpressionInfo GetExpressionInfo(SpecialPlaceholderType placeholderType)
        {
            switch (placeholderType)
            {
                case SpecialPlaceholderType.CenterFreq:
                    return centerFreq;
            }
            return null;
        }

        #endregion

        public void HelpConstruction()
        {            
            name = "";
            markerNumber = 0;
            
            // Each instance gets its own ExpressionInfo, so two markers share one only if
            // CenterExpressionInfo is assigned from outside.
            centerFreq = new ExpressionInfo(null, "0");
        }

        public string MarkerName 
        { 
            get { return name; } 
            set 
            { 
                if (!name.Equals(value)) 
                {                     
                    name = value; 
                } 
            } 
        }

        public int MarkerNumber { get { return markerNumber; } set { markerNumber = value; } }

        public virtual bool IsUsed { get { return isUsed; } set { isUsed = value; } }

        public ExpressionInfo CenterExpressionInfo { get { return centerFreq; } set { centerFreq = value; } }
        /// <summary>
        /// Reads and writes the text inside the current ExpressionInfo, so a value set here is seen
        /// by any holder of that same object.
        /// </summary>
        public string CenterExpressionString { get { return centerFreq.Expression; } set { centerFreq.Expression = value; } }

        public virtual XmlElement SaveToXml(XmlDocument pDoc)
        {
            XmlElement marker = pDoc.CreateElement("Marker");

            marker.AddElement("MarkerNumber", markerNumber);
            marker.AddElement("MarkerName", name);           
            marker.AddElement("IsUsed", isUsed);

            // Only the expression text is written; the compiled state is not saved.
            marker.AddElement("CenterFreq", centerFreq.Expression);
            
            return marker;
        }

        public virtual void LoadFromXml(XmlNode markerNode)
        {
            markerNumber = markerNode.LoadElementInt("MarkerNumber");
            name = markerNode.LoadElementString("MarkerName");
            isUsed = XmlHelper.LoadElementBool(markerNode, "IsUsed");

            // A missing CenterFreq element falls back to "0", the same value HelpConstruction
            // sets, and the text goes into the existing ExpressionInfo rather than a new one.
            centerFreq.Expression = XmlHelper.LoadElementString(markerNode, "CenterFreq", "0");
        }

        /// <summary>
        /// Orders by MarkerNumber alone, ascending. If this marker is numbered 3, another numbered
        /// 5 gives -1 and one numbered 1 gives 1; equal numbers give 0 even when the names differ.
        /// </summary>
        public virtual int CompareTo(CInspectraMarker obj)
        {
            if (obj.MarkerNumber > this.MarkerNumber)
            {
                return -1;
            }
            else if (obj.MarkerNumber < this.MarkerNumber)
            {
                return 1;
            }

            return 0;
        }

        public bool EqualsNotOverride(object obj)
        {
            if (obj == null)
                return false;

            CInspectraMarker iMarker = obj as CInspectraMarker;
            if (iMarker == null)
                return false;

            if (iMarker.MarkerNumber != markerNumber)
                return false;

            // Center expressions are compared by their text, not as ExpressionInfo objects.
            if (!this.centerFreq.Expression.Equals(iMarker.CenterExpressionInfo.Expression))
                return false;          

            if (isUsed != iMarker.IsUsed)
                return false;
            if (name != iMarker.MarkerName)
                return false;     

            return true;
        }

        public List<string> GetPresentPlaceholderStrings(CExpressionCompilerBase expressionCompiler, bool onlyUsed)
        {
            List<string> placeholders = new List<string>();
            GetPresentPlaceholderStrings(expressionCompiler, CenterExpressionInfo, placeholders); 
            return placeholders;
        }

        private static void GetPresentPlaceholderStrings(
            CExpressionCompilerBase expressionCompiler,
            ExpressionInfo expressionInfo,
            List<string> result)
        {
            try
            {
                // Compiles into expressionInfo itself, so its Errorpos and CompiledExpression
                // reflect this call. Any exception is caught, and result keeps only the entries it
                // already had.
                expressionCompiler.CompileExpression(expressionInfo, false, true);
                // Placeholders are read only when compiling left Errorpos negative and produced an
                // expression tree.
                if (expressionInfo.Errorpos < 0 && expressionInfo.CompiledExpression != null)
                {
                    var usedPlaceholders = GetPresentPlaceholderStrings(expressionInfo.CompiledExpression);
                    foreach (var usedPlaceholder in usedPlaceholders)
                    {
                        // Strings already in result are skipped, so calling this for several
                        // expressions yields each string once.
                        if (!result.Contains(usedPlaceholder))
                        {
                            result.Add(usedPlaceholder);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private static List<string> GetPresentPlaceholderStrings(IExpressionItem item)
        {
            var result = new List<string>();
            var placeholders = new HashSet<string>();
            // The compiled tree fills a set, so the returned list has no duplicates and its order
            // follows the set's enumeration.
            item.GetPlaceholders(placeholders);
            foreach (var placeholder in placeholders)
            {
                if (!result.Contains(placeholder))
                {
                    result.Add(placeholder);
                }
            }
            return result;
        }

        public void PerformPlaceholderNameChanges(Dictionary<string, string> nameChanges)
        {
            // Rewrites the center expression text from the old-to-new name map; CompiledExpression
            // is not touched here.
            centerFreq.Expression = ExpressionPlaceholderNameChanger.ChangePlaceholderNames(centerFreq.Expression, nameChanges);
        }

        public bool PlaceholderNameChangesRequired(Dictionary<string, string> nameChanges)
        {
            if (ExpressionPlaceholderNameChanger.PlaceholderNameChangedRequired(centerFreq.Expression, nameChanges))
                return true;
            return false;
        }

        public void Compile(CExpressionCompilerBase compiler)
        {
            compiler.CompileExpression(CenterExpressionInfo, false, true);
        }

        public void GetAllExpressionInfos(List<ExpressionInfo> expressionInfos)
        {
            expressionInfos.Add(centerFreq);
        }

        public override string ToString()
        {
            // An unnamed marker shows the localized marker word plus its number; number 4, for
            // example, gives that word followed by " 4".
            if (string.IsNullOrEmpty(name))
                return Resources.Marker + ' ' + MarkerNumber.ToString();
            else
                return MarkerName;
        }

        public virtual CInspectraMarker Clone()
        {
            // Cloning goes through XML, so the copy keeps the ExpressionInfo that its own
            // HelpConstruction created, and only the four saved values carry over. The XmlDocument
            // is used only to create the element, which is never appended to it.
            CInspectraMarker clone = new CInspectraMarker();
            XmlDocument dummy = new XmlDocument();
            XmlNode markerNode = SaveToXml(dummy);
            clone.LoadFromXml(markerNode);
            return clone;
        }
    }
}
