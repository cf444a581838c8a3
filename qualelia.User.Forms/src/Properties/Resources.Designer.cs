// Written by hand in the form of a generated resource class (the part had none); strings in Resources.resx.
namespace qualelia.User.Forms.Properties {
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("qualelia.User.Forms.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        internal static string UM_Error_NotConnected => ResourceManager.GetString("UM_Error_NotConnected", resourceCulture);
        internal static string UM_ReadOnly => ResourceManager.GetString("UM_ReadOnly", resourceCulture);
        internal static string UM_LoginAs => ResourceManager.GetString("UM_LoginAs", resourceCulture);
        internal static string UM_LoginAsDomainUser => ResourceManager.GetString("UM_LoginAsDomainUser", resourceCulture);
        internal static string UM_Tooltip_AddUser => ResourceManager.GetString("UM_Tooltip_AddUser", resourceCulture);
        internal static string UM_Tooltip_RemoveUser => ResourceManager.GetString("UM_Tooltip_RemoveUser", resourceCulture);
        internal static string UM_Tooltip_LoadUsers => ResourceManager.GetString("UM_Tooltip_LoadUsers", resourceCulture);
        internal static string UM_Tooltip_SaveUsers => ResourceManager.GetString("UM_Tooltip_SaveUsers", resourceCulture);
        internal static string UM_CannotDeleteAdmin => ResourceManager.GetString("UM_CannotDeleteAdmin", resourceCulture);
        internal static string UM_CannotDeleteLoggedInUser => ResourceManager.GetString("UM_CannotDeleteLoggedInUser", resourceCulture);
        internal static string UM_WarningDeleteUser => ResourceManager.GetString("UM_WarningDeleteUser", resourceCulture);
        internal static string UM_WarningLoadUsers => ResourceManager.GetString("UM_WarningLoadUsers", resourceCulture);
        internal static string UM_UserFile_Filter => ResourceManager.GetString("UM_UserFile_Filter", resourceCulture);
        internal static string Node_LocalUsers => ResourceManager.GetString("Node_LocalUsers", resourceCulture);
        internal static string Node_ADUsers => ResourceManager.GetString("Node_ADUsers", resourceCulture);
        internal static string LogOutCurrentServers => ResourceManager.GetString("LogOutCurrentServers", resourceCulture);
        internal static string LogOutFromServer => ResourceManager.GetString("LogOutFromServer", resourceCulture);
        internal static string LogOutConfirmation => ResourceManager.GetString("LogOutConfirmation", resourceCulture);
        internal static string AddUser_Title => ResourceManager.GetString("AddUser_Title", resourceCulture);
        internal static string ChangePassword_Title => ResourceManager.GetString("ChangePassword_Title", resourceCulture);
        internal static string Field_UserName => ResourceManager.GetString("Field_UserName", resourceCulture);
        internal static string Field_Password => ResourceManager.GetString("Field_Password", resourceCulture);
        internal static string Field_NewPassword => ResourceManager.GetString("Field_NewPassword", resourceCulture);
        internal static string Field_ConfirmPassword => ResourceManager.GetString("Field_ConfirmPassword", resourceCulture);
        internal static string Error_UserNameEmpty => ResourceManager.GetString("Error_UserNameEmpty", resourceCulture);
        internal static string Error_PasswordMismatch => ResourceManager.GetString("Error_PasswordMismatch", resourceCulture);
        internal static string Button_OK => ResourceManager.GetString("Button_OK", resourceCulture);
        internal static string Button_Cancel => ResourceManager.GetString("Button_Cancel", resourceCulture);
        internal static string LogOut_Title => ResourceManager.GetString("LogOut_Title", resourceCulture);
        internal static string LogOut_Servers => ResourceManager.GetString("LogOut_Servers", resourceCulture);
        internal static string LogOut_Clients => ResourceManager.GetString("LogOut_Clients", resourceCulture);
        internal static string LogOut_All => ResourceManager.GetString("LogOut_All", resourceCulture);
    }
}
