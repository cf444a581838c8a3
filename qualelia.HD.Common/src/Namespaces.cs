// Namespaces the files import that hold nothing these files use.
namespace qualelia.HD.ProtoBuf { }
namespace qualelia.HD.Common.Helpers { }
namespace qualelia.Processing { }
