using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using System;
using System.IO;
using System.Linq;
using cytaRio.QuadaRo.Common.Controls;
using cytaRio.QuadaRo.Common.Protection;
using cytaRio.QuadaRo.Controls.Grid;
using cytaRio.QuadaRo.Controls.Tree;
using cytaRio.QuadaRo.Inspectra.Controls;
using cytaRio.QuadaRo.Inspectra.Controls.BMWizard;
using cytaRio.QuadaRo.Profiles.SignalMapper;
using cytaRio.QuadaRo.Units;
using cytaRio.Shared.Common.Profiles;
using cytaRio.Shared.Units;
using qualelia.IoConfiguration;
using cytaRio.QuadaRo.Filters.Forms;
using cytaRio.QuadaRo.Inspectra.Controls.Forms;
using cytaRio.QuadaRo.Inspectra.PropertyGrid;
using cytaRio.Shared;
using cytaRio.Shared.Inspectra;
using cytaRio.Shared.Preprocessing;
using Xunit;

namespace qualelia.Tests.CytaRioQuadaRo
{
    using CModule = qualelia.IoConfiguration.CModule;

    /// <summary>Each editor opens (under Xvfb) and an edit made in it reaches its object.</summary>
    public class EditorsTests
    {
        /// <summary>The acquisition configuration a host hands the editors: one analog signal.</summary>
        private class Config : IConfig
        {
            public CIoConfig Io;
            public ISignal GetSignalWithSignalId(SignalId id) { return null; }
            public ISignal GetSignalWithName(string name) { return null; }
            public CIoConfig CreateConfiguration() { return Io; }
            public IEnumerable<ISignal> EnumerateInputSignals() { return new ISignal[0]; }
            public List<string> GetPreprocessors(bool a, bool b) { return new List<string>(); }
            public CExpressionCompilerBase CreateCompiler(bool check) { return new Compiler(this); }
            public List<ISignal> Signals = new List<ISignal>();
            public List<ISignal> GetIntellisenseSignals(bool a, bool d) { return new List<ISignal>(Signals); }
            public CircularReferenceCacheBase CreateCircularCache(bool all) { return null; }
            public CProtectionScheme GetProtectionScheme(IProtectableElement e) { return null; }
            public CProtectionScheme GetProtectionScheme(Guid id) { return null; }
            public void AddProtectedElement(IProtectableElement e, CProtectionScheme s) { }
        }

        private class Compiler : CExpressionCompilerBase
        {
            public Compiler(IConfig config) : base(config) { }
            public override bool Offline => true;
            public override qualelia.Expressions.Data.IChannelData SearchChannel(string id) { return null; }
            public override qualelia.Expressions.Data.IChannelData GetTimeChannel() { return null; }
            public override qualelia.Expressions.Data.IChannelData SearchTextChannel(string id) { return null; }
            protected override void CreateSignalDictionary() { }
        }

        private static T F<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        private static void Click(Form form, string button)
        {
            form.Show();
            Application.DoEvents();
            F<Button>(form, button).PerformClick();
        }

        private static C Find<C>(Control root) where C : Control
        {
            foreach (Control c in root.Controls)
            {
                if (c is C found)
                    return found;
                C inner = Find<C>(c);
                if (inner != null)
                    return inner;
            }
            return null;
        }

        /// <summary>Opens find/replace twice from a table's menu, then closes both, the last opened first.</summary>
        private static void ReplaceTwice(Control table)
        {
            MethodInfo open = table.GetType().GetMethod("ReplacePopupHandler", BindingFlags.NonPublic | BindingFlags.Instance);
            var forms = new List<Form>();
            for (int i = 0; i < 2; i++)
            {
                open.Invoke(table, new object[] { null, EventArgs.Empty });
                forms.Add(F<Form>(table, "replaceForm"));
            }
            Exception error = null;
            System.Threading.ThreadExceptionEventHandler onError = (s, e) => error = e.Exception;
            Application.ThreadException += onError;
            forms[1].Close();
            forms[0].Close();
            Application.ThreadException -= onError;
            Assert.Null(error);
            Assert.Null(F<Form>(table, "replaceForm"));
        }

