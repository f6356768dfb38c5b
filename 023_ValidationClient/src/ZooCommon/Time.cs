using System;
using System.Threading.Tasks;
using System.Net;
using System.Net.Sockets;

namespace ZooCommon
{
    static class Time
    {
        /// <summary>
        /// After one timeout, every later call uses local time for the rest of the process.
        /// </summary>
        static bool NtpServersResponding = true;

        /// <summary>
        /// Runs a func, but with a timeout.
        /// </summary>
        /// <typeparam name="T">The return type from the func.</typeparam>
        /// <param name="func">The func to be run.</param>
        /// <param name="timeout">The timeout to use when running the func.</param>
        /// <returns>TimeoutException if the timeout occurred; the result of the func otherwise.</returns>
        static T RunFuncWithTimeout<T>(Func<T> func, TimeSpan timeout)
        {
            Task timerTask = Task.Delay(timeout);
            Task<T> funcTask = Task.Run(func);

            try
            {
                // WaitAny returns when either task ends; the func task keeps running after a
                // timeout.
                Task.WaitAny(new Task[] { timerTask, funcTask });
                if (funcTask.IsCompleted)
                {
                    return funcTask.Result;
                }
                else
                {
                    throw new TimeoutException();
                }
            }
            catch (TimeoutException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                // Unwraps the error from the task so callers see the original exception.
                throw e.InnerException;
            }
        }

        /// <summary>
        /// Gets the datetime from the ntp server.
        /// </summary>
        /// <returns>The ntp datetime.</returns>
        static DateTime GetNowUsingNtp()
        {
            var ntpData = new byte[48];
            // The first byte of the 48-byte request packet must be set for the server to answer.
            ntpData[0] = 0x1b;

            var address = Dns.GetHostEntry(ZooClientSettings.NtpServerName()).AddressList[0];
            var ipEndPoint = new IPEndPoint(address, 123);
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp)
                             {
                                 ReceiveTimeout = 3000,
                                 SendTimeout = 3000
                             };

            socket.Connect(ipEndPoint);
            socket.Send(ntpData);
            socket.Receive(ntpData);
            socket.Close();

            // Bytes 40 to 47 hold the transmit timestamp in big-endian order: whole seconds since
            // 1900, then a 32-bit binary fraction.
            ulong intPart = (ulong)ntpData[40] << 24 | (ulong)ntpData[41] << 16 | (ulong)ntpData[42] << 8 | (ulong)ntpData[43];
            ulong fractPart = (ulong)ntpData[44] << 24 | (ulong)ntpData[45] << 16 | (ulong)ntpData[46] << 8 | (ulong)ntpData[47];

            // The fraction is scaled to milliseconds; for example, 0x80000000 gives 500 ms.
            var milliseconds = (intPart * 1000) + ((fractPart * 1000) / 0x100000000L);
            var networkDateTime = (new DateTime(1900, 1, 1)).AddMilliseconds((long)milliseconds);

            return networkDateTime;
        }

        /// <summary>
        /// Returns the UTC datetime. If possible, returned value is the daytime from the ntp server. If a request
        /// for the datetime from the ntp server takes too long, returns the local datetime instead.
        /// </summary>
        /// <returns>The daytime to use.</returns>
        internal static DateTime NtpDateTimeNow()
        {
            try
            {
                if (NtpServersResponding)
                    return RunFuncWithTimeout(GetNowUsingNtp, TimeSpan.FromSeconds(5));
                // DateTime.Now is local time, not UTC, so results differ between the NTP path and
                // this fallback.
                return DateTime.Now;
            }
            catch (TimeoutException)
            {
                NtpServersResponding = false;
            }
            catch { }

            return DateTime.Now;
        }
    }
}
