/*
 * DoubleTick carries one tick: its pixel position, numeric value, label text and whether its mark
 * is drawn; ticks compare by value. DoubleTickList holds the ticks plus linTickFct, which layout
 * divides the pixel range by to get the tick spacing, and linStartIndex, the index layout counts
 * down from when thinning labels.
 */
using System.Text;

namespace qualelia.View.FFT
{
	public class DoubleTick : System.IComparable<DoubleTick>
	{
		public int pos;
		public string text;
		public double value;
		public bool drawTick;

		public DoubleTick(int pos, double value)
		{
			this.text = "";
			this.drawTick = true;
			this.pos = pos;
			this.value = value;
		}

		/// <summary>
		/// Valid only within -16000..16000 inclusive; Paint skips ticks outside this range.
		/// </summary>
		public bool IsValid
		{
			get
			{
				return (pos >= ScaleDouble.MIN_PIX_LIMIT) && (!(pos > ScaleDouble.MAX_PIX_LIMIT));
			}
		}

		public bool Visible
		{
			get
			{
				return !string.IsNullOrEmpty(text);
			}
		}

		public int CompareTo(DoubleTick other)
		{
			return value.CompareTo(other.value);
		}

		public DoubleTick Clone()
		{
			return new DoubleTick(pos, value) {text = text, drawTick = drawTick};
		}

		public override string ToString()
		{
			return "[value=" + value + " pos=" + pos + " text=" + text + "]";
		}
	}

	public class DoubleTickList
	{
		public System.Collections.Generic.List<DoubleTick> ticks;

		public double linTickFct;

		public int linStartIndex;

		public DoubleTickList()
		{
			this.ticks = new System.Collections.Generic.List<DoubleTick>();
		}

		/// <summary>
		/// Strips leading zeros from the exponent after a lowercase "e". Example: "1.5e+005"
		/// becomes "1.5e+5", and "2e+000" becomes "2" because the exponent is all zeros.
		/// </summary>
		public static string RemoveZeros(string str)
		{
			int indexr = str.IndexOf("e");
			if (indexr >= 0)
			{
				int indexz = indexr + 1;
				while (indexz < str.Length-1 && str[indexz+1] == '0')
				{
					indexz++;
				}

				if (indexz == str.Length-1)
					return str.Substring(0, indexr);

				if (indexz > indexr+1)
					return str.Remove(indexr+2, indexz-indexr-1);
			}
			return str;
		}

		/// <summary>
		/// Deep copy: each tick is cloned, so changes to the copy's ticks leave the original
		/// unchanged.
		/// </summary>
		public DoubleTickList Clone()
		{
			DoubleTickList retval = new DoubleTickList();
			foreach (DoubleTick tick in this.ticks)
			{
				retval.ticks.Add(tick.Clone());
			}

			retval.linTickFct = linTickFct;
			retval.linStartIndex = linStartIndex;

			return retval;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			foreach (DoubleTick tick in this.ticks)
			{
				sb.AppendLine(tick.ToString());
			}

			return sb.ToString();
		}
	}
}
