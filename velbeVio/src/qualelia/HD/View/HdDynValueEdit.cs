/*
 * Builds dynamic-value edit repositories whose channel picker is a non-searchable HD signal tree
 * configured from the given properties, with the reader and channel-id parser taken from the
 * host's services. With a null host, the repository comes back without a tree or parser.
 * CreateEditor makes an editor from such a repository and assigns the repository's settings to it.
 */
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.HD.Client.Forms.HdSignalTree;
using qualelia.HD.Client.Interfaces;
using qualelia.Utilities.Interfaces;

namespace qualelia.HD.View
{
  public static class HdDynValueEdit
  {
    public static qualelia.View.Utility.RepositoryItemDynValueEdit CreateRepository(IViewHost3 host, HdSignalTree.Properties prop)
    {
      var repo = new qualelia.View.Utility.RepositoryItemDynValueEdit();
      if (host != null)
      {
        var reader = host.GetService(typeof(qualelia.HD.Client.Forms.Reader.IHdReaderWF)) as qualelia.HD.Client.Forms.Reader.IHdReaderWF;
        var idParser = host.GetService(typeof(IChannelIdParser)) as IChannelIdParser;
        var tree = new qualelia.HD.View.HdSignalTree(reader, false);
        tree.Apply(prop);
        repo.ChannelTree = tree;
        repo.IdParser = idParser;
      }
      return repo;
    }
    public static qualelia.View.Utility.DynValueEdit CreateEditor(IViewHost3 host, HdSignalTree.Properties prop)
    {
      var repo = CreateRepository(host, prop);
      var editor = repo.CreateEditor();
      editor.Properties.Assign(repo);
      return editor;
    }
  }
}
