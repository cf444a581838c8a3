using System;

namespace qualelia
{
	/// <summary>
	/// LoadProjectArgs object, used to pass Args to thread.
	/// </summary>
    [Serializable]
	public class XPactLoadProjectArgs
	{
		public object Project;
		public IXPactProgressReporter Progress;

		public XPactLoadProjectArgs(object project, IXPactProgressReporter progress)
		{
			Project = project;
			Progress = progress;
		}
	}

    // only for serializing cpu info
    [Serializable]
    public class XPAdvCpuInfo
    {
        /// <summary>
        /// Holder used for serialization only.
        /// </summary>
        public CHPCiFullCPUInfo CpuInfo;
        public CHPCiSlotInfo[] RackInfo;

        public XPAdvCpuInfo()
        {
        }
    }
}
