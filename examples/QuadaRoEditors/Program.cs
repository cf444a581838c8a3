using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using cytaRio.QuadaRo.Common.Controls;
using cytaRio.QuadaRo.Common.Protection;
using cytaRio.QuadaRo.Controls.Grid;
using cytaRio.QuadaRo.Filters.Forms;
using cytaRio.QuadaRo.Inspectra.Controls;
using cytaRio.QuadaRo.Inspectra.PropertyGrid;
using cytaRio.Shared;
using cytaRio.Shared.Inspectra;
using cytaRio.Shared.Preprocessing;
using qualelia;
using qualelia.Expressions.Functions;
using qualelia.IoConfiguration;

namespace QuadaRoEditors
{
    /// <summary>
    /// Opens a spectrum profile in the part's editors: its bands table (with the bands wizard
    /// behind the wizard button), its settings in a property grid, and buttons for the
    /// preprocessor manager and the expression editor. A host program does the same with its
    /// own configuration.
    /// </summary>
    internal static class Program
    {
        /// <summary>The host's acquisition configuration: one module with one analog signal.</summary>
        private class Config : IConfig
        {
            private readonly CIoConfig io = new CIoConfig(new[] { new CModule("module1", 1, 0, 0,
                new[] { new CSignal(new SignalId(1, 0, false), "speed", "rpm", "", DataType.dtFloat, 1000, true, false, "", "") }, new CSignal[0]) }, new CGroup[0]);
            public ISignal GetSignalWithSignalId(SignalId id) { return null; }
            public ISignal GetSignalWithName(string name) { return null; }
            public CIoConfig CreateConfiguration() { return io; }
            public IEnumerable<ISignal> EnumerateInputSignals() { return new ISignal[0]; }
            public List<string> GetPreprocessors(bool a, bool b) { return new List<string>(); }
            public CExpressionCompilerBase CreateCompiler(bool check) { return new Compiler(this); }
            public List<ISignal> GetIntellisenseSignals(bool a, bool d) { return new List<ISignal>(); }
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

        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            var config = new Config();
            RepositoryItemExpressionEdit.AllFunctions = FunctionTable.Functions.Concat(FunctionTable.Operators)
                .Cast<qualelia.Expressions.Plugin.PluginFunctionInfo>().OrderBy(f => f.Name, Comparer<string>.Default).ToList();
            var profile = (InspectraSpectrumProfile)ProfileBase.CreateProfile(true, ProfileBaseType.Spectrum);
            var protection = new TemporaryProfileManager();

            var form = new Form { Text = "QuadaRo editors: " + profile.Name, Width = 1000, Height = 600 };
            var bands = new InspectraEditableBandTableControl(ProfileBaseType.XBand) { Dock = DockStyle.Fill };
            var grid = new PropertyGrid { Dock = DockStyle.Right, Width = 380, SelectedObject = new PropertyGridInspectraProfile(profile, null, false, false) };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34 };
            var pre = new Button { Text = "Preprocessors...", AutoSize = true };
            pre.Click += (s, e) => new PreprocessingForm(protection, new PreprocessManager(protection), new List<IPreprocessing>(), true, null).ShowDialog(form);
            var expr = new Button { Text = "Expression...", AutoSize = true };
            expr.Click += (s, e) => new ExpressionEditorForm(null, null, null, false) { Config = config }.ShowDialog(form);
            buttons.Controls.AddRange(new Control[] { pre, expr });
            form.Controls.AddRange(new Control[] { bands, grid, buttons });
            InspectraBandTableControl table = FindTable(bands);
            table.InitAfterConfigIsAvailable(config, true);
            new cytaRio.QuadaRo.Inspectra.Controls.BMWizard.BMWizardWrapper(form, table, null);
            bands.LoadBands(profile);
            Application.Run(form);
        }

        private static InspectraBandTableControl FindTable(Control root)
        {
            foreach (Control c in root.Controls)
                if ((c as InspectraBandTableControl ?? FindTable(c)) is InspectraBandTableControl t)
                    return t;
            return null;
        }
    }
}
