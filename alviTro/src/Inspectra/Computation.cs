/*
 * Represents one computed signal: an expression together with a number, name, unit, an
 * `IntermediateResult` flag and an `Analog` flag that decides whether it is compiled and looked up
 * as an analog or a digital signal. `Compile` uses the same function whitelist as combinations and
 * passes `!Analog` to the compiler. The placeholder helpers compile the expression and collect its
 * placeholder names, dropping duplicates. `IsUsed` is always true, so filters based on use never
 * skip a computation. XML does not store `Analog`; whoever loads a computation supplies it.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using qualelia.Utility;

namespace cytaRio.Shared.Inspectra
{
    public class Computation : INameAndNumber
    {
        public ExpressionInfo ExpressionInfo { get; set; }
        public bool Analog { get; set; }
        public string Unit { get; set; }
        public bool IntermediateResult { get; set; }
        /// <summary>
        /// A fresh computation is analog, has number -1 and an empty expression. An XML load
        /// without an `Expression` element sets "0" instead.
        /// </summary>
        public Computation()
        {
            ExpressionInfo = new ExpressionInfo(null, string.Empty);
            Analog = true;
            Number = -1;
            Name = String.Empty;
            Unit = string.Empty;
            IntermediateResult = false;
        }

        /// <summary>
        /// Returns the placeholder names of this computation's expression. The call compiles the
        /// expression as a side effect, without installing a function filter.
        /// </summary>
        public List<string> GetPresentPlaceholderStrings(CExpressionCompilerBase expressionCompiler)
        {
            List<string> result = new List<string>();
            GetPresentPlaceholderStrings(expressionCompiler, ExpressionInfo, result);
            return result;
        }

        /// <summary>
        /// Any compile exception is swallowed. A failed compile or a missing compiled tree leaves
        /// `result` unchanged.
        /// </summary>
        private static void GetPresentPlaceholderStrings(CExpressionCompilerBase expressionCompiler, ExpressionInfo expressionInfo, List<string> result)
        {
            try
            {
                expressionCompiler.CompileExpression(expressionInfo, false, true);
                if ((expressionInfo.Errorpos < 0) && (expressionInfo.CompiledExpression != null))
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

        private static List<string> GetPresentPlaceholderStrings(qualelia.Expressions.IExpressionItem item)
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

        /// <summary>
        /// The compiler's filter is set only for this call and reset to null afterwards. `!Analog`
        /// is passed as the second compile argument, so analog and digital computations compile
        /// differently.
        /// </summary>
        public void Compile(CExpressionCompilerBase compiler)
        {
            compiler.FilterFunctions = CCombinationFunctions.Instance;
            compiler.CompileExpression(ExpressionInfo, !Analog, true);
            compiler.FilterFunctions = null;
        }

        public void PerformPlaceholderNameChanges(Dictionary<string, string> nameChanges)
        {
            ExpressionInfo.Expression = ExpressionPlaceholderNameChanger.ChangePlaceholderNames(ExpressionInfo.Expression, nameChanges);
        }

        public bool PlaceholderNameChangesRequired(Dictionary<string, string> nameChanges)
        {
            if (ExpressionPlaceholderNameChanger.PlaceholderNameChangedRequired(ExpressionInfo.Expression, nameChanges))
                return true;
            return false;
        }

        /// <summary>
        /// `Analog` is not written. The containing profile keeps analog and digital computations
        /// under separate elements, which carry that flag instead.
        /// </summary>
        public virtual XmlElement SaveToXml(XmlDocument pDoc)
        {
            XmlElement compuationRoot = pDoc.CreateElement("Computation");

            XmlHelper.AddElement(compuationRoot, "Number", Number);
            XmlHelper.AddElement(compuationRoot, "Name", Name);
            XmlHelper.AddElement(compuationRoot, "Expression", ExpressionInfo.Expression);
            XmlHelper.AddElement(compuationRoot, "Unit", Unit);
            XmlHelper.AddElement(compuationRoot, "IntermediateResult", IntermediateResult);
            return compuationRoot;
        }

        /// <summary>
        /// `bAnalog` comes from the caller because the node does not hold it. A missing
        /// `Expression` element gives "0", and a missing `IntermediateResult` element gives false.
        /// </summary>
        public virtual void LoadFromXml(XmlNode computationNode, bool bAnalog)
        {
            Analog = bAnalog;
            Number = XmlHelper.LoadElementInt(computationNode, "Number");
            Name = XmlHelper.LoadElementString(computationNode, "Name");
            ExpressionInfo.Expression = XmlHelper.LoadElementString(computationNode, "Expression", "0");
            Unit = XmlHelper.LoadElementString(computationNode, "Unit", string.Empty);
            IntermediateResult = XmlHelper.LoadElementBool(computationNode, "IntermediateResult", false);
        }

        #region INameAndNumber Members

        public int Number { get; set; }

        public string Name { get; set; }

        #endregion

        #region IPlaceholderUser Members
        /// <summary>
        /// Always true. Loops that skip unused items therefore never skip a computation.
        /// </summary>
        public bool IsUsed => true;

        /// <summary>
        /// Returns the expression only when the requested type matches the kind of computation. For
        /// example, an analog computation answers `AnalogSignal` and returns null for
        /// `DigitalSignal`.
        /// </summary>
        public ExpressionInfo GetExpressionInfo(SpecialPlaceholderType placeholderType)
        {
            if ((placeholderType == SpecialPlaceholderType.AnalogSignal) && Analog)
                return ExpressionInfo;
            if ((placeholderType == SpecialPlaceholderType.DigitalSignal) && !Analog)
                return ExpressionInfo;
            return null;
        }

        #endregion IPlaceholderUser Members
	}
}
