using dalnefen.Toolkit14;
using MoviesFinder;

namespace WhisperUI
{
    public static partial class AppGlobalSettings
    {
        /// <summary>The movie catalogue app: Windows Hello unlock, then the profiles and the movie home.</summary>
        public static bool IsMoviesApp { get; set; }

        static readonly int MoviesRootPages = AddRootPage(() => IsMoviesApp, typeof(PinPage));

        static IAppSettings Settings => IOC.Container.GetInstance<IAppSettings>();

        /// <summary>The active viewer profile.</summary>
        public static int ProfileID { get => Settings.ProfileID; set => Settings.ProfileID = value; }

        public static string ProfileIcon { get => Settings.ProfileIcon; set => Settings.ProfileIcon = value; }

        /// <summary>The URL of the device the user casts to, and whether pages are sent to it.</summary>
        public static string CurrentDevice { get => Settings.CurrentDevice; set => Settings.CurrentDevice = value; }

        public static bool CastToDevice { get => Settings.CastToDevice; set => Settings.CastToDevice = value; }

        /// <summary>The signed-in user (empty: nobody signed in, no watchlist).</summary>
        public static string UserID { get => Settings.UserID; set => Settings.UserID = value; }

        /// <summary>A haptic tick on phones; a desktop has no vibration motor.</summary>
        public static void TryVibration() { }
    }

    public partial interface IAppSettings
    {
        string ProfileIcon { get; set; }

        string CurrentDevice { get; set; }

        bool CastToDevice { get; set; }
    }

    public partial class AppSettings
    {
        public string ProfileIcon { get => _store.Get<string>(nameof(ProfileIcon)); set => _store.Set(nameof(ProfileIcon), value); }

        public string CurrentDevice { get => _store.Get<string>(nameof(CurrentDevice)); set => _store.Set(nameof(CurrentDevice), value); }

        public bool CastToDevice { get => _store.Get<bool>(nameof(CastToDevice)); set => _store.Set(nameof(CastToDevice), value); }
    }

    public static partial class ConstantValues
    {
        /// <summary>The download server of the avatar icons (setting "DefaultCDN"); by default the icons shipped
        /// with the app (dl/img/icons).</summary>
        public static string DefaultCDN => dalnefen.Toolkit.UrlService.Get(nameof(DefaultCDN), "ms-appx://");

        /// <summary>The cast member last opened: (IMDb or TMDb id, name).</summary>
        public static (string, string) CurrentCast { get; set; }

        public static event EventHandler UserProfileChanged;

        public static void RaiseUserProfileChanged() => UserProfileChanged?.Invoke(null, EventArgs.Empty);
    }

    public static partial class CustomEventNames
    {
        public const string PersonPage_LoadAsync = nameof(PersonPage_LoadAsync);
        public const string CoverCastControl_Tapped = nameof(CoverCastControl_Tapped);
        public const string CoverCastControl_Tapped_Ex = nameof(CoverCastControl_Tapped_Ex);
        public const string OpenPage2 = nameof(OpenPage2);
    }

    /// <summary>Feature flags: the comma-separated setting "FeatureFlags".</summary>
    public static partial class extensionfeatureflag
    {
        public static bool HasFeatureFlag(string flag) =>
            dalnefen.Toolkit.UrlService.Get("FeatureFlags", "").Split(',', StringSplitOptions.TrimEntries).Contains(flag);
    }

    public static partial class DebugConstant
    {
        /// <summary>Covers load their metadata off the UI thread.</summary>
        public static bool NewImpl => false;
    }

    public static partial class XamarinExtension
    {
        public static void WriteMessage(this string message, MessageTarget target, LogLevel level) => WriteMessage($"{level}: {message}");

        public static void WriteMessage(this object sender, string message, MessageTarget target, LogLevel level) => message.WriteMessage(target, level);

        /// <summary>Gives a message dialog the main window (a desktop app's dialogs need one to show).</summary>
        public static Windows.UI.Popups.MessageDialog ForWindow(this Windows.UI.Popups.MessageDialog dialog)
        {
            GlobalApp.Initialize(dialog);
            return dialog;
        }

        /// <summary>Opens the page of a view model (its name without "ViewModel"), the view model as parameter.</summary>
        public static Task GotoPage(this object sender, object viewModel, object arg1 = null, object arg2 = null)
        {
            var name = viewModel.GetType().FullName;
            var page = viewModel.GetType().Assembly.GetType(name[..name.LastIndexOf("ViewModel")]);
            return IOC.RunAtUI(() => IOC.Container.GetInstance<INavigation>().Navigate(page, viewModel));
        }

