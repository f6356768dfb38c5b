// Stand-in for the host's binary archives (Rhino.FileIO.BinaryArchiveWriter/Reader) in a layout of its own: a chunk is
// its type code, the length of what follows, its major and minor version and its contents; values are little-endian.
using System;
using System.Collections.Generic;
using System.IO;

namespace Rhino.FileIO
{
  public class BinaryArchiveWriter
  {
    readonly Stack<MemoryStream> m_chunks = new Stack<MemoryStream>();
    readonly Stack<uint> m_typecodes = new Stack<uint>();
    readonly Stream m_stream;

    internal BinaryArchiveWriter(Stream stream) { m_stream = stream; }

    public bool WriteErrorOccured { get; private set; }

    BinaryWriter Writer => new BinaryWriter(m_chunks.Count > 0 ? m_chunks.Peek() : m_stream);

    public bool BeginWrite3dmChunk(uint typecode, int majorVersion, int minorVersion)
    {
      m_typecodes.Push(typecode);
      m_chunks.Push(new MemoryStream());
      Writer.Write(majorVersion);
      Writer.Write(minorVersion);
      return true;
    }

    public bool EndWrite3dmChunk()
    {
      if (m_chunks.Count == 0) return !(WriteErrorOccured = true);
      var body = m_chunks.Pop().ToArray();
      var writer = Writer;
      writer.Write(m_typecodes.Pop());
      writer.Write((long)body.Length);
      writer.Write(body);
      return true;
    }

    public void WriteBool(bool value) => Writer.Write(value);
    public void WriteGuid(Guid value) => Writer.Write(value.ToByteArray());
    public void WriteDouble(double value) => Writer.Write(value);
  }

  public class BinaryArchiveReader
  {
    readonly Stack<long> m_ends = new Stack<long>();
    readonly BinaryReader m_reader;

    internal BinaryArchiveReader(Stream stream) { m_reader = new BinaryReader(stream); }

    public bool ReadErrorOccured { get; private set; }

    /// <summary>False, with the position kept, when the next chunk has another type code.</summary>
    public bool BeginRead3dmChunk(uint typecode, out int majorVersion, out int minorVersion)
    {
      majorVersion = minorVersion = 0;
      var stream = m_reader.BaseStream;
      var start = stream.Position;
      if (stream.Length - start < 20 || m_reader.ReadUInt32() != typecode)
      {
        stream.Position = start;
        return false;
      }
      var length = m_reader.ReadInt64();
      m_ends.Push(stream.Position + length);
      majorVersion = m_reader.ReadInt32();
      minorVersion = m_reader.ReadInt32();
      return true;
    }

    /// <summary>Moves to the chunk's end; what was left unread is an error unless it is to be skipped quietly.</summary>
    public bool EndRead3dmChunk(bool suppressPartiallyReadChunkWarning)
    {
      if (m_ends.Count == 0) return !(ReadErrorOccured = true);
      var end = m_ends.Pop();
      var partly = m_reader.BaseStream.Position != end;
      m_reader.BaseStream.Position = end;
      return suppressPartiallyReadChunkWarning || !partly;
    }

    public bool ReadBool() => Read(() => m_reader.ReadBoolean());
    public Guid ReadGuid() => Read(() => new Guid(m_reader.ReadBytes(16)));
    public double ReadDouble() => Read(() => m_reader.ReadDouble());

    T Read<T>(Func<T> read)
    {
      try { return read(); }
      catch (EndOfStreamException) { ReadErrorOccured = true; return default(T); }
      catch (ArgumentException) { ReadErrorOccured = true; return default(T); }
    }
  }
}
