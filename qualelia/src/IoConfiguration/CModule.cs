using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace qualelia.IoConfiguration
{
	[Serializable]
	public class CModule
	{
		protected string name;
        protected string comment; 
		protected int moduleNr;
		protected int imageIndex;
		protected int moduleType;
		protected CSignal[] analog;
		protected CSignal[] digital;
		
		
		public CModule(string name,int moduleNr,int imageIndex,int moduleType,
			CSignal[] analog, CSignal[] digital, string comment = "")
		{
			this.name = name;
			this.moduleNr = moduleNr;
			this.imageIndex = imageIndex;
			this.moduleType = moduleType;
			this.analog = analog;
			this.digital = digital;
			this.comment = comment;
		}
		public string Name
		{
			get
			{
				return name;
			}
		}
		
		public int ModuleNr
		{
			get
			{
				return moduleNr;
			}
		}
		
		public int ImageIndex
		{
			get
			{
				return imageIndex;
			}
		}

		public int ModuleType
		{
			get
			{
				return moduleType;
			}
		}

        public string Comment
        {
            get
            {
                return comment;
            }
        }
		
		public CSignal[] Analog
		{
			get
			{
				return analog;
			}
			set
			{
				analog = value;
			}
		}

		public CSignal[] Digital
		{
			get
			{
				return digital;
			}
			set
			{
				digital = value;
			}
		}
		
		/// <summary>
		/// Looks a signal up by id in the digital or analog array, chosen by the id's Digital flag.
		/// Returns null when the array is empty or no entry has that id.
		/// </summary>
		public CSignal GetSignal(SignalId id)
		{
			CSignal [] vec = id.Digital ? Digital : Analog;
			// An empty array must return here, because the binary search below reads vec[mid]
			// before it checks any bounds.
			if (vec.Length == 0)
				return null;
			// heuristic performance improver
			if (id.SignalNr < vec.Length)
			{
				CSignal sig = vec[id.SignalNr];
				if (sig.Id == id)
					return sig;
			}
			// binary search
			int first = 0;
			int last = vec.Length - 1;
			do
			{
				// The array is indexed by int, so first + last stays far below int.MaxValue and
				// the sum cannot overflow.
				int mid = (first + last) / 2;
				int comp = id.CompareTo(vec[mid].Id);
				if (comp == 0)
					return vec[mid];
				else if (comp < 0)
					last = mid - 1;
				else
					first = mid + 1;
			} while (first <= last);

			return null;
		}
	}

	/// <summary>
	/// A module whose signals come from its connectors. The Analog and Digital arrays are filled
	/// from the connectors' signals, so the connectors own the signal objects.
	/// </summary>
	[Serializable]
	public class CStructuredModule : CModule
	{
		protected CConnector[] connectors;

		/// <summary>
		/// Analogs and digitals are the same arrays as the connectors
		/// Constructor has to be a copy constructor or the signalsset per connector are needed
		/// </summary>
		/// <param name="name"></param>
		/// <param name="moduleNr"></param>
		/// <param name="imageIndex"></param>
		/// <param name="moduleType"></param>
		/// <param name="connectors"></param>
		/// <param name="comment"></param>
		public CStructuredModule(string name, int moduleNr, int imageIndex, int moduleType,
			CConnector[] connectors, string comment = "")
			: base(name, moduleNr, imageIndex, moduleType, null, null, comment)
		{
			this.connectors = connectors;
			// Signals keep connector order, and within each connector their own order. The Analog
			// and Digital arrays are therefore sorted only if the connectors are given in id
			// order. GetSignal's binary search relies on that.
			List<CSignal> analogs = new List<CSignal>();
			List<CSignal> digitals = new List<CSignal>();
			// A null connectors array, or a connector with null Signals, throws here. An empty
			// array gives empty Analog and Digital arrays.
			for (int j = 0; j < connectors.Length; j++)
			{
				for (int i = 0; i < connectors[j].Signals.Length; i++)
				{
					CSignal s = connectors[j].Signals[i];
					if (s.Digital)
						digitals.Add(s);
					else
						analogs.Add(s);
				}
			}
			analog = analogs.ToArray();
			digital = digitals.ToArray();
		}

		public CConnector[] Connectors
		{
			get
			{
				return connectors;
			}
		}
	}
	/// <summary>
	/// A named connector of a structured module. It holds its signals and the SignalId they are
	/// based on.
	/// </summary>
	[Serializable]
	public class CConnector
	{
		protected string name;
		protected int imageIndex;
		protected CSignal[] signals;
		protected SignalId baseId;

		public CConnector(string name, int imageIndex, CSignal[] signals, SignalId baseId)
		{
			this.name = name;
			this.imageIndex = imageIndex;
			this.signals = signals;
			this.baseId = baseId;
		}
		public string Name
		{
			get
			{
				return name;
			}
		}

		public int ImageIndex
		{
			get
			{
				return imageIndex;
			}
		}

		public SignalId BaseId
		{
			get
			{
				return baseId;
			}
		}
		
		public CSignal[] Signals
		{
			get
			{
				return signals;
			}
			set
			{
				signals = value;
			}
		}
	}

	/// <summary>
	/// A named set of signals. Flag bits record whether the group holds vector signals or ungrouped
	/// signals.
	/// </summary>
	[Serializable]
	public class CGroup
	{
		protected string name;
		protected CSignal[] signals;
		protected GroupFlag flag;
		protected List<Object> datasources;
		protected int imgIndex;

		/// <summary>
		/// Bit values, so that both flags can be set on one group.
		/// </summary>
		protected enum GroupFlag
		{
			Vector = 1,
			UnGroupedSignals = 2
		}

		/// <summary>
		///  Create a Group of signals
		/// </summary>
		/// <param name="name">Name of the group</param>
		/// <param name="vector">If signals parameter contains vector signals</param>
		/// <param name="signals">The signals in the module that belong to this group</param>
		public CGroup(string name, bool vector, CSignal[] signals) : this(name, vector, signals, null, -1)
		{}

		/// <summary>
		/// Create a Group of signals
		/// </summary>
		/// <param name="name">Name of the group</param>
		/// <param name="vector">If signals parameter contains vector signals</param>
		/// <param name="signals">The signals in the module that belong to this group</param>
		/// <param name="datasources">list of sources (Modules/files etc where this group and it's signals originates from</param>
		public CGroup(string name, bool vector, CSignal[] signals, List<Object> datasources) : this(name, vector, signals, datasources, -1)
        {}

		/// <summary>
		/// Create a Group of signals
		/// </summary>
		/// <param name="name">Name of the group</param>
		/// <param name="vector">If signals parameter contains vector signals</param>
		/// <param name="signals">The signals in the module that belong to this group</param>
		/// <param name="datasources">list of sources (Modules/files etc where this group and it's signals originates from</param>
		/// <param name="imgIndex">image of the group or -1 for default group image</param>
		public CGroup(string name, bool vector, CSignal[] signals, List<Object> datasources, int imgIndex)
		{
			this.name = name;
			this.signals = signals;
			this.datasources = datasources;
			this.imgIndex = imgIndex;
			// The flag starts at zero, so a group that is neither vector nor ungrouped reports
			// false for both.
			if (vector)
				this.flag |= GroupFlag.Vector;
		}

		/// <summary>
		///  Create a Group of signals
		/// </summary>
		/// <param name="name">Name of the group</param>
		/// <param name="vector">If signals parameter contains vector signals</param>
		/// <param name="unGroupedSignals">If signals parameter contains 'archivedOnly' Signals, named as 'UnGrouped Signals' in configurator </param>
		/// <param name="signals">The signals in the module that belong to this group</param>
		public CGroup(string name, bool vector, bool unGroupedSignals, CSignal[] signals)
			:this(name, vector, signals)
		{
			if (unGroupedSignals)
				this.flag |= GroupFlag.UnGroupedSignals;
		}

		public string Name
		{
			get
			{
				return name;
			}
		}
		
		public int ImageIndex
		{
			get
			{
				// -1 means no explicit image was given, so the default group icon is used.
				if (this.imgIndex != -1)
					return this.imgIndex;

				if (!this.Vector)
					return 2; // group as in qualeliaAnalyzer
				return 112;	// vector_group as in qualeliaAnalyzer. Low index because of performance
			}
		}

		public List<Object> Datasources
		{
			get
			{
				return datasources;
			}
		}
		public CSignal[] Signals
		{
			get
			{
				return signals;
			}
			set
			{
				signals = value;
			}
		}
		
		public bool Vector
		{
			get
			{
				return (flag & GroupFlag.Vector) != 0;
			}
		}

		public bool UnGroupedSignals
		{
			get
			{
				return (flag & GroupFlag.UnGroupedSignals) != 0;
			}
		}

		/// <summary>
		/// The name is a backslash-separated path. For example, "A\B\C" gives the parent "A\B", and
		/// a name without a backslash gives an empty string.
		/// </summary>
		public string ParentName
		{
			get
			{
				int pos = name.LastIndexOf('\\');
				if (pos < 0)
					return String.Empty;
				else
					return name.Substring(0, pos);
			}
		}
	}

	/// <summary>
	/// A single input signal. Signals are ordered and compared only by their SignalId.
	/// </summary>
	[Serializable]
	public class CSignal : IComparable, IComparable<CSignal>, ISignal
	{
		protected string name;
		protected string unit;
		protected string unitId;
		protected SignalId id;

		protected bool digital;
		protected DataType type;
		protected int timebase;
		protected bool valid;
		protected bool tempDisabled;

		protected string comment1;
		protected string comment2;

		public CSignal(SignalId id, string name, string unit, string unitId, DataType type, int timebase, bool valid, bool tempDisabled, string comment1, string comment2, bool bIsWritable = false)
		{
			this.id = id;
			this.name = name;
			this.unit = unit;
			// Only a unitId that differs from unit is stored. UnitId falls back to unit when the
			// stored value is null.
			this.unitId = (unitId != unit) ? unitId : null; // avoid needlessly duplicated strings
			this.timebase = timebase;
			this.valid = valid;
			this.tempDisabled = tempDisabled;
			this.comment1 = comment1;
			this.comment2 = comment2;
			this.type = type;
			// The digital field is derived from type, so type must be assigned on the line above
			// before this one runs.
			this.digital = this.Digital;
			this.IsWritable = bIsWritable;
		}

		public string Name
		{
			get
			{
				return name;
			}
		}

		public string Unit
		{
			get
			{
				return unit;
			}
		}

		public string UnitId
		{
			get
			{
				// A null unitId means it was equal to unit, or was passed as null. In both cases
				// unit is returned.
				return unitId ?? unit;
			}
		}
		public SignalId Id
		{
			get
			{
				return id;
			}
		}

		public bool Digital
		{
			get
			{
				return type.IsDigital();
			}
		}

		public bool IsText
		{
			get
			{
				return type.IsText();
			}
		}

		public bool IsAnalog
		{
			get
			{
				return type.IsAnalog();
			}
		}

		public virtual bool IsCamera
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Picks the icon index from the signal kind. Digital is checked before text and analog,
		/// and an invalid signal always gets the red-triangle variant of its kind.
		/// </summary>
		public virtual int ImageIndex
		{
			get
			{
				if (this.Digital)
				{
					if (!valid)
						return 228; // RedTriangle with transparent background
					else
						return 1; // blue/grey like qualeliaAnalyzer 
				}
				else if (this.IsText)
				{
					if (!valid)
						return 260; // RedTriangle with transparent background and green text box
					else
						return 46; // like qualeliaAnalyzer
				}
				else
				{
					if (!valid)
						return 227; // RedTriangle with transparent background
					else
						return 0; // like qualeliaAnalyzer
				}
			}
		}

		public int Timebase
		{
			get
			{
				return this.timebase;
			}
		}

		public bool Valid
		{
			get
			{
				return this.valid;
			}
		}

		public bool TempDisabled
		{
			get
			{
				return this.tempDisabled;
			}
		}

		public string Comment1
		{
			get
			{
				return this.comment1;
			}
		}

		public string Comment2
		{
			get
			{
				return this.comment2;
			}
		}

		public bool IsWritable
		{
			get;
			protected set;
		}

		public DataType DataType
		{
			get
			{
				return this.type;
			}
		}
			

		public int CompareTo(object obj)
		{
			// Throws InvalidCastException if obj is not a CSignal, and NullReferenceException if
			// obj is null.
			CSignal other = (CSignal)obj;
			return this.id.CompareTo(other.Id);
		}

		public int CompareTo(CSignal obj)
		{
			return this.id.CompareTo(obj.Id);
		}
	}


	[Serializable]
	public class CScaledSignal : CSignal
	{
		protected double min;
		protected double max;

		public CScaledSignal(SignalId id, string name, string unit, string unitId, DataType type, int timebase, bool valid, bool tempDisabled, string comment1, string comment2, double min, double max, bool bIsWritable = false)
			: base(id, name, unit, unitId, type, timebase, valid, tempDisabled, comment1, comment2, bIsWritable)
		{
			this.min = min;
			this.max = max;
		}

		public double Min
		{
			get
			{
				return this.min;
			}
		}

		public double Max
		{
			get
			{
				return this.max;
			}
		}

	}

   /// <summary>
   /// A camera signal with an empty unit. It always uses the camera icon, whatever its data type.
   /// </summary>
   [Serializable]
	public class CCameraSignal : CSignal
	{
		protected string videoServer;
		protected string camera;

		public CCameraSignal(SignalId id, string name, DataType type, int timebase, bool valid, bool tempDisabled, string comment1, string comment2,string camera,string videoServer)
			: base(id, name, string.Empty, string.Empty, type, timebase, valid, tempDisabled, comment1, comment2)
		{
			this.videoServer = videoServer;
			this.camera = camera;
		}

		public string VideoServer
		{
			get
			{
				return videoServer;
			}
		}

		public string Camera
		{
			get
			{
				return camera;
			}
		}

		public override bool IsCamera
		{
			get
			{
				return true;
			}
		}

		public override int ImageIndex
		{
			get
			{
				if (valid)
					return 118; //like qualeliaAnalyzer
				else
					return 229; // RedTriangle with transparent background
			}
		}
	}
	

}
