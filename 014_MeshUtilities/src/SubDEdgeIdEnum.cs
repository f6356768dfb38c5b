/*
 * Adapts a SubD's edge enumerator into an integer enumerator that yields each edge's Id in the
 * order the SubD's Edges collection produces them. MoveNext and Reset pass straight through to the
 * wrapped enumerator. Disposing drops the SubD reference and disposes and clears the inner
 * enumerator.
 */
using System;
using System.Collections.Generic;



using Rhino.Geometry;
namespace MeshUtilities
{
    class SubDEdgeIdEnum:IEnumerator<int>
    {
        SubD _subd;
        IEnumerator <SubDEdgePtr> _subdEdgeEnum;
        public SubDEdgeIdEnum(SubD subd)
        {
            _subd = subd;
            // The inner enumerator is created once here, so Reset rewinds it rather than asking
            // the SubD for a new one.
            _subdEdgeEnum= _subd.Edges.GetEnumerator();

        }
        #region IEnumerator<int> Members



        public bool MoveNext()
        {
            return _subdEdgeEnum.MoveNext();
        }

        public void Reset()
        {
            _subdEdgeEnum.Reset();
        }

        public int Current
        {
            get
            {
                // The inner enumerator is null only after Dispose, so reading Current then raises
                // InvalidOperationException.
                if (_subdEdgeEnum != null)
                {
                    var subdEdgePtr = _subdEdgeEnum.Current;

                }
                else
                {
                    throw new InvalidOperationException();
                }
                return _subdEdgeEnum.Current.Id;
            }
        }
        private object Current1
        {
            get { return Current; }
        }

        #endregion
        #region IEnumerator Members

        /// <summary>
        /// The non-generic Current boxes the integer Id through Current1.
        /// </summary>
        object System.Collections.IEnumerator.Current
        {
            get { return Current1; }
        }
        #endregion
        #region IDisposable Members

        private bool disposedValue = false;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                _subd = null;

                _subdEdgeEnum.Dispose();
                _subdEdgeEnum = null;
            }
            // Setting the flag makes a repeated Dispose call skip the release steps.
            this.disposedValue = true;
        }

        ~SubDEdgeIdEnum() // the finaliser
        {
            Dispose(false);

        }
        #endregion
    }
}
