/*
 * Serializable argument and diagnostic containers with no logic beyond their constructors, which
 * create fixed-size arrays and empty lists so callers can index or append straight away.
 * SetFobLinkModeArgs may carry a FobFlexSettings, which holds per-device FobFlexDeviceSettings
 * slots. SDConfigDiag gathers SDConfigBg entries under one error code.
 */
#region using

using System.Collections.Generic;

#endregion

namespace qualelia
{
	[System.Serializable]
	public class SetFobLinkModeArgs
	{
		public int Id;
		public int ProcessorMode;
		public int FastMode;
		public int PaduNr;
		public int InterruptMode;
		public int MessageTime;
		public float[] Gains;
		public float[] Filters;
		public int OutputMode;
		public int OutputProtocol;
		public int InputProtocol;
		public bool AsyncMode;

		public FobFlexSettings Flex;

		/// <summary>
		/// Both constructors allocate Gains and Filters with 8 entries each and leave Flex null, so
		/// code reading Flex must expect null unless a caller assigned it.
		/// </summary>
		public SetFobLinkModeArgs()
		{
			Gains = new float[8];
			Filters = new float[8];
			AsyncMode = false;
		}

		public SetFobLinkModeArgs(int id, int procMode, int fastMode, int paduNr, int intMode, int msgTime,
			int outputMode, int outputProtocol, int inputProtocol)
		{
			Id = id;
			ProcessorMode = procMode;
			FastMode = fastMode;
			PaduNr = paduNr;
			InterruptMode = intMode;
			MessageTime = msgTime;
			Gains = new float[8];
			Filters = new float[8];
			OutputMode = outputMode;
			OutputProtocol = outputProtocol;
			InputProtocol = inputProtocol;
			AsyncMode = false;
		}
	}

	[System.Serializable]
	public class FobFlexSettings
	{
		public int FrameTime;
		public int BoardClock;
		public bool UseShortSlowChannel;
		public FlexMirrorMode MirrorMode;
		public int[] ClassTime;
		public FobFlexDeviceSettings[] Devices;

		/// <summary>
		/// ClassTime gets 2 entries and Devices 16 slots, but every Devices slot starts null until
		/// a FobFlexDeviceSettings is stored in it.
		/// </summary>
		public FobFlexSettings()
		{
			ClassTime = new int[2];
			Devices = new FobFlexDeviceSettings[16];
			MirrorMode = FlexMirrorMode.Disabled;
		}
	}

	[System.Serializable]
	public class FobFlexDeviceSettings
	{
		public int Class;
		public int SlotSize;
		public int ReceiveOffset;
		public int ReceiveSize;
		public int TxDmaOffset;
	}

	[System.Serializable]
	public class SetRMModeArgs
	{
		public int Id;
		public int SwapMode;
		public int OffsetMode;
		public bool DarkOnDarkMode;

		/// <summary>
		/// There is no parameterless constructor, so an instance is only created with all four
		/// values supplied.
		/// </summary>
		public SetRMModeArgs(int id, int swapMode, int offsetMode, bool bDarkOnDarkMode)
		{
			Id = id;
			SwapMode = swapMode;
			OffsetMode = offsetMode;
			DarkOnDarkMode = bDarkOnDarkMode;
		}
	}

	[System.Serializable]
	public class SetScramnetModeArgs
	{
		public int Id;
		public int SwapMode;

		public SetScramnetModeArgs(int id, int swapMode)
		{
			Id = id;
			SwapMode = swapMode;
		}
	}

	[System.Serializable]
	public class SDReqChannelDiagInfo
	{
		public int ReqBits;
		public int ReqFloats;
		public int AckBits;
		public int AckFloats;
	}

	[System.Serializable]
	public class SDConfigDiag
	{
		public ushort ConfigError;
		public List<SDConfigBg> Bgs;

		/// <summary>
		/// Bgs starts as an empty list, so callers can append SDConfigBg entries without a null
		/// check.
		/// </summary>
		public SDConfigDiag(ushort error)
		{
			ConfigError = error;
			Bgs = new List<SDConfigBg>();
		}

		[System.Serializable]
		public class SDConfigBg
		{
			public string BgtName;
			public string BgName;
			public ushort LifeCounter;

			public SDConfigBg(string bgtName, string bgName, ushort lifeCounter)
			{
				BgtName = bgtName;
				BgName = bgName;
				LifeCounter = lifeCounter;
			}
		}
	}
}
