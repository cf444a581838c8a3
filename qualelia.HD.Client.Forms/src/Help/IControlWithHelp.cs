using System;

namespace qualelia.HD.Client.Forms.Help
{
    /// <summary>
    /// A control that names the help topic for what it currently shows.
    /// </summary>
    public interface IControlWithHelp
    {
        string CurrentHelpTopic { get; }

        event EventHandler<CurrentHelpTopicChangedEventArgs> CurrentHelpTopicChanged;
    }

    public class CurrentHelpTopicChangedEventArgs : EventArgs
    {
        public CurrentHelpTopicChangedEventArgs(string topic)
        {
            Topic = topic;
        }

        public string Topic { get; }
    }
}