        /// <summary>Opens a title (its detail page), or the page given with its parameter; modal: in a frame over
        /// the window (DroidFrameControl) with Back and Close.</summary>
        public static Task IIMDbItemTappedStatic(string imdbId, object sender, object arg = null, Type pageType = null, object parameter = null, bool modal = false, bool animated = false) =>
            IOC.RunAtUI(() =>
            {
                pageType ??= typeof(MovieDetailPage);
                parameter ??= imdbId;
                if (modal && sender is UIElement { XamlRoot: { } root })
                {
                    var popup = new Microsoft.UI.Xaml.Controls.Primitives.Popup { XamlRoot = root };
                    var frame = new DroidFrameControl(pageType, parameter, null) { Width = root.Size.Width, Height = root.Size.Height };
                    frame.CloseCallback = () => popup.IsOpen = false;
                    popup.Child = frame;
                    popup.IsOpen = true;
                }
                else
                {
                    IOC.Container.GetInstance<INavigation>().Navigate(pageType, parameter);
                }
            });
    }

    public static partial class XamarinExtension
    {
        /// <summary>Presents a menu of the items (header first); choosing one dismisses it and calls onSelected.</summary>
        public static void BuildMenu<T>(IEnumerable<T> items, Action<T> onSelected, Func<T, string> title, object selected, object icon,
            string header, string footer, bool multiSelect, object arg9, object arg10, bool arg11, bool dismissOnSelect,
            object arg13, object arg14, object arg15, IUIElementPresenter presenter)
        {
            var menu = new StackPanel { Spacing = 4, Padding = new Thickness(12) };
            if (!string.IsNullOrEmpty(header)) menu.Children.Add(new TextBlock { Text = header });
            foreach (var item in items)
            {
                var button = new Button { Content = title(item), HorizontalAlignment = HorizontalAlignment.Stretch };
                button.Click += (s, e) =>
                {
                    if (dismissOnSelect) presenter?.DismissPresented();
                    onSelected(item);
                };
                menu.Children.Add(button);
            }
            if (presenter != null)
            {
                presenter.Present(menu);
                return;
            }
            // Without a presenter the menu opens as a flyout at the element it belongs to.
            var flyout = new Flyout { Content = menu };
            if (dismissOnSelect) foreach (var button in menu.Children.OfType<Button>()) button.Click += (s, e) => flyout.Hide();
            flyout.ShowAt(selected as FrameworkElement);
        }

        /// <summary>The menu laid over the modal parent's page.</summary>
        public static void BuildMenu<T>(IEnumerable<T> items, Action<T> onSelected, Func<T, string> title, object selected, object icon,
            string header, string footer, bool multiSelect, UIElementCollection modalParent, object arg10, bool arg11, bool dismissOnSelect,
            object arg13, object arg14, object arg15, object arg16, IUIElementPresenter presenter) =>
            BuildMenu(items, onSelected, title, selected, icon, header, footer, multiSelect, modalParent, arg10, arg11, dismissOnSelect, arg13, arg14, arg15, presenter);

        /// <summary>A blurred layer under the grid's content (the named sheet style, for the theme).</summary>
        public static void AddBlurToGrid(this Grid grid, string name, string theme, object arg3, bool arg4, object arg5, bool arg6) => AddBlurToGrid(grid, name, theme);

        /// <summary>A glyph from its hex code ("E768"); a text that is not one stays as it is.</summary>
        public static string TryUniCode(this string hex) => int.TryParse(hex, System.Globalization.NumberStyles.HexNumber, null, out _) ? hex.ToUnicode() : hex;

        /// <summary>The app runs as the full player (SPlayer is the phone app that only casts).</summary>
        public static bool IsSPlayer => false;

        /// <summary>The space (top, bottom) the system keeps for itself at the window's edges; none on the desktop.</summary>
        public static (double, double) GetSafeArea() => (0, 0);

        /// <summary>Takes the child with the tag out of the panel (to show it elsewhere).</summary>
        public static UIElement PullOutByTag(Panel panel, string tag)
        {
            var child = panel.Children.OfType<FrameworkElement>().FirstOrDefault(c => Equals(c.Tag, tag));
            if (child != null) panel.Children.Remove(child);
            return child;
        }

        /// <summary>Opens a page over the window (modal, with Back and Close) and hands its frame to loaded;
        /// url is the web page it is to show (WebViewPage.Url).</summary>
        public static void NavigateModal(Page page, Type pageType, object parameter, string key, Action<UIElement> loaded, bool arg6, bool arg7,
            object arg8, bool arg9, string url, bool readerMode, object arg12, object arg13, object arg14, object arg15)
        {
            WebViewPage.Url = url;
            if (page.XamlRoot is not { } root) return;
            var popup = new Microsoft.UI.Xaml.Controls.Primitives.Popup { XamlRoot = root };
            var frame = new DroidFrameControl(pageType, parameter, key) { Width = root.Size.Width, Height = root.Size.Height };
            frame.CloseCallback = () => popup.IsOpen = false;
            popup.Child = frame;
            popup.IsOpen = true;
            loaded?.Invoke(frame);
        }
    }

    /// <summary>Shows an element over the current page, and takes it away.</summary>
    public partial interface IUIElementPresenter
    {
        void Present(UIElement element);

        void DismissPresented();
    }

    /// <summary>A frame shown over the app (modal) that can go back and be closed.</summary>
    public partial interface IPageNavigator
    {
        Frame Frame { get; set; }

        Action CloseCallback { get; set; }

        bool TryGoBack();

        bool TryClose();

        void NavigateToPage(Type page, object parameter, object payload);
    }

