using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Seltevel.Tests")]
