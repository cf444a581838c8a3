/*
 * Computes shaft orbit figures from paired X/Y displacement samples gathered over a group of
 * rotations. RawCycle_Orbit.ScaleValuesAndAdd corrects each sample for offset, sensor angles and
 * shaft home position, then stores it in the current rotation. Once a rotation holds
 * RawCycle.MaxSamples values, it thins out its stored samples. OrbitCalculation folds its
 * rotations into one closed curve of NumberOfSamplesPerCycle points, either by averaging
 * linear-interpolated samples or by holding the outer envelope. It then derives center,
 * eccentricity, peak-to-peak and distance to clearance from that curve, and reads them back
 * through GetValue or an InspectraOrbitResult.
 */
using System;
using System.Collections.Generic;
using cytaRio.Shared.Enums;
using cytaRio.Shared.Properties;
using qualelia.Processing;
using qualelia.Utility;

namespace cytaRio.Shared.Inspectra
{
  public class OrbitCalculation : RepetitiveCalculation
  {
    public OrbitCalculation(OrbitSettings settings, COrbitParameterValues values)
      : base(settings, values)
    {
      // Empty arrays rather than null let CalculateCenter and CalculatePeakToPeak return early and
      // let GetResult hand out arrays before any resampling has run.
      this.resampledX = new double[0];
      this.resampledY = new double[0];
    }

    public COrbitParameterValues OrbitParameterValues { get { return this.ParameterValues as COrbitParameterValues; } }
    public OrbitSettings OrbitSettings { get { return this.settings as OrbitSettings; } }

    /// <summary>
    /// Each call opens a new rotation buffer and appends it to rawCycles. The help, marker and band
    /// counts and the length trigger info are not used here, so a rotation records only X/Y pairs.
    /// </summary>
    public override RawCycle StartRawRotation
                  (
                  long startTime,
                  double cycleCounter,
                  int nrHelpSignals,
                  int nrMarkerSignals,
                  int nrBandSignals,
                  LengthTriggerInfo ltInfo
                  )
    {
      RawCycle_Orbit cycle = new RawCycle_Orbit(this, startTime, cycleCounter);
      this.rawCycles.Add(cycle);
      return cycle;
    }

    /// <summary>
    /// Order matters: CalculateEccentricity reads CenterX and CenterY, so CalculateCenter must run
    /// before it. All four steps read resampledX and resampledY as left by the last resampling
    /// pass.
    /// </summary>
    protected override void CalculateValuesWhenFinished()
    {
      this.CalculateCenter();
      this.CalculateEccentricity();
      this.CalculatePeakToPeak();
      this.CalculateDistanceToClearance();
    }

    /// <summary>
    /// Accepts exactly the ten orbit functions that GetValue answers; any other function gives
    /// false.
    /// </summary>
    public override bool CanGetValue(FunctionAndNumber fn)
    {
      switch (fn.Function)
      {
        case InspectraAnalogSignalFunction.OrbitCenterX:
        case InspectraAnalogSignalFunction.OrbitCenterY:
        case InspectraAnalogSignalFunction.OrbitPeakToPeakX:
        case InspectraAnalogSignalFunction.OrbitPeakToPeakY:
        case InspectraAnalogSignalFunction.OrbitPeakToPeakMax:
        case InspectraAnalogSignalFunction.OrbitPeakToPeakMaxAngle:
        case InspectraAnalogSignalFunction.OrbitPeakToPeakMaxShaftAngle:
        case InspectraAnalogSignalFunction.OrbitEccentricity:
        case InspectraAnalogSignalFunction.OrbitDistanceToClearance:
        case InspectraAnalogSignalFunction.OrbitRotationCounter:
          return true;
      }
      return false;
    }

