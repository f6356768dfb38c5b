using System;

namespace SolbeLor
{
  /// <summary>
  /// Operating system platforms supported by the updater.
  /// </summary>
  [Serializable]
  [Flags]
  public enum Platform : int
  {
    /// <summary>
    /// Flags: WinAny is 0x3, MacAny is 0xC and Any is 0xF, so test with bitwise AND.
    /// </summary>
    None = 0,
    Win32 = 0x1,
    Win64 = 0x2,
    Mac32 = 0x4,
    Mac64 = 0x8,
    WinAny = Win32 | Win64,
    MacAny = Mac32 | Mac64,
    Any = WinAny | MacAny
  }
}
