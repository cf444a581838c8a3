/*
 * Bundles all setting groups of one analyzer view and loads or saves them through the registry as
 * a unit. LoadFromRegistry builds each group, some through their own static loaders and the rest
 * through constructors, and adds the main axis that saving needs. SaveToRegistry writes the groups
 * back, but for the axis and curve lists it writes only the first entry, and it does not write the
 * zone, color or additional legend settings.
 */
using qualelia.FFT.Managed;
using qualelia.View.Utility;
using qualelia.Utility;


namespace qualelia.View.FFT
{
    /// <summary>
    /// This class saves all the required settings for one analyzer
    /// </summary>
    public class ManagerSettings
    {
        public qualelia.View.Utility.UserInteractionSettings userInteractionSettings;
        public PrintSettings printSettings;
        public ResourceSettings resourceSettings;
        public GeneralSettings generalSettings;
        public LayoutSettings layoutSettings;
        public MarkerSettings markerSettings;       

        public ZoneManagerSettings zoneSettings;

        public AcSettings acSettings;
        public AbSettings abSettings;
        public AtSettings atSettings;

        public ColorSettings colorSettings;

        public AdditonalLegendSettings alSettings;
        

        /// <summary>
        /// LoadFromRegistry
        /// </summary>
        /// 
        public static ManagerSettings LoadFromRegistry(bool plrHost, FFTView.ViewMode viewMode)
        {
            ManagerSettings ms = new ManagerSettings();                        
            
            // Unlike the other groups, this one is given the view's main profile and must be
            // loaded by an explicit call after construction.
            ms.userInteractionSettings = new qualelia.View.Utility.UserInteractionSettings(ViewPlugin.GetMainProfile(viewMode));
            ms.userInteractionSettings.LoadFromRegistry();
            ms.printSettings = new PrintSettings(viewMode);
            ms.resourceSettings = ResourceSettings.LoadFromRegistry(viewMode, plrHost);
            ms.generalSettings = new GeneralSettings(viewMode);
            ms.layoutSettings = new LayoutSettings(viewMode);
            ms.markerSettings = new MarkerSettings(viewMode);
            ms.zoneSettings = new ZoneManagerSettings();

            ms.acSettings = AcSettings.LoadFromRegistry(viewMode);
            ms.abSettings = new AbSettings(viewMode);
            // SaveToRegistry reads axisSettingsList[0], so this main axis must be added before any
            // save; it is also the axis marked as tick generator.
            ms.abSettings.axisSettingsList.Add(new AxisBaseSettings(viewMode, AxisBaseType.Main));
            ms.abSettings.axisSettingsList[0].TickGenerator = true;
            ms.atSettings = new AtSettings(viewMode);
            ms.colorSettings = new ColorSettings(viewMode);
            ms.alSettings = new AdditonalLegendSettings();

            return ms;
        }

        /// <summary>
        /// SaveToRegistry()
        /// </summary>
        /// 
        public void SaveToRegistry()
        {
            // UserInteraction
            userInteractionSettings.SaveToRegistry();

            printSettings.SaveToRegistry();
            resourceSettings.SaveToRegistry();

            generalSettings.SaveToRegistry();
            layoutSettings.SaveToRegistry();
            markerSettings.SaveToRegistry();

            // Only the first base axis, the first curve axis and the first curve are saved, so
            // these lists must not be empty here, and any further entries are not kept in the
            // registry.
            abSettings.axisSettingsList[0].SaveToRegistry();

            acSettings.axisSettingsList[0].SaveToRegistry();
            acSettings.curveSettingsList[0].SaveToRegistry();

            atSettings.SaveToRegistry();

        }
    }
}