    /// <summary>
    /// Unknown functions return 0 rather than null, so callers must test CanGetValue first to tell
    /// an unsupported function from a real zero.
    /// </summary>
    public override double? GetValue(FunctionAndNumber fn)
    {
      switch (fn.Function)
      {
        case InspectraAnalogSignalFunction.OrbitCenterX:
          return this.CenterX;
        case InspectraAnalogSignalFunction.OrbitCenterY:
          return this.CenterY;
        case InspectraAnalogSignalFunction.OrbitPeakToPeakX:
          return this.PeakToPeakX;
        case InspectraAnalogSignalFunction.OrbitPeakToPeakY:
          return this.PeakToPeakY;
        case InspectraAnalogSignalFunction.OrbitPeakToPeakMax:
          return this.PeakToPeak;
        case InspectraAnalogSignalFunction.OrbitPeakToPeakMaxAngle:
          return this.PeakToPeakAngle;
        case InspectraAnalogSignalFunction.OrbitPeakToPeakMaxShaftAngle:
          return this.PeakToPeakShaftAngle;
        case InspectraAnalogSignalFunction.OrbitEccentricity:
          return this.Eccentricity;
        case InspectraAnalogSignalFunction.OrbitDistanceToClearance:
          return this.DistanceToClearance;
        case InspectraAnalogSignalFunction.OrbitRotationCounter:
          // The counter comes from the rotation opened last; before any rotation exists it reads
          // 0.
          return this.CurrentRawCycle == null ? 0 : this.CurrentRawCycle.CycleCounter;
      }

      return 0;
    }

    public InspectraOrbitResult GetOrbitResult()
    {
      return this.GetResult() as InspectraOrbitResult;
    }

    /// <summary>
    /// Returns null until a rotation has been started. The result holds the resampled arrays
    /// themselves and uses EndTime as its X position. The resampling passes assign new arrays, so
    /// an earlier result keeps its curve.
    /// </summary>
    public override InspectraRepetitiveResult GetResult()
    {
      if (this.CurrentRawCycle == null)
        return null;

      InspectraOrbitResult result = new InspectraOrbitResult();
      if (this.Invalid)
        result.ResultType = RepetitiveResultType.Invalid;
      else
        result.ResultType = RepetitiveResultType.Normal;
      result.Counter = this.CurrentRawCycle.CycleCounter;
      result.Unit = this.settings.Unit;
      result.XResampledValues = this.resampledX;
      result.YResampledValues = this.resampledY;
      result.CenterX = this.CenterX;
      result.CenterY = this.CenterY;
      result.ClearanceDiameter = this.OrbitParameterValues.ClearanceDiameter;
      result.Direction = this.OrbitParameterValues.Direction;
      result.AngleKeyphasor = this.OrbitParameterValues.AngleKeyphasor;
      result.AngleX = this.OrbitParameterValues.AngleX;
      result.AngleY = this.OrbitParameterValues.AngleY;
      result.DistanceToClearance = this.DistanceToClearance;
      result.Eccentricity = this.Eccentricity;
      result.PeakToPeak = this.PeakToPeak;
      result.PeakToPeakAngle = this.PeakToPeakAngle;
      result.PeakToPeakShaftAngle = this.PeakToPeakShaftAngle;
      result.X = this.EndTime;
      result.Speed = this.Speed;
      return result;
    }

    /// <summary>
    /// Rotations per 1E7 time units over the span from StartTime to EndTime, counting each stored
    /// rotation as one revolution. Example: 3 rotations over 2E7 units give 1.5. A non-positive
    /// span, no rotations or an invalid calculation all give 0.
    /// </summary>
    public double Speed
    {
      get
      {
        long timeDifference = this.EndTime - this.StartTime;
        if (timeDifference <= 0)
          return 0;
        int numberOfRotations = this.rawCycles.Count;
        if (numberOfRotations == 0)
          return 0;
        if (this.Invalid)
          return 0;
        return (numberOfRotations * 1E7) / timeDifference;
      }
    }

    public double ClearanceCircleRadius
    {
      get
      {
        return this.OrbitParameterValues.ClearanceDiameter / 2;
      }
    }

    /// <summary>
    /// Added to every scaled Y sample in ScaleValuesAndAdd. It is plus the clearance radius for
    /// Top, minus it for Bottom, and 0 for any other position. Example: diameter 200 with Bottom
    /// gives -100.
    /// </summary>
    public double ShaftHomePositionOffset
    {
      get
      {
        switch (this.OrbitSettings.ShaftHomePosition)
        {
          case OrbitShaftPosition.Top:
            return this.ClearanceCircleRadius;
          case OrbitShaftPosition.Bottom:
            return -this.ClearanceCircleRadius;
          default:
            return 0.0;
        }
      }
    }

