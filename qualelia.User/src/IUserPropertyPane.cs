namespace qualelia.User
{
    /// <summary>
    /// Interface that defines the behaviour of property panes like
    /// PdaServerPane, HdServerPane, HdStorePane
    /// </summary>
    public interface IUserPropertyPane
    {
        /// <summary>
        /// Load data source e.g. PDA server, HD server, HD store or client
        /// </summary>
        /// <param name="dataSource">all property pages obtain IsdServer, IsdStore or IsdClient</param>
        void LoadDataSource(object dataSource);

        /// <summary>
        /// Save permissions in to the data source object e.g. PDA server, HD store or client
        /// </summary>
        void SaveDataSource();

        /// <summary>
        /// Make controls in pane read only
        /// </summary>
        /// <param name="bReadOnly">value indicating whether controls should be readonly (true) or not</param>
        void SetReadOnly(bool bReadOnly);
    }
}
