using System;
using System.Collections.Generic;
using qualelia.View;
using qualelia.FFT.Managed;

namespace qualelia.View.FFT
{
    /// <summary>
    /// registry settings for view
    /// </summary>
    public class AcSettings : MainRegistrySettings
    {
        ///<summary> 
        /// order of curves per axisvalue for drawing
        ///</summary>
        public List<int>[] order;

        ///<summary>
        /// curve settings for curves, element 0 is the one synchroinizing the others        
        ///</summary>
        public List<CurveSettings> curveSettingsList;

        ///<summary>
        /// settings for all axisvalues
        ///</summary>
        public List<AxisValueSettings> axisSettingsList;

        public BandsAndEventsSettings bandsAndEventsSettings;

        /// <summary>
        /// Identifies the curve that the others follow. RepositionSynchronizationCurve moves this
        /// curve to index 0.
        /// </summary>
        public Guid SynchronizationCurveId = Guid.Empty;

        public AcSettings(FFTView.ViewMode mode)
            : base(mode)
        {
            curveSettingsList = new List<CurveSettings>();
            axisSettingsList = new List<AxisValueSettings>();
            order = new List<int>[0];
            bandsAndEventsSettings = new BandsAndEventsSettings(mode);
        }
        /// <summary>
        /// Load acsettings with default values
        /// </summary>
        public static AcSettings LoadFromRegistry(FFTView.ViewMode mode)
        {
            AcSettings acSettings = new AcSettings(mode);

            acSettings.axisSettingsList.Add(new AxisValueSettings(mode));
            if (mode == FFTView.ViewMode.fft)
            {
                // The FFT view gets an FFT curve, and every other mode gets a cycle curve.
                acSettings.curveSettingsList.Add(FFTCurveSettings.LoadFromRegistry(FFTInputMode.FFT, 0, "", "", false, Guid.NewGuid()));
            }
            else
            {
                acSettings.curveSettingsList.Add(CycleCurveSettings.LoadFromRegistry(0, "", false, Guid.NewGuid()));
            }
            // One axis holding curve 0 keeps order, curveSettingsList and axisSettingsList
            // consistent from the start.
            acSettings.order = new List<int>[1];
            acSettings.order[0] = new List<int>() { 0 };

            // The only curve is the synchronization curve, so MainCurveSettings returns it.
            acSettings.SynchronizationCurveId = acSettings.curveSettingsList[0].CurveId;

            return acSettings;
        }


        /// <summary>
        /// Reposition the synchronization curve track and 
        /// its axisvalue in all the corresponding lists so that the synchronization track and axisvalue is at position 0
        /// </summary>
        /// <param name="acSettings"></param>
        public static void RepositionSynchronizationCurve(AcSettings acSettings)
        {
            Guid syncId = acSettings.SynchronizationCurveId;

            int index = acSettings.curveSettingsList.FindIndex(x => x.CurveId == syncId);
            if (index < 0)
            {
                //synchronized track not found
                return;
            }

            //move the synchronized track to the top of the list
            acSettings.curveSettingsList.Insert(0, acSettings.curveSettingsList[index]);
            // The insert shifted every entry by one, so the old copy of the synchronization curve
            // now sits at index + 1.
            acSettings.curveSettingsList.RemoveAt(index + 1);

            //change the order accordingly
            int haxis = -1;
            for (int j = 0; j < acSettings.order.Length; j++)
            {
                List<int> currentOrder = acSettings.order[j];
                for (int i = 0; i < currentOrder.Count; i++)
                {
                    // Only indices below the moved one shift up by one, and indices above it keep
                    // their value. Example: with index 2, the order [0,1,2,3] becomes [1,2,0,3].
                    if (currentOrder[i] == index)
                    {
                        currentOrder[i] = 0;
                        // If the curve appears on several axes, haxis ends up as the last such
                        // axis.
                        haxis = j;
                    }
                    else if (currentOrder[i] < index) currentOrder[i] = currentOrder[i] + 1;
                }
            }

            // Axis 0 is already at the front, and -1 means the curve is on no axis, so both skip
            // the axis move.
            if (haxis > 0)
            {
                //move the synchronized axisvalue to the top
                acSettings.axisSettingsList.Insert(0, acSettings.axisSettingsList[haxis]);
                // As with the curves, the insert shifted the old axis entry to haxis + 1.
                acSettings.axisSettingsList.RemoveAt(haxis + 1);

                // The order array is rebuilt so it stays parallel to axisSettingsList. Curve
                // indices inside each list do not depend on axis position, so they need no change.
                List<List<int>> temp = new List<List<int>>(acSettings.order);
                temp.Insert(0, acSettings.order[haxis]);
                temp.RemoveAt(haxis + 1);
                acSettings.order = temp.ToArray();
            }
        }

