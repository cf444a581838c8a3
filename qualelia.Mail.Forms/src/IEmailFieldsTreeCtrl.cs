using System;
using System.Collections.Generic;
using qualelia.Mail.Common;

namespace qualelia.Mail.Forms
{
    /// <summary>
    /// A list of placeholder fields for EmailMsgCtrl: FieldDoubleClick is raised with the field as sender.
    /// </summary>
    public interface IEmailFieldsTreeCtrl
    {
        event EventHandler FieldDoubleClick;

        IEnumerable<EmailFieldConfig> AdditionalFields { get; }
    }
}
