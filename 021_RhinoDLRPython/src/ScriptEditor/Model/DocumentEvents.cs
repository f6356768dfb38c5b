/*
 * Static event hub through which editor parts announce changes to script documents, each
 * identified by its Guid. Each Fire method raises its matching event only when a handler is
 * attached, passing along the id. Handlers subscribe with += to these static events and stay
 * referenced until they are removed.
 */
using System;
using ScriptEditor.Forms;
using ScriptEditor.Model;

namespace ScriptEditor.Model
{
  static class DocumentEvents
  {
    public static event Action<Guid> OnSetActiveDocument;

    /// <summary>
    /// Handlers run synchronously on the caller's thread, in invocation-list order, before this
    /// method returns. The same holds for every Fire method below.
    /// </summary>
    public static void FireSetActiveDocument(Guid scriptId)
    {
      if (OnSetActiveDocument != null)
        OnSetActiveDocument(scriptId);
    }

    public static event Action<Guid> OnDocumentModifiedStateChange;

    /// <summary>
    /// Calling with no subscribers does nothing, so callers need no null check of their own.
    /// </summary>
    public static void FireDocumentModifiedStateChange(Guid scriptId)
    {
      if (OnDocumentModifiedStateChange != null)
        OnDocumentModifiedStateChange(scriptId);
    }

    public static event Action<Guid> OnDocumentModifiedExternally;

    public static void FireDocumentModifiedExternally(Guid scriptId)
    {
      if (OnDocumentModifiedExternally != null)
        OnDocumentModifiedExternally(scriptId);
    }

    public static event Action<Guid> OnCloseDocument;

    public static void FireCloseDocument(Guid scriptId)
    {
      if (OnCloseDocument != null)
        OnCloseDocument(scriptId);
    }

    public static event Action<Guid> OnOpenDocument;

    public static void FireOpenDocument(Guid scriptId)
    {
      if (OnOpenDocument != null)
        OnOpenDocument(scriptId);
    }

    public static event Action<Guid> OnSaveDocument;

    public static void FireSaveDocument(Guid scriptId)
    {
      if (OnSaveDocument != null)
        OnSaveDocument(scriptId);
    }

    public static event Action<Guid> OnNewDocument;

    public static void FireNewDocument(Guid scriptId)
    {
      if (OnNewDocument != null)
        OnNewDocument(scriptId);
    }

    public static event Action<Guid> OnDocumentNameChange;

    public static void FireDocumentNameChange(Guid scriptId)
    {
      if (OnDocumentNameChange != null)
        OnDocumentNameChange(scriptId);
    }

  }
}
