using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("FenteVik.Tests")]
