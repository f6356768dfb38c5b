/*
 * A bindable record for one Yak package, as shown in the package manager lists. The manager sets
 * its plain properties and fills both YakVersion (raw server versions) and Versions (display
 * strings). The computed members then derive state from those lists: update flags, colours,
 * selected version and authors compare InstalledVersion with the first entry of Versions or read
 * YakVersion. So Versions and YakVersion must be assigned before any of these getters run.
 */
#pragma warning disable 1591 //Missing XML comment for publicly visible type or member

using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Yak;

namespace Commands.ViewModels
{
    class PackageInformation: ViewModel
    {
        public string Name { get; set; }

        /// <summary>
        /// Read from the first YakVersion entry. It is empty when that collection has no entries or
        /// that entry's Authors is null.
        /// </summary>
        public string Authors
        {
            get
            {

                return YakVersion.FirstOrDefault()?.Authors ?? string.Empty;
            }
        }

        /// <summary>
        /// The manager's filter reads this to hide packages whose versions are all pre-releases
        /// while pre-releases are switched off.
        /// </summary>
        public bool HasAReleaseVersion { get; set; }

        bool m_show_pre_releases;
        public bool ShowPreReleases
        {
            get => m_show_pre_releases;
            set => SetProperty(value, ref m_show_pre_releases);
        }

        public bool UpdateAvailable
        {
            get
            {
                // The first entry of Versions is treated as the newest. For example, installed
                // "1.0.0" with Versions ["1.1.0","1.0.0"] gives true, while a package that is not
                // installed always gives false.
                return IsInstalled && InstalledVersion != Versions.FirstOrDefault();
            }
        }

        /// <summary>
        /// True for any non-empty InstalledVersion, so null and "" both mean not installed.
        /// </summary>
        bool IsInstalled { get=> !string.IsNullOrEmpty(InstalledVersion); }
        public string Url { get; set; }

        public string Category { get; set; }

        /// <summary>
        /// This is the url the server supplies on the latest pre or release
        /// version. There can be just one icon to use.
        /// </summary>
        public string IconVersionUrl { get; set; }
        public string IconVersionNumber { get; set; }

        /// <summary>
        /// Position in YakVersion of the version whose IconUrl was chosen.
        /// </summary>
        public int IconYakVersionNumber { get; set; }
        
        public string Version { get; set; }

        public Icon Icon { get; set; }

        
        public string Description { get; set; }

        public string UpdatedAt { get; set; }

        private int m_idx;

        /// <summary>
        /// Gets and Sets the selected version for each download/install action
        /// that might result from the user clicking the individual download/install
        /// buttons.
        /// </summary>
        public string SelectedVersion
        {
            get
            {
                // The stored field is overwritten on every read. The result always comes from
                // YakVersion at DropDownIndex, so a value passed to the setter is not what the
                // next read returns.
                m_selected_version = YakVersion[DropDownIndex].Number;
                return m_selected_version;
            }
            set => SetProperty(value, ref m_selected_version);
        }

        /// <summary>
        /// The version that has been installed for this package. It may be empty
        /// if the package has not been installed.
        /// </summary>
        public string InstalledVersion { get; set; }

        public List<string> Versions { get; set; }

        public FilterCollection<Yak.Version> YakVersion { get; set; }

        private Color m_versionupdatecolor;
        public Color VersionUpdateColor
        {
            get
            {
                // Unlike OnlineBrowserVersionColor this does not check IsInstalled. An uninstalled
                // package is Maroon whenever Versions has an entry, and Green only when Versions
                // is empty too.
                m_versionupdatecolor = (InstalledVersion != Versions.FirstOrDefault()) ? Colors.Maroon : Colors.Green;
                return m_versionupdatecolor;
            }
        }
        public Color OnlineBrowserVersionColor
        {
            get
            {
                // Maroon means installed but outdated, Green means installed and current, Black
                // means not installed.
                if (IsInstalled && UpdateAvailable)
                {
                    return Colors.Maroon;
                }
                else if (IsInstalled && !UpdateAvailable)
                {
                    return Colors.Green;
                }
                else
                {
                    return Colors.Black;
                }
            }
        }

        public int DropDownIndex
        {
            get
            {
                // A negative index such as -1 is clamped to 0 on read, and the field is reset as
                // well, so SelectedVersion never indexes below zero.
                if (m_idx < 0)
                    m_idx = 0;
                return m_idx;
            }
            set
            {
                SetProperty(value, ref m_idx);
            }
        }

        public string TruncatedDescription
        {
            get
            {
                if (Description == null)
                    return string.Empty;

                string description = Description;
                // Only text over 75 characters is cut. A 100-character description becomes its
                // first 75 characters plus "...", 78 in total.
                if (description?.Length > 75)
                    description = Description.Substring(0, 75) + "...";

                return description;
            }
        }

        private string m_selected_version;
        private string m_progress_text;
        public string ProgressText
        {
            get => m_progress_text;
            private set => SetProperty(value, ref m_progress_text);
        }

        private bool? m_is_url_valid;
        public bool IsUrlValid
        {
            get
            {
                if (m_is_url_valid == null)
                {
                    if (Url == null)
                        m_is_url_valid = false;
                    else
                    {
                        m_is_url_valid = Uri.TryCreate(Url, UriKind.Absolute, out Uri uriResult)
                            && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);
                    }
                }
                return (bool)m_is_url_valid;
            }
        }
    }
}
