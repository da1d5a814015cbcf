// Namespaces that the first commit names only in using lines.
namespace VELSATO.Base { }
namespace VELSATO.XML.Parser { }
