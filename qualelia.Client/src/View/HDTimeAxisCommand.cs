/*
 * View command carrying a time stamp and an HDTimeAxisCommandType. Type always reports HDTimeAxis,
 * so receivers can switch on it.
 */
namespace qualelia.Client.View
{
    public struct HDTimeAxisCommand : IViewCommand
    {
        public HDTimeAxisCommand(System.DateTime timeStamp, HDTimeAxisCommandType command)
        {
            TimeStamp = timeStamp;
            Command = command;
        }

        public System.DateTime TimeStamp;
        public HDTimeAxisCommandType Command;

        public ViewCommandType Type => ViewCommandType.HDTimeAxis;
    }
}
