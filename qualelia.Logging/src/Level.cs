using System;

namespace qualelia.Logging
{
    /// <summary>
    /// A log level: a name and a priority; a message is written when its level is at or above the logger's.
    /// </summary>
    public sealed class Level
    {
        public static readonly Level All = new Level("All", int.MinValue);
        public static readonly Level Debug = new Level("Debug", 1);
        public static readonly Level Verbose = new Level("Verbose", 8);
        public static readonly Level Config = new Level("Config", 0x40);
        public static readonly Level Info = new Level("Info", 0x200);
        public static readonly Level Warning = new Level("Warning", 0x400);
        public static readonly Level Exception = new Level("Exception", 0x8000);
        public static readonly Level None = new Level("None", int.MaxValue);

        private Level(string name, int priority)
        {
            Name = name;
            Priority = priority;
        }

        public string Name { get; }

        public int Priority { get; }

        public static bool operator <=(Level a, Level b) => a.Priority <= b.Priority;
        public static bool operator >=(Level a, Level b) => a.Priority >= b.Priority;
        public static bool operator <(Level a, Level b) => a.Priority < b.Priority;
        public static bool operator >(Level a, Level b) => a.Priority > b.Priority;

        public override string ToString() => Name;
    }
}
