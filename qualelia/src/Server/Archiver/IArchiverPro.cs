/*
 * Defines an exception raised when an expected archiver configuration node is missing, plus the
 * serializable status objects that describe a running archiver. ArchStatus is the root and holds
 * arrays of per-level status for the plain, QDR, HD, database, Kafka, MQTT and Influx levels. HD
 * level status has a common base with time-based and length-based subclasses, which hold lists of
 * time-period or measuring-location entries. The HD time status keeps its credentials only in
 * encrypted form and decrypts them on each property read.
 */
using System;
using System.Collections.Generic;
using qualelia;
using qualelia.Utility;
using qualelia.Utilities;
using qualelia.IoConfiguration;
using System.Diagnostics.CodeAnalysis;

namespace qualelia.Server.Archiver
{
    /// <summary>
    /// Exception raised when parsing a configuration and some elements don't exist.
    /// </summary>
    [Serializable()]
    public class InvalidArchiverConfigurationException : System.ApplicationException
    {
        //hold the names of two nodes: the node and the subnode
        public string NodeName;
        public string MemberName;

        public InvalidArchiverConfigurationException()
        {
            NodeName = String.Empty;
            MemberName = String.Empty;
        }

        /// <summary>
        /// DBLevelConfiguration.LoadSingleLevelFromXml passes an empty memberName, so its Message
        /// reports only the missing node.
        /// </summary>
        public InvalidArchiverConfigurationException(string nodeName, string memberName)
        {
            NodeName = nodeName;
            MemberName = memberName;
        }

        public override string Message
        {
            get
            {
                // For example, ("StartTrigger", "") gives "Couldn't find node StartTrigger", while
                // ("Level", "Name") gives "Couldn't find subnode Name in node Level". A null
                // member name takes the first form as well.
                if (String.IsNullOrEmpty(MemberName))
                    return "Couldn't find node " + NodeName;
                else
                    return "Couldn't find subnode " + MemberName + " in node " + NodeName;
            }
        }
    }


    [Serializable()]
    public class ArchStatus
    {
        public bool Running;
        public int MultiStationMode;
        public ArchiverLevelStatus[] Levels;
        public ArchiverQdrStatus QdrLevel;
        public ArchiverQdrStatus[] QdrLevels;
        public HDArchiverLevelStatus[] HDLevels;
        public DBArchiverLevelStatus[] DBLevels;
        public KafkaArchiverLevelStatus[] KafkaLevels;
        public MqttArchiverLevelStatus[] MqttLevels;
        public InfluxArchiverLevelStatus[] InfluxLevels;
	}

    [Serializable()]
    public class ArchiverLevelStatus
    {
        public bool Active;
        public string Name;
        public bool UnconditionalStart;
        public bool UnconditionalStop;
        public ArchiverFileStatus[] Files;
    }

    [Serializable()]
    public class ArchiverFileStatus
    {
        public string FileName;
        public ArchiverFileStatusEnum Status;
        public TimeSpan RecordedTime;
    }

    [Serializable()]
    public class ArchiverProductFileStatus
    {
        public string Name;
        public string LastFile;
    }


    [Serializable()]
    public class ArchiverQdrStatus
    {
        public bool Active;
        public bool Synchronized;
        public string Name;
        public ArchiverMLStatus[] MLs;
        public string UnitOfLength;
        public ArchiverProductFileStatus[] ProductFiles;
    }

    [Serializable()]
    public class ArchiverMLStatus
    {
        public string FileName;
        public ArchiverFileStatusEnum Status;
        public TimeSpan RecordedTime;
        public float CoilID;
        public float Length;
        public int Pass;
    }

    [Serializable()]
    public class HDArchiverLevelStatus
    {
        public bool Active;
        public bool Disconnected;
        public string Name;
        public HDArchiverLevelStatusEnum Status;
        public string Throughput;
        public DataStoreType DataStoreType;
        public double TotalBufferSize;
    }

    [Serializable()]
    public class HDTimeLevelStatus : HDArchiverLevelStatus
    {
        public List<HDTimePeriodStatus> TimePeriods;
        public bool UnconditionalStart;
        public long RecordedTime;
        public string HdStoreName;			//archive name for Hdserver
        public string HdServerAddress;		//Hdserver name
        public int HdServerPort;			//Hdserver port
        /// <summary>
        /// These fields hold the values produced by StaticCrypt in the constructor. Because they
        /// are readonly, the credentials are fixed once the object is built.
        /// </summary>
        readonly string hdUserName;			//username hdserver
        readonly string hdPassword;

        public HDTimeLevelStatus(string storeName, string serverAddress, int serverPort, string userName, string password)
        {
            HdStoreName = storeName;
            HdServerAddress = serverAddress;
            HdServerPort = serverPort;
            // Encrypted with the shared StaticCrypt instance, so Username and Password depend on
            // the same instance to decrypt.
            hdUserName = StaticCrypt.Instance().Encrypt(userName);
            hdPassword = StaticCrypt.Instance().Encrypt(password);
            // TimePeriods starts as an empty list rather than null.
            TimePeriods = new List<HDTimePeriodStatus>();
        }

        /// <summary>
        /// Decrypts on every read, so no plaintext is kept in a field.
        /// </summary>
        public string Username => StaticCrypt.Instance().Decrypt(hdUserName);
        public string Password => StaticCrypt.Instance().Decrypt(hdPassword);
    }

    [Serializable()]
    public class HDTimePeriodStatus
    {
        public bool Active;
        public bool Disconnected;
        public string Name;
        public HDArchiverLevelStatusEnum Status;
        public DataStoreType DataStoreType;
        public string Message;
        public List<HDTimePeriodEntryStatus> ActiveTimePeriods;
        public HDTimePeriodEntryStatus LastClosedTimePeriod;
        public TimePeriodWriteMode TimePeriodMode;

        /// <summary>
        /// Only ActiveTimePeriods is created here. LastClosedTimePeriod starts out null.
        /// </summary>
        public HDTimePeriodStatus()
        {
            ActiveTimePeriods = new List<HDTimePeriodEntryStatus>();
        }
    }

    [Serializable()]
    public class HDTimePeriodEntryStatus
    {
        public string Name;
        public DateTime StartTime;
        public DateTime endTime;
        public bool InPostTrigger;
    }

    [Serializable()]
    public class HDLengthLevelStatus : HDArchiverLevelStatus
    {
        public List<HDMeasuringLocationStatus> Mls;

        /// <summary>
        /// Mls starts as an empty list, so callers can add to it without creating it first.
        /// </summary>
        public HDLengthLevelStatus()
        {
            Mls = new List<HDMeasuringLocationStatus>();
        }
    }

    [Serializable()]
    public class HDMeasuringLocationStatus
    {
        public string Name;
        public string CoilId;	//the optional CoilId setting for the Hd-Server
        public string Length;	//the optional Length setting for the Hd-Server

        /// <summary>
        /// Only the name is set. CoilId and Length stay null until assigned.
        /// </summary>
        public HDMeasuringLocationStatus(string name)
        {
            Name = name;
        }
    }
}
