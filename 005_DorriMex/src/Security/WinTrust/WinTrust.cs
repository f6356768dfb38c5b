namespace Security.WinTrust
{
    /// <summary>
    /// GUID w/Native complement: WINTRUST_DATA 
    /// </summary>
    internal enum WinTrustDataUIChoice : uint
    {
        /// <summary>
        /// Display all UI
        /// </summary>
        All = 1,

        /// <summary>
        /// Display no UI
        /// </summary>
        None = 2,

        /// <summary>
        /// Display only the UI when the Authenticode signature is not trusted
        /// </summary>
        NoBad = 3,

        /// <summary>
        /// Display UI when the Authenticode signature is trusted
        /// </summary>
        NoGood = 4,
    } // WinTrustDataUIChoice

    /// <summary>
    /// GUID w/Native complement: WINTRUST_DATA 
    /// </summary>
    internal enum WinTrustDataUIContext : uint
    {
        /// <summary>
        /// Designed for execuable files.
        /// </summary>
        Execute = 0,
        /// <summary>
        /// Designed for setup files.
        /// </summary>
        Install = 1,
    } // WinTrustDataUIContext

    /// <summary>
    /// GUID w/Native complement: WINTRUST_DATA 
    /// </summary>
    internal enum WinTrustDataRevocationChecks : uint
    {
        /// <summary>
        /// Peforms no WinTrust certificate chain revocation checks on the end certificate.
        /// </summary>
        None = 0,

        /// <summary>
        /// Peforms WinTrust certificate chain revocation checks on the entire certificate
        /// chain, including the end certificate.
        /// </summary>
        WholeChain = 1,
    } // WinTrustDataRevocationChecks

    /// <summary>
    /// GUID w/Native complement: WINTRUST_DATA 
    /// </summary>
    internal enum WinTrustDataStateAction : uint
    {
        Ignore = 0,
        Verify = 1,
        Close = 2,
        AutoCache = 3,
        AutoCacheFlush = 4,
    } // WinTrustDataStateAction

    /// <summary>
    /// GUID w/Native complement: WINTRUST_DATA 
    /// </summary>
    [System.Flags]
    internal enum WinTrustDataProvFlags : uint
    {
        /// <summary>
        /// Force WinVerifyTrust to check the software publisher trust settings. If the user no longer trusts a
        /// publisher and clicks "OK," then WinVerifyTrust returns the specific error ERROR_NO_SIGNER and WinVerifyTrust
        /// returns HResult TRUST_E_SUBJECT_NOT_TRUSTED.
        /// </summary>
        UseIe4TrustFlag = 0x00000001,
        /// <summary>
        /// Obsolete.
        /// </summary>
        NoIe4ChainFlag = 0x00000002,
        /// <summary>
        /// Do not check the software publisher trust settings.  If you enabled the settings and they are causing
        /// problems, use this value.
        /// </summary>
        NoPolicyUsageFlag = 0x00000004,
        /// <summary>
        /// The certificate is not checked for revocation.
        /// </summary>
        RevocationCheckNone = 0x00000010,
        /// <summary>
        /// Only the end certificate (the one that is being used as the signer) is checked for revocation.
        /// </summary>
        RevocationCheckEndCert = 0x00000020,
        /// <summary>
        /// The entire (end certificate plus chain) certificate chain is checked for revocation.
        /// </summary>
        RevocationCheckChain = 0x00000040,
        /// <summary>
        /// Check all certificates' CRLs except the root's.
        /// </summary>
        RevocationCheckChainExcludeRoot = 0x00000080,
        /// <summary>
        /// This is obsolete in Windows 2000 and Windows XP.
        /// If set when running under earlier systems (pre-Windows 2000) it performs the Authenticode check as specified
        /// in its top-level action structure. If the subject is trusted it also performs the Authenticode check, regardless
        /// of the administrator's or user's preferences.
        /// </summary>
        SaferFlag = 0x00000100,
        /// <summary>
        /// Designated for use by plug-in subject forms. For example, HTML pages and Authenticode do not verify the object
        /// they are wrapping. They only verify the hash of the wrapped object.
        /// </summary>
        HashOnlyFlag = 0x00000200,
        /// <summary>
        /// Use the default operating system version checking.
        /// </summary>
        UseDefaultOsverCheck = 0x00000400,
        /// <summary>
        /// Treat a signature as not valid once its signing certificate has expired.
        /// </summary>
        LifetimeSigningFlag = 0x00000800,
        /// <summary>
        /// We are checking only our cached copy of the revocation lists; we are not connecting to the Internet. If we are
        /// unable to verify the status, it is assumed that the certificate is good.
        /// </summary>
        CacheOnlyUrlRetrieval = 0x00001000,
        /// <summary>
        /// Do not trust certificates containing MD2 and MD4 hashing algorithms unless that usage is overridden by
        /// per-local policy
        /// </summary>
        DisableMD2andMD4 = 0x00002000,

    } // WinTrustDataProvFlags

    /// <summary>
    /// GUID w/Native complement: WINTRUST_DATA 
    /// </summary>
    internal enum WinVerifyTrustResult : uint
    {
        /// <summary>
        /// The trust provider is not recognized on this system.
        /// </summary>
        ProviderUnknown = 0x800B0001,
        /// <summary>
        /// The trust provider does not support the specified action.
        /// </summary>
        ActionUnknown = 0x800B0002,
        /// <summary>
        /// The trust provider does not support the form specified for the subject.
        /// </summary>
        SubjectFormUnknown = 0x800B0003,
        /// <summary>
        /// The subject failed the specified verification action.
        /// </summary>
        SubjectNotTrusted = 0x800B0004,
        /// <summary>
        /// No signature was present in the subject.
        /// </summary>
        FileNotSigned = 0x800B0100,
        /// <summary>
        /// The signer's certificate was explicitly marked as untrusted.
        /// </summary>
        SubjectExplicitlyDistrusted = 0x800B0111,
        /// <summary>
        /// Implies that the digital signature or file was corrupt. It is equivalent to the ERROR_FILE_NOT_FOUND
        /// system error code with CRYPT_E_FILE_ERROR in the CRYPT_E_* file value in Winerror.h.
        /// </summary>
        SignatureOrFileCorrupt = 0x80096010,
        /// <summary>
        /// A required certificate is not within its validity period.
        /// </summary>
        SubjectCertExpired = 0x800B0101,
        /// <summary>
        /// The subject's certificate was revoked.
        /// </summary>
        SubjectCertificateRevoked = 0x800B010C,
        /// <summary>
        /// The file is signed and the signature was verified.
        /// </summary>
        Success = 0
    }

    internal enum WinTrustDataChoice : uint
    {
        File = 1,
        Catalog = 2,
        Blob = 3,
        Signer = 4,
        Certificate = 5
    } // WIntrustDataChoice
} // namespace Security.WinTrust
