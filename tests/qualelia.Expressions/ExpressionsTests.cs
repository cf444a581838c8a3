using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using qualelia.Expressions;
using qualelia.Expressions.Data;
using qualelia.Expressions.Functions;
using qualelia.Expressions.Plugin;
using Xunit;

namespace qualelia.Tests.Expressions
{
    public class ExpressionsTests
    {
        private class Store : IChannelDataStore
        {
            public readonly Dictionary<string, IChannelData> Channels = new Dictionary<string, IChannelData>();
            public IChannelData SearchChannel(string id) => Channels.TryGetValue(id, out var c) ? c : null;
            public IChannelData GetTimeChannel() => null;
            public IChannelData SearchTextChannel(string id) => SearchChannel(id);
            public IChannelData SearchPlaceholder(string name) => Placeholders ? new PlaceholderChannelData(name) : null;
            public bool Placeholders;
        }

        // Channels "a" = 1,2,3,4 and "b" = 10,20,30,40, one sample every 10 ticks from 0.
        private static ExpressionManager Manager()
        {
            var store = new Store();
            store.Channels["a"] = Channel("a", 1, 2, 3, 4);
            store.Channels["b"] = Channel("b", 10, 20, 30, 40);
            return new ExpressionManager(store);
        }

        private static AnalogDataBuffer Channel(string id, params double[] values) => Channel(id, 10, values);

        private static AnalogDataBuffer Channel(string id, int xBase, double[] values)
        {
            var buffer = new AnalogDataBuffer(id, xBase);
            buffer.Initialize(new TimeRange(0, values.Length * 10));
            foreach (double v in values)
                buffer.Add(v);
            return buffer;
        }

        private static double[] Evaluate(IExpressionItem item, TimeRange range, int xBase = 10)
        {
            var result = new AnalogDataBuffer("result", xBase);
            result.Initialize(range);
            item.CreateRange(range, result);
            var values = new List<double>();
            IChannelDataIterator it = result.CreateIterator(range);
            for (it.GotoX(range.Begin); !it.IsEob(); it.Next())
                values.Add(it.CurrentDouble);
            return values.ToArray();
        }

        private static string EvaluateText(IExpressionItem item, TimeRange range, long x)
        {
            var result = new TextDataBuffer("result", 10);
            result.Initialize(range);
            item.CreateRange(range, result);
            var it = (ITextChannelDataIterator)result.CreateIterator(range);
            it.GotoX(x);
            return it.CurrentString;
        }

        [Fact]
        public void CompilesOverChannelsAndEvaluatesTimeRange()
        {
            IExpressionItem item = Manager().Compile("([a] + [b]) * 2 - Max2([a], 2.5) / 0x2", out ExpressionException error);
            Assert.Null(error);
            Assert.True(item.Valid);
            Assert.False(item.Digital);
            // samples at 10, 20, 30: (2+20)*2-1.25, (3+30)*2-1.5, (4+40)*2-2
            Assert.Equal(new[] { 42.75, 64.5, 86.0 }, Evaluate(item, new TimeRange(10, 40)));

            IExpressionItem cmp = Manager().Compile("[a] >= 3 AND NOT(1 = 2)", out error);
            Assert.Null(error);
            Assert.True(cmp.Digital);
        }

        [Fact]
        public void SecondRunOverALargerRangeRecomputesNestedTerms()
        {
            IExpressionItem item = Manager().Compile("([a] + 1) * 2", out ExpressionException error);
            Assert.Null(error);
            Assert.Equal(new[] { 6.0, 8.0 }, Evaluate(item, new TimeRange(10, 30)));
            Assert.Equal(new[] { 4.0, 6.0, 8.0, 10.0 }, Evaluate(item, new TimeRange(0, 40)));
        }

        [Fact]
        public void FindTextOfEmptyTextPastItsEndGivesMinusOne()
        {
            IExpressionItem item = Manager().Compile("FindText(\"ab\", \"\", 1, 5)", out ExpressionException error);
            Assert.Null(error);
            Assert.Equal(new[] { -1.0 }, Evaluate(item, new TimeRange(0, 10)));
        }

        [Fact]
        public void VarDelayOfTextWithZeroMaximumDelayPassesTheText()
        {
            IExpressionItem item = Manager().Compile("VarDelay(ConcatText([a], \"x\"), 0, 0)", out ExpressionException error);
            Assert.Null(error);
            Assert.Equal("4x", EvaluateText(item, new TimeRange(0, 40), 30));
        }

        [Fact]
        public void PlaceholderAsTextGivesZero()
        {
            var store = new Store { Placeholders = true };
            IExpressionItem item = new ExpressionManager(store).Compile("ConcatText({p}, \"!\")", out ExpressionException error);
            Assert.Null(error);
            string text = null;
            Assert.True(System.Threading.Tasks.Task.Run(() => text = EvaluateText(item, new TimeRange(0, 40), 0)).Wait(10000));
            Assert.Equal("0!", text);
        }

