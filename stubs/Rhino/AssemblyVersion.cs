// Stand-in's version (RhinoApp.Version): the host version the plug-ins are written for, 7.0.
[assembly: System.Reflection.AssemblyVersion("7.0.0.0")]
