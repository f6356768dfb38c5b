/*
 * Enum with two edge dissolve modes: Undecided and SimpleReplace.
 */
namespace MeshUtilities
{
  enum EdgeDissolveType { Undecided, SimpleReplace }
}
