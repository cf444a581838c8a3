/*
 * Reference-counts the users of one InternalOrderCalculator so its owner can drop the calculator
 * once NrUsers reaches zero.
 */
using System.Collections.Generic;

namespace cytaRio.Shared.Inspectra
{
    class InternalOrderCalculatorWrapper
    {
        /// <summary>
        /// A list, not a set: adding the same key twice needs two RemoveUser calls before the count
        /// falls.
        /// </summary>
        readonly List<object> users;

        public InternalOrderCalculatorWrapper(InternalOrderCalculator internalCalculator)
        {
            this.users = new List<object>();
            this.InternalCalculator = internalCalculator;
        }

        public InternalOrderCalculator InternalCalculator
        {
            get;
            private set;
        }

        public void AddUser(object key)
        {
            this.users.Add(key);
        }

        public bool RemoveUser(object key)
        {
            return this.users.Remove(key);
        }

        public int NrUsers
        {
            get { return this.users.Count; }
        }
    }
}
