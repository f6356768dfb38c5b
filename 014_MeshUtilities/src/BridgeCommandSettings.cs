/*
 * Keeps the mesh bridge command's option values in one shared object, created the first time
 * Instance is read, so values set through its properties stay in place for later reads. Each
 * property reads or writes its backing field directly, with no range checks.
 */
using Rhino;
using Rhino.Geometry;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;

namespace MeshUtilities
{
    /// <summary>
    /// Settings storage for MeshBridge command options
    /// </summary>
    class BridgeCommandSettings
    {
        /// <summary>
        /// Stays null until Instance is first read; nothing here resets it.
        /// </summary>
        static BridgeCommandSettings _instance;
        bool _joinOutput = false;
        /// <summary>
        /// Starts at 1; the setter accepts any integer, including zero or negatives.
        /// </summary>
        int _segments = 1;
        double _weldAngleDeg = 45.0;
        double _smoothness = 0.0;

        // Private constructor to prevent external instantiation
        private BridgeCommandSettings()
        {
        }

        // Static property for global access
        public static BridgeCommandSettings Instance
        {
            // The first read creates the object; every later read returns that same object.
            get
            {
                // Create instance if it doesn't exist
                if (_instance == null)
                    _instance = new BridgeCommandSettings();
                return _instance;
            }
        }

        public int Segments
        {
            get { return _segments; }
            set { _segments = value; }
        }

        public bool JoinOutput
        {
            get { return _joinOutput; }
            set { _joinOutput = value; }
        }

        public double WeldAngleDeg
        {
            get { return _weldAngleDeg; }
            set { _weldAngleDeg = value; }
        }

        public double Smoothness
        {
            get { return _smoothness; }
            set { _smoothness = value; }
        }
    }
}
