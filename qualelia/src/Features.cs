/*
 * Declares each known feature once as a shared static Utilities.Feature built from a string key
 * and a human-readable description, so other code refers to a feature through these fields instead
 * of repeating the key. Keys equal the field names except Test, whose key is lowercase "test".
 */
namespace qualelia
{
	public static class Features
	{
		public static Utilities.Feature Test = new Utilities.Feature("test", "Just a dummy feature to test the principle");
		public static Utilities.Feature StopAcqPrevention = new Utilities.Feature("StopAcqPrevention", "The ability to prevent stops of the acquisition.");
		public static Utilities.Feature ADUsers = new Utilities.Feature("ADUsers", "Active Directory support for user management.");
		public static Utilities.Feature SecureMainConnection = new Utilities.Feature("SecureMainConnection", "Encrypted connections are allowed.");
		public static Utilities.Feature SecureDataConnection = new Utilities.Feature("SecureDataConnection", "Encrypted data connections are allowed.");
        public static Utilities.Feature V8 = new Utilities.Feature("V8", "cytaRio server v8.");
        public static Utilities.Feature TriggeredHdRecording = new Utilities.Feature("TriggeredHdRecording", "Support for triggered HD recording.");
        public static Utilities.Feature IgnoreRetentiveValuesOnProjectLoad = new Utilities.Feature("IgnoreRetentiveValuesOnProjectLoad", "Support for updating retentive values with current values on server when loading project");
        public static Utilities.Feature UnitSystem = new Utilities.Feature("UnitSystem", "Support for changing the unit system");
        public static Utilities.Feature ReadSinumerikSymbols = new Utilities.Feature("ReadSinumerikSymbols", "Support for reading GUD and firmware SINUMERIK symbols");
        /// <summary>
        /// Static initializers create every Feature instance no later than the first access to any
        /// field of Features.
        /// </summary>
        public static Utilities.Feature TestEmailSmtpCredentials = new Utilities.Feature("TestEmailSmtpCredentials", "Support for testing SMTP credentials in the EMail interface");
    }
}
