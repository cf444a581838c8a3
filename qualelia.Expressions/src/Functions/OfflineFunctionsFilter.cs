/*
 * Process-wide filter that a static constructor builds once. It allows every table function except
 * those returned as diagnose functions, plus every operator and unary minus. IsAllowed then
 * matches a name against this list.
 */
using System;
using System.Collections.Generic;

namespace qualelia.Expressions.Functions
{
	public class OfflineFunctionsFilter : IFilterFunctions
	{
		public static OfflineFunctionsFilter Instance;

		static OfflineFunctionsFilter()
		{
			Instance = new OfflineFunctionsFilter();

			List<FunctionInfo> diagFunctions = FunctionTable.GetDiagnoseFunctions();
			foreach(FunctionInfo f in FunctionTable.Functions)
			{
				if (!diagFunctions.Contains(f))
				{
					Instance.AllowedFunctionNames.Add(f.Name);
				}
			}

			foreach (FunctionInfo fi in FunctionTable.Operators)
			{
				Instance.AllowedFunctionNames.Add(fi.Name);
			}

			Instance.AllowedFunctionNames.Add(FunctionTable.UnaryMinInfo.Name);
		}

		/// <summary>
		/// Filled only by the static constructor for Instance. Other instances start empty and
		/// allow nothing unless a subclass adds names.
		/// </summary>
		protected readonly List<string> AllowedFunctionNames = new List<string>(); 
		
		public OfflineFunctionsFilter()
		{ }

		public virtual bool IsAllowed(string functionName)
		{
			foreach (string name in AllowedFunctionNames)
			{
				// An ordinal, case-sensitive match checked linearly against every allowed name.
				if (name == functionName)
					return true;
			}
			return false;
		}
	}

}//namespace
