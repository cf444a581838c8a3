/*
 * Runs callbacks later, on a control's UI thread, either when Signal counts down to zero or when a
 * deadline passes. DelayedActions keeps pending actions in a list and polls them every 200 ms with
 * a WinForms timer that stops once the list is empty. Both paths decrement the same counter
 * atomically, and an action runs only on the decrement that reaches zero.
 */
using System;
using System.Threading;
using System.Windows.Forms;

using qualelia.Client.View;
using qualelia.Logging;
using qualelia.View.Utility;

namespace qualelia.View.GraphMan
{
	internal class DelayedActions : IDisposable
	{
		private readonly Control ctrl;
		private readonly System.Collections.Generic.LinkedList<DelayedAction> actions;
		private System.Windows.Forms.Timer timer;

		public DelayedActions(Control ctrl)
		{
			this.ctrl = ctrl;
			this.actions = new System.Collections.Generic.LinkedList<DelayedAction>();
			this.timer = new System.Windows.Forms.Timer();
			this.timer.Interval = 200;
			this.timer.Tick += OnTimerTick;
		}

		public void Dispose()
		{
			this.timer?.Dispose();
			this.timer = null;
			this.actions.Clear();
		}

		/// <summary>
		/// Starts the timer if it is stopped and returns the action for callers to Signal. A count
		/// of zero or less means the action never runs and is dropped on the next tick.
		/// </summary>
		public DelayedAction CreateAction(int count, TimeSpan maxDelay, Action action)
		{
			if (!timer.Enabled)
				timer.Start();
			return actions.AddLast(new DelayedAction(ctrl, action, count, maxDelay)).Value;
		}

		private void OnTimerTick(object sender, EventArgs e)
		{
			// The timer stays off during the scan and restarts only while actions remain.
			timer.Enabled = false;

			var now = DateTime.UtcNow;
			var node = actions.First;
			while(node != null)
			{
				var next = node.Next;
				if (node.Value.ExecuteIfExpired(now))
				{
					actions.Remove(node);
				}
				node = next;
			}

			if (actions.Count > 0)
				timer.Enabled = true;
		}
	}

	internal class DelayedAction
    {
		private readonly Control ctrl;
		private readonly Action action;
		private int count;
		private readonly DateTime endTime;

		public DelayedAction(Control ctrl, Action action, int count, TimeSpan maxDelay)
		{
			this.ctrl = ctrl;
			this.action = action;
			this.count = count;
			this.endTime = DateTime.UtcNow + maxDelay;
		}

		public void Signal()
		{
			if (count <= 0)
				return;
			if (Interlocked.Decrement(ref count) == 0)
				DoAction();
		}

		public bool ExecuteIfExpired(DateTime now)
		{
			if (count <= 0) // already done
				return true;
			if (now < endTime)  // not done, but too early
				return false;

			var before = count;
			while(before > 0)
				before = Interlocked.Decrement(ref count);

			if (before == 0)
				DoAction();
			return true;
		}

		/// <summary>
		/// When called off the UI thread it re-posts itself through BeginInvoke. It skips disposed
		/// controls and only logs exceptions.
		/// </summary>
		private void DoAction()
        {
			try
			{

				if (ctrl.IsDisposed)
					return;
				if (ctrl.InvokeRequired)
				{
					ctrl.BeginInvoke(new Action(DoAction));
				}
				else
					action();
			}
			catch (Exception ex)
            {
				garroVik.DebugFormat("Failed to execute delayed action {0}: {1}", action, ex.Message);
            }
        }
	}
}
