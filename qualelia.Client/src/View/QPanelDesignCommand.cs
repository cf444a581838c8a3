/*
 * View command whose StartDesign flag says whether design is to start. Type reports QPanelDesign.
 */
namespace qualelia.Client.View
{
    public struct QPanelDesignCommand : IViewCommand
    {
        public QPanelDesignCommand(bool bStart)
        { StartDesign = bStart; }

        public bool StartDesign;

        public ViewCommandType Type => ViewCommandType.QPanelDesign;
    }
}
