using System;
using System.Collections.Generic;
using System.Windows.Forms;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.LiveData.Stub;

namespace qualelia.ClientHost
{
    using TimeRange = qualelia.Client.Data.TimeRange;

    /// <summary>
    /// The host handed to every plugin. GetService hands out the services registered with
    /// AddService and null for the rest.
    /// </summary>
    public class ViewHost : IViewHost4
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();
        private readonly ImageList channelImages = new ImageList();

        public ITimeSynchronizer TimeSynchronizer { get; } = new IdentityTimeSynchronizer();

        public IDataProvider DataProvider { get; set; }

        public string HelpNamespace => "";

        public IViewHost3 ParentHost => null;

        public void AddService(Type type, object service) => services[type] = service;

        public object GetService(Type type) => services.TryGetValue(type, out object service) ? service : null;

        public ImageList GetChannelImageList() => channelImages;

        public string GetChannelIdFromClipboard(IDataObject dataObject)
        {
            string text = dataObject?.GetData(DataFormats.UnicodeText) as string ?? dataObject?.GetData(DataFormats.Text) as string;
            return string.IsNullOrWhiteSpace(text) ? null : text.Trim();
        }

        public void Style(object control)
        {
        }

        public IChannelTree CreateChannelTree() => new LiveChannelTree((LiveDataProvider)DataProvider);
    }

    /// <summary>
    /// One data source: the system and the sample timebase are the same.
    /// </summary>
    public class IdentityTimeSynchronizer : ITimeSynchronizer
    {
        public TimeRange SystemToSample(TimeRange range) => range;
        public long SystemToSample(long stamp) => stamp;
        public TimeRange SampleToSystem(TimeRange range) => range;
        public long SampleToSystem(long stamp) => stamp;
    }
}
