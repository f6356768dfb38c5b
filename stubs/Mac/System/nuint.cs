// Stand-in for the macOS bindings' native-sized unsigned integer (System.nuint), a 64-bit count on the Mac.
namespace System
{
  public struct nuint : IComparable<nuint>, IEquatable<nuint>
  {
    readonly ulong m_value;

    public nuint(uint value) { m_value = value; }
    public nuint(ulong value) { m_value = value; }

    public static implicit operator nuint(uint value) => new nuint(value);
    public static implicit operator ulong(nuint value) => value.m_value;
    public static explicit operator nuint(int value) => new nuint(checked((ulong)value));
    public static explicit operator int(nuint value) => checked((int)value.m_value);
    public static explicit operator uint(nuint value) => checked((uint)value.m_value);

    public static nuint operator ++(nuint value) => new nuint(value.m_value + 1);
    public static bool operator <(nuint a, nuint b) => a.m_value < b.m_value;
    public static bool operator >(nuint a, nuint b) => a.m_value > b.m_value;
    public static bool operator <=(nuint a, nuint b) => a.m_value <= b.m_value;
    public static bool operator >=(nuint a, nuint b) => a.m_value >= b.m_value;
    public static bool operator ==(nuint a, nuint b) => a.m_value == b.m_value;
    public static bool operator !=(nuint a, nuint b) => a.m_value != b.m_value;

    public int CompareTo(nuint other) => m_value.CompareTo(other.m_value);
    public bool Equals(nuint other) => m_value == other.m_value;
    public override bool Equals(object obj) => obj is nuint other && Equals(other);
    public override int GetHashCode() => m_value.GetHashCode();
    public override string ToString() => m_value.ToString();
  }
}