    /// <summary>
    /// Arithmetic mean of the resampled points. With no points the previous center is kept, so the
    /// eccentricity derived from it is unchanged too.
    /// </summary>
    protected void CalculateCenter()
    {
      int nr = this.resampledX.Length;
      if (nr == 0)
        return;

      double sumX = 0;
      double sumY = 0;
      for (int i = 0; i < nr; i++)
      {
        sumX += resampledX[i];
        sumY += resampledY[i];
      }

      this.CenterX = sumX / nr;
      this.CenterY = sumY / nr;
    }

    /// <summary>
    /// Resamples each rotation to NumberOfSamplesPerCycle points spread evenly over its raw samples
    /// and sums them per index. Index j therefore lines up across rotations by position within the
    /// rotation, not by angle.
    /// </summary>
    protected override void CalculateResampledValuesLinearAveraging()
    {
      int nrSamples = this.OrbitSettings.NumberOfSamplesPerCycle;
      this.resampledX = new double[nrSamples];
      this.resampledY = new double[nrSamples];

      for (int i = 0; i < this.rawCycles.Count; i++)
      {
        RawCycle_Orbit cycle = this.rawCycles[i] as RawCycle_Orbit;
        List<double> rawX = cycle.RawXValues;
        List<double> rawY = cycle.RawYValues;
        // step is the raw-index distance between output points. rawPos = step * j stays below the
        // raw count, so the ceiling index reaches at most the appended copy of the first sample.
        double step = (double)rawX.Count / nrSamples;
        // The copy lets interpolation past the last raw sample wrap to the start of the rotation.
        // Example: 2 raw samples into 4 points give step 0.5, and j = 3 lands at 1.5, halfway
        // between raw[1] and the copy of raw[0].
        rawX.Add(rawX[0]); // copy first sample
        rawY.Add(rawY[0]); // copy first sample
        for (int j = 0; j < nrSamples; j++)
        {
          // calculate raw pos with fractional part
          double rawPos = step * j;
          int indFloor = (int)Math.Floor(rawPos);
          int indCeil = (int)Math.Ceiling(rawPos);
          // remainder is the weight of the ceiling sample. When rawPos is whole, floor and ceiling
          // coincide and the raw value is taken unchanged.
          double remainder = rawPos - indFloor;

          double rawValueXFloor = rawX[indFloor];
          double rawValueXCeil = rawX[indCeil];
          double rawValueYFloor = rawY[indFloor];
          double rawValueYCeil = rawY[indCeil];

          // linear interpolation
          double resultX = rawValueXFloor + (rawValueXCeil - rawValueXFloor) * remainder;
          double resultY = rawValueYFloor + (rawValueYCeil - rawValueYFloor) * remainder;

          this.resampledX[j] += resultX;
          this.resampledY[j] += resultY;
        }
        // Removing the copy restores the rotation's lists to their recorded length.
        rawX.RemoveAt(rawX.Count - 1); // remove last eccessive sample
        rawY.RemoveAt(rawY.Count - 1); // remove last eccessive sample
      }

      // average again
      for (int i = 0; i < resampledX.Length; i++)
      {
        // The divisor is the configured NrCyclesPerCalculation, not rawCycles.Count, so the sum
        // becomes a mean only when that many rotations were collected.
        resampledX[i] = resampledX[i] / settings.NrCyclesPerCalculation;
        resampledY[i] = resampledY[i] / settings.NrCyclesPerCalculation;
      }
    }

