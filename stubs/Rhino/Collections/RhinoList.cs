// Stand-in for the host's list class (Rhino.Collections.RhinoList<T>): a plain list.
using System.Collections.Generic;

namespace Rhino.Collections
{
  public partial class RhinoList<T> : List<T>
  {
    public RhinoList() { }
    public RhinoList(int initialCapacity) : base(initialCapacity) { }
    public RhinoList(IEnumerable<T> collection) : base(collection) { }
    public T First => Count > 0 ? this[0] : default(T);
    public T Last => Count > 0 ? this[Count - 1] : default(T);
  }
}
