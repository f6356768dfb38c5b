// The namespaces the wizard's files import for their text, resources and enums. The files take no member from them
// (every string goes through the host's Localization), so they are declared empty.
namespace ValidationClient.Text { }
namespace ValidationClient.Properties { }
namespace ValidationClient.UI.Enums { }
namespace ValidationClient.ClientProxy { }
namespace RhinoCerveza.Validation { }
