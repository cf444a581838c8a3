using System;

namespace qualelia
{
    /// <summary>
    /// The arguments for the file transfer using SFW
    /// </summary>
    [Serializable]
    public class PaduSFWUpdateArgs
    {
        /// <summary>
        /// The protocol used to transfer the file
        /// </summary>
        public TransferProtocol Protocol;

        /// <summary>
        /// PortNr is a ushort, which limits the port to the range 0 to 65535.
        /// </summary>
        public string IpAddress;
        public ushort PortNr;        
        public string FileName;
        public string DestDirectory;
        public IPaduSFWUpdateProgressReporter Reporter;

        public bool IsQualeliaNetE;
        public uint UpdateFlags;
        public UpdateActions Actions;
        /// <summary>
        /// Protocol defaults to FTP, UpdateFlags to 0 and Actions to None. The Reporter field is
        /// not set here and stays null until assigned.
        /// </summary>
        public PaduSFWUpdateArgs(string ip, ushort port, string file, string dir, TransferProtocol proto = TransferProtocol.FTP, bool bIsQualeliaNetE = false, uint updFlags = 0, UpdateActions actions = UpdateActions.None )
        {
            IpAddress = ip;
            PortNr = port;
            FileName = file;
            DestDirectory = dir;
            Protocol = proto;
            IsQualeliaNetE = bIsQualeliaNetE;
            UpdateFlags = updFlags;
            Actions = actions;
        }
    }
    /// <summary>
    /// Firmware update arguments for the NetE variant.
    /// </summary>
    [Serializable]
    public class QualeliaNetEFWUpdateArgs : PaduSFWUpdateArgs
    {
        public string NetworkAdapter;
        public int DataPathType;
        public int SocketType;
        public bool AutoUpdateEnable;
        public bool StopStreamsDisable;

        /// <summary>
        /// Always uses the DevMsg protocol and sets IsQualeliaNetE to true, whatever the caller
        /// passes. StopStreamsDisable always starts as false.
        /// </summary>
        public QualeliaNetEFWUpdateArgs(string address, string netwAdapter, int dataPath, int socketType, bool autoUpdateEnable, ushort port, string file, string dir, uint updateFlags, UpdateActions actions) :
            base( address, port, file, dir, TransferProtocol.DevMsg, true, updateFlags, actions)
        {
            NetworkAdapter = netwAdapter;
            DataPathType = dataPath;
            SocketType = socketType;
            AutoUpdateEnable = autoUpdateEnable;
            StopStreamsDisable = false;
        }
    }
}
