/*
 * Edits the orbit view's plane count and old-plane fade-out settings, copying them from
 * ManagerSettings into the controls in LoadProperties and back in SaveProperties. Every path that
 * sets the plane count goes through LoadPlanecount, which clamps the value to the spin box range
 * and to the limit from GetMaximumPlanecount. Each change of the spin box value refreshes the
 * estimated memory label. The bBlockPlanecount_LostFocus flag is shared between SaveProperties and
 * the lost-focus handler, so that the handler does nothing while a save is running.
 */
using System;
using System.Windows.Forms;
using qualelia.View.Orbit.Properties;
using qualelia.View.Utility;

namespace qualelia.View.Orbit.Dialogs
{
	/// <summary>
	/// User control for setting the Axis&Time independant properties of OrbitView.
	/// </summary>
	internal partial class ControlAxisTime : UserControl, qualelia.View.Utility.IViewPropertyControl
	{
		private readonly ManagerSettings settings;
		private readonly ControlDialogInfo info;

		public ControlAxisTime(ControlDialogInfo info, ManagerSettings settings)
		{
			InitializeComponent();
			this.settings = settings;
			this.info = info;

			// Leaving the spin box clamps a typed value and may show a message box, unlike the
			// silent clamps done on load and save.
			udPlaneCount.LostFocus += new System.EventHandler(udPlaneCount_LostFocus);

			// The checkbox is shown only for offline data; its CheckedChanged handler also acts
			// only when offline.
			cbDeterminePlanecountAuto.Visible = info.Offline;
			AutoSelectionHelper.Register(Controls);
		}

		/// <summary>
		/// Loads the properties from OrbitSettings to the controls.
		/// </summary>
		public void LoadProperties()
		{
			cbDeterminePlanecountAuto.Checked = settings.generalSettings.adaptPlaneCount;
			cbFadeOut.Checked = settings.colorSettings.FadeOutColorsForOldPlanes;

			/* Planecount */
			LoadPlanecount(settings.layoutSettings.planeCount, info.Preferences, false);
		}

		/// <summary>
		/// Save the properties from controls to the OrbitSettings.
		/// </summary>
		public void SaveProperties()
		{
			// While this is true, udPlaneCount_LostFocus returns at once, so saving never raises
			// the limit message box.
			bBlockPlanecount_LostFocus = true;

			settings.generalSettings.adaptPlaneCount = cbDeterminePlanecountAuto.Checked;

			/* Planecount */
			LoadPlanecount((int)udPlaneCount.Value, info.Preferences, false);
			// This stores the value as LoadPlanecount left it after the silent clamp.
			settings.layoutSettings.planeCount = decimal.ToInt32(udPlaneCount.Value);

			settings.colorSettings.FadeOutColorsForOldPlanes = cbFadeOut.Checked;

			/* write settings to registry */
			if (info.Preferences)
			{
				// Registry writes happen only when editing preferences; otherwise only the
				// in-memory settings change.
				settings.layoutSettings.SaveToRegistry();
				settings.generalSettings.SaveToRegistry(true, false);
			}

			bBlockPlanecount_LostFocus = false;
		}

		public void CancelProperties()
		{
		}

		public void CloseProperties()
		{
		}

		//Set flag to control focus leave situation handling.
		private bool bBlockPlanecount_LostFocus;

		private void udPlaneCount_LostFocus(object sender, System.EventArgs e)
		{
			if (bBlockPlanecount_LostFocus)
				return;

			//Check if focus is within the OrbitView dialog: "on top" self made scroll bar.
			if (udPlaneCount.ContainsFocus)
				return;

			// Only a positive value is clamped here.
			if (udPlaneCount.Value > 0)
				LoadPlanecount((int)udPlaneCount.Value, info.Preferences, true);
		}

		private int LoadPlanecount(int planecountProposal, bool applyToPreferences, bool bAllowMessagebox)
		{
			// First clamp to the spin box range: with Minimum 2 and Maximum 500, a proposal of 600
			// becomes 500 and a proposal of 1 becomes 2.
			planecountProposal = (int)Math.Min(udPlaneCount.Maximum, Math.Max(udPlaneCount.Minimum, planecountProposal));
			int planecountMax = GetMaximumPlanecount(applyToPreferences);
			if (planecountProposal > planecountMax)
			{
				// The limit is raised to Minimum if needed, so a limit of 0 still yields 2. With a
				// limit of 40, a proposal of 60 becomes 40.
				udPlaneCount.Value = Math.Max(udPlaneCount.Minimum, planecountMax);
				if (bAllowMessagebox)
				{
					string planecountLimitedMessage;
					// The message names the limit just written to the control, with its wording
					// chosen by the offline flag.
					if (info.Offline)
					{
						planecountLimitedMessage = string.Format(Resources.PlanecountLimitedAnalyzer, udPlaneCount.Value);
					}
					else
					{
						planecountLimitedMessage = string.Format(Resources.PlanecountLimitedPda, udPlaneCount.Value);
					}
					MessageBox.Show(FindForm(), planecountLimitedMessage, Resources.Planecount);
				}
				else
				{
					udPlaneCount.Value = Math.Max(udPlaneCount.Minimum, planecountMax);
				}
			}
			else
			{
				udPlaneCount.Value = planecountProposal;
			}
			// Returns the value as it now stands in the control.
			return (int)udPlaneCount.Value;
		}

