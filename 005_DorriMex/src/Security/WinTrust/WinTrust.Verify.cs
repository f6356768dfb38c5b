/*
 * VerifyEmbeddedSignature copies a WinTrustFileInfo into unmanaged memory, points a WinTrustData
 * at it and passes both to WinVerifyTrust with the generic verify action. The unmanaged block is
 * freed on every path. When the native call throws DllNotFoundException, control moves to
 * VerifyWithCertificateChain. That method turns each failure it meets into a WinVerifyTrustResult,
 * in this order: unreadable certificate, Mono's hash check, then X509 chain status.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Security.WinTrust
{
    /// <summary>
    /// Authenticode check of a signed file (.msi, .exe) through WinVerifyTrust. Where wintrust.dll
    /// is not there (Mono off Windows), the file's signing certificate is read with
    /// X509Certificate.CreateFromSignedFile, checked against the file's hash and its chain built, and
    /// the outcome is given as the nearest WinVerifyTrust result.
    /// </summary>
    internal static class WinTrust
    {
        /// <summary>
        /// Action id that selects the generic Authenticode verification policy in WinVerifyTrust.
        /// </summary>
        static readonly Guid WINTRUST_ACTION_GENERIC_VERIFY_V2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

        /// <summary>
        /// Mirrors the native file-info structure, so field order must not change. The Unicode
        /// charset makes FilePath marshal as a wide-character string pointer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        class WinTrustFileInfo
        {
            /// <summary>
            /// The structure's size is taken from the marshalled layout rather than a constant, so
            /// it stays right on both 32-bit and 64-bit processes.
            /// </summary>
            public uint StructSize = (uint)Marshal.SizeOf(typeof(WinTrustFileInfo));
            public string FilePath;
            /// <summary>
            /// No open file handle is passed, so the file is named only by FilePath.
            /// </summary>
            public IntPtr File = IntPtr.Zero;
            public IntPtr KnownSubject = IntPtr.Zero;
        }

        /// <summary>
        /// Declared as a class, so the P/Invoke passes it by reference as the pointer the native
        /// call expects; the field defaults below are the whole verification policy.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        class WinTrustData
        {
            public uint StructSize = (uint)Marshal.SizeOf(typeof(WinTrustData));
            public IntPtr PolicyCallbackData = IntPtr.Zero;
            public IntPtr SIPClientData = IntPtr.Zero;
            /// <summary>
            /// No UI is requested, so the call never waits on the user.
            /// </summary>
            public WinTrustDataUIChoice UIChoice = WinTrustDataUIChoice.None;
            /// <summary>
            /// Revocation is checked for every certificate in the chain.
            /// </summary>
            public WinTrustDataRevocationChecks RevocationChecks = WinTrustDataRevocationChecks.WholeChain;
            public WinTrustDataChoice UnionChoice = WinTrustDataChoice.File;
            public IntPtr FileInfo;
            /// <summary>
            /// Ignore means no state handle is kept, so no second closing call is needed
            /// afterwards.
            /// </summary>
            public WinTrustDataStateAction StateAction = WinTrustDataStateAction.Ignore;
            public IntPtr StateData = IntPtr.Zero;
            public IntPtr URLReference = IntPtr.Zero;
            /// <summary>
            /// Leaves the root certificate out of the revocation check.
            /// </summary>
            public WinTrustDataProvFlags ProvFlags = WinTrustDataProvFlags.RevocationCheckChainExcludeRoot;
            public WinTrustDataUIContext UIContext = WinTrustDataUIContext.Install;
        }

        /// <summary>
        /// The native result is returned directly as the enum. The Guid is marshalled as a pointer
        /// to the GUID.
        /// </summary>
        [DllImport("wintrust.dll", ExactSpelling = true, SetLastError = false, CharSet = CharSet.Unicode)]
        static extern WinVerifyTrustResult WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid actionId, WinTrustData data);

        public static WinVerifyTrustResult VerifyEmbeddedSignature(string fileName)
        {
            // Only FilePath is set; the handle fields keep their zero defaults.
            var fileInfo = new WinTrustFileInfo { FilePath = fileName };
            // Sized from the marshalled layout of the instance, matching what StructureToPtr
            // writes next.
            IntPtr pFileInfo = Marshal.AllocHGlobal(Marshal.SizeOf(fileInfo));
            try
            {
                // false because the block is freshly allocated and holds nothing to release first.
                Marshal.StructureToPtr(fileInfo, pFileInfo, false);
                // A window handle of -1 tells WinVerifyTrust there is no interactive user.
                return WinVerifyTrust(new IntPtr(-1), WINTRUST_ACTION_GENERIC_VERIFY_V2, new WinTrustData { FileInfo = pFileInfo });
            }
            catch (DllNotFoundException)
            {
                // Thrown on the first native call when wintrust.dll cannot be loaded; the finally
                // block still frees the memory.
                return VerifyWithCertificateChain(fileName);
            }
            finally
            {
                Marshal.FreeHGlobal(pFileInfo);
            }
        }

        /// <summary>
        /// Fallback used only when wintrust.dll is absent.
        /// </summary>
        static WinVerifyTrustResult VerifyWithCertificateChain(string fileName)
        {
            X509Certificate2 signer;
            try
            {
                // Wrapped in X509Certificate2 because X509Chain.Build needs that type.
                signer = new X509Certificate2(X509Certificate.CreateFromSignedFile(fileName));
            }
            catch (CryptographicException)
            {
                // A file with no readable Authenticode signature throws CryptographicException,
                // which is reported as unsigned.
                return WinVerifyTrustResult.FileNotSigned;
            }
            catch (Exception)
            {
                // Any other failure, such as a missing or unreadable file, is reported as corrupt
                // rather than rethrown.
                return WinVerifyTrustResult.SignatureOrFileCorrupt;
            }

            // CreateFromSignedFile does not compare the file with its signed hash; Mono's own Authenticode
            // reader does (its reason 2: the hash does not match).
            var deformatter = Type.GetType("Mono.Security.Authenticode.AuthenticodeDeformatter, Mono.Security, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756");
            // Runs only when the Mono type can be loaded; without it the hash is never compared
            // and the chain alone decides.
            if (null != deformatter && 2 == (int)deformatter.GetProperty("Reason").GetValue(Activator.CreateInstance(deformatter, fileName)))
                return WinVerifyTrustResult.SignatureOrFileCorrupt;

            var chain = new X509Chain();
            // Unknown revocation status for the end or CA certificates is tolerated, for example
            // when no revocation server can be reached; a certificate actually reported revoked
            // still fails.
            chain.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreCertificateAuthorityRevocationUnknown | X509VerificationFlags.IgnoreEndRevocationUnknown;
            if (chain.Build(signer))
                return WinVerifyTrustResult.Success;
            // The first recognised status in ChainStatus order decides; for example, a chain
            // reporting NotTimeValid before Revoked gives SubjectCertExpired.
            foreach (var status in chain.ChainStatus)
            {
                if (status.Status == X509ChainStatusFlags.Revoked)
                    return WinVerifyTrustResult.SubjectCertificateRevoked;
                if (status.Status == X509ChainStatusFlags.NotTimeValid)
                    return WinVerifyTrustResult.SubjectCertExpired;
                if (status.Status == X509ChainStatusFlags.ExplicitDistrust)
                    return WinVerifyTrustResult.SubjectExplicitlyDistrusted;
            }
            // Every other chain failure, such as an untrusted root, ends here.
            return WinVerifyTrustResult.SubjectNotTrusted;
        }
    }
}