    /// <summary>The root page of the Android app, whose grid holds the modal layers; the desktop app has none
    /// (Instance stays null) and pages lay modal layers over their own root.</summary>
    public sealed partial class DroidRootPage : Page
    {
        public static DroidRootPage Instance { get; private set; }

        public UIElementCollection TheParent => (Content as Panel)?.Children;
    }

    /// <summary>The main page of the phone app, whose grid holds the modal layers; the desktop app has none.</summary>
    public sealed partial class MockMainPage : Page
    {
        public static MockMainPage Instance { get; private set; }

        public UIElementCollection TheParent => (Content as Panel)?.Children;
    }

    /// <summary>Shows the web page of Url.</summary>
    public sealed partial class WebViewPage : Page
    {
        public static string Url { get; set; }

        public WebViewPage()
        {
            Content = new WebView2 { Source = Uri.TryCreate(Url, UriKind.Absolute, out var uri) ? uri : null };
        }
    }

    /// <summary>An empty page a modal frame starts with.</summary>
    public sealed partial class BlankPage : Page { }

    /// <summary>An entry of the extended menus (remote configuration "ExtendMenuAdvance"): a web page, opened in
    /// the browser (UseLanucher), in a WebView, or in a modal page; it may carry the title and the user.</summary>
    public partial class AdvanceMenu
    {
        public string Group { get; set; }

        public int OrderIndex { get; set; }

        public string Key { get; set; }

        public string DisplayName { get; set; }

        public string Url { get; set; }

        public bool AttachItemInfo { get; set; }

        public bool AttachUserInfo { get; set; }

        public bool UseLanucher { get; set; }

        public bool UseWebView { get; set; }

        public bool EnabledReaderMode { get; set; }
    }

    public static partial class ConstantValues
    {
        /// <summary>The extended menus: the setting "ExtendMenuAdvance", a JSON object of key to AdvanceMenu JSON.</summary>
        public static Dictionary<string, string> ExtendMenuAdvance =>
            dalnefen.Toolkit.UrlService.Get(nameof(ExtendMenuAdvance), "{}").FromJSONObject<Dictionary<string, string>>();
    }

    public static partial class ConstantValues
    {
        /// <summary>A group of settings from a JSON file shipped in Assets (a fresh copy each call); an empty group when there is none.</summary>
        public static SetttingsGroup GetGroup(string fileName, bool copy)
        {
            var path = Path.Combine(AppContext.BaseDirectory, "Assets", fileName);
            return (File.Exists(path) ? File.ReadAllText(path).FromJSONObject<SetttingsGroup>() : null) ?? new SetttingsGroup();
        }
    }

    public static partial class MoviesSettingsExtensions
    {
        /// <summary>IMDb ids as the settings of a playlist group: one setting "Items", an item per id.</summary>
        public static List<SetttingsGroup.Setting> ToExtractRuntimeConfig(this string[] ids) =>
            [new SetttingsGroup.Setting("Items", ids.Select(id => new SetttingsGroup.Item(id, id)))];
    }

    public static partial class UserLanguage
    {
        /// <summary>The user's language, e.g. "en-US".</summary>
        public static string CurrentLanguage() => System.Globalization.CultureInfo.CurrentUICulture.Name;
    }

    /// <summary>A title the user marked as watched: P1 when, P2 the season, P3 the episode, P4 the IMDb id.</summary>
    public partial class WatchedRecord
    {
        public DateTime P1 { get; set; }

        public int P2 { get; set; }

        public int P3 { get; set; }

        public string P4 { get; set; }
    }

    public partial class KeyValueFinder
    {
        /// <summary>The prefix of the watched marks ("{WatchedKey}{imdbId}_{season}_{episode}", the time as value).</summary>
        public string WatchedKey => "Watched_";

        public string WatchedKeyFull(string imdbId, int season, int episode) => $"{WatchedKey}{imdbId}_{season}_{episode}";

        public string WatchedKeyDeleteFull(string imdbId, int season, int episode) => WatchedKeyFull(imdbId, season, episode);

        public WatchedRecord[] Watcheds => GetValuesAsync(WatchedKey).Result.Select(p =>
        {
            var parts = p.Key[WatchedKey.Length..].Split('_');
            return new WatchedRecord
            {
                P1 = long.TryParse(p.Value, out var time) ? DateTime.FromBinary(time) : default,
                P4 = string.Join("_", parts[..^2]),
                P2 = int.Parse(parts[^2]),
                P3 = int.Parse(parts[^1]),
            };
        }).ToArray();
    }
}

namespace dalnefen.Toolkit
{
    /// <summary>Remote configuration: the app's settings hold the values (the config server is not reachable).</summary>
    public static partial class UrlService
    {
        public static string Get(string key, string fallback) => WhisperUI.IOC.Container.GetInstance<WhisperUI.SettingsStore>().Get(key, fallback);
    }
}

namespace WhisperUI.IMDb
{
    /// <summary>A cast or crew member of a title.</summary>
    public partial class Crew
    {
        public string Name { get; set; }

        public string CharacterOrRole { get; set; }
    }
}
