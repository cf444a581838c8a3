/*
 * Shared base for calculators that manage a list of RepetitiveCalculation objects.
 * ApplyConfiguration selects the profile and input settings, resets the cycle bookkeeping and
 * configures the parameter set. Derived classes implement Calculate, and GetResults collects each
 * calculation's result. RepetitiveSettings carries the sample count, cycle count, averaging type,
 * unit and timebase.
 */
using System;
using System.Collections.Generic;
using cytaRio.Shared.Properties;
using qualelia.Data;
using qualelia.Expressions.Data;

namespace cytaRio.Shared.Inspectra
{
  public abstract class RepetitiveCalculator
  {
    protected RepetitiveCalculator(ISignalSearcher2 signalSearcher, IProfileGetter profileGetter)
    {
      this.signalSearcher = signalSearcher;
      this.profileGetter = profileGetter;
    }

    /// <summary>
    /// Returns null when the profile is not found or no input settings are given. Otherwise clears
    /// cycle counting, calculations and enable state, looks up the enable signal and returns the
    /// parameter validation. parameters must already be assigned, as it is used without a check.
    /// </summary>
    public virtual Validation ApplyConfiguration(InputSettings ips, ProfileDefinitions profileDefinitions, string profileName)
    {
      // Type/profile
      this.profile = this.profileGetter.GetProfile(profileName, this.ProfileType);
      if (this.profile == null)
        return null;

      this.inputSettings = ips;
      if (this.inputSettings == null)
        return null;

      this.cycleCounter = 0;
      this.currentCalculation = null;
      this.calculations = new List<RepetitiveCalculation>();

      this.itEnable = this.signalSearcher.Search(this.inputSettings.EnableCalculations);
      this.bCalculationsEnabled = false;
      this.bHoldingLastResult = false;

      return this.parameters.Configure(this.profile, this.inputSettings.NamesToValues, this.signalSearcher);
    }

    public abstract ProfileBaseType ProfileType { get; }

    public abstract void Calculate(long firstX, long endX);

    /// <summary>
    /// One entry per calculation in order. An entry is null when the result is not a T or the
    /// calculation has no result yet.
    /// </summary>
    public List<T> GetResults<T>() where T : InspectraRepetitiveResult
    {
      var list = new List<T>();
      foreach (RepetitiveCalculation calc in this.calculations)
        list.Add(calc.GetResult() as T);
      return list;
    }

    protected ISignalSearcher2 signalSearcher;
    protected IProfileGetter profileGetter;
    protected ProfileBase profile;
    protected InputSettings inputSettings;
    protected RepetitiveSettings repetitiveSettings;
    protected RepetitiveParameters parameters;
    protected double cycleCounter;
    protected RepetitiveCalculation currentCalculation;
    protected List<RepetitiveCalculation> calculations;
    protected IChannelDataIterator itEnable;
    protected bool bCalculationsEnabled;
    protected bool bHoldingLastResult;
  }

  public abstract class RepetitiveSettings
  {
    protected RepetitiveSettings(ProfileBase profile, int timebase, string unit)
    {
      this.Unit = unit;
      this.Timebase = timebase;
      this.profile = profile;
    }

    /// <summary>
    /// NumberOfSamplesPerCycle sets the resampled array length and the number of angle bins;
    /// NrCyclesPerCalculation is the linear averaging divisor.
    /// </summary>
    public int NumberOfSamplesPerCycle;
    public int NrCyclesPerCalculation;
    public InspectraAveragingType AveragingType;
    public string Unit;
    public int Timebase; // offset for x value; to calculate time frequency

    protected ProfileBase profile;
  }
}