        [Fact]
        public void LimitAlarmWithNegativeDeadbandHoldsUntilBelowTheBand()
        {
            var store = new Store();
            store.Channels["x"] = Channel("x", 1, 3, 2, 1);
            IExpressionItem item = new ExpressionManager(store).Compile("LimitAlarm([x], 2.5, -1, 0)", out ExpressionException error);
            Assert.Null(error);
            Assert.Equal(new[] { 0.0, 1.0, 1.0, 0.0 }, Evaluate(item, new TimeRange(0, 40)));
        }

        [Fact]
        public void KurtosisInTimeOverAFasterResetChannelRuns()
        {
            var store = new Store();
            store.Channels["a"] = Channel("a", 1, 2, 3, 4);
            store.Channels["r"] = Channel("r", 5, new double[8]);
            IExpressionItem item = new ExpressionManager(store).Compile("KurtosisInTime([a], 0.000004, [r])", out ExpressionException error);
            Assert.Null(error);
            Assert.Equal(8, Evaluate(item, new TimeRange(0, 40), 5).Length);
        }

        [Fact]
        public void FaultyExpressionGivesWhatAndWhere()
        {
            ExpressionManager manager = Manager();
            Assert.Null(manager.Compile("[a] + Foo(1)", out ExpressionException error));
            Assert.Equal(6, error.ErrorPos);
            Assert.Contains("Foo", error.SpecificMessage);

            Assert.Null(manager.Compile("([a] + 1))", out error));
            Assert.Equal(9, error.ErrorPos);
            Assert.Contains(")", error.SpecificMessage);

            Assert.Null(manager.Compile("Pow([a])", out error));
            Assert.Contains("Pow", error.SpecificMessage);

            Assert.Null(manager.Compile("If([a] > 1, \"x\", 2)", out error));
            Assert.NotEqual("", error.SpecificMessage);
        }

        [Fact]
        public void CatalogueListsFunctionsWithDescriptionsAndFindsByName()
        {
            var tree = new TreeView();
            FunctionTable.PopulateTree(tree);
            TreeNode all = tree.Nodes[0];
            Assert.Equal("CatAll", all.Tag);
            var sqrt = all.Nodes.Cast<TreeNode>().Single(n => n.Text == "Sqrt").Tag as PluginFunctionInfo;
            Assert.Equal("Sqrt('Expression')", sqrt.Prototype);
            Assert.DoesNotContain("FuncSqrt", sqrt.Description);
            Assert.NotEmpty(sqrt.Description);
            Assert.Same(sqrt, FunctionTable.GetFunctionByName("SQRT"));
        }

        [Fact]
        public void PluginFunctionFromFolderIsCalled()
        {
            var manager = new FolderPluginManager();
            FunctionTable.UpdatePluginFunctions(manager.Load(Path.GetDirectoryName(typeof(TwicePlugin).Assembly.Location)));
            FunctionTable.PluginManager = manager;

            IExpressionItem item = Manager().Compile("Twice([a]) + 1", out ExpressionException error);
            Assert.Null(error);
            Assert.Equal(new[] { 3.0, 5.0, 7.0, 9.0 }, Evaluate(item, new TimeRange(0, 40)));
        }

        [Fact]
        public void DiagnoseDialogShowsTreeOfInputs()
        {
            IExpressionItem item = Manager().Compile("[a] + Sqrt([missing])", out ExpressionException error);
            Assert.Null(error);
            using (var form = new DiagnoseForm(item, null))
            {
                form.Show();
                Application.DoEvents();
                TreeView tree = form.Controls.OfType<TreeView>().Single();
                TreeNode root = tree.Nodes[0];
                Assert.Equal(DiagnoseTreeImageList.TimeExprNok, root.ImageIndex);
                Assert.Equal(new[] { "a", "", "+" }, root.Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.Equal(new[] { "missing", "Sqrt" }, root.Nodes[1].Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.Equal(DiagnoseTreeImageList.TimeAnalogNok, root.Nodes[1].Nodes[0].ImageIndex);
            }
        }

        [Fact]
        public void EncryptedTextConstantRoundTrips()
        {
            string encrypted = ExpressionTextConstant.EncryptText("pass word");
            Assert.StartsWith("encrypted_", encrypted);
            Assert.DoesNotContain("pass", encrypted);

            IExpressionItem item = Manager().Compile("ConcatText(\"" + encrypted + "\", \"!\")", out ExpressionException error);
            Assert.Null(error);
            Assert.True(item.IsText);
            var range = new TimeRange(0, 10);
            var result = new TextDataBuffer("result", 10);
            result.Initialize(range);
            item.CreateRange(range, result);
            var it = (ITextChannelDataIterator)result.CreateIterator(range);
            it.GotoX(0);
            Assert.Equal("pass word!", it.CurrentString);
        }
    }

    public class TwicePlugin : IPlugin
    {
        public string Name => "Twice plugin";

        public PluginFunctionInfo[] GetFunctions() => new[] { new PluginFunctionInfo("Twice", 1, 1, ResultTypeEnum.Analog, "Twice('Expression')", "Doubles its argument.") };

        public IPluginFunction CreateFunctionObject(string functionName) => new Twice();

        public void ClearAllFunctionObjects() { }

        private class Twice : IPluginFunction
        {
            public void Initialize(long xBegin, long xBase, double[] inputs) { }
            public double Calculate(long x, double[] inputs) => 2 * inputs[0];
        }
    }
}
