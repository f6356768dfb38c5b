// The folder's tests reach the editor's classes (the window, its tabs, the open scripts).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("021_RhinoDLRPython.Tests")]
