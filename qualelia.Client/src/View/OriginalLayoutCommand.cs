/*
 * View command naming a QPanel by its GUID string and whether to enter design mode. Type always
 * reports OriginalLayout.
 */
namespace qualelia.Client.View
{
    public struct OriginalLayoutCommand : IViewCommand
    {
        public OriginalLayoutCommand(string QPanelGUID, bool EnterDesignMode)
        {
            this.QPanelGUID = QPanelGUID;
            this.EnterDesignMode = EnterDesignMode;
        }

        public string QPanelGUID;
        public bool EnterDesignMode;

        public ViewCommandType Type => ViewCommandType.OriginalLayout;
    }
}
