/*
 * Holds one set of band, marker and combination results, each kept both as an ordered list and as
 * a dictionary keyed by number.
 */
using System;
using System.Collections.Generic;

namespace cytaRio.Shared.Inspectra
{
    [Serializable, System.Reflection.Obfuscation]
    public class FeatureResults
    {
        public IList<BandResult> GetInspectraBandResults()
        {
            // Returns a new list, so callers can't add or remove entries in BandResults through
            // it.
            return new List<BandResult>(BandResults);
        }

        public void AddBandResult(BandResult br)
        {
            // The indexer overwrites an existing band number while the list appends, so a
            // duplicate number leaves both entries in the list but only the last in the
            // dictionary.
            BandNumberToBandResult[br.BandNumber] = br;
            BandResults.Add(br);
        }

        public List<BandResult> BandResults = new List<BandResult>();
        public List<MarkerResult> MarkerResults = new List<MarkerResult>();
        public List<CombinationResult> CombinationResults = new List<CombinationResult>();

        public Dictionary<int, BandResult> BandNumberToBandResult = new Dictionary<int, BandResult>();
        public Dictionary<int, MarkerResult> MarkerNumberToMarkerResult = new Dictionary<int, MarkerResult>();
        public Dictionary<int, CombinationResult> CombinationNumberToCombinationResult = new Dictionary<int, CombinationResult>();
    }
}
