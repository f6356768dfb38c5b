using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("022_ScriptEditor.Tests")]
