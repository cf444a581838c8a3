/*
 * Supplies accounts, the default account GUID, lookup by GUID, field configurations and the sender
 * application name.
 */
using System;
using System.Collections.Generic;

namespace qualelia.Mail.Common
{
    public interface IMailDataSource
    {
        List<EmailAccountSettings> AccountList { get; }
        Guid DefaultAccount { get; set; }

        EmailAccountSettings GetAccountSettings(Guid guid);

        List<EmailFieldConfig> Fields { get; }
        String SenderApplicationName { get; }
    }
}
