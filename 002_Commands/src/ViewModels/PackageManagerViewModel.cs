/*
 * Builds the two package lists shown by the package manager. The constructor reads the pre-release
 * setting and builds the installed list synchronously from the local Yak package folder, with one
 * version query per package. It then starts a BackgroundWorker that fetches the full online
 * catalogue. GetOnlinePackages builds one PackageInformation per server package, loads icons,
 * marks installed versions, and then switches to the UI thread. There it swaps in the new
 * collection, applies the pre-release filter and announces OnlinePackagesRefreshed, while any
 * failure sets DownloadError to change DownloadMessage. Name-matched resource icons from
 * GetTempIcon are used unless a server icon loads.
 */
#pragma warning disable 1591 //Missing XML comment for publicly visible type or member

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Runtime;
using Rhino.UI;
using Yak;

namespace Commands.ViewModels
{
    class PackageManagerViewModel : ViewModel
    {
        /// <summary>
        /// Local copy of the static CommandsPlugIn flag; the property below always re-reads the
        /// static value.
        /// </summary>
        bool m_global_restart_required;

        public PackageManagerViewModel(PersistentSettings settings)
        {
            // Setting this to false fills DownloadMessage with the "fetching" text before the
            // worker starts.
            DownloadError = false;
            m_settings = settings;
            // The private setter also writes the setting back and calls
            // RefreshOnlinePackageFilters. That works here only because the field initializer has
            // already created the empty OnlinePackagesFilterCollection.
            IncludePreReleases = settings.GetBool("ShowPreReleases", false);

            // Runs on the constructing thread and blocks on one server version query per installed
            // package.
            InstalledPackagesFilterCollection = GetInstalledPackages();
            var worker = new BackgroundWorker
            {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = true
            };
            worker.DoWork += Background_worker_DoWork;
            if (worker.IsBusy)
                return;

            // DoWork runs on a thread-pool thread, so the constructor returns without waiting for
            // the online list.
            worker.RunWorkerAsync();
        }

        readonly string m_downloading_packages = Localization.LocalizeString("Fetching list of available packages...", 1758);
        readonly string m_download_failed = Localization.LocalizeString("Failed to fetch package list.", 1759);

        bool m_download_error;
        bool DownloadError
        {
            get => m_download_error;
            set
            {
                // The message is picked from the flag. Only DownloadMessage raises a change,
                // because DownloadError itself is not bound publicly.
                DownloadMessage = value ? m_download_failed : m_downloading_packages;
                m_download_error = value;
                RaisePropertyChanged(nameof(DownloadMessage));
            }
        }

        public string DownloadMessage { get; private set; } = string.Empty;

        PersistentSettings m_settings;
        PersistentSettings Settings
        {
            get => m_settings;
            set
            {
                SetProperty(value, ref m_settings);
                // IncludePreReleases is read from the settings object, so swapping settings also
                // changes that value.
                RaisePropertyChanged(nameof(IncludePreReleases));
            }
        }

        bool m_include_pre_releases;
        public bool GlobalRestartRequired
        {
            get
            {
                // CommandsPlugIn.PackageManagerApplicationRestartRequired is a static variable
                // on CommandsPlugIn so this keeps it consistent with the getter in the view.
                m_global_restart_required = CommandsPlugIn.PackageManagerApplicationRestartRequired;
                return m_global_restart_required;
            }
            set
            {
                // setter hit in the view when restart is required.
                CommandsPlugIn.PackageManagerApplicationRestartRequired = value;
                SetProperty(value, ref m_global_restart_required);
            }
        }

        public bool IncludePreReleases
        {
            get
            {
                // Each read goes back to PersistentSettings under "ShowPreReleases", so the field
                // only holds the last value read.
                m_include_pre_releases = Settings.GetBool("ShowPreReleases", false);
                return m_include_pre_releases;
            }
            private set
            {
                Settings.SetBool("ShowPreReleases", value);
                SetProperty(value, ref m_include_pre_releases);
                RefreshOnlinePackageFilters();
            }
        }

