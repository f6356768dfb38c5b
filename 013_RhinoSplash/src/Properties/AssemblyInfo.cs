[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("013_RhinoSplash.Tests")]
