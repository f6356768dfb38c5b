using System.Runtime.CompilerServices;

// The licence client (ZooClient) uses the wizard's time, web and licence helpers.
[assembly: InternalsVisibleTo("ZooClient")]