        void RefreshOnlinePackageFilters()
        {
            // With pre-releases off, only packages with at least one non-prerelease version stay
            // visible; a null filter shows every package.
            if (!IncludePreReleases)
                OnlinePackagesFilterCollection.Filter = filter => filter.HasAReleaseVersion;
            else
                OnlinePackagesFilterCollection.Filter = null;
        }

        public bool OnlinePackagesRefreshed { get; private set; }

        public FilterCollection<PackageInformation> InstalledPackagesFilterCollection { get; private set; }
        public FilterCollection<PackageInformation> OnlinePackagesFilterCollection { get; private set; } = new FilterCollection<PackageInformation>();


        /// <summary>
        /// This method takes the installed packages and sets them to
        /// a bindable list. The repository does not contain all the
        /// version dependent data as we just download the packages.
        /// This method provides and interface for the md to the database
        /// using the yak client.
        /// </summary>
        FilterCollection<PackageInformation> GetInstalledPackages()
        {
            // Pointing the client at the auto-install plug-in folder makes List return the
            // packages installed there.
            YakClient Client = new YakClient();
            var pfolder = HostUtils.AutoInstallPlugInFolder(true);
            Client.PackageFolder = pfolder;

            var loaded = Client.List();
            var installed_packages = new FilterCollection<PackageInformation>();

            var icon = Icon.FromResource("Commands.Resources.rhp_file@2x.png", GetType().Assembly);

            foreach (var package in loaded)
            {
                var versions = new Yak.Version[] { };
                try
                {
                    // Result blocks and wraps failures in AggregateException. A 404 API error
                    // leaves versions empty without a report; other errors are reported and the
                    // package is still added.
                    versions = Client.Version.GetAll(package.Name).Result;
                }
                catch (AggregateException ex)
                {
                    if ((ex.InnerException as ApiException)?.StatusCode != 404)
                        HostUtils.ExceptionReport("PackageManager", ex);
                }

                var description = string.Empty;
                // Takes the description of the version whose number equals the installed one. It
                // stays empty when none match, for example after a 404.
                foreach (var v in versions)
                {
                    if (package.Version == v.Number)
                    {
                        description = v.Description;
                    }
                }

                // Replaces the default icon loaded above for every package.
                icon = GetTempIcon(package.Name, description);

                installed_packages.Add(new PackageInformation
                {
                    Name = package.Name,
                    Versions = versions.Select(v => v.Number).ToList(),
                    Url = package.Url,
                    Version = package.Version,
                    InstalledVersion = package.Version,
                    Icon = icon,
                    YakVersion = new FilterCollection<Yak.Version>(versions),
                    Description = description,
                    UpdatedAt = versions.FirstOrDefault()?.CreatedAt.ToString("s", System.Globalization.CultureInfo.InvariantCulture),
                });
            }

            // Sorted by Name with the default string comparer, so the installed list is
            // alphabetical whatever order List returned.
            var list = from c
                       in installed_packages
                       orderby c.Name
                       select c;

            var new_list = new FilterCollection<PackageInformation>(list);
            return new_list;
        }

