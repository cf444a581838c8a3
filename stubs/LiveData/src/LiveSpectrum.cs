// Stand-in for the measurement device's inSpectra spectrum modules (hardware): a spectrum module over
// one live channel of the same data file, with its band profile declared plainly,
//   <Inspectra id="{i:2}" kind="spectrum" name="Sine spectrum" input="0:1" lines="500">
//     <Band number="1" name="50 Hz" center="50" delta="10">
//       <Event number="1" type="ALARM" limit="0.5"/>
//     </Band>
//   </Inspectra>
// lines is the number of spectrum lines (samples per spectrum: 2.56 x lines, or 2 x lines for a power
// of two); center and delta are in Hz; an event's type is a BandEventType name and it watches the
// band's peak (ToMonitor, default Peak) against its limit. Each full block of samples gives one
// spectrum with its band and event results, worked out by alviTro's SpectrumCalculator.
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using cytaRio.Shared;
using cytaRio.Shared.Inspectra;
using cytaRio.Shared.Preprocessing;

namespace qualelia.LiveData.Stub
{
    public class LiveSpectrumChannel : LiveInspectraChannel
    {
        private readonly SpectrumCalculator calculator;
        private readonly long blockLength;
        private long nextBlock;

        public LiveSpectrumChannel(LiveDataProvider provider, string id, int module, XmlElement e)
            : base(provider, id, e.GetAttribute("name"))
        {
            string input = e.GetAttribute("input");
            LiveChannel channel = provider.GetChannel(input) ?? throw new System.FormatException("inSpectra channel " + id + ": no input " + input);
            // Without its own timebase the input plays one value a second: a spectrum would take its samples' count in seconds.
            if (!((XmlElement)e.OwnerDocument.DocumentElement.SelectSingleNode("Channel[@id='" + input + "']")).HasAttribute("timebase"))
                throw new System.FormatException("inSpectra channel " + id + ": its input " + input + " has no timebase");
            var profile = (InspectraSpectrumProfile)ProfileBase.CreateProfile(true, ProfileBaseType.Spectrum);
            profile.Name = Name;
            if (e.HasAttribute("lines"))
                profile.CalculationProperties.NumberOfLines = int.Parse(e.GetAttribute("lines"), CultureInfo.InvariantCulture);
            var profiles = new ProfileManagerBase(null);
            profiles.AddProfile(profile);

            var definitions = new ProfileDefinitions();
            var info = new SpectrumCalculationInformation(module, Name)
            {
                CalculationProperties = profile.CalculationProperties,
                InputChannel = input,
                InputUnit = channel.Unit,
                SpectrumUnit = channel.Unit,
                InputTimebase = channel.TimebaseL,
                FFTInputTimebase = channel.TimebaseL,
            };
            foreach (XmlElement b in e.SelectNodes("Band"))
            {
                var band = new BandDefinition
                {
                    BandNumber = Int(b, "number"),
                    BandName = b.GetAttribute("name"),
                    CenterFreq = new StaticOrStringValue(Double(b, "center")),
                    DeltaFreq = new StaticOrStringValue(Double(b, "delta")),
                    Events = new List<EventDefinition>(),
                };
                band.ChosenFunctions.Add(InspectraAnalogSignalFunction.Peak);
                var metadata = new BandMetadata { BandNumber = band.BandNumber, Name = band.BandName,
                    Center = b.GetAttribute("center"), Delta = b.GetAttribute("delta") };
                foreach (XmlElement v in b.SelectNodes("Event"))
                {
                    var ev = new EventDefinition
                    {
                        EventNumber = Int(v, "number"),
                        EventName = v.GetAttribute("name"),
                        EventType = (BandEventType)System.Enum.Parse(typeof(BandEventType), v.GetAttribute("type")),
                        ToMonitor = v.HasAttribute("monitor") ? (InspectraToMonitor)System.Enum.Parse(typeof(InspectraToMonitor), v.GetAttribute("monitor")) : InspectraToMonitor.Peak,
                        Limit = new StaticOrStringValue(Double(v, "limit")),
                        DeadBand = new StaticOrStringValue(0.0),
                        Time = new StaticOrStringValue(0.0),
                    };
                    band.Events.Add(ev);
                    // The module's event settings as the views get them (the slave chart draws the limit and its label from them).
                    metadata.BandEventMetadata.Add(new BandEventMetadata { EventNumber = ev.EventNumber, Name = ev.EventName, Type = ev.EventType,
                        ToMonitor = ev.ToMonitor, Limit = v.GetAttribute("limit"), DeadBand = "0", Time = "0" });
                }
                definitions.BandDefinitions.Add(band);
                info.BandMetadata.Add(metadata);
            }
            Info = info;

            calculator = new SpectrumCalculator(this, profiles, new PreprocessManager(null));
            var inputs = new InputSettingsSpectrum { MainId = input };
            var validation = calculator.ApplyConfiguration(inputs, definitions, Name);
            if (!validation.Valid)
                throw new System.FormatException("inSpectra channel " + id + ": " + validation.GetAllMessages(true));
            blockLength = profile.CalculationProperties.NumberOfSamples * channel.TimebaseL;
            nextBlock = provider.Start;
        }

        private static int Int(XmlElement e, string name) => int.Parse(e.GetAttribute(name), CultureInfo.InvariantCulture);

        private static double Double(XmlElement e, string name) => double.Parse(e.GetAttribute(name), CultureInfo.InvariantCulture);

        /// <summary>
        /// One spectrum for each block of samples that is complete before to.
        /// </summary>
        protected override IEnumerable<InspectraResult> Calculate(long from, long to, int done)
        {
            var results = new List<InspectraResult>();
            for (; nextBlock + blockLength <= to; nextBlock += blockLength)
            {
                calculator.Calculate(nextBlock, nextBlock + blockLength, null);
                results.AddRange(calculator.GetResults());
            }
            return results;
        }
    }
}
