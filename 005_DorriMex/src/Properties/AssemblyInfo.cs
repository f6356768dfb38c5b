using System.Runtime.CompilerServices;

// The tests host the service in their own process.
[assembly: InternalsVisibleTo("005_DorriMex.Tests")]