		/// <summary>
		/// Get maximum planecount based on current datasource (online/offline) or applytopreferences.
		/// </summary>
		/// <param name="applyToPreferences"></param>
		/// <returns></returns>
		private int GetMaximumPlanecount(bool applyToPreferences)
		{
			int planecountMax;
			if (!applyToPreferences)
			{
				// Frequency response mode uses a fixed limit of 500. Other modes get their limit
				// from LayoutManager, using the values per cycle, the data memory budget in
				// megabytes and the offline flag.
				if (info.ViewMode == OrbitView.ViewMode.FrequencyRespomse)
				{
					planecountMax = 500;
				}
				else
				{
					planecountMax = LayoutManager.GetMaxPlanecount_Cycle		// only one type of curve present;
						(AcManager.GetMaxNumberOfValues_Cycle(settings.acSettings, info.Host),
						 settings.generalSettings.maxDataMemoryMegabytes,
						 info.Offline);
				}
			}
			else
			{
				//Set maximum allowed planecount to planecount in preferences.
				planecountMax = 500;
			}
			return planecountMax;
		}

		/// <summary>
		/// Handle the checked state of the 'adapt plane count' checkbox.
		/// </summary>
		private void cbAdaptPlaneCount_CheckedChanged(object sender, System.EventArgs e)
		{
			// When offline, a checked box disables manual entry of the plane count.
			if (info.Offline)
			{
				// Enable/disable manual entry of planecount.
				udPlaneCount.Enabled = !cbDeterminePlanecountAuto.Checked;
			}
		}

		private void udPlaneCount_ValueChanged(object sender, EventArgs e)
		{
			UpdateDataUsedLabel();
		}

		private void UpdateDataUsedLabel()
		{
			double MBperScreen = 0.0;
			// The per-screen estimate is multiplied by this plane count.
			int nrScreens = (int) udPlaneCount.Value;

			foreach (IItemSettings item in settings.acSettings.ItemSettingsList)
			{
				CurveSettings curveSettings = item as CurveSettings;
				if (curveSettings != null)
				{
					ClientInfo cInfo = null;
					// Only Circle and Orbit curves add to the estimate; items in any other mode
					// add nothing.
					if (curveSettings.Mode == OrbitView.ViewMode.Circle)
					{
						cInfo = new CircleClientInfo();
					}
					else if (curveSettings.Mode == OrbitView.ViewMode.Orbit)
					{
						cInfo = new OrbitClientInfo();
					}

					if (cInfo != null)
					{
						bool bOk = AcManager.UpdateClientInfo(
							curveSettings.SpecificSettings.Id,
							cInfo,
							info.Host);

						// If UpdateClientInfo fails, the item adds nothing; a missing sample count
						// in the null chain counts as 0.
						if (bOk)
						{
							CircleClientInfo circle_info = cInfo as CircleClientInfo;
							if (circle_info != null)
							{
								MBperScreen += LayoutManager.ConvertFromNrValuesToMB(
									circle_info.CycleInfo?.CalculationProperties?.RealNrSamplesPerCycle
									?? 0);
							}
							else
							{
								OrbitClientInfo orbit_info = cInfo as OrbitClientInfo;
								if (orbit_info != null)
								{
									// Orbit data holds an X and a Y channel, hence twice the
									// memory of one channel.
									MBperScreen +=
										2.0 // X, Y
										* LayoutManager.ConvertFromNrValuesToMB(
											orbit_info.OrbitInfo?.CalculationProperties?.NrSamplesPerRevolution
											?? 0);
								}
							}
						}
					}
				}
			}
			MBperScreen *= nrScreens;
			// round up
			if (MBperScreen < 10.0)
			{
				MBperScreen = Math.Ceiling(MBperScreen * 10.0) / 10.0;
			}
			else
			{
				MBperScreen = Math.Ceiling(MBperScreen);
			}
			label1.Text = $"{Resources.EstimatedMemory}: {MBperScreen} MB";
		}
	}
}
