/*
 * Lazily loads a helper assembly that sits next to this one and caches one type from it, so the
 * file lookup and load happen only on the first read of util.
 */
using Eto.Drawing;
using Eto.Forms;
using ValidationClient.Text;
using ZooCommon;
using Rhino;
using Rhino.PlugIns;
using System;
using System.IO;
using System.Reflection;
using LicenseEntry = ValidationClient.UI.Models.LicenseEntry;

namespace ValidationClient.UI
{
  static class LicenseUtil
  {
    private static Type m_products_util;
    static Type util
    {
      get
      {
        if (m_products_util == null)
        {
          var exe_path = Assembly.GetExecutingAssembly().Location;
          exe_path = Path.GetDirectoryName(exe_path);

          var dll_path = "";
          // IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one, so the helper file picked
          // matches the running process.
          if(IntPtr.Size == 8)
            dll_path = Path.Combine(exe_path, "TelteRaProductsUtil64.dll");
          else
            dll_path = Path.Combine(exe_path, "TelteRaProductsUtil32.dll");
          var asm = Assembly.LoadFrom(dll_path);

          m_products_util = asm.GetType("TelteRaProductsUtil.Util");
        }
        return m_products_util;
      }
    }
  }
}
