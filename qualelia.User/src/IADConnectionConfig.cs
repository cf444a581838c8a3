namespace qualelia.User
{
    /// <summary>
    /// Domain, User and Password are ignored by the connection when UseConnectedDomain is true.
    /// </summary>
    public interface IADConnectionConfig
    {
		// if this is true then the connection must be made to the domain we are connected to
		bool UseConnectedDomain 
		{
			get; set;
		}

        // if this is true, we connect to the Global Catalog on port 3268 (faster search,not replicated)
        bool UseGlobalCatalog
        {
            get; set;
        }

		string Domain
		{
			get; set;
		}

		string User
		{
			get; set;
		}
		/// <summary>
		/// Passed as given to the directory bind; only its hash code goes into the cache key.
		/// </summary>
		string Password
		{
			get; set;
		}
    }
}
