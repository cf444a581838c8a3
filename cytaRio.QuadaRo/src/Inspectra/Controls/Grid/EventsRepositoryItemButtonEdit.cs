using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Grid;
using cytaRio.Shared.Inspectra;

namespace cytaRio.QuadaRo.Inspectra.Controls.Grid
{
    /// <summary>
    /// The "Events" cell of the band and combination tables: its button opens the events table of
    /// the focused band or combination; OK writes the edited events back into it.
    /// </summary>
    public class EventsRepositoryItemButtonEdit : RepositoryItemButtonEdit
    {
        public EventsRepositoryItemButtonEdit()
        {
            ButtonClick += OnButtonClick;
        }

        public InspectraSpectrumProfile Profile { get; set; }
        public BindingList<CInspectraBand> Bands { get; set; }
        public BindingList<CInspectraCombination> Combinations { get; set; }
        public IConfig Config { get; set; }
        public CExpressionCompilerBase ExpressionCompiler { get; set; }
        public GridView GridView { get; set; }
        public EventPopupShown EventPopupShownHandler { get; set; }

        public void HideButton()
        {
            Buttons[0].Visible = false;
        }

        public void ShowButton()
        {
            Buttons[0].Visible = true;
        }

        private void OnButtonClick(object sender, ButtonPressedEventArgs e)
        {
            object source = GridView?.GetFocusedRow();
            if (Profile == null || !(source is CInspectraBand || source is CInspectraCombination))
                return;

            var table = new InspectraEditableEventsTableControl(Profile, source, null, Config, ExpressionCompiler) { Dock = DockStyle.Fill };
            using (var form = new Form { Text = "Events", Width = 700, Height = 300, StartPosition = FormStartPosition.CenterParent })
            {
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                form.Controls.Add(table);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                EventPopupShownHandler?.Invoke(true);
                if (form.ShowDialog(GridView?.GridControl) == DialogResult.OK)
                    table.EventsControl.SaveTableToDatasource();
                else
                    table.EventsControl.DiscardChanges();
                EventPopupShownHandler?.Invoke(false);
            }
            GridView.RefreshRow(GridView.FocusedRowHandle);
        }
    }
}