        private static Form Host(Control c)
        {
            var form = new Form { Width = 800, Height = 500 };
            c.Dock = DockStyle.Fill;
            form.Controls.Add(c);
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>A left click on the header of a grid's column, as the grid's own mouse-up sees it.</summary>
        private static void ClickHeader(Control grid, DevExpress.XtraGrid.Columns.GridColumn column)
        {
            var display = Find<DataGridView>(grid);
            int index = display.Columns.Cast<DataGridViewColumn>().First(c => c.Tag == column).Index;
            System.Drawing.Rectangle header = display.GetCellDisplayRectangle(index, -1, false);
            var at = new System.Drawing.Point(header.X + header.Width / 2, header.Y + header.Height / 2);
            Cursor.Position = display.PointToScreen(at);
            typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(display, new object[] { new MouseEventArgs(MouseButtons.Left, 1, at.X, at.Y, 0) });
        }

        /// <summary>Runs the action and answers the first modal window it opens (a timer ticks inside the modal loop); gives that window's caption, or null when none came.</summary>
        private static string AnswerDialog(Action<Form> answer, Action action)
        {
            string caption = null;
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
                    if (dialog == null)
                        return;
                    timer.Stop();
                    caption = dialog.Text;
                    answer(dialog);
                };
                timer.Start();
                action();
            }
            return caption;
        }

        [Fact]
        public void NameHeaderClickCountsOnFromALongSerial()
        {
            var signals = new List<MappingSignal> { new MappingSignal { Nr = 1, Name = "serial12345678901" }, new MappingSignal { Nr = 2, Name = "" }, new MappingSignal { Nr = 3, Name = "" } };
            var mapper = new SignalMapperProfileTableControl();
            using (Host(mapper))
            {
                mapper.LoadProfile(new SignalMapperProfile(), signals);
                var view = F<DevExpress.XtraGrid.Views.Grid.GridView>(mapper.SignalMapperGrid, "view");
                view.FocusedRowHandle = 0;
                ClickHeader(mapper.SignalMapperGrid, view.Columns["Name"]);
                Assert.Equal(new[] { "serial12345678901", "serial12345678902", "serial12345678903" }, signals.Select(s => s.Name));
            }
        }

        [Fact]
        public void ProcessConditionHeaderClickFillsTheFocusedValueDown()
        {
            var profile = new InspectraProcessConditionProfile();
            for (int i = 0; i < 3; i++)
                profile.Parameters.Add(new ConditionParameter { InputIndex = i, Name = "in" + i, Min = i + 1 });
            // the last input takes its range from its own zone borders, so the fill passes it by
            profile.Parameters[2].UpdateForEditor(new[] { 5.0, 6.0, 7.0 }, false);
            profile.Parameters[2].EnableCustomZoneBorders = true;
            var editor = new InspectraEditableProcessConditionTableControl();
            using (Host(editor))
            {
                var table = editor.ProcessConditionControl;
                table.LoadInputs(profile);
                var view = F<DevExpress.XtraGrid.Views.Grid.GridView>(table, "viewInputs");
                view.FocusedRowHandle = 0;
                view.FocusedColumn = view.Columns["Min"];
                ClickHeader(table, view.Columns["Min"]);
                Assert.Equal(new[] { 1.0, 1.0, 5.0 }, profile.Parameters.Select(p => p.Min));

                // with a name cell focused, the zone count is not filled into the locked row either
                view.FocusedColumn = view.Columns["Name"];
                ClickHeader(table, view.Columns["NrZones"]);
                Assert.Equal(new[] { 5.0, 6.0, 7.0 }, profile.Parameters[2].CustomZoneBorders);
            }
        }

        [Fact]
        public void ProcessConditionPasteStopsAtTheFourthInput()
        {
            var profile = new InspectraProcessConditionProfile();
            for (int i = 0; i < 4; i++)
                profile.Parameters.Add(new ConditionParameter { InputIndex = i, Name = "in" + i });
            var editor = new InspectraEditableProcessConditionTableControl();
            using (Host(editor))
            {
                var table = editor.ProcessConditionControl;
                table.LoadInputs(profile);
                var view = F<DevExpress.XtraGrid.Views.Grid.GridView>(table, "viewInputs");
                view.FocusedRowHandle = 2;
                view.FocusedColumn = view.Columns["Name"];
                Clipboard.SetText("a\r\nb\r\nc\r\n");
                string caption = AnswerDialog(dialog => dialog.Close(), table.Paste);
                Assert.Equal(new[] { "in0", "in1", "a", "b" }, profile.Parameters.Select(p => p.Name));
                Assert.Equal("Reached maximum nb inputs", caption);
            }
        }

