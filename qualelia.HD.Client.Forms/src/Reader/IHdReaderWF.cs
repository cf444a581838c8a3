using System.Collections.Generic;

using qualelia.HD.Client.Forms.HdSignalTree;
using qualelia.HD.Client.Interfaces;

namespace qualelia.HD.Client.Forms.Reader
{
    /// <summary>
    /// HD reader with the WinForms helpers the views use; the view host hands it out as a service.
    /// </summary>
    public interface IHdReaderWF : IHdReader
    {
        /// <summary>
        /// Creates a signal tree control showing the stores and signals of this reader.
        /// </summary>
        /// <param name="searchable">Show a search box above the tree.</param>
        /// <param name="typeFilter">Which stores and signals the tree shows.</param>
        /// <param name="storeFilter">Only stores with these names, or null for all.</param>
        /// <param name="followReader">Rebuild the tree when the reader's signals or connection change.</param>
        IHdSignalTreeWF CreateSignalTree(bool searchable, HdTreeTypeFilter typeFilter, List<string> storeFilter = null, bool followReader = true);
    }
}
