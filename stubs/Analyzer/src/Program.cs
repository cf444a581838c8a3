// Stand-in for the external qualeliaAnalyzer program, which opens .dat/.hdq files: it appends the
// command line it was started with (one line: the quoted file paths, /reuse, /append) and the
// first lines of each named file to qualeliaAnalyzer.log in the temp folder, or to the file named
// by the environment variable QUALELIA_ANALYZER_LOG.
using System;
using System.IO;
using System.Linq;

namespace qualelia.Analyzer.Stub
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string log = Environment.GetEnvironmentVariable("QUALELIA_ANALYZER_LOG");
            if (string.IsNullOrEmpty(log))
                log = Path.Combine(Path.GetTempPath(), "qualeliaAnalyzer.log");
            using (var w = File.AppendText(log))
            {
                w.WriteLine(string.Join(" ", args.Select(a => a == "/reuse" || a == "/append" ? a : "\"" + a + "\"")));
                foreach (string file in args.Where(File.Exists))
                    w.WriteLine(file + ": " + string.Join(" ", File.ReadLines(file).Take(12)));
            }
            return 0;
        }
    }
}
