/*
 * Carries Rhino plug-in license values into the Zoo license model. Rhino capability flags are
 * mapped to the Zoo flags of the same names. The extension method copies the plug-in's license
 * data and the product title into a ZooLicense only when that data is present and valid, and gives
 * a license with no validation deadline one 15 days ahead.
 */
using System;
using System.Collections.Concurrent;
using Rhino.PlugIns;

namespace ZooCommon
{
    static partial class ExtensionMethods
    {
        /// <summary>
        /// Only the four listed flags are copied, and any other bit in filter is dropped;
        /// CanBePurchased with EvaluationIsExpired gives the same two Zoo flags.
        /// </summary>
        internal static LicenseCapabilities ConvertToZooLicenseCapabilities(Rhino.PlugIns.LicenseCapabilities filter)
        {
            var capabilities = LicenseCapabilities.NoCapabilities;
            if ((filter & Rhino.PlugIns.LicenseCapabilities.CanBePurchased) == Rhino.PlugIns.LicenseCapabilities.CanBePurchased)
                capabilities |= LicenseCapabilities.CanBePurchased;
            if ((filter & Rhino.PlugIns.LicenseCapabilities.CanBeSpecified) == Rhino.PlugIns.LicenseCapabilities.CanBeSpecified)
                capabilities |= LicenseCapabilities.CanBeSpecified;
            if ((filter & Rhino.PlugIns.LicenseCapabilities.CanBeEvaluated) == Rhino.PlugIns.LicenseCapabilities.CanBeEvaluated)
                capabilities |= LicenseCapabilities.CanBeEvaluated;
            if ((filter & Rhino.PlugIns.LicenseCapabilities.EvaluationIsExpired) == Rhino.PlugIns.LicenseCapabilities.EvaluationIsExpired)
                capabilities |= LicenseCapabilities.EvaluationIsExpired;
            return capabilities;
        }

        public static void CopyPluginLicenseData(this ZooLicense license, Rhino.PlugIns.LicenseData licenseData, Rhino.Runtime.ZooClientParameters parameters)
        {
            // Null or invalid plug-in data leaves the license as it was.
            if (licenseData != null && licenseData.IsValid(true))
            {
                license.Header.ProductTitle = parameters.ProductTitle;
                license.Data.LicenseTitle = licenseData.LicenseTitle;
                license.Data.ProductIcon = licenseData.ProductIcon;
                license.Data.RequiresOnlineValidation = licenseData.RequiresOnlineValidation;
                license.Data.Capabilities = ConvertToZooLicenseCapabilities(parameters.Capabilities);
                license.Data.DateToExpire = licenseData.DateToExpire;
                license.Data.ProductLicense = licenseData.ProductLicense;
                // A deadline that is already set survives repeated copies; the 15 days count from
                // NTP time, or from local time when NTP fails.
                if (license.Data.OnlineValidationRequiredBefore == DateTime.MinValue) 
                    license.Data.OnlineValidationRequiredBefore = Time.NtpDateTimeNow().AddDays(15);
            }
        }
    }
}
