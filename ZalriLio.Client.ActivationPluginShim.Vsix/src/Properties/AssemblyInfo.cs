using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("RenbeDor.Tests")]
