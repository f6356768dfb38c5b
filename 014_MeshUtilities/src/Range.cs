/*
 * Inclusive integer interval that grows to cover every value passed to Extend, with emptiness kept
 * in a separate flag so that an empty range and 0..0 differ.
 */
namespace MeshUtilities
{
  using System;
  class Range
  {
    private int _start;
    private int _end;
    private bool _empty;
    public Range()
    {
      _start = 0;
      _end = 0;
      _empty = true;
    }
    public Range(Range other)
    {
      _start = other._start;
      _end = other._end;
      _empty = other._empty;
    }
    public Range(int value)
    {
      _start = value;
      _end = value;
      _empty = false;
    }
    public void Extend(int value)
    {
      // The first value sets both ends, so the zero defaults from the parameterless constructor
      // never become part of the range.
      if (Empty)
      {
        _start = value;
        _end = value;
        _empty = false;
        return;
      }

      if (value < _start)
        _start = value;

      if (value > _end)
        _end = value;
    }
    public int Start
    {
      get
      {
        if (Empty)
          throw new InvalidOperationException("Start called on empty range");
        return _start;
      }
    }
    public int End
    {
      get
      {
        if (Empty)
          throw new InvalidOperationException("End called on empty range");
        return _end;
      }
    }
    public int Length
    {
      get
      {
        if (Empty)
          return 0;
        // Both ends count: after Extend(3) and Extend(7) the length is 7 - 3 + 1 = 5.
        return _end - _start + 1;
      }
    }
    public bool Empty
    {
      get
      {
        return _empty;
      }
    }
  }
}
