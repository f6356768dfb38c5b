// Stand-in for the host's per-document runtime data (Rhino.RhinoDoc.RuntimeData): values kept with an open document
// under a key, made on first use; and the document's analysis meshing parameters.
using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace Rhino
{
  public partial class RhinoDoc
  {
    RuntimeDocumentDataTable m_runtime_data;
    public RuntimeDocumentDataTable RuntimeData => m_runtime_data ?? (m_runtime_data = new RuntimeDocumentDataTable(this));

    public MeshingParameters GetAnalysisMeshingParameters() => MeshingParameters.Default;
  }

  public class RuntimeDocumentDataTable
  {
    readonly RhinoDoc m_doc;
    readonly Dictionary<object, object> m_values = new Dictionary<object, object>();

    internal RuntimeDocumentDataTable(RhinoDoc doc) { m_doc = doc; }

    /// <summary>The value kept under the key; made by newT (and kept) when there is none.</summary>
    public T GetValue<T>(object key, Func<RhinoDoc, T> newT) where T : class
    {
      if (m_values.TryGetValue(key, out var value) && value is T found) return found;
      var made = newT?.Invoke(m_doc);
      if (made != null) m_values[key] = made;
      return made;
    }
  }
}