        [Fact]
        public void ProcessConditionZonesDialogOkReportsTheChange()
        {
            var profile = new InspectraProcessConditionProfile();
            profile.Parameters.Add(new ConditionParameter { InputIndex = 0, Name = "in0" });
            var editor = new InspectraEditableProcessConditionTableControl();
            using (Host(editor))
            {
                var table = editor.ProcessConditionControl;
                table.LoadInputs(profile);
                int changed = 0;
                table.Changed += (s, e) => changed++;
                var view = F<DevExpress.XtraGrid.Views.Grid.GridView>(table, "viewInputs");
                view.FocusedRowHandle = 0;
                view.FocusedColumn = view.Columns["ZonesString"];
                view.ShowEditor();
                AnswerDialog(dialog =>
                {
                    Find<CheckBox>(dialog).Checked = true; // the first box: lower zone
                    ((Button)dialog.AcceptButton).PerformClick();
                }, () => typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view.ActiveEditor, new object[] { EventArgs.Empty }));
                Assert.True(profile.Parameters[0].EnableLowerZone);
                Assert.Equal(1, changed);
            }
        }

        [Fact]
        public void EditorsEditTheirObjects()
        {
            var profile = (InspectraSpectrumProfile)ProfileBase.CreateProfile(true, ProfileBaseType.Spectrum);
            var sigId = new qualelia.SignalId(1, 0, false);
            var io = new CIoConfig(new[] { new CModule("module1", 1, 0, 0,
                new[] { new CSignal(sigId, "speed", "rpm", "", qualelia.DataType.dtFloat, 1000, true, false, "", "") }, new CSignal[0]) }, new CGroup[0]);
            var config = new Config { Io = io };
            // the host hands the expression editors the function table
            RepositoryItemExpressionEdit.AllFunctions = qualelia.Expressions.Functions.FunctionTable.Functions.Concat(qualelia.Expressions.Functions.FunctionTable.Operators).Cast<qualelia.Expressions.Plugin.PluginFunctionInfo>().OrderBy(f => f.Name, Comparer<string>.Default).ToList();

            // PropertyGrid adapter
            var adapter = new PropertyGridInspectraProfile(profile, null, false, false);
            using (var grid = new PropertyGrid { SelectedObject = adapter })
            {
                PropertyDescriptor factor = TypeDescriptor.GetProperties(adapter)["MultiplicationFactor"];
                factor.SetValue(adapter, 2.5);
                Assert.Equal(2.5, profile.MultiplicationFactor);
            }

            // teach limit form
            using (var form = new TeachLimitPercentagesForm(new TeachLimitPercentages(false), InspectraEventMode.Detection))
            {
                F<NumericUpDown>(form, "nud1_limit_factor").Value = 0.3m;
                Click(form, "btnOk");
                Assert.Equal(30, form.TeachLimitPercentages.AlertLimitPercentage, 6);
            }

            // preprocessor manager: opens with a default preprocessor, OK keeps it in the configuration
            var protection = new TemporaryProfileManager();
            var preprocessors = new PreprocessManager(protection);
            using (var form = new PreprocessingForm(protection, preprocessors, new List<IPreprocessing>(), true, null))
            {
                Click(form, "buttonOk");
                Assert.Equal(DialogResult.OK, form.DialogResult);
                Assert.Contains(form.GetPreprocessorLastAdded(), protection.LoadedElements);
            }

            // ONNX model panel shows the model file of an AI profile
            var aiProfile = new InspectraSpectrumAIProfile();
            string onnx = Path.GetTempFileName();
            File.WriteAllBytes(onnx, new byte[] { 8, 7, 1, 2, 3 });
            aiProfile.ModelWithMetadata.Read(onnx);
            File.Delete(onnx);
            var onnxPanel = new ONNXControl();
            using (Host(onnxPanel))
            {
                onnxPanel.LoadModelWithMetadata(aiProfile);
                Assert.Equal(aiProfile.ModelWithMetadata.Model.Hash, F<Label>(onnxPanel, "lbHash").Text);
            }

            // unit table editor: a unit added in the grid reaches the table
            UnitTable units = UnitTable.LoadDefaultUnitTable();
            int unitCount = units.Units.Count;
            var unitEditor = new UnitTableControl();
            using (Host(unitEditor))
            {
                unitEditor.LoadUnitTable(units);
                unitEditor.AddUnit();
                unitEditor.SaveUnitTable();
                Assert.Equal(unitCount + 1, units.Units.Count);
            }

            // signal mapper editor: a name typed into the grid reaches the mapped signal
            var signals = new List<MappingSignal> { new MappingSignal { Nr = 1, Name = "in1" } };
            var mapper = new SignalMapperProfileTableControl();
            using (Host(mapper))
            {
                mapper.LoadProfile(new SignalMapperProfile(), signals);
                var view = F<DevExpress.XtraGrid.Views.Grid.GridView>(mapper.SignalMapperGrid, "view");
                view.SetRowCellValue(0, "Name", "renamed");
                Assert.Equal("renamed", mapper.SignalMapperGrid.Signals[0].Name);
            }

            // band table and the bands and markers wizard: generating harmonics adds bands to the profile
            var bandEditor = new InspectraEditableBandTableControl(ProfileBaseType.XBand);
            using (Form host = Host(bandEditor))
            {
                var bandTable = Find<InspectraBandTableControl>(bandEditor);
                bandTable.InitAfterConfigIsAvailable(config, true);
                bandEditor.LoadBands(profile);
                var bandView = F<DevExpress.XtraGrid.Views.Grid.GridView>(bandTable, "viewBands");
                bandView.SetRowCellValue(0, "BandName", "fundamental");
                Assert.Equal("fundamental", profile.ProfileBands[0].BandName);

                // a centre frequency typed key by key into its cell is compiled into the band's
                // expression (its error is found), and the first click after the cell closed
                // passes the expression editor's hide hook
                string centre = profile.ProfileBands[0].CenterExpressionInfo.Expression + "+1)";
                bandView.FocusedRowHandle = 0;
                bandView.FocusedColumn = bandView.Columns["CenterExpressionInfo"];
                bandView.ShowEditor();
                var centreEdit = (GridExpressionEdit)bandView.ActiveEditor;
                centreEdit.SelectionStart = centreEdit.Text.Length;
                foreach (char key in "+1)")
                    centreEdit.MaskBox.SelectedText = key.ToString();
                Assert.True(bandView.CloseEditor());
                Message click = Message.Create(bandView.GridControl.Handle, 0x0201, IntPtr.Zero, IntPtr.Zero); // WM_LBUTTONDOWN
                Application.FilterMessage(ref click);
                Assert.Equal(centre, profile.ProfileBands[0].CenterExpressionInfo.Expression);
                Assert.Contains("')'", profile.ProfileBands[0].CenterExpressionInfo.CompileError ?? "");

                new BMWizardWrapper(host, bandTable, null);
                int before = profile.ProfileBands.Count;
                bandTable.OpenWizard();
                Form wizard = bandTable.BMWizardWrapper.CurrentBMWizardForm;
                Assert.NotNull(wizard);
                wizard.Controls.Find("btGenerate", true).OfType<Button>().First().PerformClick();
                Assert.True(profile.ProfileBands.Count > before);
                wizard.Close();

                ReplaceTwice(bandTable);
            }

            var combinationEditor = new InspectraEditableCombinationTableControl();
            using (Host(combinationEditor))
                ReplaceTwice(combinationEditor.CombinationControl);

            // I/O configuration signal tree and the variable picker
            var tree = new CSignalTreeEx();
            using (Host(tree))
            {
                tree.Config = io;
                tree.Fill(SignalTreeMode.Modules);
                tree.GetSignalNode(sigId).Select();
                Assert.Equal("speed", tree.GetSelectedSignals()[0].Name);
            }

            // expression editor: a function picked from its tree, then a signal that fills its
            // placeholder, an operator and a second signal land in the expression;
            // typing in its grid cell editor opens IntelliSense on the matching function
            using (var form = new ExpressionEditorForm(null, null, null, false) { Config = config })
            {
                form.Show();
                Application.DoEvents();
                var editor = Find<ExpressionEditor>(form);
                var signalTree = F<CSignalTreeEx>(editor, "sigTree");
                var funcTree = F<TreeView>(editor, "funcTree");
                Assert.NotEmpty(funcTree.Nodes);
                // the editor fills its panel; its trees and help lie inside their panes
                Assert.Equal(editor.Parent.ClientSize, editor.Size);
                foreach (var c in new Control[] { signalTree, funcTree, F<Control>(editor, "lbHelp2") })
                    Assert.True(c.Parent.ClientRectangle.Contains(c.Bounds), c.Name + " " + c.Bounds + " in " + c.Parent.ClientRectangle);
                MethodInfo addSignal = typeof(ExpressionEditor).GetMethod("AddSignal", BindingFlags.NonPublic | BindingFlags.Instance);
                MethodInfo addFunction = typeof(ExpressionEditor).GetMethod("AddMathFunction", BindingFlags.NonPublic | BindingFlags.Instance);
                var math = funcTree.Nodes.Cast<TreeNode>().First(n => n.Text == "Mathematics").Nodes.Cast<TreeNode>();
                // each pick is made in a tree, which takes the focus from the expression
                Func<Control, MethodInfo, object, bool> pick = (from, add, node) =>
                {
                    from.Focus();
                    Application.DoEvents();
                    return (bool)add.Invoke(editor, new[] { node });
                };
                Assert.True(pick(funcTree, addFunction, math.First(n => n.Text == "Abs")));
                Assert.True(pick(signalTree.Tree, addSignal, signalTree.GetSignalNode(sigId)));
                Assert.Equal("Abs(" + sigId + ")", form.Expression);
                Assert.True(pick(funcTree, addFunction, math.First(n => n.Text == "+")));
                Assert.True(pick(signalTree.Tree, addSignal, signalTree.GetSignalNode(sigId)));
                Assert.Equal("Abs(" + sigId + ") + " + sigId, form.Expression);

                var cell = F<GridExpressionEdit>(editor, "editor");

                cell.EditValue = "";
                cell.Focus();
                cell.MaskBox.SelectedText = "S";
                var popup = F<DevExpress.XtraEditors.ListBoxControl>(F<RepositoryItemExpressionEdit>(editor, "repositoryItemExpressionEdit"), "popupListBox");
                for (int i = 0; i < 40 && !cell.IsPopupOpen; i++)
                {
                    System.Threading.Thread.Sleep(50);
                    Application.DoEvents();
                }
                Assert.True(cell.IsPopupOpen);
                Assert.IsAssignableFrom<qualelia.Expressions.Plugin.PluginFunctionInfo>(popup.GetItem(0));
            }

            // a signal name typed in another case than the signal's is looked up in the
            // expression editors' signal list (one of the two cases sorts after the name)
            config.Signals.Add(new CSignal(new qualelia.SignalId(1, 1, false), "Speed", "rpm", "", qualelia.DataType.dtFloat, 1000, true, false, "", ""));
            config.Signals.Add(new CSignal(new qualelia.SignalId(1, 2, false), "torque", "Nm", "", qualelia.DataType.dtFloat, 1000, true, false, "", ""));
            var expressionItem = new RepositoryItemExpressionEdit { Config = config };
            expressionItem.InitConfigurationCacheBasedOnIntellisenseType(IntellisenseType.SignalNames);
            foreach (string typed in new[] { "SPEED", "speed" })
                Assert.Equal("Speed", expressionItem.FindSignalByName(typed, out _)?.Name);

            var variableItem = new RepositoryItemVariableGridEdit { Config = io };
            VariableGridEdit variableEdit = variableItem.CreateEditor();
            using (Host(variableEdit))
            {
                variableEdit.Variable = new Variable();
                variableEdit.ShowPopup();
                variableItem.SignalTree.GetSignalNode(sigId).Select();
                Application.DoEvents();
                Assert.Equal(VariableType.Channel, variableEdit.Variable.Type);
                Assert.Equal(sigId, variableEdit.Variable.ChannelId);
            }
        }
    }
}
