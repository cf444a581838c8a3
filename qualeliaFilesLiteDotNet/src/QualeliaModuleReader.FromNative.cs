using System.Globalization;

namespace qualelia.qualeliaFilesLiteDotNet
{
    public partial class QualeliaModuleReader
    {
        /// <summary>
        /// Module of an open file: number, name ("name") and icon ("imageIndex") from its native
        /// record; InfoFields reads its native header while the file is open.
        /// </summary>
        internal unsafe QualeliaModuleReader(CQualeliaFile* file, QualeliaReader reader, CModule* module, FileClosedSignaller closed)
        {
            this.m_file = file;
            this.m_reader = reader;
            this.m_bFileClosed = closed;
            this.m_module = module->m_number;
            int i = module->m_header.find("name");
            this.m_name = i < 0 ? string.Empty : module->m_header.value(i);
            i = module->m_header.find("imageIndex");
            if (i >= 0)
                int.TryParse(module->m_header.value(i), NumberStyles.Integer, CultureInfo.InvariantCulture, out this.m_icon);
        }
    }
}
