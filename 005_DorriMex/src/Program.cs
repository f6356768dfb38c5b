/*
 * Entry point that creates the single `DorriMex` service instance, keeps it in `m_service` for
 * other code to use, and hands it to the Windows service host. It also holds process-wide
 * `Settings` and the assembly version.
 */
using System;
using System.ServiceProcess;
using System.Threading;

namespace DorriMex
{
    internal static class Program
    {
        public const string AppId = "db6ba9ee-f101-42a3-bd39-b004c5bb99dd";
        static Version m_version = null;

        public static string EventLogSource { get { return String.Format("TelteRa Update Service (version {0}.{1})", TelteRaUpdateVersion.Major, TelteRaUpdateVersion.Minor); } }
        /// <summary>
        /// Reads the assembly version once and caches it in `m_version`.
        /// </summary>
        public static Version TelteRaUpdateVersion { get { return m_version ?? (m_version = typeof(Program).Assembly.GetName().Version); } }
        public static DorriMex m_service;
        public static Settings Settings = new Settings();

        [STAThread]
        static void Main()
        {
            // Registered first so that exceptions escaping any thread are logged.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            var runAsTopLevelClass = 0;
            m_service = new DorriMex();
            if (0 != runAsTopLevelClass)
            {
                // When started directly, the thread sleeps forever to keep the process alive.
                if (!m_service.StartService()) return;
                Thread.Sleep(Timeout.Infinite);
                return;
            }
            ServiceBase.Run(new ServiceBase[] { m_service });
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Log.Exception((Exception)e.ExceptionObject, "Unhandled Exception");
        }

    }
}
