// Namespaces the Validation files name only in using lines.
namespace VELSATO.Cryptographie { }
namespace VELSATO.Resources.Validation { }
namespace VELSATO.Resources.Printer { }
namespace VELSATO.VELSATO_Utils { }
