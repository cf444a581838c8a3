using System.Collections.Generic;
using qualelia.Mail.Common;

namespace qualelia.Mail.Forms
{
    /// <summary>
    /// The data of a drag from a fields tree: the fields to insert where it is dropped.
    /// </summary>
    public class EmailFieldDragObject
    {
        public EmailFieldDragObject(IEnumerable<EmailFieldConfig> fields)
        {
            Fields = fields;
        }

        public IEnumerable<EmailFieldConfig> Fields { get; }
    }
}
