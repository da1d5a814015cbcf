// Namespaces that the web-service clients name only in using lines.
namespace VELSATO.Cfg { }
namespace VELSATO.RestServer { }
namespace CS_SharedLibrary { }
namespace Base { }