    /// <summary>
    /// Builds the outer envelope of all rotations in polar form around a common center. Each raw
    /// sample falls into one of NumberOfSamplesPerCycle equal angle bins, each bin keeps its
    /// largest radius, and the curve is rebuilt on the bin angles. With no rotations the previous
    /// arrays are kept.
    /// </summary>
    protected override void CalculateResampledValuesPeakHold()
    {
      if (this.rawCycles.Count == 0)
        return;

      int nbSamples = this.settings.NumberOfSamplesPerCycle;
      this.resampledX = new double[nbSamples];
      this.resampledY = new double[nbSamples];

      // Pre-calculate the center of the channels (offset) of each cycle
      double centerX = 0.0;
      double centerY = 0.0;
      for (int i = 0; i < this.rawCycles.Count; i++)
      {
        if (!(this.rawCycles[i] is RawCycle_Orbit cycle))
          continue;

        double offsetX = 0.0;
        double offsetY = 0.0;
        for (int j = 0; j < cycle.RawXValues.Count; j++)
        {
          offsetX += cycle.RawXValues[j];
          offsetY += cycle.RawYValues[j];
        }
        offsetX /= cycle.RawXValues.Count;
        offsetY /= cycle.RawYValues.Count;

        centerX += offsetX;
        centerY += offsetY;
      }
      centerX /= this.rawCycles.Count;
      centerY /= this.rawCycles.Count;

      // Calculate the first shaft rotation position to ensure proper angular discretization
      double minPhi = 0;
      for (int i = 0; i < this.rawCycles.Count; i++)
      {
        if (!(this.rawCycles[i] is RawCycle_Orbit cycle))
          continue;

        double movedX = cycle.RawXValues[0] - centerX;
        double phi = Math.Atan2(cycle.RawYValues[0] - centerY, movedX);

        // Map from -pi-pi to 0-2pi
        if (phi < 0) phi += 2 * Math.PI;

        minPhi += phi;
      }
      minPhi /= this.rawCycles.Count;

      // Normalize to start exactly on a discretization point
      double angleStep = 2 * Math.PI / nbSamples;
      int indexBeforeMinPhi = (int)Math.Floor(minPhi / angleStep);
      double minPhi2 = minPhi - indexBeforeMinPhi * angleStep;
      minPhi -= minPhi2; // Shift the waveform

      // Lists of offset-normalized amplitudes for each angular sample
      double[] amps = new double[nbSamples];
      for (int i = 0; i < this.rawCycles.Count; i++)
      {
        if (!(this.rawCycles[i] is RawCycle_Orbit cycle))
          continue;

        for (int j = 0; j < cycle.RawXValues.Count; j++)
        {
          double x = cycle.RawXValues[j] - centerX;
          double y = cycle.RawYValues[j] - centerY;

          // The squared radius is compared, deferring the square root to the final step.
          // Subtracting minPhi2 puts bin k at angle minPhi2 + k·angleStep.
          double amp = Math.Pow(x, 2) + Math.Pow(y, 2);
          double phi = Math.Atan2(y, x) - minPhi2; // Shift back the reference phi

          // Map from -pi-pi to 0-2pi
          if (phi < 0) phi += 2 * Math.PI;
          // Rounding gives nbSamples for angles just below 2π. That is the same direction as bin
          // 0, which the clip below maps it to.
          int ind = (int)Math.Round(phi / angleStep);

          // Clip just in case
          if (ind < 0 || ind >= nbSamples)
            ind = 0;

          // Bins that no sample reached keep 0 and are filled below.
          if (amp > amps[ind])
            amps[ind] = amp;
        }
      }

      // Find first valid offset
      int firstValidIndex = -1;
      // firstValidIndex is one past the first non-empty bin, so the fill starts on a bin whose
      // predecessor already has a value.
      for (int i = 0; i < amps.Length; i++)
      {
        if (amps[i] > 0)
        {
          firstValidIndex = i + 1;
          break;
        }
      }

      // Fill missing amplitudes
      if (firstValidIndex >= 0)
      {
        // Walks the bins circularly and copies the predecessor into each empty one. Example: amps
        // [0, 4, 0, 9] gives firstValidIndex 2 and ends as [9, 4, 4, 9]. If every bin is empty
        // nothing is filled and the curve collapses onto the center.
        for (int i = 0; i < amps.Length; i++)
        {
          int index = (firstValidIndex + i) % amps.Length;
          if (amps[index] <= 0)
          {
            int previousIndex = (index - 1 + amps.Length) % amps.Length;
            amps[index] = amps[previousIndex];
          }
        }
      }

      // A negative or NaN Direction makes the output run backwards. mod is the bin of the snapped
      // minPhi, and shifting indexes by it puts that bin at output index 0. Example: with 8 bins
      // and mod 1, bin 1 goes to index 0 in both directions, and bin 2 goes to index 1, or to
      // index 7 when inverted.
      bool invert = !(this.OrbitParameterValues.Direction >= 0);
      int mod = (int)Math.Round(minPhi / angleStep);
      for (int i = 0; i < nbSamples; i++)
      {
        double amp = Math.Sqrt(amps[i]);
        double phi = angleStep * i;

        int index;
        if (invert)
          index = (mod - i + nbSamples) % nbSamples;
        else
          index = (i - mod + nbSamples) % nbSamples;

        // Adding minPhi2 back undoes the shift applied when binning, so each point lies on its
        // bin's true angle.
        resampledX[index] = centerX + amp * Math.Cos(phi + minPhi2);
        resampledY[index] = centerY + amp * Math.Sin(phi + minPhi2);
      }
    }

