/*
 * Builds orbit results from X and Y position signals, cut into revolutions by a key-phasor signal.
 * ApplyConfiguration finds the three signal iterators, works out the display unit, builds the
 * orbit settings and reports missing or mismatched signals; it must succeed before Calculate is
 * called. Calculate first scans the key-phasor signal for rising edges, then walks X and Y
 * together. At each edge it closes the current rotation and either starts another rotation in the
 * same calculation or stores the finished calculation and starts a new one. Samples are added only
 * while the enable signal allows it.
 */
using qualelia;
using qualelia.Data;
using qualelia.Expressions.Data;
using qualelia.Utility;
using cytaRio.Shared.Properties;
using System.Collections.Generic;


namespace cytaRio.Shared.Inspectra
{
  public class OrbitCalculator : RepetitiveCalculator
  {
    protected IChannelDataIterator itX;
    protected IChannelDataIterator itY;
    protected IChannelDataIterator itSpeed;
    /// <summary>
    /// Stays true while the key-phasor signal remains above zero. It carries over between Calculate
    /// calls, so a pulse spanning two blocks is counted once.
    /// </summary>
    protected bool bSpeedArmed;
    public OrbitCalculator(ISignalSearcher2 signalSearcher, IProfileGetter profileGetter)
      : base(signalSearcher, profileGetter)
    {
      this.signalSearcher = signalSearcher;
      this.profileGetter = profileGetter;
      parameters = new COrbitParameters();
    }

    public override ProfileBaseType ProfileType => ProfileBaseType.Orbit;


    public InputSettingsOrbit InputSettingsOrbit => inputSettings as InputSettingsOrbit;

    public InspectraOrbitProfile OrbitProfile => profile as InspectraOrbitProfile;

    public OrbitSettings OrbitSettings => repetitiveSettings as OrbitSettings;

    public override Validation ApplyConfiguration(InputSettings ips, ProfileDefinitions profileDefinitions,
      string profileName)
    {
      Validation validation = base.ApplyConfiguration(ips, profileDefinitions, profileName);
      // A null base result means the configuration failed, so no signals are searched.
      if (validation == null)
        return null;

      itX = signalSearcher.Search(InputSettingsOrbit.X);
      itY = signalSearcher.Search(InputSettingsOrbit.Y);
      itSpeed = signalSearcher.Search(InputSettingsOrbit.KeyPhasor);

      bSpeedArmed = false;

      string xyUnit = string.Empty;
      // An enum unit is either the X signal's own unit or the enum's text, and stays empty when X
      // is missing. A non-enum unit is used as free text.
      if (OrbitProfile.SensorUnit.IsEnumValue)
      {
        if (itX != null)
        {
          if (OrbitProfile.SensorUnit.EnumValue == InspectraUnit.UnitOfInputSignal)
            xyUnit = signalSearcher.GetUnit(InputSettingsOrbit.X);
          else
            xyUnit = EnumUtilityShared.GetStringByEnum(OrbitProfile.SensorUnit.EnumValue);
        }
      }
      else
        xyUnit = OrbitProfile.SensorUnit.StringValue;

      // The settings take X's timebase, or -1 when X was not found.
      repetitiveSettings = new OrbitSettings(OrbitProfile, itX?.xBase ?? -1, xyUnit);

      if (itX == null)
        validation.AddErrorMessage(string.Format(Resources.MessageInvalidSignal, "X"));
      if (itY == null)
        validation.AddErrorMessage(string.Format(Resources.MessageInvalidSignal, "Y"));
      if ((itX != null) && (itY != null) && (itX.xBase != itY.xBase))
        validation.AddErrorMessage(string.Format(Resources.MessageTimebaseMismatch, "X", "Y"));
      if (itSpeed == null)
        validation.AddErrorMessage(string.Format(Resources.MessageInvalidSignal, Resources.Keyphasor));
      // A missing enable signal is an error unless calculations are configured to always run.
      if (itEnable == null && inputSettings != null && inputSettings.EnableCalculations != SpecialSignalValues.AlwaysId.ToString())
        validation.AddErrorMessage(string.Format(Resources.MessageInvalidSignal, Resources.EnableCalculations));

      return validation;
    }

