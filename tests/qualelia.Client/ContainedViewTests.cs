using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using qualelia.Client.View;
using Xunit;

namespace qualelia.Tests.Client
{
    public class ContainedViewTests
    {
        private class FakeView : IView, IViewContainer
        {
            public readonly List<ContainedView> Children = new List<ContainedView>();
            public FakeView(string type) { ViewType = type; }
            public Control MainControl { get; } = new Panel();
            public string ViewType { get; }
            public string ViewName { get; set; }
            public bool Locked { get; set; }
            public bool Hidden { get; set; }
            public bool Realtime { get; set; }
            public TimeSpan UpdateTime => TimeSpan.Zero;
            public event EventHandler BeginDrag { add { } remove { } }
            public event EventHandler EndDrag { add { } remove { } }
            public void AdvanceTime(long timeRef, bool bTimeResync) { }
            public void HandleBeginDrag() { }
            public void HandleEndDrag() { }
            public void OnChannelsUpdated() { }
            public void SaveToXml(XmlTextWriter xmlOut) { }
            public void LoadFromXml(XmlNode xmlIn) { }
            public void AddChannel(string id) { }
            public void GetChannels(List<string> channels) { }
            public void Dispose() { }
            public List<ContainedView> GetContainedViews(string viewType) => new List<ContainedView>(Children);
            public ContainedView GetContainedView(Guid guid) => Children.FirstOrDefault(c => c.Guid == guid);
            public Image GetContainedImage(string viewType) => null;
            public ContainedView GetActiveView() => null;
            public void SetActiveView(ContainedView view) { }

            public FakeView Add(string type, string name)
            {
                var child = new FakeView(type) { ViewName = name };
                MainControl.Controls.Add(child.MainControl);
                Children.Add(new ContainedView(child, Guid.NewGuid()));
                return child;
            }
        }

        [Fact]
        public void GetAllSubViewsIsDepthFirstInZOrder()
        {
            var root = new FakeView("Root");
            var a = root.Add("Chart", "a");
            var tabs = root.Add(ContainedView.TabbedLayoutViewType, "tabs");
            tabs.Add("Chart", "inner");
            root.MainControl.Controls.SetChildIndex(tabs.MainControl, 0);

            var all = ContainedView.GetAllSubViews(null, true, root).Select(c => c.View.ViewName);
            Assert.Equal(new[] { "tabs", "inner", "a" }, all);

            var charts = ContainedView.GetAllSubViews("Chart", true, root).Select(c => c.View.ViewName);
            Assert.Equal(new[] { "inner", "a" }, charts);

            var limited = ContainedView.GetAllSubViews("Chart", true, true, root).Select(c => c.View.ViewName);
            Assert.Equal(new[] { "a" }, limited);
        }
    }
}
