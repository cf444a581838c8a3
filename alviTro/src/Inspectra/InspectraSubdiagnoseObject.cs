/*
 * Bundles the results of one sub-diagnosis: averaging and sample counts, lists of band, marker and
 * combination results, an FFT array, time-parameter inputs and a flag for whether the first
 * calculation is ready. Callers fill every field through plain properties, and the parameterless
 * constructor leaves the lists null. The three lookup methods share one pattern: they scan their
 * list in order and return the first entry whose number matches, or null.
 */
using System;
using System.Collections.Generic;

namespace cytaRio.Shared.Inspectra
{
  [Serializable]
  public class InspectraSubDiagnoseObject
  {
    int numberOfAverages;
    int numberOfSamples;
    List<BandResult> bandResults;
    List<MarkerResult> markerResults;
    List<CombinationResult> combinationResults;
    double[] fftResult;
    CInputWithTimeParameters[] inputWithTimeParameters;
    bool firstCalculationReady;
    public InspectraSubDiagnoseObject()
    {
    }

    /// <summary>
    /// Linear search by BandNumber. If two entries share a number the earlier one wins, and a null
    /// list or a missing number gives null.
    /// </summary>
    public BandResult GetBandResultOfBand(int bandNumber)
    {
      if (bandResults != null)
      {
        foreach (BandResult br in bandResults)
        {
          if (br.BandNumber == bandNumber) return br;
        }
      }
      return null;
    }

    /// <summary>
    /// Same scan as the band lookup, keyed on MarkerNumber, with the same first-match and null
    /// rules.
    /// </summary>
    public MarkerResult GetMarkerResultOfMarker(int markerNumber)
    {
      if (markerResults != null)
      {
        foreach (MarkerResult mr in markerResults)
        {
          if (mr.MarkerNumber == markerNumber) return mr;
        }
      }
      return null;
    }

    /// <summary>
    /// Returns the result of the selected Combination Number.
    /// --> CombinationResult
    /// </summary>
    /// <param name="combinationNumber">Number of the combination.</param>
    /// <returns>Returns the result of the selected Combination Number, or null if none is found.</returns>
    public CombinationResult GetCombinationResultOfMarker(int combinationNumber)
    {
      // A null list is treated like an empty one, so callers see null either way.
      if (combinationResults != null)
      {
        foreach (CombinationResult mr in combinationResults)
        {
          if (mr.CombinationNumber == combinationNumber) return mr;
        }
      }
      return null;
    }

    public int NumberOfAverages { get { return numberOfAverages; } set { numberOfAverages = value; } }
    public int NumberOfSamples { get { return numberOfSamples; } set { numberOfSamples = value; } }
    public List<BandResult> BandResults { get { return bandResults; } set { bandResults = value; } }
    public List<MarkerResult> MarkerResults { get { return markerResults; } set { markerResults = value; } }
    public List<CombinationResult> CombinationResults { get { return combinationResults; } set { combinationResults = value; } }
    public double[] FFTResult { get { return fftResult; } set { fftResult = value; } }
    public CInputWithTimeParameters[] InputWithTimeParameters { get { return inputWithTimeParameters; } set { inputWithTimeParameters = value; } }
    public bool FirstCalculationReady { get { return firstCalculationReady; } set { firstCalculationReady = value; } }
  }
}
