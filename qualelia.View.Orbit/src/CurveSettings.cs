/*
 * Holds the display and buffering options of one curve in the orbit view, in orbit or circle mode,
 * and moves them between the shared registry section, XML and property dialogs. Each CurveSettings
 * owns one SpecificSettings object chosen by mode, an orbit or a circle variant, and its load,
 * save, clone and comparison methods handle the common fields first and then delegate to that
 * object. All instances read and write the same "Curve" registry section, so registry values act
 * as defaults for new curves. XML keeps each curve's own values, including name, axes and draw
 * position. Comparisons are split into a visual and a non-visual group so callers can tell which
 * kind of change occurred.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using qualelia.View.Orbit.Dialogs;
using qualelia.View.Utility;
using qualelia.View.Utility.Properties;
using Standard = Icons.Gui.Standard;
using cytaRio.Shared;
using cytaRio.Shared.Inspectra;

namespace qualelia.View.Orbit
{
	/// <summary>
	/// Settings of one curve. ColorIndex and LegendName expose ColorIndexOrbit and Name to the item
	/// interfaces.
	/// </summary>
	internal class CurveSettings : RegistrySettings, IItemSettingsWithColorIndex, IItemSettings
	{
		/// <summary>
		/// Builds a new curve with registry defaults, then replaces the initial name set by Init
		/// with one from AcManager.GetAvailableName for the item type that matches the mode. Init
		/// must run first, or its initial name would overwrite the available one.
		/// </summary>
		public CurveSettings(AcSettings acSettings, OrbitView.ViewMode mode)
			: base(mode)
		{
			Init(0);
			Name = AcManager.GetAvailableName(acSettings, (Mode == OrbitView.ViewMode.Orbit) ? typeof(ItemOrbitCurve) : typeof(ItemCircleCurve));
		}

		/// <summary>
		/// Builds curve number 'number'. Its name comes from AcManager.GetInitialName with that
		/// number, and the other persisted fields come from the registry.
		/// </summary>
		public CurveSettings(int number, OrbitView.ViewMode mode)
			: base(mode)
		{
			Init(number);
		}

		/// <summary>
		/// Registry section shared by CurveSettings and both SpecificSettings variants. All three
		/// classes write here, so their key names must stay distinct or one class would overwrite
		/// another's values.
		/// </summary>
		public const string section = "Curve";

		public SpecificSettings SpecificSettings { get; set; }

		public string Name { get; set; }

		public bool ImproveVisibilityOfCurves { get; set; }

		/// <summary>
		/// Interface view of ColorIndexOrbit; both names read and write the same value.
		/// </summary>
		public int ColorIndex
		{
			get { return ColorIndexOrbit; }
			set { ColorIndexOrbit = value; }
		}

		public int ColorIndexOrbit { get; set; }

		public const int DefaultColorIndexOrbit = 0;

		public int PenWidthOrbit { get; set; }

		public const int DefaultPenWidthOrbit = 1;

		public bool ShowOrbitOrCircle { get; set; }

		public int BufferSize { get; set; }

		public const int DefaultBufferSize = 100;

		/// <summary>
		/// The skipping settings are persisted in both registry and XML, and they count as
		/// non-visual in the comparisons.
		/// </summary>
		public bool EnableResultSkipping { get; set; }

		public int NrToSkip { get; set; }

		public const int DefaultNrToSkip = 4;

		/// <summary>
		/// XAxis, YAxis and DrawPosition are kept only in XML and copied by Clone. Registry loading
		/// never touches them, so a new curve starts with 0 for each.
		/// </summary>
		public int XAxis { get; set; }

		public int YAxis { get; set; }

		public int DrawPosition { get; set; }

		/// <summary>
		/// The legend text is the curve name, so renaming a curve also changes its legend.
		/// </summary>
		public string LegendName
		{
			get { return Name; }
		}

		/// <summary>
		/// Creates the mode-specific settings object before LoadFromRegistry runs, because
		/// LoadFromRegistry ends by calling SpecificSettings.LoadFromRegistry and would fail on a
		/// null object. Mode is already set by the base constructor at this point.
		/// </summary>
		private void Init(int number)
		{
			DrawPosition = 0;

			if (Mode == OrbitView.ViewMode.Orbit)
			{
				SpecificSettings = new SpecificOrbitSettings();
				Name = AcManager.GetInitialName(typeof(ItemOrbitCurve), number);

			}
			else
			{
				SpecificSettings = new SpecificCircleSettings();
				Name = AcManager.GetInitialName(typeof(ItemCircleCurve), number);
			}

			LoadFromRegistry();
		}

		/// <summary>
		/// The constructor does all the registry reading, so this factory only returns a new
		/// instance for the given number and mode.
		/// </summary>
		public static CurveSettings LoadFromRegistry(int colorIndex, int number, OrbitView.ViewMode mode)
		{
			return new CurveSettings(number, mode);
		}

		/// <summary>
		/// Same as the previous factory, but names the curve with the name AcManager reports as
		/// available in acSettings.
		/// </summary>
		public static CurveSettings LoadFromRegistryWithAvailableName(int colorIndex, AcSettings acSettings, OrbitView.ViewMode mode)
		{
			return new CurveSettings(acSettings, mode);
		}

		/// <summary>
		/// Writes the common fields and then the variant's fields into the shared section. Name,
		/// axes and DrawPosition are not written, so the registry only holds values that serve as
		/// defaults for the next curve created.
		/// </summary>
		public void SaveToRegistry()
		{
			Profiler.WriteProfileInt(section, "penWidthOrbit", PenWidthOrbit);
			Profiler.WriteProfileInt(section, "colorIndexOrbit", ColorIndexOrbit);
			Profiler.WriteProfileBool(section, "showOrbit", ShowOrbitOrCircle);
			Profiler.WriteProfileBool(section, "improveVisibilityOfCurves", ImproveVisibilityOfCurves);
			Profiler.WriteProfileInt(section, "bufferSize", BufferSize);
			Profiler.WriteProfileInt(section, "nrToSkip", NrToSkip);
			Profiler.WriteProfileBool(section, "enableResultSkipping", EnableResultSkipping);
			SpecificSettings.SaveToRegistry();
		}

		/// <summary>
		/// Reads each common field with its default for a missing key. For example, an empty
		/// profile yields pen width 1, color index 0, buffer size 100 and 4 results to skip, with
		/// skipping off. The variant then loads its own keys.
		/// </summary>
		private void LoadFromRegistry()
		{
			PenWidthOrbit = Profiler.ReadProfileInt(section, "penWidthOrbit", DefaultPenWidthOrbit);
			ColorIndexOrbit = Profiler.ReadProfileInt(section, "colorIndexOrbit", DefaultColorIndexOrbit);
			ShowOrbitOrCircle = Profiler.ReadProfileBool(section, "showOrbit", true);
			ImproveVisibilityOfCurves = Profiler.ReadProfileBool(section, "improveVisibilityOfCurves", false);
			BufferSize = Profiler.ReadProfileInt(section, "bufferSize", DefaultBufferSize);
			NrToSkip = Profiler.ReadProfileInt(section, "nrToSkip", DefaultNrToSkip);
			EnableResultSkipping = Profiler.ReadProfileBool(section, "enableResultSkipping", false);
			SpecificSettings.LoadFromRegistry();
		}

		/// <summary>
		/// Starts from a registry-initialized instance, then replaces the variant object with one
		/// read from XML and overwrites each common field. A missing element falls back to the
		/// class constant, not to the registry value just read.
		/// </summary>
		public static CurveSettings LoadFromXml(XmlNode node, int number, OrbitView.ViewMode mode)
		{
			var cs = new CurveSettings(number, mode);

			// The variant is chosen by the mode argument alone; the node is not checked to see
			// which variant wrote it.
			if (mode == OrbitView.ViewMode.Orbit)
				cs.SpecificSettings = SpecificOrbitSettings.LoadFromXml(node);
			else
				cs.SpecificSettings = SpecificCircleSettings.LoadFromXml(node);

			// Name falls back to the initial name set by the constructor, so a node without a name
			// element still yields a named curve.
			cs.Name = XmlHelper.LoadElementString(node, "name", cs.Name);
			cs.XAxis = XmlHelper.LoadElementInt(node, "xAxis", 0);
			cs.YAxis = XmlHelper.LoadElementInt(node, "yAxis", 0);
			cs.PenWidthOrbit = XmlHelper.LoadElementInt(node, "penWidth", DefaultPenWidthOrbit);
			cs.ColorIndexOrbit = XmlHelper.LoadElementInt(node, "colorIndex", DefaultColorIndexOrbit);
			cs.ShowOrbitOrCircle = XmlHelper.LoadElementBool(node, "showOrbit", true);
			cs.ImproveVisibilityOfCurves = XmlHelper.LoadElementBool(node, "improveVisibilityOfCurves", false);
			cs.DrawPosition = XmlHelper.LoadElementInt(node, "drawPosition", 0);
			cs.BufferSize = XmlHelper.LoadElementInt(node, "bufferSize", DefaultBufferSize);
			cs.NrToSkip = XmlHelper.LoadElementInt(node, "nrToSkip", DefaultNrToSkip);
			cs.EnableResultSkipping = XmlHelper.LoadElementBool(node, "enableResultSkipping", false);
			return cs;
		}

		/// <summary>
		/// Element names here must match those read in LoadFromXml. The variant writes its elements
		/// into the same parent after these, so the two sets of names must not collide.
		/// </summary>
		public void SaveToXml(XmlWriter xmlOut)
		{
			XmlHelper.AddElement(xmlOut, "name", Name);
			XmlHelper.AddElement(xmlOut, "xAxis", XAxis);
			XmlHelper.AddElement(xmlOut, "yAxis", YAxis);
			XmlHelper.AddElement(xmlOut, "penWidth", PenWidthOrbit);
			XmlHelper.AddElement(xmlOut, "colorIndex", ColorIndexOrbit);
			XmlHelper.AddElement(xmlOut, "showOrbit", ShowOrbitOrCircle);
			XmlHelper.AddElement(xmlOut, "improveVisibilityOfCurves", ImproveVisibilityOfCurves);
			XmlHelper.AddElement(xmlOut, "drawPosition", DrawPosition);
			XmlHelper.AddElement(xmlOut, "bufferSize", BufferSize);
			XmlHelper.AddElement(xmlOut, "nrToSkip", NrToSkip);
			XmlHelper.AddElement(xmlOut, "enableResultSkipping", EnableResultSkipping);
			SpecificSettings.SaveToXml(xmlOut);
		}

		/// <summary>
		/// Constructing with number 0 reads the registry and sets an initial name, but the
		/// initializer then overwrites every field it lists. SpecificSettings is cloned rather than
		/// shared, so changes to the copy's variant do not reach this instance.
		/// </summary>
		public IItemSettings Clone()
		{
			return new CurveSettings(0, Mode)
			{
				Name = Name,
				DrawPosition = DrawPosition,
				XAxis = XAxis,
				YAxis = YAxis,
				PenWidthOrbit = PenWidthOrbit,
				ColorIndexOrbit = ColorIndexOrbit,
				ShowOrbitOrCircle = ShowOrbitOrCircle,
				ImproveVisibilityOfCurves = ImproveVisibilityOfCurves,
				SpecificSettings = SpecificSettings.Clone(),
				BufferSize = BufferSize,
				NrToSkip = NrToSkip,
				EnableResultSkipping = EnableResultSkipping
			};
		}

		/// <summary>
		/// Whether this equals another settings wheter only the visual settings are considered
		/// </summary>
		public bool EqualsVisualSettings(CurveSettings cs)
		{
			// Compares only the fields that affect drawing, then the variant's visual fields. The
			// argument is dereferenced at once, so it must not be null. Name, axes, buffer and
			// skip settings are left to EqualsNonVisualSettings.
			if (DrawPosition != cs.DrawPosition)
				return false;
			if (PenWidthOrbit != cs.PenWidthOrbit)
				return false;
			if (ColorIndexOrbit != cs.ColorIndexOrbit)
				return false;
			if (ShowOrbitOrCircle != cs.ShowOrbitOrCircle)
				return false;
			if (ImproveVisibilityOfCurves != cs.ImproveVisibilityOfCurves)
				return false;
			if (!SpecificSettings.EqualsVisualSettings(cs.SpecificSettings))
				return false;

			return true;
		}

		/// <summary>
		/// Whether this equals another settings where only the visual values are not considered
		/// </summary>
		public bool EqualsNonVisualSettings(CurveSettings cs)
		{
			// Checks name, axes, buffer size and skipping, then the variant's non-visual fields.
			// Together with EqualsVisualSettings, this covers every common field that Clone
			// copies.
			if (Name != cs.Name)
				return false;
			if (XAxis != cs.XAxis)
				return false;
			if (YAxis != cs.YAxis)
				return false;
			if (BufferSize != cs.BufferSize)
				return false;
			if (NrToSkip != cs.NrToSkip)
				return false;
			if (EnableResultSkipping != cs.EnableResultSkipping)
				return false;
			if (!SpecificSettings.EqualsNonVisualSettings(cs.SpecificSettings))
				return false;

			return true;
		}

		/// <summary>
		/// Does not build the dialog control. It passes DynamicViewPropertiesNode a factory that
		/// constructs the control with this instance itself, not a clone. Orbit profiles get the
		/// orbit control and icon. Every other profile type gets the circle control, with the teach
		/// icon only for OrbitTeach.
		/// </summary>
		public DynamicViewPropertiesNode CreatePropertiesNode(ControlDialogInfo info, ManagerSettings managerSettings, ProfileBaseType profileType)
		{
            Func<Control> createFunc;
            System.Drawing.Image img;
			if(profileType == ProfileBaseType.Orbit)
			{
                createFunc = () => { return new ControlCurvesOrbit(info, managerSettings, this); };
                img = Standard.Images.Orbit(16);
			}
			else
			{
                createFunc = () => { return new ControlCurvesCircle(info, managerSettings, this); };
                img = profileType == ProfileBaseType.OrbitTeach ? Resources.cycle_teach_wave_16 : Resources.cycle_expert_wave_16;
			}

            return new DynamicViewPropertiesNode(FDPropertiesForm.GetItemName(this), img, createFunc);
		}
	}

	/// <summary>
	/// Base of the mode-specific part of a curve's settings. Each variant handles its own keys in
	/// the shared Curve registry section, its own XML elements, and its own split into visual and
	/// non-visual equality.
	/// </summary>
	internal abstract class SpecificSettings : RegistrySettings
	{

		protected SpecificSettings(OrbitView.ViewMode mode)
			: base(mode)
		{
			// Id starts as an empty string, which is also the XML load default in both variants.
			Id = string.Empty;
		}

		public abstract void SaveToXml(XmlWriter xmlOut);

		public abstract SpecificSettings Clone();

		public abstract bool EqualsVisualSettings(SpecificSettings cs );
		public abstract bool EqualsNonVisualSettings(SpecificSettings cs);

		public string Id { get; set; }

		/// <summary>
		/// Full comparison: Id first, then both equality groups. For orbit settings this is the
		/// only check that includes Id, because the orbit equality methods do not compare it.
		/// Circle settings also compare Id in EqualsNonVisualSettings.
		/// </summary>
		public bool EqualsNotOverride(SpecificSettings s)
		{
			if (s.Id != Id)
				return false;

			if (!EqualsVisualSettings(s))
				return false;
            if (!EqualsNonVisualSettings(s))
                return false;

			return true;
		}

		public abstract void SaveToRegistry();

		public abstract void LoadFromRegistry();


	}

	/// <summary>
	/// Circle-mode variant: band display flags, the signal function used for the band curve, and
	/// that function's difference configuration.
	/// </summary>
	internal class SpecificCircleSettings : SpecificSettings
	{
		public SpecificCircleSettings()
			: base(OrbitView.ViewMode.Circle)
		{
			// DATA1 matches the registry default in GetBandCurveFunctionFromRegistry, while
			// LoadFromXml uses NONE when the element is missing.
			bandCurveFunction = InspectraAnalogSignalFunction.DATA1;
			// Created here so that Clone, SaveToXml and both load methods can call into the config
			// on a new instance.
			bandFunctionDifferenceConfig = new cytaRio.Shared.Inspectra.CurveData.DifferenceConfig();

			bDisplayBands = false;
			bDisplayLimitCurves = false;
		}

		protected InspectraAnalogSignalFunction bandCurveFunction;
		protected cytaRio.Shared.Inspectra.CurveData.DifferenceConfig bandFunctionDifferenceConfig;

		protected bool bDisplayBands;
		protected bool bDisplayLimitCurves;

		public bool DisplayBands
		{
			get
			{
				return bDisplayBands;
			}
			set
			{
				bDisplayBands = value;
			}
		}

		public bool DisplayLimitCurves
		{
			get
			{
				return bDisplayLimitCurves;
			}
			set
			{
				bDisplayLimitCurves = value;
			}
		}

		public InspectraAnalogSignalFunction BandCurveFunction
		{
			get
			{
				return bandCurveFunction;
			}
			set
			{
				bandCurveFunction = value;
			}
		}

		public cytaRio.Shared.Inspectra.CurveData.DifferenceConfig BandFunctionDifferenceConfig
		{
			get
			{
				return bandFunctionDifferenceConfig;
			}
			set
			{
				bandFunctionDifferenceConfig = value;
			}
		}

		/// <summary>
		/// The difference config is cloned, not shared, so the copy can change it independently.
		/// The enum and the flags are value types and copy directly.
		/// </summary>
		public override SpecificSettings Clone()
		{
			SpecificCircleSettings cs = new SpecificCircleSettings()
			{
				Id = Id,
				DisplayBands = DisplayBands,
				bandCurveFunction = bandCurveFunction,
				bandFunctionDifferenceConfig = bandFunctionDifferenceConfig.Clone(),
				DisplayLimitCurves = DisplayLimitCurves
			};

			return cs;
		}

		/// <summary>
		/// The band function is written as its integer value, and LoadFromXml casts it back. The
		/// difference config then adds its own elements after these.
		/// </summary>
		public override void SaveToXml(XmlWriter xmlOut)
		{
			XmlHelper.AddElement(xmlOut, "CircleId", Id);
			XmlHelper.AddElement(xmlOut, "DisplayBands", bDisplayBands);
			XmlHelper.AddElement(xmlOut, "BandCurveFunction", (Int32)bandCurveFunction);
			XmlHelper.AddElement(xmlOut, "DisplayLimitCurves", bDisplayLimitCurves);

			bandFunctionDifferenceConfig.SaveToXml(xmlOut);
		}

		/// <summary>
		/// A missing BandCurveFunction element gives NONE. After the initializer, the difference
		/// config created by the constructor is filled from the same node, so its elements share
		/// one parent with the circle elements.
		/// </summary>
		public static SpecificCircleSettings LoadFromXml(XmlNode node)
		{
			SpecificCircleSettings cs = new SpecificCircleSettings()
			{
				Id = XmlHelper.LoadElementString(node, "CircleId", String.Empty),
				bDisplayBands = XmlHelper.LoadElementBool(node, "DisplayBands", false),
				bandCurveFunction = (InspectraAnalogSignalFunction)XmlHelper.LoadElementInt(node, "BandCurveFunction", (int)InspectraAnalogSignalFunction.NONE),
				DisplayLimitCurves = XmlHelper.LoadElementBool(node, "DisplayLimitCurves", false)
			};

			cs.bandFunctionDifferenceConfig.LoadFromXml(node);	

			return cs;
		}

		/// <summary>
		/// Only DisplayLimitCurves counts as visual here; DisplayBands is compared in
		/// EqualsNonVisualSettings. Null or an orbit variant makes the as-cast yield null, so the
		/// result is false.
		/// </summary>
		public override bool EqualsVisualSettings(SpecificSettings cs)
		{
			SpecificCircleSettings setting = cs as SpecificCircleSettings;
			if (setting == null)
				return false;

			if (setting.DisplayLimitCurves != DisplayLimitCurves)
				return false;
			
			return true;
		}

		/// <summary>
		/// Compares Id, the band flag, the band function and the difference config. The config is
		/// compared through EqualsNotOverride, called on the other object's config with this one's
		/// as argument.
		/// </summary>
		public override bool EqualsNonVisualSettings(SpecificSettings cs)
		{
			SpecificCircleSettings setting = cs as SpecificCircleSettings;
            if (setting == null)
                return false;

			if (setting.Id != Id)
				return false;
			if (setting.DisplayBands != DisplayBands)
				return false;

			if (setting.BandCurveFunction != bandCurveFunction)
				return false;
			if (!setting.bandFunctionDifferenceConfig.EqualsNotOverride(bandFunctionDifferenceConfig))
				return false;

			return true;
		}

		/// <summary>
		/// Writes capitalized key names into the shared Curve section, which keeps them apart from
		/// the lowercase common and orbit keys. The difference config receives the profiler and
		/// section to write its own keys. Id is not stored, so a circle loaded from the registry
		/// has an empty Id.
		/// </summary>
		public override void SaveToRegistry()
		{
			Profiler.WriteProfileBool(CurveSettings.section, "DisplayBands", bDisplayBands);
			Profiler.WriteProfileBool(CurveSettings.section, "DisplayLimitCurves", bDisplayLimitCurves);
			Profiler.WriteProfileInt(CurveSettings.section, "BandCurveFunction", (Int32)bandCurveFunction);

			bandFunctionDifferenceConfig.SaveToRegistry(Profiler, CurveSettings.section);
		}

		/// <summary>
		/// Reads both flags with false as default, and reads the band function through
		/// GetBandCurveFunctionFromRegistry.
		/// </summary>
		public override void LoadFromRegistry()
		{
			bDisplayBands = Profiler.ReadProfileBool(CurveSettings.section, "DisplayBands", false);
			bDisplayLimitCurves = Profiler.ReadProfileBool(CurveSettings.section, "DisplayLimitCurves", false);
			bandCurveFunction = GetBandCurveFunctionFromRegistry();
			bandFunctionDifferenceConfig.LoadFromRegistry(Profiler, CurveSettings.section);
		}

		/// <summary>
		/// A missing key yields DATA1, the same value the constructor sets.
		/// </summary>
		public InspectraAnalogSignalFunction GetBandCurveFunctionFromRegistry()
		{
			return (InspectraAnalogSignalFunction)Profiler.ReadProfileInt(CurveSettings.section, "BandCurveFunction", (int)InspectraAnalogSignalFunction.DATA1);
		}
	}

	/// <summary>
	/// Orbit-mode variant: pens, colors and visibility of the centerline and keyphasor, plus the
	/// speed-step options.
	/// </summary>
	internal class SpecificOrbitSettings : SpecificSettings
	{
		/// <summary>
		/// Defaults used by both registry and XML loading when a value is absent.
		/// </summary>
		public const int DefaultColorIndexCenterline = 1;
		public const int DefaultPenWidthCenterline = 2;
		public const int DefaultColorIndexKeyphasor = 2;
		public const int DefaultPenWidthKeyphasor = 4;
		public const bool DefaultEnableSpeedSteps = false;
		public const SpeedDirection DefaultSpeedStepDirection = SpeedDirection.Up;
		public const double DefaultSpeedStepRPM = 50;
		public const int DefaultPenWidthSpeedSteps = 2;
		public const int DefaultColorIndexSpeedSteps = 3;


		/// <summary>
		/// Only SpeedStepResetSignal is set here. Every other property keeps its type default until
		/// a load method or Clone fills it, so a bare instance has pen widths of 0 rather than the
		/// Default constants.
		/// </summary>
		public SpecificOrbitSettings()
			: base(OrbitView.ViewMode.Orbit)
		{
			SpeedStepResetSignal = String.Empty;
		}


		public int ColorIndexCenterline { get; set; }
		public int PenWidthCenterline { get; set; }
		public int ColorIndexKeyphasor { get; set; }
		public int PenWidthKeyphasor { get; set; }

		/// <summary>
		/// Whether the center line should be drawn or not
		/// </summary>
		public bool ShowCenterline { get; set; }

		/// <summary>
		/// Whether the key phasor line should be drawn or not
		/// </summary>
		public bool ShowKeyphasor { get; set; }

		public bool EnableSpeedSteps { get; set; }

		public SpeedDirection SpeedStepDirection { get; set; }

		public double SpeedStepRPM { get; set; }

		public string SpeedStepResetSignal { get; set; }

		public bool ShowSensors { get; set; }

		public bool ShowSpeedStepLabels { get; set; }

		public int PenwidthSpeedsteps { get; set; }

		public int ColorIndexSpeedSteps { get; set; }

		/// <summary>
		/// SpeedStepResetSignal and Id are not written to the registry, so they exist only in XML
		/// and in clones.
		/// </summary>
		public override void SaveToRegistry()
		{
			string section = CurveSettings.section;

			Profiler.WriteProfileInt(section, "penWidthCenterline", PenWidthCenterline);
			Profiler.WriteProfileInt(section, "penWidthKeyphasor", PenWidthKeyphasor);
			Profiler.WriteProfileInt(section, "colorIndexCenterline", ColorIndexCenterline);
			Profiler.WriteProfileInt(section, "colorIndexKeyphasor", ColorIndexKeyphasor);
			Profiler.WriteProfileBool(section, "showCenterline", ShowCenterline);
			Profiler.WriteProfileBool(section, "showKeyphasor", ShowKeyphasor);
			Profiler.WriteProfileBool(section, "enableSpeedSteps", EnableSpeedSteps);
			Profiler.WriteProfileDouble(section, "speedStepRPM", SpeedStepRPM);
			Profiler.WriteProfileInt(section, "speedStepDirection", (int)SpeedStepDirection);
			Profiler.WriteProfileBool(section, "showSensors", ShowSensors);
			Profiler.WriteProfileBool(section, "showSpeedStepLabels", ShowSpeedStepLabels);
			Profiler.WriteProfileInt(section, "colorIndexSpeedSteps", ColorIndexSpeedSteps);
			Profiler.WriteProfileInt(section, "penwidthSpeedSteps", PenwidthSpeedsteps);
		}

		/// <summary>
		/// Each key falls back to its Default constant. The exceptions are true for showing the
		/// centerline and keyphasor, and false for sensors and speed-step labels.
		/// </summary>
		public override void LoadFromRegistry()
		{
			string section = CurveSettings.section;

			PenWidthCenterline = Profiler.ReadProfileInt(section, "penWidthCenterline", DefaultPenWidthCenterline);
			PenWidthKeyphasor = Profiler.ReadProfileInt(section, "penWidthKeyphasor", DefaultPenWidthKeyphasor);
			ColorIndexCenterline = Profiler.ReadProfileInt(section, "colorIndexCenterline", DefaultColorIndexCenterline);
			ColorIndexKeyphasor = Profiler.ReadProfileInt(section, "colorIndexKeyphasor", DefaultColorIndexKeyphasor);
			ShowCenterline = Profiler.ReadProfileBool(section, "showCenterline", true);
			ShowKeyphasor = Profiler.ReadProfileBool(section, "showKeyphasor", true);
			EnableSpeedSteps = Profiler.ReadProfileBool(section, "enableSpeedSteps", DefaultEnableSpeedSteps);
			SpeedStepRPM = Profiler.ReadProfileDouble(section, "speedStepRPM", DefaultSpeedStepRPM);
			SpeedStepDirection = (SpeedDirection)Profiler.ReadProfileInt(section, "speedStepDirection", (int)DefaultSpeedStepDirection);
			ShowSensors = Profiler.ReadProfileBool(section, "showSensors", false);
			ShowSpeedStepLabels = Profiler.ReadProfileBool(section, "showSpeedStepLabels", false);
			ColorIndexSpeedSteps = Profiler.ReadProfileInt(section, "colorIndexSpeedSteps", DefaultColorIndexSpeedSteps);
			PenwidthSpeedsteps = Profiler.ReadProfileInt(section, "penwidthSpeedSteps", DefaultPenWidthSpeedSteps);
		}

		/// <summary>
		/// All properties are copied. They are value types or strings, so the copy shares nothing
		/// mutable with this instance.
		/// </summary>
		public override SpecificSettings Clone()
		{
			SpecificOrbitSettings cs = new SpecificOrbitSettings()
			{
				Id = Id,
				PenWidthCenterline = PenWidthCenterline,
				ColorIndexCenterline = ColorIndexCenterline,
				PenWidthKeyphasor = PenWidthKeyphasor,
				ColorIndexKeyphasor = ColorIndexKeyphasor,
				ShowCenterline = ShowCenterline,
				ShowKeyphasor = ShowKeyphasor,
				EnableSpeedSteps = EnableSpeedSteps,
				SpeedStepRPM = SpeedStepRPM,
				SpeedStepDirection = SpeedStepDirection,
				ShowSpeedStepLabels = ShowSpeedStepLabels,
				ShowSensors = ShowSensors,
				ColorIndexSpeedSteps = ColorIndexSpeedSteps,
				PenwidthSpeedsteps = PenwidthSpeedsteps,
				SpeedStepResetSignal = SpeedStepResetSignal
			};

			return cs;
		}

		/// <summary>
		/// If any read throws, the exception is swallowed and the partly filled object is returned.
		/// Fields read before the failure keep their loaded values, and later ones keep the
		/// constructor's state. For example, a failure at speedStepRPM leaves SpeedStepRPM at 0,
		/// not 50.
		/// </summary>
		public static SpecificOrbitSettings LoadFromXml(XmlNode node)
		{
			SpecificOrbitSettings c = new SpecificOrbitSettings();

			try
			{
				c.Id = XmlHelper.LoadElementString(node, "OrbitId", String.Empty);
				c.PenWidthCenterline = XmlHelper.LoadElementInt(node, "penWidthCenterline", DefaultPenWidthCenterline);
				c.ColorIndexCenterline = XmlHelper.LoadElementInt(node, "colorIndexCenterline", DefaultColorIndexCenterline);
				c.PenWidthKeyphasor = XmlHelper.LoadElementInt(node, "penWidthKeyphasor", DefaultPenWidthKeyphasor);
				c.ColorIndexKeyphasor = XmlHelper.LoadElementInt(node, "colorIndexKeyphasor", DefaultColorIndexKeyphasor);
				c.ShowCenterline = XmlHelper.LoadElementBool(node, "showCenterline", true);
				c.ShowKeyphasor = XmlHelper.LoadElementBool(node, "showKeyphasor", true);
				c.EnableSpeedSteps = XmlHelper.LoadElementBool(node, "enableSpeedSteps", DefaultEnableSpeedSteps);
				c.SpeedStepRPM = XmlHelper.LoadElementDouble(node, "speedStepRPM", DefaultSpeedStepRPM);
				c.SpeedStepDirection = (SpeedDirection)XmlHelper.LoadElementInt(node, "speedStepDirection", (int)DefaultSpeedStepDirection);
				c.ShowSensors = XmlHelper.LoadElementBool(node, "showSensors", false);
				c.ShowSpeedStepLabels = XmlHelper.LoadElementBool(node, "showSpeedStepLabels", false);
				c.ColorIndexSpeedSteps = XmlHelper.LoadElementInt(node, "colorIndexSpeedSteps", DefaultColorIndexSpeedSteps);
				c.PenwidthSpeedsteps = XmlHelper.LoadElementInt(node, "penwidthSpeedSteps", DefaultPenWidthSpeedSteps);
				c.SpeedStepResetSignal = XmlHelper.LoadElementString(node, "speedStepResetSignal", String.Empty);
			}
			catch (Exception)
			{
				//do nothing
			}
			return c;
		}

		/// <summary>
		/// Speed step direction is written as its integer value, matching the int that LoadFromXml
		/// reads and casts back.
		/// </summary>
		public override void SaveToXml(XmlWriter xmlOut)
		{
			XmlHelper.AddElement(xmlOut, "OrbitId", Id);
			XmlHelper.AddElement(xmlOut, "penWidthCenterline", PenWidthCenterline);
			XmlHelper.AddElement(xmlOut, "colorIndexCenterline", ColorIndexCenterline);
			XmlHelper.AddElement(xmlOut, "penWidthKeyphasor", PenWidthKeyphasor);
			XmlHelper.AddElement(xmlOut, "colorIndexKeyphasor", ColorIndexKeyphasor);
			XmlHelper.AddElement(xmlOut, "showCenterline", ShowCenterline);
			XmlHelper.AddElement(xmlOut, "showKeyphasor", ShowKeyphasor);
			XmlHelper.AddElement(xmlOut, "enableSpeedSteps", EnableSpeedSteps);
			XmlHelper.AddElement(xmlOut, "speedStepRPM", SpeedStepRPM);
			XmlHelper.AddElement(xmlOut, "speedStepDirection", (Int32)SpeedStepDirection);
			XmlHelper.AddElement(xmlOut, "showSpeedStepLabels", ShowSpeedStepLabels);
			XmlHelper.AddElement(xmlOut, "showSensors", ShowSensors);
			XmlHelper.AddElement(xmlOut, "colorIndexSpeedSteps", ColorIndexSpeedSteps);
			XmlHelper.AddElement(xmlOut, "penwidthSpeedSteps", PenwidthSpeedsteps);
			XmlHelper.AddElement(xmlOut, "speedStepResetSignal", SpeedStepResetSignal);
		}

		/// <summary>
		/// Treats every drawing and speed-step field as visual, including EnableSpeedSteps,
		/// SpeedStepRPM and the direction. Id is not compared.
		/// </summary>
		public override bool EqualsVisualSettings(SpecificSettings cs)
		{
			SpecificOrbitSettings setting = cs as SpecificOrbitSettings;
			if (setting == null)
				return false;

			if (PenWidthCenterline != setting.PenWidthCenterline)
				return false;
			if (ColorIndexCenterline != setting.ColorIndexCenterline)
				return false;
			if (PenWidthKeyphasor != setting.PenWidthKeyphasor)
				return false;
			if (ColorIndexKeyphasor != setting.ColorIndexKeyphasor)
				return false;
			if (ShowCenterline != setting.ShowCenterline)
				return false;
			if (ShowKeyphasor != setting.ShowKeyphasor)
				return false;
			if (EnableSpeedSteps != setting.EnableSpeedSteps)
				return false;
			if (SpeedStepRPM != setting.SpeedStepRPM)
				return false;
			if (SpeedStepDirection != setting.SpeedStepDirection)
				return false;
			if (ShowSensors != setting.ShowSensors)
				return false;
			if (ShowSpeedStepLabels != setting.ShowSpeedStepLabels)
				return false;
			if (ColorIndexSpeedSteps != setting.ColorIndexSpeedSteps)
				return false;
			if (PenwidthSpeedsteps != setting.PenwidthSpeedsteps)
				return false;

			return true;
		}

		/// <summary>
		/// Only the reset signal counts as non-visual. Id is compared only by EqualsNotOverride in
		/// the base class.
		/// </summary>
		public override bool EqualsNonVisualSettings(SpecificSettings cs)
		{
			SpecificOrbitSettings setting = cs as SpecificOrbitSettings;
			if (setting == null)
				return false;

			if (setting.SpeedStepResetSignal != SpeedStepResetSignal)
				return false;

			return true;
		}
	}

	/// <summary>
	/// Data holder pairing two orbit results with a fraction and a speed. It has public fields and
	/// no logic besides Label.
	/// </summary>
	internal class SpeedStepPoint
	{
		public InspectraOrbitResult LowerResult;
		public InspectraOrbitResult UpperResult;
		public double Fraction;
		public double Speed;

		/// <summary>
		/// Formats the speed with three decimals in the current culture, followed by a space and
		/// the localized RPM text. For example, Speed 1234.5 gives "1234.500 " plus that text.
		/// </summary>
		public string Label
		{
			get
			{
				return Speed.ToString("f3") + " " + Properties.Resources.RPM;
			}
		}
	}
}
