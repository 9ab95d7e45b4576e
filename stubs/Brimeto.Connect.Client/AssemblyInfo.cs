// Replacement of the Brimeto Connect client SDK: the data SDK replacement reads the service folder through it.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Brimeto.Connect.Data")]