        /// <summary>
        /// Returns the InputMode of the main track. If there is no main track, it returns FFTInputMode.FFT.
        /// </summary>
        public FFTInputMode MainInputMode
        {
            get
            {
                var mainSettings = curveSettingsList.Find(x => x.CurveId == SynchronizationCurveId)
                    as FFTCurveSettings;

                // A CycleCurveSettings entry also fails the cast and falls back to FFT here, just
                // like a missing curve.
                if (mainSettings == null) return FFTInputMode.FFT;
                return mainSettings.CalcSettings.InputMode;
            }
        }

        /// <summary>
        /// Returns a reference to the main tracks curvesettings.
        /// </summary>
        public CurveSettings MainCurveSettings
        {
            get
            {
                // Returns null when no curve carries the synchronization id.
                return curveSettingsList.Find(x => x.CurveId == SynchronizationCurveId);
            }
        }


        /// <summary>
        /// Returns the axisvaluesettings that belongs to the track with id id
        /// </summary>
        /// <param name="id">the id string of the track</param>
        /// <returns></returns>
        public AxisValueSettings GetAxisValueSettingsOfCurve(string id)
        {
            //search the curve index with the coresponding id
            int curve = -1;
            for (int i = 0; i < curveSettingsList.Count; i++)
            {
                // The ids are compared in Guid.ToString() form, so the caller's string must use
                // the same format and letter case.
                if (curveSettingsList[i].CurveId.ToString() == id)
                {
                    curve = i;
                    break;
                }
            }
            if (curve < 0 || curve >= curveSettingsList.Count) return null;


            //search the axisvalue index coresponding to the curve index
            int axis = -1;
            for (int i = 0; i < order.Length; i++)
            {
                for (int j = 0; j < order[i].Count; j++)
                {
                    // This break leaves only the inner loop, so if the curve is listed on several
                    // axes, the last axis wins.
                    if (order[i][j] == curve)
                    {
                        axis = i;
                        break;
                    }
                }
            }

            //if index incorrect or settings for this axisvalue not available exit fct
            if (axis < 0 || axis >= axisSettingsList.Count) return null;

            return axisSettingsList[axis];
        }

        /// <summary>
        /// Returns the curvesettings that belongs to the track with id id
        /// </summary>
        /// <param name="id">the id string of the track</param>
        /// <returns></returns>
        public CurveSettings GetCurveSettings(string id)
        {
            for (int i = 0; i < curveSettingsList.Count; i++)
            {
                if (curveSettingsList[i].CurveId.ToString() == id)
                {
                    return curveSettingsList[i];
                }
            }
            return null;
        }

        public AcSettings Clone()
        {
            // The constructor starts with empty lists, so the clone holds exactly the cloned
            // entries.
            AcSettings acSettings = new AcSettings(Mode);
            acSettings.axisSettingsList.Clear();
            foreach (AxisValueSettings axisSettings in axisSettingsList)
            {
                acSettings.axisSettingsList.Add(axisSettings.Clone());
            }
            acSettings.curveSettingsList.Clear();
            foreach (CurveSettings curveSettings in curveSettingsList)
            {
                acSettings.curveSettingsList.Add(curveSettings.Clone());
            }

            acSettings.SynchronizationCurveId = this.SynchronizationCurveId;

            // The inner lists are copied element by element, so the clone never shares an order
            // list with this instance.
            acSettings.order = new List<int>[this.order.Length];
            for (int i = 0; i < this.order.Length; i++)
            {
                acSettings.order[i] = new List<int>();
                for (int j = 0; j < this.order[i].Count; j++)
                {
                    acSettings.order[i].Add(this.order[i][j]);
                }
            }

            return acSettings;
        }
    }
}