    public override void Calculate(long firstX, long endX)
    {
      List<long> keyPhasorMarks = new List<long>();
      // First pass: record the position of each rising edge (first sample above zero after a
      // sample at or below zero). For example, values 0, 0, 1, 1, 0, 1 mark the third and sixth
      // samples.
      itSpeed.GotoX(firstX);
      while (!itSpeed.IsEob())
      {
        if (itSpeed.CurrentDouble > 0.0)
        {
          if (!bSpeedArmed)
          {
            keyPhasorMarks.Add(itSpeed.CurrentX);
            bSpeedArmed = true;
          }
        }
        else
        {
          bSpeedArmed = false;
        }
        itSpeed.Next();
      }

      // long.MaxValue as the next mark means no more revolutions start in this block.
      long nextKV = keyPhasorMarks.Count > 0 ? keyPhasorMarks[0] : long.MaxValue;
      int keyPhasorIndex = keyPhasorMarks.Count > 0 ? 0 : -1;

      itX.GotoX(firstX);
      itY.GotoX(firstX);
      while (!itX.IsEob())
      {
        long timestamp = itX.CurrentX;
        // One key-phasor mark is consumed per X sample whose timestamp has reached it. The
        // rotation starts at the mark's position, not at the sample's.
        if (nextKV <= timestamp)
        {
          bool bTriggerNewCycle = true;
          if (currentCalculation != null)
          {
            currentCalculation.FinishRawRotation(timestamp);
            // A calculation that still needs revolutions keeps going with a new rotation.
            // Otherwise it is calculated and stored only if valid, and dropped if not.
            if (!currentCalculation.RequiresNewRawCycles())
            {
              if (!currentCalculation.Invalid)
              {
                currentCalculation.Calculate(parameters);
                calculations.Add(currentCalculation);
              }
            }
            else
            {
              bTriggerNewCycle = false;
              cycleCounter++;
              currentCalculation.StartRawRotation(nextKV, cycleCounter, 0, 0, 0, null);
            }
          }

          if (bTriggerNewCycle)
          {
            // A fresh calculation is created when none exists yet, or when the previous one has
            // collected all its revolutions.
            currentCalculation = new OrbitCalculation(repetitiveSettings as OrbitSettings, parameters.CreateValues(timestamp) as COrbitParameterValues);
            cycleCounter++;
            currentCalculation.StartRawRotation(nextKV, cycleCounter, 0, 0, 0, null);
          }

          keyPhasorIndex++;
          nextKV = (keyPhasorIndex >= 0 && keyPhasorIndex < keyPhasorMarks.Count) ? keyPhasorMarks[keyPhasorIndex] : long.MaxValue;
        }

        // The enable state is sampled at each X timestamp. When disabled with HoldValues set, the
        // last result is marked as held.
        if (itEnable != null)
        {
          // Reads the enable signal at the current X timestamp, so it is advanced in step
          // with X here.
          itEnable.GotoX(timestamp);
          if (!itEnable.CurrentBool)
          {
            bCalculationsEnabled = false;
            if (inputSettings.HoldValues)
              bHoldingLastResult = true;
          }
          else
          {
            bCalculationsEnabled = true;
            bHoldingLastResult = false;
          }
        }
        else
        {
          bCalculationsEnabled = true;
        }

        // Before the first key-phasor mark there is no rotation, so samples are skipped.
        var rawCycle = currentCalculation == null ? null : currentCalculation.CurrentRawCycle as RawCycle_Orbit;
        if (rawCycle != null)
        {
          if (bCalculationsEnabled && !rawCycle.Invalid)
          {
            double x = itX.CurrentDouble;
            // NaN samples are replaced by 0 before scaling, so a gap does not poison the
            // rotation's data.
            if (double.IsNaN(x)) x = 0;
            double y = itY.CurrentDouble;
            if (double.IsNaN(y)) y = 0;
            rawCycle.ScaleValuesAndAdd(ref x, ref y);
          }
          else if (!rawCycle.Invalid)
          {
            // While calculations are disabled, the valid rotation is told to discard data at this
            // timestamp.
            rawCycle.ThrowAway(timestamp);
          }
        }

        itX.Next();
        itY.Next();
      }
    }

    public List<InspectraOrbitResult> GetResults()
    {
      return GetResults<InspectraOrbitResult>();
    }
  }

  public class OrbitSettings : RepetitiveSettings
  {
    // specific settings
    public OrbitShaftPosition ShaftHomePosition;
    public OrbitOffsetType OffsetType;

    /// <summary>
    /// Copies the orbit-specific per-revolution sampling, averaging, shaft position and offset
    /// options from the profile.
    /// </summary>
    public OrbitSettings(InspectraOrbitProfile profile, int xyTimebase, string xyUnit)
      : base(profile, xyTimebase, xyUnit)
    {
      NumberOfSamplesPerCycle = profile.NrSamplesPerRevolution;
      NrCyclesPerCalculation = profile.NrOrbitsPerCalculation;
      AveragingType = profile.AveragingType;
      ShaftHomePosition = profile.ShaftHomePosition;
      OffsetType = profile.OffsetType;
    }
  }
}
