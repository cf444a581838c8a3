using System;
using S7_writer;
using Xunit;

namespace qualelia.Tests.S7Writer
{
    public class S7OperandTests
    {
        [Theory]
        [InlineData("i 1.7", S7CPUType.S7_300_400, "E 1.7", "I 1.7")]
        [InlineData("DB10.DBW4", S7CPUType.S7_TIA, "DB 10.DBW 4", "DB 10.DBW 4")]
        [InlineData("PQW 256", S7CPUType.SIMOTION, "PAW 256", "PQW 256")]
        [InlineData("DB 1.DBX 8.7", S7CPUType.SINAMICS, "DB 1.DBX 8.7", "DB 1.DBX 8.7")]
        [InlineData("C 255", S7CPUType.S7_200, "Z 255", "C 255")]
        [InlineData("AI 8", S7CPUType.Logo, "AI 8", "AI 8")]
        [InlineData("FY 7", S7CPUType.S5, "MB 7", "FY 7")]
        [InlineData("DB 0.D 255.15", S7CPUType.S5, "DB 0.D 255.15", "DB 0.D 255.15")]
        public void ParsesAndFormatsForEachCpu(string text, S7CPUType cpu, string name, string english)
        {
            S7Operand op = new S7Operand(text, cpu);
            Assert.Equal(0, op.GetError());
            Assert.Equal(name, op.GetName());
            Assert.Equal(english, op.GetLocalizedName());
        }

        [Theory]
        [InlineData("M 4.8", S7CPUType.S7_300_400)]     // bit 0..7
        [InlineData("I 16.0", S7CPUType.S7_200)]        // S7-200 inputs end at I 15.7
        [InlineData("DB 0.DBW 2", S7CPUType.S7_TIA)]    // DB numbers start at 1
        [InlineData("Q 17", S7CPUType.Logo)]            // LOGO outputs Q1..Q16
        [InlineData("DB 1.DW 256", S7CPUType.S5)]       // S5 blocks hold 256 words
        [InlineData("M 1.0", S7CPUType.SINAMICS)]       // no flags on a drive
        [InlineData("MW -2", S7CPUType.S7_300_400)]
        [InlineData("DB 3.DBQ 1", S7CPUType.S7_300_400)]
        public void RefusesInvalidAddress(string text, S7CPUType cpu)
        {
            S7Operand op = new S7Operand(text, cpu);
            Assert.Equal(1, op.GetError());
        }

        [Fact]
        public void ChoosesAndValidatesDataType()
        {
            S7Operand md = new S7Operand("MD 4", S7CPUType.S7_300_400);
            Assert.Equal("Real", md.GetDataTypeAsString());
            Assert.Equal(new[] { "DInt", "DWord", "Real", "Time", "UDInt" }, Names(md.ListDataTypes(false)));
            Assert.Contains("S5Real", Names(md.ListDataTypes(true)));
            Assert.Equal(new[] { "Timer" }, Names(new S7Operand("T 5", S7CPUType.S5).ListDataTypes(false)));
            Assert.Equal("Bool", new S7Operand("I 0.0", S7CPUType.S7_300_400).GetDataTypeAsString());
            Assert.Equal("LReal", new S7Operand("MB 0", "lreal").GetDataTypeAsString());
            S7Operand mw = new S7Operand("MW 2", "Real");
            Assert.Equal("error", mw.GetDataTypeAsString());
            mw.SetDataTypeAsString("Int");
            Assert.Equal(2, mw.GetDataTypeSize());
            Assert.Equal(-32768.0, mw.GetMinScale());
            Assert.Equal(32767.0, mw.GetMaxScale());
        }

        [Theory]
        [InlineData("M 4.6", S7CPUType.S7_300_400, 3, "M 5.1")]
        [InlineData("MW 10", S7CPUType.S7_300_400, 3, "MW 16")]
        [InlineData("T 5", S7CPUType.S7_300_400, 2, "T 7")]
        [InlineData("I 8", S7CPUType.Logo, 1, "I 9")]
        [InlineData("DB 3.D 2.14", S7CPUType.S5, 3, "DB 3.D 3.1")]
        [InlineData("DB 3.DD 4", S7CPUType.S5, 2, "DB 3.DD 8")]
        [InlineData("DB 3.DBD 4", S7CPUType.S7_TIA, 2, "DB 3.DBD 12")]
        public void AdvancesAddress(string text, S7CPUType cpu, int steps, string expected)
        {
            S7Operand op = new S7Operand(text, cpu);
            op.AdvanceAddress(steps);
            Assert.Equal(expected, op.GetName());
        }

        private static string[] Names(int[] indexes)
        {
            return Array.ConvertAll(indexes, i => S7.DataTypes[i].name);
        }
    }
}