    protected override void CalculateResampledValuesMinimumHold()
    {
    }

    /// <summary>
    /// Distance of the center from the origin as a fraction of the clearance radius. Example:
    /// center (3, 4) with diameter 20 gives 0.5. A non-positive diameter leaves the previous value.
    /// </summary>
    protected void CalculateEccentricity()
    {
      double radius = this.OrbitParameterValues.ClearanceDiameter / 2;
      if (radius <= 0)
        return;

      double dist = Math.Sqrt(this.CenterX * this.CenterX + this.CenterY * this.CenterY);
      this.Eccentricity = dist / radius;
    }

    /// <summary>
    /// Clearance radius minus the largest distance of any resampled point from the origin, so it
    /// turns negative once the curve passes outside the circle. Example: radius 10 and a farthest
    /// point at (6, 8) give 0.
    /// </summary>
    protected void CalculateDistanceToClearance()
    {
      int nr = this.resampledX.Length;
      double maxDist = Double.MinValue;
      for (int i = 0; i < nr; i++)
      {
        maxDist = Math.Max(maxDist, Math.Pow(this.resampledX[i], 2) + Math.Pow(this.resampledY[i], 2));
      }

      this.DistanceToClearance = this.ClearanceCircleRadius - Math.Sqrt(maxDist);
    }

    /// <summary>
    /// Computes the axis ranges, then the farthest-apart pair by testing all ordered pairs, which
    /// costs the square of NumberOfSamplesPerCycle. With no points the previous values are kept.
    /// </summary>
    protected void CalculatePeakToPeak()
    {
      int nr = this.resampledX.Length;
      if (nr == 0)
        return;

      double minX = Double.MaxValue;
      double maxX = Double.MinValue;
      for (int i = 0; i < nr; i++)
      {
        minX = Math.Min(this.resampledX[i], minX);
        maxX = Math.Max(this.resampledX[i], maxX);
      }
      this.PeakToPeakX = maxX - minX;

      double minY = Double.MaxValue;
      double maxY = Double.MinValue;
      for (int i = 0; i < nr; i++)
      {
        minY = Math.Min(this.resampledY[i], minY);
        maxY = Math.Max(this.resampledY[i], maxY);
      }
      this.PeakToPeakY = maxY - minY;

      // A and B keep the first pair reaching the largest distance. If all points coincide both
      // stay 0, giving a peak-to-peak of 0 and an angle of 0.
      int A = 0;
      int B = 0;
      double maxDist = 0;
      for (int i = 0; i < nr; i++)
      {
        for (int j = 0; j < nr; j++)
        {
          double dist = Math.Pow(this.resampledX[i] - this.resampledX[j], 2) + Math.Pow(this.resampledY[i] - this.resampledY[j], 2);
          if (dist > maxDist)
          {
            A = i;
            B = j;
            maxDist = dist;
          }
        }
      }
      this.PeakToPeak = maxDist > 0 ? Math.Sqrt(maxDist) : 0;

      double sin = this.resampledY[B] - this.resampledY[A];
      double cos = this.resampledX[B] - this.resampledX[A];

      // The Atan result lies in -π/2 to π/2 and cannot tell A→B from B→A. After π/2 is subtracted
      // it lies in -π to 0 until the half is chosen below.
      double angle;
      if (cos == 0)
      {
        if (sin < 0)
          angle = -Math.PI / 2;
        else
          angle = Math.PI / 2;
      }
      else
        angle = Math.Atan(sin / cos);

      // Remove 90 degrees
      angle -= Math.PI / 2;

      // dA and dB are squared distances from the origin. The end farther out decides both the
      // shaft angle and the half of the peak-to-peak angle.
      double dA = Math.Pow(this.resampledX[A], 2) + Math.Pow(this.resampledY[A], 2);
      double dB = Math.Pow(this.resampledX[B], 2) + Math.Pow(this.resampledY[B], 2);

      bool invert = this.OrbitParameterValues.Direction < 0;
      // Shaft angle = keyphasor angle + sample index × 360 / NumberOfSamplesPerCycle, counted back
      // from 360 when Direction is negative. Example: 360 samples, keyphasor 10 and index 90 give
      // 100, or 280 when inverted.
      double angleStep = 360.0 / this.settings.NumberOfSamplesPerCycle;
      this.PeakToPeakShaftAngle = this.OrbitParameterValues.AngleKeyphasor;
      bool last;
      if (dA < dB)
      {
        last = this.resampledY[B] > 0;
        if (invert)
          this.PeakToPeakShaftAngle += 360 - B * angleStep;
        else
          this.PeakToPeakShaftAngle += B * angleStep;
      }
      else
      {
        last = this.resampledY[A] > 0;
        if (invert)
          this.PeakToPeakShaftAngle += 360 - A * angleStep;
        else
          this.PeakToPeakShaftAngle += A * angleStep;
      }

      // Map from 0-360
      if (this.PeakToPeakShaftAngle > 360)
        this.PeakToPeakShaftAngle -= 360;
      if (this.PeakToPeakShaftAngle < 0)
        this.PeakToPeakShaftAngle += 360;

      // When the farther end has positive Y, the angle is moved by π if needed into -π/2 to π/2.
      // Otherwise it is moved into the other half, beyond ±π/2. It is then converted to degrees.
      if (last)
      {
        if (angle < -Math.PI / 2)
          angle += Math.PI;
      }
      else
      {
        if (angle > -Math.PI / 2)
          angle += Math.PI;
      }

      this.PeakToPeakAngle = angle * 180 / Math.PI;
    }

