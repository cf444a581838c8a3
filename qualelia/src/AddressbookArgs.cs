/*
 * Carries an address book id across serialization, with Settings left null until a caller assigns
 * it.
 */
using System;

namespace qualelia
{
    [Serializable]
    public class AddressbookArgs
    {
        public int Id;
        public object Settings;

        public AddressbookArgs(int id)
        {
            Id = id;
            Settings = null;
        }
    }
}
