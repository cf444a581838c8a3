// Stand-in for the measurement device's inSpectra cycle modules (hardware): a cycle module over one live
// channel of the same data file, cut into cycles by a trigger channel,
//   <Inspectra id="{i:3}" kind="cycle" name="Sine cycles" input="0:1" trigger="0:2" cycles="1"/>
// A cycle runs from one rising edge of the trigger (a value above 0) to the next; cycles is the number
// of cycles averaged into one result (default 10, the profile's own). The results (the cycle's curve,
// its maximum, minimum, RMS, duration and band values) are worked out by alviTro's CycleCalculator.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using cytaRio.Shared;
using cytaRio.Shared.Inspectra;

namespace qualelia.LiveData.Stub
{
    public class LiveCycleChannel : LiveInspectraChannel
    {
        private readonly CycleCalculator calculator;

        public LiveCycleChannel(LiveDataProvider provider, string id, int module, XmlElement e)
            : base(provider, id, e.GetAttribute("name"))
        {
            string input = e.GetAttribute("input"), trigger = e.GetAttribute("trigger");
            LiveChannel channel = provider.GetChannel(input) ?? throw new System.FormatException("inSpectra channel " + id + ": no input " + input);
            if (provider.GetChannel(trigger) == null)
                throw new System.FormatException("inSpectra channel " + id + ": no trigger " + trigger);
            var profile = (InspectraCycleProfile)ProfileBase.CreateProfile(true, ProfileBaseType.Cycle);
            profile.Name = Name;
            if (e.HasAttribute("cycles"))
                profile.NrCyclesPerCalculation = int.Parse(e.GetAttribute("cycles"), CultureInfo.InvariantCulture);
            var profiles = new ProfileManagerBase(null);
            profiles.AddProfile(profile);
            Info = new CycleCalculationInformation(module, Name, ProfileBaseType.Cycle)
            {
                CalculationProperties = profile.CalculationProperties,
                InputChannel = input,
                InputUnit = channel.Unit,
                BandMetadata = BandMetadata.CreateCycleBandMetadataListForFixedBands(profile.FixedNumberOfBands, profile.CalculationProperties.BandFunctions.ChosenFunctions),
            };

            calculator = new CycleCalculator(this, profiles);
            var inputs = new InputSettingsCycle { MainId = input, TriggerStart = trigger, EnableCalculations = SpecialSignalValues.AlwaysId.ToString() };
            var validation = calculator.ApplyConfiguration(inputs, new ProfileDefinitions(), Name);
            if (!validation.Valid)
                throw new System.FormatException("inSpectra channel " + id + ": " + validation.GetAllMessages(true));
        }

        protected override IEnumerable<InspectraResult> Calculate(long from, long to, int done)
        {
            calculator.Calculate(from, to);
            return calculator.GetResults().Skip(done);
        }
    }
}
