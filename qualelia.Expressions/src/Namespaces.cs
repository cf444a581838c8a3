// Namespaces the files import that hold nothing these files use.
namespace qualelia.Expressions.Util { }
namespace qualelia.Expressions.Functions.Diagnose { }
namespace qualelia.NET { }
namespace qualelia.Data { }