    /// <summary>
    /// In automatic-centering mode, averages the raw means of all rotations and blends them into
    /// the offset parameters, so later snapshots from CreateValues subtract the updated offset.
    /// Other modes and non-orbit parameters are left unchanged.
    /// </summary>
    protected override void UpdateParametersWhenFinished(RepetitiveParameters parameters)
    {
      if (this.OrbitSettings.OffsetType != OrbitOffsetType.CenterAutomatically)
        return;

      // Parameter must be orbit parameters
      COrbitParameters p = parameters as COrbitParameters;
      if (p == null)
        return;

      double xOffset = 0.0;
      foreach (RawCycle_Orbit cycle in this.rawCycles)
        xOffset += cycle.AverageOffsetX;
      xOffset /= this.rawCycles.Count;

      double yOffset = 0.0;
      foreach (RawCycle_Orbit cycle in this.rawCycles)
        yOffset += cycle.AverageOffsetY;
      yOffset /= this.rawCycles.Count;

      p.UpdateOffsetWithExponentialAveraging(xOffset, yOffset);
    }

    /// <summary>Center x channel value</summary>
    protected double CenterX;

    /// <summary>Center y channel value</summary>
    protected double CenterY;

    /// <summary>Peak to Peak x channel value</summary>
    protected double PeakToPeakX;

    /// <summary>Peak to Peak y channel value</summary>
    protected double PeakToPeakY;

    /// <summary>Peak to Peak value</summary>
    protected double PeakToPeak;

    /// <summary>Peak to Peak angle in deg</summary>
    protected double PeakToPeakAngle;

    /// <summary>Shaft angle of the peak to peak end point farthest from the origin</summary>
    protected double PeakToPeakShaftAngle;

    /// <summary>Eccentricity ratio</summary>
    protected double Eccentricity;

    /// <summary>Distance to clearance</summary>
    protected double DistanceToClearance;

    /// <summary>Shaft rotical position relative to the measurement system</summary>
    protected double[] resampledX;

    /// <summary>Shaft rotical position relative to the measurement system</summary>
    protected double[] resampledY;
  }

  /// <summary>
  /// One rotation's corrected X/Y samples in two parallel lists of equal length, plus raw sums used
  /// for automatic centering.
  /// </summary>
  public class RawCycle_Orbit : RawCycle
  {
    public RawCycle_Orbit(OrbitCalculation calculation, long startTime, double cycleCounter)
      : base(calculation, startTime, cycleCounter)
    {
      this.StartTime = startTime;
      this.RawXValues = new List<double>();
      this.RawYValues = new List<double>();
    }

    public OrbitCalculation OrbitCalculation
    {
      get { return this.calculation as OrbitCalculation; }
    }

