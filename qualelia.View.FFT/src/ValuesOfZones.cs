/*
 * Plain holder of id and value lists for X and Y, plus X deltas.
 */
using System.Collections.Generic;

namespace qualelia.View.FFT
{
	public class ValuesOfZones {
		public List<int> idsX;
		public List<double> valuesX;
		public List<double> valuesXDeltas;
		public List<int> idsY;
		public List<double> valuesY;
	}
}
