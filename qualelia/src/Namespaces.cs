// Namespaces the files import that hold nothing these files use.
namespace qualelia.Data { }
namespace qualelia.Plugins { }
namespace qualelia.Utils { }
namespace qualelia.Processing { }
namespace qualelia.Utility.Interfaces { }
