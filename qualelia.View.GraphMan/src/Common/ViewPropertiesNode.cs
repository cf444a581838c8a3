using System;
using System.Drawing;
using System.Windows.Forms;
using qualelia.View.GraphMan.Common;

namespace qualelia.View.GraphMan
{
    /// <summary>
    /// A page node of the properties dialog and of the preference pages: its page is built on
    /// first use and loaded from the data source (a view object, or with bPreferences a
    /// preference object); saving hands on to the page.
    /// </summary>
    internal class ViewPropertiesNode : qualelia.View.Utility.ViewPropertiesNode, IViewPropertiesNode
    {
        private readonly Func<IViewPropertiesNode> createPage;
        private bool bPreferences;

        public ViewPropertiesNode(string name, Image image, object dataSource, string helpTopic, bool bPreferences, Func<IViewPropertiesNode> createPage)
            : base(name, image, dataSource, helpTopic, false, null)
        {
            this.bPreferences = bPreferences;
            this.createPage = createPage;
        }

        public override Control PreferencesControl
        {
            get
            {
                if (ctrl == null && createPage != null)
                {
                    IViewPropertiesNode page = createPage();
                    ctrl = page as Control ?? page?.PreferencesControl;
                    page?.LoadDatasource(dataSource, bPreferences);
                }
                return ctrl;
            }
        }

        public override void LoadDatasource(object datasource, bool bPreferences)
        {
            dataSource = datasource;
            this.bPreferences = bPreferences;
            (ctrl as IViewPropertiesNode)?.LoadDatasource(datasource, bPreferences);
        }

        public override void SaveDatasource(bool bApplyToPreferences)
        {
            (ctrl as IViewPropertiesNode)?.SaveDatasource(bApplyToPreferences);
        }
    }
}
