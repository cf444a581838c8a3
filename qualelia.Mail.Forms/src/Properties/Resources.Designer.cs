namespace qualelia.Mail.Forms.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("qualelia.Mail.Forms.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Abort.
        /// </summary>
        internal static string Abort => ResourceManager.GetString("Abort", Culture);

        /// <summary>
        ///   Looks up a localized string similar to disabled.
        /// </summary>
        internal static string Disabled => ResourceManager.GetString("Disabled", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Without the certificate revocation check a revoked server certificate is accepted. Do you really want to disable the check?.
        /// </summary>
        internal static string DisableRevocCheckWarning => ResourceManager.GetString("DisableRevocCheckWarning", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Abort test e-mail.
        /// </summary>
        internal static string EmailAbortTestEmail => ResourceManager.GetString("EmailAbortTestEmail", Culture);

        /// <summary>
        ///   Looks up a localized string similar to E-mail account {0}.
        /// </summary>
        internal static string EmailAccount => ResourceManager.GetString("EmailAccount", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Send test e-mail.
        /// </summary>
        internal static string EmailSendTestEmail => ResourceManager.GetString("EmailSendTestEmail", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Hostname:.
        /// </summary>
        internal static string Hostname => ResourceManager.GetString("Hostname", Culture);

        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        internal static string None => ResourceManager.GetString("None", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Password:.
        /// </summary>
        internal static string Password => ResourceManager.GetString("Password", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Other.
        /// </summary>
        internal static string ProviderOther => ResourceManager.GetString("ProviderOther", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Security warning.
        /// </summary>
        internal static string SecurityWarning => ResourceManager.GetString("SecurityWarning", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Auto.
        /// </summary>
        internal static string strAuto => ResourceManager.GetString("strAuto", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Required.
        /// </summary>
        internal static string strRequired => ResourceManager.GetString("strRequired", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Username:.
        /// </summary>
        internal static string Username => ResourceManager.GetString("Username", Culture);
    }
}