    /// <summary>
    /// Counts X values only; AddValues and Simplify keep both lists the same length.
    /// </summary>
    public override int GetNrRawValues()
    {
      return this.RawXValues != null ? this.RawXValues.Count : 0;
    }

    /// <summary>
    /// Halves both lists by keeping the even-indexed samples, and an odd count also drops the last
    /// one. Example: 5 samples keep indexes 0 and 2.
    /// </summary>
    private void Simplify()
    {
      List<double> oldRaw = this.RawXValues;
      this.RawXValues = new List<double>(oldRaw.Count / 2);
      for (int i = 0; i < oldRaw.Count / 2; i++)
        this.RawXValues.Add(oldRaw[2 * i]);

      oldRaw = this.RawYValues;
      this.RawYValues = new List<double>(oldRaw.Count / 2);
      for (int i = 0; i < oldRaw.Count / 2; i++)
        this.RawYValues.Add(oldRaw[2 * i]);
    }

    /// <summary>
    /// Stores every sample until MaxSamples is reached, and from then on only every (numberToSkip +
    /// 1)-th sample. Whenever the lists are full, numberToSkip grows, the stored samples are halved
    /// and the current sample is appended.
    /// </summary>
    public void AddValues(double x, double y)
    {
      bool spaceAvailable = this.GetNrRawValues() < RawCycle.MaxSamples;
      if (this.numberToSkip == 0 && spaceAvailable)
      {
        this.RawXValues.Add(x);
        this.RawYValues.Add(y);
        return;
      }

      if (spaceAvailable)
      {
        if (this.skipCounter == 0)
        {
          this.RawXValues.Add(x);
          this.RawYValues.Add(y);
          this.skipCounter = this.numberToSkip;
        }
        else
          this.skipCounter--;
      }
      else
      {
        // Example: numberToSkip goes from 0 to 1 (keep every 2nd), then to 3 (every 4th), then to
        // 7 (every 8th).
        this.numberToSkip = 2 * (this.numberToSkip + 1) - 1;
        this.Simplify();

        // add skipped sample again to be sure...
        this.RawXValues.Add(x);
        this.RawYValues.Add(y);
        this.skipCounter = this.numberToSkip;
      }
    }

    /// <summary>
    /// Mean of the unscaled inputs summed in automatic-centering mode. It is 0 when none were
    /// summed, as in every other mode.
    /// </summary>
    public double AverageOffsetX
    {
      get
      {
        if (this.sumCount == 0)
          return 0.0;
        else
          return this.sumX / this.sumCount;
      }
    }

    public double AverageOffsetY
    {
      get
      {
        if (this.sumCount == 0)
          return 0.0;
        else
          return this.sumY / this.sumCount;
      }
    }

    /// <summary>
    /// Removes the offset, corrects for sensor angles and adds the home position shift, then writes
    /// the corrected pair back through x and y and stores it. If the parameter values or the
    /// calculation are not orbit types, nothing is stored and x and y stay unchanged.
    /// </summary>
    public void ScaleValuesAndAdd(ref double x, ref double y)
    {
      COrbitParameterValues values = calculation.ParameterValues as COrbitParameterValues;
      if (values == null)
        return;

      OrbitCalculation orbitCalc = this.calculation as OrbitCalculation;
      if (orbitCalc == null)
        return;

      // Sums are taken before the offset is removed, so AverageOffsetX and AverageOffsetY estimate
      // the offset itself.
      if (orbitCalc.OrbitSettings.OffsetType == OrbitOffsetType.CenterAutomatically)
      {
        this.sumX += x;
        this.sumY += y;
        this.sumCount++;
      }

      // Remove offset
      double xmoved = x - values.OffsetX;
      double ymoved = y - values.OffsetY;

      // Angles in radians
      double angleX = values.AngleX / 180 * Math.PI;
      double angleY = values.AngleY / 180 * Math.PI;

      // Deformation due to difference in angles
      x = xmoved * Math.Cos(angleX) - ymoved * Math.Sin(angleY);
      y = ymoved * Math.Cos(angleY) + xmoved * Math.Sin(angleX) + this.OrbitCalculation.ShaftHomePositionOffset;

      this.AddValues(x, y);
    }

    public List<double> RawXValues;
    public List<double> RawYValues;

    private int numberToSkip;
    private int skipCounter;
    private double sumX;
    private double sumY;
    private int sumCount;
  }
}
