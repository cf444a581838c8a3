/*
 * Holds, for one measurement location name, three folder views of length signals, modules, groups
 * and vectors. Each view is kept both as an ordered top-level list and as a dictionary.
 * LengthReaderStore fills them lazily and treats a null list as not built yet.
 */
using System.Collections.Generic;

namespace qualelia.HD.Common
{
    public class MeasurementLocation
    {
        public Dictionary<string, ReaderSignalFolder<LengthReaderSignal>> DictModules { get; set; }
        public List<ReaderSignalFolder<LengthReaderSignal>> Modules { get; set; }
        public Dictionary<string, ReaderSignalFolder<LengthReaderSignal>> DictGroups { get; set; }
        public List<ReaderSignalFolder<LengthReaderSignal>> Groups { get; set; }
        public Dictionary<string, ReaderSignalFolder<LengthReaderSignal>> DictVectors { get; set; }
        public List<ReaderSignalFolder<LengthReaderSignal>> Vectors { get; set; }

        public string Name { get; set; }

        public MeasurementLocation(string name)
        {
            this.Name = name;
        }
    }
}
