// Stand-in for the host's undo records (RhinoDoc.BeginUndoRecord, EndUndoRecord): records are numbered and counted
// while open; nothing is undone. And the document's distance display precision (3 decimals).
namespace Rhino
{
  public partial class RhinoDoc
  {
    uint m_undo_serial, m_open_undo_records;

    /// <summary>The new record's serial number (never 0).</summary>
    public uint BeginUndoRecord(string description)
    {
      m_open_undo_records++;
      return ++m_undo_serial;
    }

    public bool EndUndoRecord(uint undoRecordSerialNumber)
    {
      if (undoRecordSerialNumber == 0 || m_open_undo_records == 0) return false;
      m_open_undo_records--;
      return true;
    }

    public int DistanceDisplayPrecision { get; set; } = 3;

    /// <summary>The model's distance display precision, under its longer name.</summary>
    public int ModelDistanceDisplayPrecision
    {
      get => DistanceDisplayPrecision;
      set => DistanceDisplayPrecision = value;
    }
  }
}
