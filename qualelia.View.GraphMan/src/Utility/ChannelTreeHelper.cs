/*
 * Builds a channel-picking editor. A repository item gets either the host's channel tree or, when
 * HD properties are given, an HdSignalTree built on the host's HD reader service with those
 * properties applied. It also gets the host's id parser, a special entry for Util.InvalidId and
 * the filter. The editor then takes these settings through Properties.Assign, and with a null host
 * it gets none of them.
 */
using DevExpress.XtraEditors;
using qualelia.View.Utility;
using DevExpress.XtraEditors.Repository;

namespace qualelia.View.GraphMan.Utility
{
    public static class ChannelTreeHelper
    {
        public static ChannelTreeEdit CreateChannelTreeEdit(qualelia.Client.View.ChannelTreeFilter filter, qualelia.Client.View.IViewHost3 host3, qualelia.HD.View.HdSignalTree.Properties hdProp)
        {            
            RepositoryItemChannelTreeEdit ri = new RepositoryItemChannelTreeEdit();    
             if (host3 != null)
            {
                if (hdProp == null)
                    ri.ChannelTree = host3.CreateChannelTree();
                else
                {
                    var hdCtrl = new HD.View.HdSignalTree(host3.GetService(typeof(HD.Client.Forms.Reader.IHdReaderWF)) as HD.Client.Forms.Reader.IHdReaderWF, false) ;
                    ri.ChannelTree = hdCtrl;
                    hdCtrl.Apply(hdProp);                    
                }
  
                ri.ChannelIdParser = host3.GetService(typeof(qualelia.Client.Data.IChannelIdParser)) as qualelia.Client.Data.IChannelIdParser;
                ri.AddSpecialNode(Util.InvalidId, Util.InvalidIdDisplayText , Util.InvalidIdImage);
                if (ri.ChannelTree != null)
                    ri.ChannelTree.Filter = filter;
            }
            ChannelTreeEdit chTreeEdit = ri.CreateEditor() as ChannelTreeEdit;
            chTreeEdit.Properties.Assign(ri);
            return chTreeEdit;
        }

    }
}