        /// <summary>
        /// Download packages list information from the yak server. This is a
        /// long running operation and it has can now fail if there is no internet
        /// connection. This will then display a message to the user
        /// that it has failed to return the data. 
        /// </summary>
        async Task GetOnlinePackages()
        {
            try
            {
                var icon = Icon.FromResource("Commands.Resources.rhp_file@2x.png", GetType().Assembly);

                var packages = new FilterCollection<PackageInformation>();
                var yak = new YakClient();
                var pfolder = HostUtils.AutoInstallPlugInFolder(true);
                yak.PackageFolder = pfolder;

                // Result blocks the current thread until the whole catalogue arrives; an error
                // here falls through to the catch at the end.
                var allpackages = yak.Package.GetAll();
                foreach (var item in allpackages.Result)
                {
                    var versions = yak.Version.GetAll(item.Name);

                    // Packages whose version query returns null are left out of the online list
                    // entirely.
                    if (versions.Result != null)
                    {
                        // do any rtypes have a non-prerelease version
                        var hasReleaseVersion = versions.Result.Any(c => !c.Prerelease);
                        icon = GetTempIcon(item.Name, versions.Result.FirstOrDefault()?.Description);

                        var package = new PackageInformation
                        {
                            Name = item.Name,
                            Url = versions.Result.FirstOrDefault()?.HomepageUrl,
                            Version = item.Version = versions.Result.FirstOrDefault()?.Number ?? "",
                            Description = versions.Result.FirstOrDefault()?.Description,
                            Icon = icon,
                            Versions = versions.Result.Select(v => v.Number).ToList(),
                            YakVersion = new FilterCollection<Yak.Version>(versions.Result),
                            UpdatedAt = versions.Result.FirstOrDefault()?.CreatedAt.ToString("s", System.Globalization.CultureInfo.InvariantCulture),
                            HasAReleaseVersion = hasReleaseVersion
                        };

                        // get versions and pre-release notes
                        var versionlist = package.YakVersion.Select(c => c.Number).ToList();
                        var preList = package.YakVersion.Select(c => c.Prerelease).ToList();

                        // Pairs each number with the pre-release flag at the same index. For
                        // example, ["2.0.0-beta","1.0.0"] with [true,false] gives ["2.0.0-beta
                        // (pre-release)","1.0.0"].
                        var prereleaselist = versionlist.Select((t, i) => preList[i] ? t + " (pre-release)" : t).ToList();

                        // set any icon url to temp list
                        for (int i = 0; i < versionlist.Count; i++)
                        {
                            // The loop does not stop at the first hit, so the last version with an
                            // IconUrl wins. With icon URLs at indexes 0 and 2, index 2 is kept.
                            var v = package.YakVersion[i].IconUrl;
                            if (v != null)
                            {
                                package.IconVersionUrl = v;
                                package.IconVersionNumber = package.YakVersion[i].Number;
                                // get the version's position in the list for list visibility
                                package.IconYakVersionNumber = i;
                            }
                        }

                        if (!string.IsNullOrEmpty(package.IconVersionUrl))
                        {
                            try
                            {
                                // The icon is fetched by package name and chosen version, decoded
                                // with System.Drawing, then converted to an Eto bitmap. On any
                                // failure the name-based icon stays and the message goes to the
                                // Rhino command line.
                                var result = await yak.Version.GetIconAsStream(package.Name, package.IconVersionNumber);
                                var img = System.Drawing.Image.FromStream(result);
                                var bitmap = new System.Drawing.Bitmap(img).ToEto();
                                package.Icon = new Icon(1.0f, bitmap);
                            }
                            catch (Exception e)
                            {
                                RhinoApp.WriteLine(e.Message + " while fetching the icon for pacakge: " + package.Name);
                            }
                        }
                        package.Versions = prereleaselist;
                        packages.Add(package);
                    }
                }

                var installedPackages = yak.List();
                // Exact, case-sensitive name match; each online package whose name matches gets
                // the locally installed version.
                foreach (var installed in installedPackages)
                {
                    foreach (var onlinePackage in packages)
                    {
                        if (installed.Name == onlinePackage.Name)
                        {
                            onlinePackage.InstalledVersion = installed.Version;
                        }
                    }
                }

                // The new collection and its notifications are applied on the UI thread, because
                // this code runs off that thread.
                Application.Instance.Invoke(() =>
                {
                    OnlinePackagesFilterCollection = packages;
                    RefreshOnlinePackageFilters();
                    OnlinePackagesRefreshed = true;
                    RaisePropertyChanged(nameof(OnlinePackagesRefreshed));
                });
            }
            catch (Exception)
            {
                // Any exception in the whole fetch leaves the old online list in place and only
                // switches the message to the failure text.
                Application.Instance.Invoke(() => DownloadError = true);
            }
        }

