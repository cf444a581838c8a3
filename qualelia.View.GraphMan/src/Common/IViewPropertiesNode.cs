using qualelia.Client.View;

namespace qualelia.View.GraphMan.Common
{
    /// <summary>
    /// Property page node that loads and saves its datasource
    /// </summary>
    public interface IViewPropertiesNode : IViewPreferencesNodeWithHelp, IViewPreferencesNode
    {
        /// <summary>
        /// bPreferences tells whether the datasource holds preference defaults rather than the
        /// current view settings.
        /// </summary>
        void LoadDatasource(object datasource, bool bPreferences);
        /// <summary>
        /// bApplyToPreferences also writes the edited values back as preferences.
        /// </summary>
        void SaveDatasource(bool bApplyToPreferences);
    }

    /// <summary>
    /// Property page node that can validate its data
    /// </summary>
    public interface IViewPropertiesValidateNode : IViewPropertiesNode, IViewPreferencesNodeWithHelp, IViewPreferencesNode
    {
        /// <summary>
        /// Returns false to keep the page from being saved.
        /// </summary>
        bool ValidateData();
    }
}
