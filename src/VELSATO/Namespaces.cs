// Namespaces that are named only in using lines; declared here so those lines compile.
namespace VELSATO.Base { }
namespace VELSATO.XML.Parser { }
