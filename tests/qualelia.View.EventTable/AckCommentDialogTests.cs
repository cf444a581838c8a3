using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using qualelia.View.EventTable.Dialogs;
using Xunit;

namespace qualelia.Tests.EventTable
{
    public class AckCommentDialogTests
    {
        [Fact]
        public void CommentBoxSitsByItsLabelAndTheButtonsInsideTheDialogInTabOrder()
        {
            using (var form = new FormAckComment(null, new RepositoryItemComboBox(), null))
            {
                form.Show();
                Application.DoEvents();
                var label = form.Controls.OfType<Label>().Single();
                var box = form.Controls.OfType<ComboBoxEdit>().Single();
                Assert.True(label.Right <= box.Left && label.Top < box.Bottom && box.Top < label.Bottom, label.Bounds + " by " + box.Bounds);
                Assert.All(form.Controls.Cast<Control>(), c => Assert.True(form.ClientRectangle.Contains(c.Bounds), c.Name + " " + c.Bounds + " in " + form.ClientRectangle));
                // Tab goes from the box to Ok and on to Cancel.
                var order = new List<Control>();
                for (var c = form.GetNextControl(null, true); c != null; c = form.GetNextControl(c, true))
                    if (c.Parent == form && c.TabStop)
                        order.Add(c);
                Assert.Equal(new[] { box, form.Controls["btnOk"], form.Controls["btnCancel"] }, order);
            }
        }
    }
}
