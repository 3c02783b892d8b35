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
                    if (dismissOnSelect) presenter.DismissPresented();
                    onSelected(item);
                };
                menu.Children.Add(button);
            }
            presenter.Present(menu);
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

    /// <summary>The title page (the downloader area's); covers open it with an IMDb id.</summary>
    public sealed partial class MovieDetailPage : Page { }
}

namespace dalnefen.Toolkit
{
    /// <summary>Remote configuration: the app's settings hold the values (the config server is not reachable).</summary>
    public static partial class UrlService
    {
        public static string Get(string key, string fallback) => WhisperUI.IOC.Container.GetInstance<WhisperUI.SettingsStore>().Get(key, fallback);
    }
}
