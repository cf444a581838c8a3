// Computes an expression over channels read from a CSV file and prints time (s) and result per sample.
// Usage: mono ExpressionCalc.exe data.csv "[a] * 2 + Sqrt([b])" [seconds per sample, default 1]
// data.csv: first line the channel names, then one line of numbers per sample, separated by ','.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using qualelia.Expressions.Data;
using qualelia.Utility;

namespace qualelia.Expressions.Example
{
	class CsvStore : IChannelDataStore
	{
		public readonly Dictionary<string, IChannelData> Channels = new Dictionary<string, IChannelData>();
		public IChannelData SearchChannel(string id) => Channels.TryGetValue(id, out var c) ? c : null;
		public IChannelData GetTimeChannel() => null;
		public IChannelData SearchTextChannel(string id) => null;
		public IChannelData SearchPlaceholder(string name) => null;
	}

	static class Program
	{
		static int Main(string[] args)
		{
			var inv = CultureInfo.InvariantCulture;
			string[][] rows = File.ReadAllLines(args[0]).Where(l => l.Trim() != "").Select(l => l.Split(',')).ToArray();
			int xBase = (int)TimeSpanEx.FromSeconds(args.Length > 2 ? double.Parse(args[2], inv) : 1).Ticks;
			var range = new TimeRange(0, (long)(rows.Length - 1) * xBase);
			var store = new CsvStore();
			for (int c = 0; c < rows[0].Length; c++)
			{
				var channel = new AnalogDataBuffer(rows[0][c].Trim(), xBase);
				channel.Initialize(range);
				foreach (string[] row in rows.Skip(1))
					channel.Add(double.Parse(row[c], inv));
				store.Channels[channel.Id] = channel;
			}

			IExpressionItem item = new ExpressionManager(store).Compile(args[1], out ExpressionException error);
			if (error != null)
			{
				Console.Error.WriteLine("{0} at position {1}. {2}", error.Message, error.ErrorPos, error.SpecificMessage);
				return 1;
			}
			if (!item.Valid)
			{
				Console.Error.WriteLine("Unknown channel in: " + args[1]);
				return 1;
			}
			DataBuffer result = item.IsText ? new TextDataBuffer("result", xBase)
				: item.Digital ? (DataBuffer)new DigitalDataBuffer("result", xBase) : new AnalogDataBuffer("result", xBase);
			result.Initialize(range);
			item.CreateRange(range, result.CreateInserter());
			IChannelDataIterator it = result.CreateIterator(range);
			for (long x = range.Begin; x < range.End; x += xBase)
			{
				it.GotoX(x);
				object value = item.IsText ? ((ITextChannelDataIterator)it).CurrentString : item.Digital ? (object)it.CurrentBool : it.CurrentDouble;
				Console.WriteLine(string.Format(inv, "{0}\t{1}", x / 1e7, value));
			}
			return 0;
		}
	}
}
