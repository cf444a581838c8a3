using System;

namespace qualelia
{
    [Serializable]
    public class CibaCaptureCAMCameraInfo
    {
        public uint Status;
        public float Framerate;
        public string Name;
        public string Id;

        public CibaCaptureCAMCameraInfo(uint status, float fps, string name, string id)
        {
            Status = status;
            Framerate = fps;
            Name = name;
            Id = id;
        }
    }

    [Serializable]
    public class CibaCaptureCAMServerInfo
    {
        public int LicensedCameras;
        public int CamVersion;
        public CibaCaptureCAMCameraInfo[] Cameras;

        /// <summary>
        /// A CamVersion of 3 or higher counts as a qualelia camera server. For example, 3 gives
        /// true and 2 gives false.
        /// </summary>
        public bool IsQualelia { get { return CamVersion >= 3; } }
    }
}
