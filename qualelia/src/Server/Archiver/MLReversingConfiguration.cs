/*
 * Holds the settings of a reversing measurement level: pass bookkeeping, the pass limit, a module
 * offset and two flags, layered over the shared MLConfiguration data. The MaxPasses and
 * ModuleOffset setters clamp their values, and loading goes through the setters, so out-of-range
 * XML values are clamped as well. Saving writes this class's elements inside its own element, with
 * the base settings nested in it. Loading reads the same split back. The version number starts
 * from the base number and is then adjusted by the flags in use.
 */
using qualelia.Utility;
using System;
using System.Xml;

namespace qualelia.Server.Archiver
{
	[Serializable]
	public class MLReversingConfiguration : MLConfiguration
	{
		public const string XmlName = "MLReversingConfiguration";
		protected SignalId passNumber;
		protected int maxPasses;
		protected int moduleOffset;
		protected SignalId lastPass;
		protected bool bCombined;

		public MLReversingConfiguration(int index, QdrLevelConfiguration qdrLevel)
			: base(index, qdrLevel)
		{
			passNumber = SignalId.Unassigned;
			// Five passes by default, which is also the default NrSubMLs count.
			maxPasses = 5;
			lastPass = SignalId.Unassigned;
			estimatedElongation = 50;
			moduleOffset = 10000;
			bCombined = false;
		}

		/// <summary>
		/// Values below 2 are raised to 2, so setting 1 or -3 stores 2. NrSubMLs reports this same
		/// value.
		/// </summary>
		public int MaxPasses { get { return maxPasses; } set { maxPasses = Math.Max(2, value); } }
		public SignalId PassNumber { get { return passNumber; } set { passNumber = value; } }
		public SignalId LastPass { get { return lastPass; } set { lastPass = value; } }
		/// <summary>
		/// Clamped to 1..300000: 0 becomes 1 and 500000 becomes 300000.
		/// </summary>
		public int ModuleOffset { get { return moduleOffset; } set { moduleOffset = Math.Max(1, Math.Min(300000, value)); } }
		public bool Combined { get { return bCombined; } set { bCombined = value; } }
		public bool SkipMissingPasses { get; set; }

		public override int NrSubMLs { get { return maxPasses; } }

		public override MLType MLType { get { return MLType.Reversing; } }

		public override void SaveToXml(XmlWriter xmlOut, bool bFull, ArchiverConfiguration config, bool bAddVersionCompat)
		{
			xmlOut.WriteStartElement(XmlName);
			if (bAddVersionCompat)
				AddVersionCompatibility(xmlOut);
			XmlHelper.AddElement(xmlOut, "PassNumber", PassNumber);
			XmlHelper.AddElement(xmlOut, "MaxPasses", MaxPasses);
			XmlHelper.AddElement(xmlOut, "LastPass", LastPass);
			XmlHelper.AddElement(xmlOut, "ModuleOffset", ModuleOffset);
			XmlHelper.AddElement(xmlOut, "Combined", Combined);
			// Written only when true. Loading falls back to the current value, false by default,
			// when the element is absent.
			if (SkipMissingPasses)
				XmlHelper.AddElement(xmlOut, "SkipMissingPasses", SkipMissingPasses);
			// The base settings go inside this element with bAddVersionCompat false, so version
			// compatibility is written at most once, above.
			base.SaveToXml(xmlOut, bFull, config, false);

			xmlOut.WriteEndElement(); //end of reversing ML
		}

		public override void LoadFromXml(ArchiverConfiguration archConfig, XmlNode mlNode, int version, bool bCheckVersionCompatibility)
		{
			PassNumber = XmlHelper.LoadElementSignalId(mlNode, "PassNumber", PassNumber);
			MaxPasses = XmlHelper.LoadElementInt(mlNode, "MaxPasses", MaxPasses);
			LastPass = XmlHelper.LoadElementSignalId(mlNode, "LastPass", LastPass);
			ModuleOffset = XmlHelper.LoadElementInt(mlNode, "ModuleOffset", ModuleOffset);
			Combined = XmlHelper.LoadElementBool(mlNode, "Combined", Combined);
			SkipMissingPasses = XmlHelper.LoadElementBool(mlNode, "SkipMissingPasses", SkipMissingPasses);
			// The base reads from the nested child element named MLConfiguration.XmlName, which
			// matches how SaveToXml nests it.
			base.LoadFromXml(archConfig, mlNode[MLConfiguration.XmlName], version, bCheckVersionCompatibility);
		}

		public override bool IsSame(ArchiverLevelConfiguration level)
		{
			var reverse = level as MLReversingConfiguration;
			if (reverse == null)
				return false;
			if (PassNumber != reverse.PassNumber)
				return false;
			if (MaxPasses != reverse.MaxPasses)
				return false;
			if (ModuleOffset != reverse.ModuleOffset)
				return false;
			if (LastPass != reverse.LastPass)
				return false;
			if (Combined != reverse.Combined)
				return false;
			if (SkipMissingPasses != reverse.SkipMissingPasses)
				return false;

			return base.IsSame(level);
		}

		internal override int GetVersionCompatibilityNumber(bool bLoading)
		{
			int n = base.GetVersionCompatibilityNumber(bLoading);
			if (bLoading)
			{
				// When loading, the result depends only on the base number and 8.11.0. The
				// Combined and SkipMissingPasses checks below shape only the number used for
				// saving.
				return VersionCompatibility.UpdateNumber(n, 8, 11, 0);
			}
			else if (Combined)
			{
				n = VersionCompatibility.UpdateNumber(n, 7, 1, 0);
			}
			if (SkipMissingPasses)
				n = VersionCompatibility.UpdateNumber(n, 8, 11, 0);

			return n;
		}
	}
}
