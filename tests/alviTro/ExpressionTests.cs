using System;
using System.Collections.Generic;
using cytaRio.Shared;
using cytaRio.Shared.Inspectra;
using qualelia.Expressions.Data;
using Xunit;

namespace qualelia.Tests.CytaRioShared
{
    public class ExpressionTests
    {
        /// <summary>A virtual signal whose expression names other signals.</summary>
        private class Signal : ICircularReferenceSignal
        {
            public Signal(int nr, string name, params string[] uses) { Id = new SignalId(1, nr, false); Name = name; Uses = uses; }
            public string[] Uses;
            public SignalId Id { get; }
            public string Name { get; }
            public string Unit => "";
            public bool Digital => false;
            public bool IsText => false;
            public int Timebase => 1000;
            public IEnumerable<string> GetSignalIdsForCircRefCheck() { return Uses; }
        }

        /// <summary>The configuration side: its input signals only.</summary>
        private class Config : IConfig
        {
            public List<ISignal> Signals = new List<ISignal>();
            public IEnumerable<ISignal> EnumerateInputSignals() { return Signals; }
            public ISignal GetSignalWithSignalId(SignalId id) { return Signals.Find(s => s.Id.Equals(id)); }
            public ISignal GetSignalWithName(string name) { return Signals.Find(s => s.Name == name); }
            public IoConfiguration.CIoConfig CreateConfiguration() { throw new NotSupportedException(); }
            public List<string> GetPreprocessors(bool a, bool b) { return new List<string>(); }
            public CExpressionCompilerBase CreateCompiler(bool check) { return new Compiler(this); }
            public List<ISignal> GetIntellisenseSignals(bool a, bool d) { return Signals; }
            public CircularReferenceCacheBase CreateCircularCache(bool all) { return new Cache(this); }
            public CProtectionScheme GetProtectionScheme(IProtectableElement e) { return null; }
            public CProtectionScheme GetProtectionScheme(Guid id) { return null; }
            public void AddProtectedElement(IProtectableElement e, CProtectionScheme s) { }
        }

        private class Cache : CircularReferenceCacheBase
        {
            public Cache(IConfig config) : base(config, true) { }
        }

        /// <summary>A compiler whose only channel is "a", an analog signal.</summary>
        private class Compiler : CExpressionCompilerBase
        {
            public Compiler(IConfig config) : base(config) { }
            public override bool Offline => true;
            public override IChannelData SearchChannel(string id) { return id == "a" ? new AnalogDataBuffer("a", 1000) : null; }
            public override IChannelData GetTimeChannel() { return null; }
            public override IChannelData SearchTextChannel(string id) { return null; }
            protected override void CreateSignalDictionary() { }
        }

        [Fact]
        public void ExpressionsCompileAndCircularReferencesAreFound()
        {
            var config = new Config();
            CExpressionCompilerBase compiler = config.CreateCompiler(true);
            var good = new ExpressionInfo(null, "[a] * 2 + 1");
            compiler.CompileExpression(good, false, true);
            Assert.True(good.Errorpos == -1, good.CompileError);
            Assert.True(good.TypeOk);
            var bad = new ExpressionInfo(null, "[a] *");
            compiler.CompileExpression(bad, false, true);
            Assert.True(bad.Errorpos >= 0);
            Assert.NotNull(bad.CompileError);

            // x uses y, y uses z and z uses y again: a loop; w uses v, which uses nothing
            var x = new Signal(1, "x", "y");
            var y = new Signal(2, "y", "z");
            var z = new Signal(3, "z", "y");
            var w = new Signal(4, "w", "v");
            var v = new Signal(5, "v");
            config.Signals.AddRange(new ISignal[] { x, y, z, w, v });
            var path = new List<ISignal>();
            Assert.True(x.HasCircRef(path, config.CreateCircularCache(true)));
            Assert.Equal(new ISignal[] { y, z, y }, path.GetRange(path.Count - 3, 3));
            Assert.False(w.HasCircRef(new List<ISignal>(), config.CreateCircularCache(true)));
        }

        [Fact]
        public void BandExpressionsMayUseStdDevInTime()
        {
            CExpressionCompilerBase compiler = new Config().CreateCompiler(true);
            compiler.FilterFunctions = CBandsAndMarkersFunctions.Instance;
            var band = new ExpressionInfo(null, "StdDevInTime([a], 1)");
            compiler.CompileExpression(band, false, true);
            Assert.True(band.Errorpos == -1, band.CompileError);
        }

        /// <summary>A spectrum profile with bands 0..count-1 whose band 0 center is the given expression, compiled.</summary>
        private static InspectraSpectrumProfile ProfileWithBands(Config config, int count, string expression)
        {
            var profile = (InspectraSpectrumProfile)ProfileBase.CreateProfile(true, ProfileBaseType.Spectrum);
            for (int i = 1; i < count; i++)
                profile.InsertBand(new CInspectraBand("", i, profile.EventMode), false, config);
            ExpressionInfo center = profile.ProfileBands[0].CenterExpressionInfo;
            center.Expression = expression;
            CExpressionCompilerBase compiler = config.CreateCompiler(true);
            compiler.Profile = profile;
            compiler.CompileExpression(center, false, true);
            Assert.True(center.Errorpos == -1, center.CompileError);
            return profile;
        }

        [Fact]
        public void SwitchedBandsKeepTheReferencesToBoth()
        {
            var config = new Config();
            InspectraSpectrumProfile profile = ProfileWithBands(config, 3, "{rms:1} * 2 + {rms:2}");
            profile.SwitchBands(config, 1, 2);
            Assert.Equal("{rms:2} * 2 + {rms:1}", profile.ProfileBands[0].CenterExpressionInfo.Expression);
        }

        [Fact]
        public void RemovingABandRenumbersTheReferencesToTheBandsAfterIt()
        {
            var config = new Config();
            InspectraSpectrumProfile profile = ProfileWithBands(config, 4, "{rms:2} * 2 + {rms:3}");
            profile.RemoveBand(1, true, config);
            Assert.Equal("{rms:1} * 2 + {rms:2}", profile.ProfileBands[0].CenterExpressionInfo.Expression);
        }
    }
}
