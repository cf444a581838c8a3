/*
 * Holds the settings of a snapshot profile (interval length, snapshot length, section count,
 * condition validation and a snapshot cap per interval) together with a list of
 * SnapshotConditions, and reads and writes them as XML. UpdatePlaceholders keeps the inherited
 * placeholders list in step with the conditions. Each condition gets one
 * SnapshotConditionPlaceholderDefinition for Signal, plus one for each of Min, Max and Std whose
 * variable has type Placeholder, named after the condition. LoadFromXml sets a flag so that the
 * next UpdatePlaceholders, for example through ForceUpdatePlaceholders, first reconnects loaded
 * definitions to the loaded conditions by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using qualelia.Utility;
using cytaRio.Shared.Inspectra;
using System.ComponentModel;

namespace cytaRio.Shared
{
	public class SnapshotProfile : ProfileWithPlaceholders
	{
		public SnapshotProfile()
			: base(ProfileBaseType.Snapshot)
		{
			Conditions = new BindingList<SnapshotCondition>();

			IntervalSizeMinutes = DefaultIntervalSizeMinutes;
			SnapshotSizeSeconds = DefaultSnapshotSizeSeconds;
			NumberOfSections = DefaultNumberOfSections;
			MaxSnapshotsPerInterval = DefaultMaxSnapshotsPerInterval;

			ConditionValidation = ConditionValidation.Snapshot;
		}

		public BindingList<SnapshotCondition> Conditions { get; }

		public const int DefaultIntervalSizeMinutes = 120;
		public const int MaxIntervalSizeMinutes = 1440;
		public int IntervalSizeMinutes { get; set; }

		public const int DefaultSnapshotSizeSeconds = 300;
		public const int MaxSnapshotSizeSeconds = 3600;
		public int SnapshotSizeSeconds { get; set; }

		public const int DefaultNumberOfSections = 10;
		public const int MaxNumberOfSections = 100;
		public int NumberOfSections { get; set; }

		public ConditionValidation ConditionValidation { get; set; }
		public const ConditionValidation DefaultConditionValidation = ConditionValidation.Snapshot;

		public const int DefaultMaxSnapshotsPerInterval = 1;
		public const int MaxMaxSnapshotsPerInterval = 100;
		public int MaxSnapshotsPerInterval { get; set; }

		protected override ProfileBase CreateNewProfile()
		{
			return new SnapshotProfile();
		}

		/// <summary>
		/// Matches by condition reference and function, and returns the first such definition or
		/// null.
		/// </summary>
		SnapshotConditionPlaceholderDefinition GetPlaceholderDefinition(SnapshotCondition cond, VariableFunction vf)
		{
			return placeholders.OfType<SnapshotConditionPlaceholderDefinition>()
				.FirstOrDefault(pd => pd.Condition == cond && pd.Function == vf);
		}

		///<summary>
		/// If true, each additional SnapshotCondition also automatically gets its basic placeholders, so it can
		/// be used in formulas and so on.
		///</summary>
		protected override bool IsSpecificPlaceholderDefault => true;

		/// <summary>
		/// Forces an update of the placeholders because we might be in a deserialized state,
		/// before watching is started.
		/// </summary>
		public void ForceUpdatePlaceholders()
		{
			UpdatePlaceholders();
		}

		/// <summary>
		/// Set by LoadFromXml and cleared by the first UpdatePlaceholders that uses it.
		/// </summary>
		bool bLinkConditions;
		protected override void UpdatePlaceholders()
		{
			if (bLinkConditions)
			{
				bLinkConditions = false;
				foreach (var placeholder in placeholders.OfType<SnapshotConditionPlaceholderDefinition>())
				{
					// Definitions read from XML carry no Condition, because it is not saved. They
					// are linked again by name: function Max with placeholder string "Temp: max"
					// finds the condition named "Temp". If no name matches, Condition is null and
					// the definition is replaced further down. With duplicate condition names, the
					// first condition wins.
					placeholder.Condition = Conditions.FirstOrDefault(el => placeholder.PlaceholderString == el.GetPlaceholderName(placeholder.Function));
				}
			}

			List<PlaceholderDefinition> valids = new List<PlaceholderDefinition>();
			foreach (var condition in Conditions)
			{
				// GetVariable returns null for Signal, so every condition always gets a Signal
				// placeholder; Min, Max and Std get one only when their variable is a placeholder.
				foreach (var fun in new[] { VariableFunction.Signal, VariableFunction.Min, VariableFunction.Max, VariableFunction.Std })
				{
					var var = condition.GetVariable(fun);
					if (var == null || var.Type == VariableType.Placeholder)
					{
						var placeholder = GetPlaceholderDefinition(condition, fun);
						if (placeholder == null)
						{
							placeholder = new SnapshotConditionPlaceholderDefinition(fun, condition);
							placeholders.Add(placeholder);
						}
						// Refreshed on each pass, so renaming a condition renames its
						// placeholders.
						placeholder.PlaceholderString = condition.GetPlaceholderName(fun);
						valids.Add(placeholder);
					}
				}
			}

			//remove invalid vars
			for (int i = placeholders.Count - 1; i >= 0; i--)
			{
				// Walking from the end keeps RemoveAt from shifting entries that are still to be
				// visited. Any entry not collected above is dropped, including unlinked
				// definitions and placeholders of other types.
				if (!valids.Contains(placeholders[i]))
				{
					placeholders.RemoveAt(i);
				}
			}
			// Runs only after the list holds exactly the valid definitions.
			base.UpdatePlaceholders();
		}

		internal override XmlElement SaveToXml(XmlDocument doc, bool bHash, bool bFull)
		{
			XmlElement profileElement = base.SaveToXml(doc, bHash, bFull);

			XmlHelper.AddElement(profileElement, nameof(IntervalSizeMinutes), IntervalSizeMinutes);
			XmlHelper.AddElement(profileElement, nameof(SnapshotSizeSeconds), SnapshotSizeSeconds);
			XmlHelper.AddElement(profileElement, nameof(NumberOfSections), NumberOfSections);
			// Stored as its integer value.
			XmlHelper.AddElement(profileElement, nameof(ConditionValidation), (int)ConditionValidation);
			XmlHelper.AddElement(profileElement, nameof(MaxSnapshotsPerInterval), MaxSnapshotsPerInterval);

			XmlElement condElements = doc.CreateElement("SnapshotConditions");
			profileElement.AppendChild(condElements);

			foreach (var condition in Conditions)
			{
				XmlElement condElement = doc.CreateElement("Condition");
				var temp = condition.SaveToXml(condElement, doc);
				condElements.AppendChild(temp);
			}
			return profileElement;
		}

		internal override void LoadFromXml(XmlNode profileNode, bool bCreateNewInternalId, bool bCheckVersionCompatibility)
		{
			// Current values act as defaults, so missing elements leave the constructor defaults
			// in place.
			IntervalSizeMinutes = XmlHelper.LoadElementInt(profileNode, nameof(IntervalSizeMinutes), IntervalSizeMinutes);
			SnapshotSizeSeconds = XmlHelper.LoadElementInt(profileNode, nameof(SnapshotSizeSeconds), SnapshotSizeSeconds);
			NumberOfSections = XmlHelper.LoadElementInt(profileNode, nameof(NumberOfSections), NumberOfSections);
			ConditionValidation = XmlHelper.LoadElementEnum(profileNode, nameof(ConditionValidation), ConditionValidation);
			MaxSnapshotsPerInterval = XmlHelper.LoadElementInt(profileNode, nameof(MaxSnapshotsPerInterval), MaxSnapshotsPerInterval);

			XmlNode condElements = profileNode["SnapshotConditions"];
			if (condElements == null)
			{
				// A missing SnapshotConditions element rejects the whole profile before the
				// existing conditions are cleared.
				throw new AlviTroException("InvalidIoConfigFile");
			}
			Conditions.Clear();
			var conditions = condElements.SelectNodes("child::Condition");
			if (conditions != null)
			{
				foreach (XmlNode n in conditions)
				{
					SnapshotCondition cond = new SnapshotCondition();
					cond.LoadFromXml(n);
					Conditions.Add(cond);
				}
				// Set before base.LoadFromXml runs, so the relinking is pending for the next
				// UpdatePlaceholders.
				bLinkConditions = true;
			}
			base.LoadFromXml(profileNode, bCreateNewInternalId, bCheckVersionCompatibility);
		}

		/// <summary>
		/// Ignores bSpecificPlaceholder and always yields a Signal definition with no condition;
		/// the definition's own LoadFromXml then restores the saved Function.
		/// </summary>
		protected override PlaceholderDefinition CreatePlaceholderDefinition(bool bSpecificPlaceholder)
		{
			return new SnapshotConditionPlaceholderDefinition(VariableFunction.Signal);
		}

		/// <summary>
		/// Loads without creating a new internal id and without checking version compatibility.
		/// </summary>
		public override void LoadFromXmlWithReuse(XmlNode profileNode)
		{
			LoadFromXml(profileNode, false, false);
		}
	}


	public class SnapshotCondition
	{
		public SnapshotCondition()
		{
			Name = string.Empty;
			Active = true;
			MinVariable = new Variable();
			MaxVariable = new Variable();
			StdVariable = new Variable();
		}

		public string Name { get; set; }
		public bool Active { get; set; }

		public Variable MinVariable { get; set; }
		public Variable MaxVariable { get; set; }
		public Variable StdVariable { get; set; }

		/// <summary>
		/// Only Min, Max and Std have variables; Signal and any other function give null.
		/// </summary>
		public Variable GetVariable(VariableFunction f)
		{
			switch (f)
			{
				case VariableFunction.Min: return MinVariable;
				case VariableFunction.Max: return MaxVariable;
				case VariableFunction.Std: return StdVariable;
				default: return null;
			}
		}

		/// <summary>
		/// For a condition named "Pump", Min gives "Pump: min", and Signal or any other function
		/// gives "Pump".
		/// </summary>
		public string GetPlaceholderName(VariableFunction f)
		{
			switch (f)
			{
				case VariableFunction.Min: return Name + ": min";
				case VariableFunction.Max: return Name + ": max";
				case VariableFunction.Std: return Name + ": std";
				default: return Name;
			}
		}

		public XmlElement SaveToXml(XmlElement e, XmlDocument pDoc)
		{
			XmlHelper.AddElement(e, nameof(Name), Name);
			XmlHelper.AddElement(e, nameof(Active), Active);

			XmlElement child = pDoc.CreateElement(nameof(MinVariable));
			MinVariable.SaveToXml(child);
			e.AppendChild(child);

			child = pDoc.CreateElement(nameof(MaxVariable));
			MaxVariable.SaveToXml(child);
			e.AppendChild(child);

			child = pDoc.CreateElement(nameof(StdVariable));
			StdVariable.SaveToXml(child);
			e.AppendChild(child);

			return e;
		}

		public void LoadFromXml(XmlNode pElement)
		{
			// A missing Name becomes empty, while a missing Active keeps its current value.
			Name = XmlHelper.LoadElementString(pElement, nameof(Name), "");
			Active = XmlHelper.LoadElementBool(pElement, nameof(Active), Active);

			MinVariable.LoadFromXml(pElement[nameof(MinVariable)]);
			MaxVariable.LoadFromXml(pElement[nameof(MaxVariable)]);
			StdVariable.LoadFromXml(pElement[nameof(StdVariable)]);
		}
	}

	/// <summary>
	/// Numeric placeholder tied to one condition and function; Function is saved, Condition is not
	/// and is restored by SnapshotProfile's relinking.
	/// </summary>
	public class SnapshotConditionPlaceholderDefinition : PlaceholderDefinition
	{
		public SnapshotConditionPlaceholderDefinition(VariableFunction vf, SnapshotCondition condition = null)
			: base(PlaceholderValueType.Numeric)
		{
			Function = vf;
			Condition = condition;
		}

		public override bool IsSpecificPlaceholder => true;

		public SnapshotCondition Condition { get; set; }
		public VariableFunction Function { get; private set; }

		internal override XmlElement SaveToXml(XmlDocument pDoc)
		{
			XmlElement result = base.SaveToXml(pDoc);
			XmlHelper.AddElementEnum(result, nameof(Function), Function);
			return result;
		}

		internal override void LoadFromXml(XmlNode placeholderNode)
		{
			base.LoadFromXml(placeholderNode);
			Function = XmlHelper.LoadElementEnum(placeholderNode, nameof(Function), Function);
		}
	}
}
