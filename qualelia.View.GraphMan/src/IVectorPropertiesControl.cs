/*
 * Declares loading and saving of a datasource for a vector properties control.
 */
using System;
using System.Windows.Forms;

namespace qualelia.View.GraphMan
{
    interface IVectorPropertiesControl
    {
        void LoadDatasource(Object datasource, bool bPreferences);
        void SaveDatasource(bool bApplyToPreferences);
    }
}
