/*
 * Describes one installed product as seen by the update service and derives everything keyed off
 * it. That includes the update description URL, the cache folder and update.xml path, and the hash
 * keys that ProductCollection and DorriMex use to group products. GetUpdateStatus combines the
 * download state of the description with that of the installer it names to build a status record.
 * ProductCollection stores a clone, so changes made after Register don't reach the stored copy.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using SolbeLor;

namespace DorriMex
{
    [DataContract]
    public class Product : ICloneable
    {

        public Product(
             System.Guid id,
             SolbeLor.CallerId callerId,
             SolbeLor.Platform platform,
             SolbeLor.Edition edition,
             CultureInfo locale,
             Version installedVersion,
             SolbeLor.StabilityLevel stabilityLevel)
        {
            this.ID = id;
            this.CallerId = callerId;
            this.Platform = platform;
            this.Edition = edition;
            this.Locale = locale;
            this.InstalledVersion = installedVersion;
            this.StabilityLevel = stabilityLevel;
        }

        [XmlAttribute]
        public System.Guid ID { get; set; }

        [XmlAttribute]
        public SolbeLor.CallerId CallerId { get; set; }

        [XmlAttribute]
        public SolbeLor.Platform Platform { get; set; }

        [XmlAttribute]
        public SolbeLor.Edition Edition { get; set; }

        [XmlIgnore]
        public Version InstalledVersion { get; set; }

        [XmlAttribute(AttributeName = "InstalledVersion")]
        public string InstalledVersionString
        {
            get { return InstalledVersion.ToString(); }
            set { InstalledVersion = new Version(value); }
        }

        [XmlAttribute]
        public SolbeLor.StabilityLevel StabilityLevel { get; set; }

        [XmlAttribute]
        public CultureInfo Locale { get; set; }

        /// <summary>
        /// IsUpdateAvailable becomes true only when the description loads, the installer's state
        /// exists, the version test passes, the installer file is on disk, and its signature was
        /// either not checked or found valid. Example: installed 6.1, available 6.2, file present
        /// and ValidateDigitalSignature false gives an available update. Progress fields are filled
        /// whenever the installer state exists, even when no update is available.
        /// </summary>
        public SolbeLor.ProductUpdateStatus GetUpdateStatus()
        {
            SolbeLor.ProductUpdateStatus productStatus = new SolbeLor.ProductUpdateStatus();
            productStatus.IsUpdateAvailable = false;
            productStatus.ProductID = ID;

            DownloadState downloadState = Globals.DownloadManager.GetDownloadState(UpdateUrl, LocalFilePath);

            if (null != downloadState)
            {
                ProductVersionDescription description = ProductVersionDescription.Load(downloadState.LocalPath);

                if (null != description)
                {
                    productStatus.LastCheckDate = downloadState.DownloadLastAttempted;
                    productStatus.LastCheckUri = new Uri(downloadState.RemoteUrl);
                    productStatus.DownloadingVersion = description.Version;

                    string localPath = Path.Combine(DownloadDirectory, description.Version.ToString(), Path.GetFileName(description.DownloadUrl));
                    DownloadState fileState = Globals.DownloadManager.GetDownloadState(description.DownloadUrl, localPath);

                    if (null != fileState)
                    {
                        // Scaled by 100, so a stored 0.25 reports 25.
                        productStatus.DownloadPercentComplete = fileState.PercentComplete * 100;
                        productStatus.IsUpdateDownloading = (
                            fileState.DownloadStatus == DownloadStatus.InTransit ||
                            fileState.DownloadStatus == DownloadStatus.WaitingToRetry);
                        productStatus.LastCheckResult = fileState.DownloadStatus.ToString();
                        string installerPath = Path.Combine(DownloadDirectory, description.Version.ToString(), Path.GetFileName(description.DownloadUrl));
                        productStatus.InstallerPath = installerPath;

                        // Check to make sure the FileVersion on the installed binary doesn't match the AvailableVersion and that the binary *should* be updated:
                        if (InstalledVersion < description.Version || (description.Rollback && InstalledVersion != description.Version))
                        {
                            // Check to make sure we actually downloaded an installer as well
                            string exePath = Path.Combine(DownloadDirectory, description.Version.ToString(), Path.GetFileName(description.DownloadUrl));
                            if (System.IO.File.Exists(exePath))
                            {
                                if (fileState.ValidateDigitalSignature == false || fileState.DigitalSignatureStatus == DigitalSignatureStatus.Valid)
                                {
                                    productStatus.AvailableVersion = description.Version;
                                    productStatus.InstallerPath = exePath;
                                    productStatus.IsUpdateAvailable = true;
                                }
                            }
                        }
                    }
                }
            }
            return productStatus;
        }

        public bool IsValid(StringBuilder results)
        {
            return true;
        }

        /// <summary>
        /// The whole formatted string, host included, is lower-cased. An empty culture name, as the
        /// invariant culture has, becomes "none". The installed version is part of the URL, so the
        /// description's download state changes key once the product is updated.
        /// </summary>
        public string UpdateUrl
        {
            get
            {
                string locale = Locale.Name;

                if (string.IsNullOrWhiteSpace(locale))
                {
                    locale = "none";
                }

                return string.Format("{0}/api/v1/mcneelupdate/{1}/{2}/{3}/{4}/{5}/{6}", Program.Settings.AppStoreHostname, ID, Edition, Platform, locale, StabilityLevel, InstalledVersion).ToLowerInvariant();
            }
        }

        /// <summary>
        /// Get computed key used to uniquely represent these settings:
        /// </summary>
        public string HashKey(bool includeCallerId)
        {
            // Parts are joined without separators and lower-cased. StabilityLevel and
            // InstalledVersion are left out, so products differing only in those share a key;
            // passing false also drops CallerId.
            StringBuilder builder = new StringBuilder();

            builder.Append(ID.ToString());
            if (includeCallerId)
                builder.Append(CallerId.HashKey);
            builder.Append(Platform.ToString());
            builder.Append(Edition.ToString());
            builder.Append(Locale.Name);
            return builder.ToString().ToLowerInvariant();
        }

        /// <summary>
        /// Specific directory where files for this product are downloaded to.
        /// </summary>
        public string DownloadDirectory
        {
            get
            {
                // Subdirectory of the download cache named by the hash of the product key (without the CallerId):
                string subShare = Globals.Hash(HashKey(false));
                // Because this uses HashKey(false), every caller registering the same product
                // shares this folder and its update.xml.
                return Path.Combine(Globals.DownloadManager.DownloadCacheRoot, subShare);
            }
        }

        public string LocalFilePath
        {
            get { return Path.Combine(DownloadDirectory, "update.xml"); }
        }

        public object Clone()
        {
            // CallerId is cloned. ID, Platform, Edition and StabilityLevel are value types and are
            // copied, while the Locale and InstalledVersion references are shared with the
            // original.
            return new Product(this.ID, this.CallerId.Clone() as SolbeLor.CallerId, this.Platform, this.Edition, this.Locale, this.InstalledVersion, this.StabilityLevel);
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            builder.Append("ProductID: ").Append(this.ID).Append(", ");
            builder.Append("CallerID: ").Append(this.CallerId.ToString()).Append(", ");
            builder.Append("Platform: ").Append(this.Platform.ToString()).Append(", ");
            builder.Append("Locale: ").Append(this.Locale.Name).Append(", ");
            builder.Append("Installed Version: ").Append(this.InstalledVersion.ToString()).Append(", ");
            builder.Append("StabilityLevel: ").Append(this.StabilityLevel.ToString());

            return builder.ToString();
        }

    }
}
