/*
 * Holds the application's options in memory, starting from built-in defaults and then overwriting
 * them from a line-by-line settings file under the user's application data folder. The constructor
 * loads the file synchronously, starts a refresh timer whose period follows RefreshFrequency, and
 * registers a save on the application-closing message. Load and Persist must agree on the order of
 * every line, because the file has no keys and each value is found only by its position. Activated
 * share-service accounts live in one private list that ReplaceActivatedServices swaps wholesale
 * before it raises ActivatedServicesChanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using FenmeTor.Entities;

namespace FenmeTor
{
    /// <summary>
    /// Implémente le gestionnaire d'options qui permet de persister les options d'application  
    /// dans un fichier de configuration.
    /// </summary>
    internal class OptionsManager : Notifier, IOptionsManager
    {
        /// <summary>
        /// One converter is shared by Load and Persist, so column widths are written and read back
        /// as invariant-culture text regardless of the user's locale.
        /// </summary>
        private static readonly GridLengthConverter GridLengthConverter = new GridLengthConverter();

        private readonly DispatcherTimer _dispatcher;
        private readonly ILightWeakEventManager _eventManager;

        /// <summary>
        /// This list is owned here; ActivatedServices hands out this same list, so readers see
        /// every later replacement.
        /// </summary>
        private readonly List<ShareServiceAccount> _activatedServices = new List<ShareServiceAccount>();
        private readonly IShareServicesProvider _servicesProvider;
        /// <summary>
        /// Backing field for RefreshFrequency, in seconds.
        /// </summary>
        private int _refreshFrequency;

        private GridLength _leftColumnWidth;
        private GridLength _middleColumnWidth;

        public OptionsManager(IShareServicesProvider servicesProvider, ILightWeakEventManager eventManager)
        {
            _servicesProvider = servicesProvider;
            _eventManager = eventManager;

            //Define default Options
            OrderByPublicationDateDesc = true;
            MarkSelectedItemAsRead = true;
            RefreshFrequency = 60;
            MaxItemsByRequest = 50;
            AccentColorCode = "#FF6600";
            ShowOnlyPostSummary = true;
            // On Windows 7 or later the taskbar button is on, and otherwise the notification icon
            // is, so by default at least one of them is visible.
            ShowInTaskbar = IsRunningWindows7OrHigher;
            UseNotificationIcon = !IsRunningWindows7OrHigher;
            BrowserUseThemeColor = true;
            LeftColumnWidth = new GridLength(200);
            MiddleColumnWidth = new GridLength(340);

            //Replace default Options with persisted user Options; Load runs on the thread pool so
            //its awaits never wait for a UI thread that is blocked here.
            Task.Run(() => Load()).Wait();

            // The timer is created only after Load, so the RefreshFrequency setter skips it during
            // construction; with the default of 60 it ticks every 60 seconds.
            _dispatcher = new DispatcherTimer { Interval = TimeSpan.FromSeconds(RefreshFrequency) };
            _dispatcher.Tick += dispatcher_Tick;
            _dispatcher.Start();

            // Settings are saved when the application signals it is closing, and the sender waits
            // until the file is written.
            _eventManager.Register(ApplicationMessages.ApplicationClosing,
                                   () => Task.Run(() => Persist()).Wait());
        }

        public string AccentColorCode { get; set; }
        public IEnumerable<ShareServiceAccount> ActivatedServices { get { return _activatedServices; } }
        public string Background { get; set; }
        public bool BrowserUseThemeColor { get; set; }
        public string Login { get; set; }
        public bool MarkSelectedItemAsRead { get; set; }
        public int MaxItemsByRequest { get; set; }
        public bool OrderByPublicationDateDesc { get; set; }
        public string Password { get; set; }

        public int RefreshFrequency
        {
            get { return _refreshFrequency; }
            set
            {
                _refreshFrequency = value;
                // The null check covers assignments made in the constructor before the timer
                // exists; later changes take effect on the running timer.
                if (_dispatcher != null)
                   _dispatcher.Interval = TimeSpan.FromSeconds(_refreshFrequency);
            }
        }

        public bool ShowInTaskbar { get; set; }
        public bool ShowOnlyPostSummary { get; set; }

        public bool UseNotificationIcon { get; set; }

        public GridLength LeftColumnWidth
        {
            get { return _leftColumnWidth; }
            // Only the two column widths raise PropertyChanged; the other options change silently.
            set { _leftColumnWidth = value; RaisePropertyChanged("LeftColumnWidth"); }
        }

        public GridLength MiddleColumnWidth
        {
            get { return _middleColumnWidth; }
            set { _middleColumnWidth = value; RaisePropertyChanged("MiddleColumnWidth"); }
        }

        public ShareServiceAccount GetServiceAccount(IShareServicePackage shareServicePackage)
        {
            // Matches on the package instance itself and returns null when no activated account
            // uses that package.
            return ActivatedServices.FirstOrDefault(s => s.ServicePackage == shareServicePackage);
        }

        public static string ConfigFile
        {
            // The full path is the FenmeTor folder under the roaming application data folder plus
            // fenmetor.config.
            get { return Path.Combine(ConfigFolder, "fenmetor.config"); }
        }

        public static string ConfigFolder
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                    "FenmeTor");
            }
        }

        private static bool IsRunningWindows7OrHigher
        {
            // True for version 6.1 (Windows 7) and every later version.
            get { return Environment.OSVersion.Version >= new Version(6, 1); }
        }

        /// <summary>
        /// Reads values in the exact order Persist writes them. The first three lines (login,
        /// password, items per request) are always read, and each later value is read only while
        /// lines remain, so a shorter file leaves the remaining defaults in place. For example, a
        /// file with only three lines sets Login, Password and MaxItemsByRequest and keeps every
        /// other default.
        /// </summary>
        public async Task Load()
        {
            string file = ConfigFile;
            if (File.Exists(file))
            {
                try
                {
                    using(var sr = new StreamReader(file))
                    {
                        Login = sr.ReadLine();
                        Password = CryptoService.Decrypt(await sr.ReadLineAsync());
                        MaxItemsByRequest = int.Parse(await sr.ReadLineAsync());
                        if (!sr.EndOfStream)
                            ShowInTaskbar = bool.Parse(await sr.ReadLineAsync());
                        if (!sr.EndOfStream)
                            AccentColorCode = await sr.ReadLineAsync();
                        if(!sr.EndOfStream)
                            ShowOnlyPostSummary = bool.Parse(await sr.ReadLineAsync());
                        if(!sr.EndOfStream)
                            BrowserUseThemeColor = bool.Parse(await sr.ReadLineAsync());

                        // The count line tells how many five-line groups follow; a count of 2
                        // means ten lines of id, login, password, token and selection.
                        if (!sr.EndOfStream)
                        {
                            var servicesCount = int.Parse(await sr.ReadLineAsync());
                            for (int i = 0; i < servicesCount; i++)
                            {
                                string serviceId = sr.ReadLine();
                                string login = sr.ReadLine();
                                string password = CryptoService.Decrypt(await sr.ReadLineAsync());
                                string token = sr.ReadLine();
                                bool isSelected = bool.Parse(await sr.ReadLineAsync());

                                // An id that matches no available service yields a null package,
                                // and the account is skipped: Persist needs its package.
                                IShareServicePackage servicePackage =
                                    _servicesProvider.AvailableServices.FirstOrDefault(
                                        s => s.ServiceId.ToString() == serviceId);
                                if (servicePackage == null)
                                    continue;
                                ShareServiceAccount account = new ShareServiceAccount(servicePackage)
                                                              {
                                                                  UserName = login,
                                                                  Password = password,
                                                                  Token = token,
                                                                  IsSelected = isSelected
                                                              };
                                _activatedServices.Add(account);
                            }
                        }

                        // Reading a false UseNotificationIcon while ShowInTaskbar is also false
                        // would leave the window with no visible way back, so the taskbar button
                        // is forced on.
                        if(!sr.EndOfStream)
                        {
                            UseNotificationIcon = bool.Parse(await sr.ReadLineAsync());
                            //To avoid no access issue (when ShowInTaskbar is false and UseNotificationIcon is false)
                            if(!UseNotificationIcon && !ShowInTaskbar)
                                ShowInTaskbar = true;
                        }

                        if (!sr.EndOfStream)
                            Background = await sr.ReadLineAsync();
                        // Set before the optional line so that a file ending before it gets true
                        // rather than a value kept from an earlier state.
                        MarkSelectedItemAsRead = true;
                        if (!sr.EndOfStream)
                            OrderByPublicationDateDesc = bool.Parse(await sr.ReadLineAsync());
                        if (!sr.EndOfStream)
                            MarkSelectedItemAsRead = bool.Parse(await sr.ReadLineAsync());
                        if(!sr.EndOfStream)
                            LeftColumnWidth =
                                (GridLength)GridLengthConverter.ConvertFromInvariantString(await sr.ReadLineAsync());
                        if (!sr.EndOfStream)
                            MiddleColumnWidth =
                                (GridLength)GridLengthConverter.ConvertFromInvariantString(await sr.ReadLineAsync());
                    }
                }
                catch
                {
                    Login = string.Empty;
                    Password = string.Empty;
                }
            }
        }

        /// <summary>
        /// Overwrites the whole file in the fixed order Load expects, creating the folder on first
        /// save. Booleans are written through WriteLine as True or False, which bool.Parse reads
        /// back.
        /// </summary>
        public async Task Persist()
        {
            if (!Directory.Exists(ConfigFolder))
                Directory.CreateDirectory(ConfigFolder);

            using (var sw = new StreamWriter(ConfigFile))
            {
                await sw.WriteLineAsync(Login);
                // The password goes through CryptoService.Crypt, and Load passes the matching line
                // through CryptoService.Decrypt.
                await sw.WriteLineAsync(CryptoService.Crypt(Password));
                sw.WriteLine(MaxItemsByRequest);
                sw.WriteLine(ShowInTaskbar);
                await sw.WriteLineAsync(AccentColorCode);
                sw.WriteLine(ShowOnlyPostSummary);
                sw.WriteLine(BrowserUseThemeColor);
                // The count must come before the accounts so Load knows how many five-line groups
                // to read.
                sw.WriteLine(ActivatedServices.Count());
                foreach (ShareServiceAccount activatedService in ActivatedServices)
                {
                    // Each account is stored by its package's ServiceId text, which Load matches
                    // against the available services.
                    await sw.WriteLineAsync(activatedService.ServicePackage.ServiceId.ToString());
                    await sw.WriteLineAsync(activatedService.UserName);
                    await sw.WriteLineAsync(CryptoService.Crypt(activatedService.Password));
                    await sw.WriteLineAsync(activatedService.Token);
                    sw.WriteLine(activatedService.IsSelected);
                }
                sw.WriteLine(UseNotificationIcon);
                await sw.WriteLineAsync(Background);
                sw.WriteLine(OrderByPublicationDateDesc);
                sw.WriteLine(MarkSelectedItemAsRead);
                await sw.WriteLineAsync(GridLengthConverter.ConvertToInvariantString(LeftColumnWidth));
                await sw.WriteLineAsync(GridLengthConverter.ConvertToInvariantString(MiddleColumnWidth));
            }
        }

        public event EventHandler<EventArgs> ActivatedServicesChanged;

        /// <summary>
        /// Clears the list before adding the new accounts, so the result holds exactly the given
        /// sequence in its order. Subscribers are notified only after the list is complete.
        /// </summary>
        public void ReplaceActivatedServices(IEnumerable<ShareServiceAccount> services)
        {
            _activatedServices.Clear();
            _activatedServices.AddRange(services);
            // The null check skips the raise when nobody has subscribed.
            if(ActivatedServicesChanged != null)
                ActivatedServicesChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Parses AccentColorCode and applies the color to three application resources, one Color
        /// and two brushes. A value that cannot be parsed fails before any resource is set, and the
        /// exception is swallowed, so the previous colors remain.
        /// </summary>
        public void UpdateAccentColor()
        {
            try
            {
                Color newColor = ColorExtensions.GetColorFromHexValue(AccentColorCode);
                //Change the color used for specific ressources
                Application.Current.Resources["MetroColorFeature"] = newColor;
                Application.Current.Resources["MetroAccentBrush"] = new SolidColorBrush(newColor);
                Application.Current.Resources["MetroProgressDark"] = new SolidColorBrush(newColor);
            }
            catch (Exception)
            {
            } //Invalid Hex value
        }

        /// <summary>
        /// Raised on each timer tick so that listeners can refresh at the user's chosen frequency.
        /// </summary>
        public event EventHandler<EventArgs> OnRefreshTick;

        /// <summary>
        /// Relays the timer tick to OnRefreshTick subscribers and does nothing when there are none.
        /// </summary>
        private void dispatcher_Tick(object sender, EventArgs e)
        {
            if (OnRefreshTick != null)
                OnRefreshTick(this, EventArgs.Empty);
        }
    }
}