        /// <summary>
        /// Determines if any packages have been installed.
        /// </summary>
        /// <returns>True of package data otherwise false.</returns>
        public bool HasInstalledPackages()
        {
            // Counts every installed package; there is no filter applied to this list.
            return InstalledPackagesFilterCollection.Count > 0;
        }

        /// <summary>
        /// This method is used to detect the correct icon to return based on the name of the package.
        /// Until the server supplies usable icon links we just test it against the loaded package names.
        /// </summary>
        /// <param name="packagename">The package type to return an icon for.</param>
        /// <param name="description">This description allows us to find grasshopper or rhino and return
        /// the correct icon.</param>
        /// <returns>An Eto icon. Either generic for rhino, generic for grasshopper or package specific.</returns>
        Icon GetTempIcon(string packagename, string description)
        {
            var executable = GetType().Assembly; 
            Icon texture = Icon.FromResource("Commands.Resources.rhp_file@2x.png", executable);

            // The checks run in order and the first match wins. The earlier ones are
            // case-sensitive: "kangaroo2" matches, but "Kangaroo2" falls through to the later
            // checks. A name containing both "plankton" and "kangaroo" gets the plankton icon.
            if (packagename.Contains("plankton"))
            {
                texture = Icon.FromResource("Commands.Resources.plankton32.png", executable);
            }
            else if (packagename.Contains("kangaroo"))
            {
                texture = Icon.FromResource("Commands.Resources.kangaroo32.png", executable);
            }
            else if (packagename.Contains("metahopper"))
            {
                texture = Icon.FromResource("Commands.Resources.metahopper32.png", executable);
            }
            else if (packagename.Contains("iris"))
            {
                texture = Icon.FromResource("Commands.Resources.iris32.png", executable);
            }
            else if (packagename.Contains("imaging"))
            {
                texture = Icon.FromResource("Commands.Resources.imaging-library32.png", executable);
            }
            else if (packagename.Contains("Weaver"))
            {
                texture = Icon.FromResource("Commands.Resources.weaverbird32.png", executable);
            }
            else if (packagename.Contains("GhShaderNodes"))
            {
                texture = Icon.FromResource("Commands.Resources.pm_ShaderGraph.png", executable);
            }
            else if (packagename.Contains("samplepy"))
            {
                texture = Icon.FromResource("Commands.Resources.gha32.png", executable);
            }
            else if (packagename.StartsWith("Gh"))
            {
                // Any name starting with "Gh" that no earlier check matched gets the Grasshopper
                // icon, which covers "GhFoo" but not "ghfoo".
                texture = Icon.FromResource("Commands.Resources.gha32.png", executable);
            }
            else if (packagename.ToLower().Contains("icosphere"))
            {
                texture = Icon.FromResource("Commands.Resources.pm_icosphere32.png");
            }
            else if (packagename.ToLower().Contains("colorpicker"))
            {
                texture = Icon.FromResource("Commands.Resources.pm_colorpicker.ico");
            }
            else if (packagename.ToLower().Contains("waterman"))
            {
                texture = Icon.FromResource("Commands.Resources.pm_waterman32.png");
            }
            else if (packagename.ToLower().Contains("paneling"))
            {
                texture = Icon.FromResource("Commands.Resources.pm_panelingtools32.png");
            }
            else if (packagename.ToLower().Contains("polyhedra"))
            {
                texture = Icon.FromResource("Commands.Resources.pm_polyhedra.ico");
            }
            else if (packagename.ToLower().Contains("rhinofile"))
            {
                texture = Icon.FromResource("Commands.Resources.3dm_file.ico");
            }
            else if (description != null && description.ToLower().Contains("grasshop"))
            {
                texture = Icon.FromResource("Commands.Resources.gha32.png", executable);
            }

            return texture;
        }

        private void Background_worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // GetOnlinePackages runs on this worker thread until its first await, and the returned
            // task is not awaited. DoWork can therefore finish before the list is ready, and the
            // results reach the view only through Application.Instance.Invoke.
            GetOnlinePackages();
        }
    }
}
