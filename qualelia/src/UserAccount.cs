/*
 * Serializable domain, user name and password triple that converts to and from NetworkCredential.
 */
using System;
using System.Net;

namespace qualelia
{
    [Serializable]
    public struct UserAccount
    {
        public string Domain;
        public string UserName;
        public string Password;
        /// <summary>
        /// Sets all three fields to empty strings, but default(UserAccount) and array elements
        /// bypass this constructor and hold null.
        /// </summary>
        public UserAccount()
        {
            Domain = "";
            UserName = "";
            Password = "";
        }
        public UserAccount(NetworkCredential src)
        {
            Domain = src.Domain;
            UserName = src.UserName;
            Password = src.Password;
        }
        public NetworkCredential ToCredential()
        {
            // NetworkCredential takes the user name, password and domain in that order, which
            // differs from the field order.
            return new NetworkCredential(UserName, Password, Domain);
        }
    }
}
