using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.View.Utility;
using System.Windows.Forms;

namespace qualelia.View.FFT.Dialogs
{
    /// <summary>
    /// derived class of parent class that supports inspectra modules
    /// which need special handling
    /// </summary>
    public class ChannelTreeComboboxInspectraSupport : ChannelTreeCombobox
    {
        #region construction

        readonly IViewHost2 host;

        public ChannelTreeComboboxInspectraSupport(IViewHost2 host)
            : base(host)
        {
            this.host = host;
        }

        #endregion

        // update display
        protected override void UpdateDisplay(string channelId)
        {
            base.UpdateDisplay(channelId);

            // Only hosts implementing IViewHost3 offer the services used here; other hosts keep
            // the plain base display.
            if (host is IViewHost3 host3)
            {
                IChannelIdParser parser = host3.GetService(typeof(IChannelIdParser)) as IChannelIdParser;

                // Inspectra module?
                if(parser.GetChannelType(channelId) == ChannelType.Inspectra)
                {
                    // Runs after the base display update, so this.Value already holds the base
                    // text; it is wrapped in parentheses and only written back when an input
                    // signal id is found, otherwise the base text stays.
                    string text = "(" + this.Value + ")";

                    // get id of signal generating inspectra module
                    string baseId = RetrieveSignalIdOfInspectraModule(host3, channelId);

                    if (baseId != null)
                    {
                        // The base display text comes first, followed by the input signal's
                        // display name.
                        text += " "  + parser.GetDisplayName(baseId);
                        this.Value = text;
                    }
                }
            }
        }

        /// <summary>
        /// return input channel id of inspectra module with specified channel id
        /// </summary>
        public string RetrieveSignalIdOfInspectraModule(IViewHost3 host, string inspectraChannelId)
        {
            IInspectraInfoProvider iip = host.GetService(typeof(IInspectraInfoProvider)) as IInspectraInfoProvider;
            // Without the provider service no signal name is shown.
            if (iip == null)
            {
                return null;
            }

            // Only spectrum calculation info carries an input channel; any other info type, or
            // none, yields null.
            cytaRio.Shared.Inspectra.SpectrumCalculationInformation j = iip.GetInspectraInfo(inspectraChannelId) as cytaRio.Shared.Inspectra.SpectrumCalculationInformation;
            if (j == null)
            {
                return null;
            }

            // return the id so that we can display the name of the signal used
            return j.InputChannel;
        }
    }
}
