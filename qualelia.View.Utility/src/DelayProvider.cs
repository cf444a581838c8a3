using System.Collections.Generic;
using System.Linq;

using qualelia.Client.Data;
using qualelia.Client.View;

namespace qualelia.View.Utility
{
    /// <summary>
    /// Hands channel references of the host's data provider to a view. Between BeginRemoveReferences
    /// and EndRemoveReferences removals are held back, so a channel that is removed and added again
    /// while a view reconfigures keeps its data.
    /// </summary>
    public class DelayProvider
    {
        private readonly IViewHost host;
        private readonly List<string> delayed = new List<string>();
        private int delayLevel;

        public DelayProvider(IViewHost host)
        {
            this.host = host;
        }

        public IDataProvider DataProvider => host?.DataProvider;

        public IChannelInfo[] AddReferences(string[] ids)
        {
            return DataProvider?.AddReferences(ids) ?? new IChannelInfo[ids.Length];
        }

        public void AddReferencesEx(string[] ids, out IChannelInfo2[] infos)
        {
            if (DataProvider is IDataProvider2 p2)
                p2.AddReferencesEx(ids, out infos);
            else
                infos = AddReferences(ids).Select(i => i as IChannelInfo2).ToArray();
        }

        public void AddReferencesEx(string[] ids, out IChannelInfo3[] infos)
        {
            if (DataProvider is IDataProvider3 p3)
                p3.AddReferencesEx(ids, out infos);
            else
                infos = AddReferences(ids).Select(i => i as IChannelInfo3).ToArray();
        }

        public void RemoveReferences(string[] ids)
        {
            if (delayLevel > 0)
                delayed.AddRange(ids);
            else
                DataProvider?.RemoveReferences(ids);
        }

        public bool IsDigital(string id)
        {
            return DataProvider?.IsDigital(id) ?? false;
        }

        public void BeginRemoveReferences()
        {
            delayLevel++;
        }

        public void EndRemoveReferences()
        {
            if (delayLevel == 0 || --delayLevel > 0)
                return;
            var ids = delayed.ToArray();
            delayed.Clear();
            if (ids.Length > 0)
                DataProvider?.RemoveReferences(ids);
        }
    }
}
