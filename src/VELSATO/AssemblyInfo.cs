using System.Runtime.CompilerServices;

// internal classes (XMLDecoder, ...) are tested directly
[assembly: InternalsVisibleTo("VELSATO.Tests")]
