using System.Windows.Forms;

namespace qualelia.User.Forms.Controls
{
    /// <summary>
    /// What a node of the user tree stands for: its provider, the object its pane shows (a user,
    /// a domain, an AD configuration, the provider) and the pane type the provider makes for it.
    /// </summary>
    public class TreeItemData
    {
        public TreeItemData(IUserProvider provider, object dataSource, UserContext context, string ctrlType)
        {
            Provider = provider;
            DataSource = dataSource;
            Context = context;
            ControlType = ctrlType;
        }

        public IUserProvider Provider { get; }
        public object DataSource { get; }
        public UserContext Context { get; }
        public string ControlType { get; }

        /// <summary>
        /// The provider's pane for this node, or null; a provider may hand out the same pane again.
        /// </summary>
        public Control CreateControl()
        {
            return Provider?.GetControl(ControlType);
        }
    }
}
