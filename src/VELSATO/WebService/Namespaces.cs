// Namespaces that the web-service clients of 017 name only in using lines.
namespace VELSATO.Cfg { }
namespace VELSATO.RestServer { }
namespace CS_SharedLibrary { }
namespace Base { }
