using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using dalnefen.ScorpioPlayer.Core;
using dalnefen.ScorpioPlayer.Core.NewPlayback;
using dalnefen.Toolkit;
using dalnefen.Toolkit14;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using MoviesFinder;
using Windows.Foundation;

namespace WhisperUI;

using static XamarinExtension;

public sealed partial class MovieDetailPage : Page, INotifyPropertyChanged, IHasMoreItems, NativeNavigable, IDismissable, HasModalParent, Microsoft.UI.Xaml.Markup.IComponentConnector
{
	public static double Sec = 1d;

	MoviePageViewModel VM = IOC.Container.GetInstance<MoviePageViewModel>();

	SimpleCommand? MoreCommand;

	public static MovieDetailPage? Instance;

	ICustomEvent CustomEvent;

	IIMDbIItemStore<IMovieBasic> _source;

	public MovieDetailPage()
	{
		Instance = this;

		MoreCommand = new SimpleCommand(o =>
		{
			try
			{
				if (!RateLimitor.CanEnter(nameof(MovieDetailPage) + nameof(MoreCommand), TimeSpan.FromSeconds(1)))
				{
					return;
				}

				AppGlobalSettings.TryVibration();

				List<string> items = new();

				if (GlobalApp.Finder.Watcheds?.FirstOrDefault(c => c.P4 == IMDbID) != null)
				{
					items.Add("TT_Tagasunwatched".Translate());
				}
				else
				{
					items.Add("TT_Tagaswatched".Translate());
				}

				if (extensionfeatureflag.HasFeatureFlag("CanDownload") || Debugger.IsAttached)
				{
					items.Add("TT_Download".Translate());
				}

				Dictionary<string, SimpleCommand> cmds = new();

				if (ConstantValues.ExtendMenuAdvance.IsNotEmptyItems())
				{
					foreach (var item in ConstantValues.ExtendMenuAdvance.Select(c => c.Value.FromJSONObject<AdvanceMenu>()).ToArray().Where(c => c.Group == "DetailPage").OrderBy(c => c.OrderIndex))
					{
						var cmd = new SimpleCommand(async _imdbid =>
						{
							try
							{
								var source = item.Url ?? ForwarderEX.GetLink(("scorpio-player-" + item.Key).ToLowerInvariant(), "scorpioplus", "", "doc", false);

								Dictionary<string, string> param = new();

								if (item.AttachItemInfo)
								{
									param.Add("Language", UserLanguage.CurrentLanguage());
									param.Add("IMDbId", IMDbID);
								}

								if (item.AttachUserInfo)
								{
									param.Add("UserId", AppGlobalSettings.UserID);
									param.Add("ProfileId", $"{AppGlobalSettings.ProfileID}");
								}

								if (item.AttachUserInfo || item.AttachItemInfo)
								{
									source += "&payload=" + Uri.EscapeDataString(param.ToJSONString().ToBase64());
								}

								if (item.UseLanucher)
								{
									await Windows.System.Launcher.LaunchUriAsync(new Uri(source));
								}
								else
								{
									if (item.UseWebView)
									{
										WebViewPage.Url = source;

										IIMDbItemTappedStatic(null, this, null, typeof(WebViewPage), null, false, true);
									}
									else
									{
										NavigateModal(
											this,
											typeof(BlankPage),
											null,
											"BlankPage",
											new Action<UIElement>(frame =>
											{
												IIMDbItemTappedStatic(null, this, null, typeof(WebViewPage), null, false, true);
											}),
											false, false, null, true, source, item.EnabledReaderMode, null, null, null, null);
									}
								}
							}
							catch (Exception ex)
							{
								WriteMessage(ex.Message);
								WriteMessage(ex.StackTrace);
							}
						});

						var title = "IXREVIK_Code_" + item.Key;

						if (title.Translate() == title)
						{
							title = item.DisplayName ?? item.Key;
						}
						else
						{
							title = title.Translate();
						}

						items.Add(title);
						cmds[title] = cmd;
					}
				}

				BuildMenu(
					 items.ToArray(),
					 async a =>
					 {
						 if (a == "TT_Download".Translate())
						 {
							 VM.PlaybackCommand?.Execute("download");
						 }
						 else if (a == "TT_Tagaswatched".Translate())
						 {
							 var key = VM.Item == null ? null : GlobalApp.Finder.WatchedKeyFull(IMDbID, 0, 0);
							 await GlobalApp.Finder.SetValueAsync(key, DateTime.Now.ToBinary().ToString());
							 await GlobalApp.Finder.GetValuesAsync(GlobalApp.Finder.WatchedKey, false, null);
						 }
						 else if (a == "TT_Tagasunwatched".Translate())
						 {
							 var key = VM.Item == null ? null : GlobalApp.Finder.WatchedKeyDeleteFull(IMDbID, 0, 0);
							 await GlobalApp.Finder.DeleteAsync(key);
							 await GlobalApp.Finder.GetValuesAsync(GlobalApp.Finder.WatchedKey, false, null);
						 }
						 else if (cmds.ContainsKey(a))
						 {
							 cmds[a].Execute(IMDbID);
						 }
					 },
					 item => item ?? "", moreButton,
					 this, $"{VM.MovieBasic?.Title} - {(VM.MovieBasic?.Year)}", "", false,
					 TheModalParent, null, true, true, null, null, null, null, null);
			}
			catch (Exception exc)
			{
				WriteMessage(exc.Message);
				WriteMessage(exc.StackTrace);
			}
		});

		ChangeSeasonCommand = new SimpleCommand(_ =>
		{
			VM.ChangeSeasonCommand?.Execute(null);
		});

		AddWatchlistCommand = new SimpleCommand(async c =>
		{
			try
			{
				AppGlobalSettings.TryVibration();
				await VM.ToggleLiledAsync();
				UpdateWatchListFontIcon(VM.IsLiked);
			}
			catch (Exception exc)
			{
				WriteMessage(exc.Message);
				WriteMessage(exc.StackTrace);
			}
		});

		this.InitializeComponent();

		if (IsiPad || IsDROID || IsUWP)
		{
			TheModalParent = DroidRootPage.Instance?.TheParent ?? root.Children;
		}

		this.VM.MoreCallback = new Action(() =>
		{
			MoreCommand?.Execute(null);
		});

		var width = GetWindowWidth();

		if (width == 0)
		{
			width = this.ActualWidth;
			if (double.IsNaN(width) || width <= 0)
			{
				width = DroidRootPage.Instance?.ActualWidth ?? 0;
			}
		}

		var pairs = new Dictionary<string, double>
		{
			["stateSmall"] = stateSmall.StateTriggers.OfType<AdaptiveTrigger>().FirstOrDefault().MinWindowWidth,
			["stateMedium"] = stateMedium.StateTriggers.OfType<AdaptiveTrigger>().FirstOrDefault().MinWindowWidth,
			["stateLarge"] = stateLarge.StateTriggers.OfType<AdaptiveTrigger>().FirstOrDefault().MinWindowWidth,
		}.OrderByDescending(c => c.Value).ToArray();

		if (IsM1)
		{
			foreach (var item in pairs)
			{
				if (width > item.Value)
				{
					_ = VisualStateManager.GoToState(this, item.Key, true);
					break;
				}
			}
		}

		blurLayer.AddBlurToGrid("BlurSheetControl", RequestedTheme.ToString(), null, true, null, true);
		blurLayer2.AddBlurToGrid("BlurSheetControl", RequestedTheme.ToString(), null, true, null, true);

		if (IsDROID || IsUWP)
		{
			tab.BedBrush = "#3d3d3d".ToBrush();
		}
		else
		{
			tab.BedBrush = new SolidColorBrush(Colors.Transparent);
			tab.BrickBrush = new SolidColorBrush(Colors.Transparent);
		}

		if (extensionfeatureflag.HasFeatureFlag("OneModaliOS") && IsIOS)
		{
			SourceImage.Margin = new Thickness(0, 56, 0, 0);
		}

		if (extensionfeatureflag.HasFeatureFlag("OneModaliOSHideMovieTitle") && IsIOS)
		{
			titleText.Visibility = Visibility.Collapsed;
		}

		if (AddScroller)
		{
			var oldp = this.root;
			try
			{
				this.Content = new ScrollViewer()
				{
					Content = oldp
				};
			}
			catch (Exception)
			{

			}
		}

		this.VM.PageAccessor.CurrentMovieDetailPage.PlayButton = playButton;
		this.VM.PageAccessor.CurrentMovieDetailPage.SeasonButton = changeSeasonButton;
		this.VM.PageAccessor.CurrentMovieDetailPage.ThePage = this;

		TRAILERText.Text = "TT_TRAILERText".Translate();

		Loaded += MovieDetailPage_Loaded;

		if (IsSPlayer)
		{
			moreButton.Visibility = Visibility.Collapsed;
			playButtonStack.Visibility = Visibility.Collapsed;
		}

		if (IsDROID)
		{
			var groupback = ParallaxGalleryControl.Initializer.CurrentOption.BrushRequester?.Invoke("CellGroupBackground");
			if (groupback != null)
			{
				playButton.Background = groupback;
				playTrailerButton.Background = groupback;
				btnwatchlist.Background = groupback;
			}
		}

		VM.PropertyChanged += VM_PropertyChanged;
		if (VM.CastManager != null)
		{
			VM.CastManager.IsCastingChanged += CastManager_IsCastingChanged;
		}
	}

	private void EpisodeGridView_ItemClick(object sender, ItemClickEventArgs e)
	{
		if (e.ClickedItem is not EpisodeItem item)
		{
			return;
		}

		VM.EpisodeItemSelected(item, null);
	}

	private void CastManager_IsCastingChanged(object? sender, EventArgs e)
	{
		IOC.RunAtUI(new Action(() =>
		{
			ChangeCastToDevice();
		}));
	}

	public async Task<List<TheTrack>?> GetExternalSubtitlesAsync()

	{
		return null;
	}

	private async void VM_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		var currentMovieDetailPage = this;

		if (e.PropertyName == "Poster" && VM.CurrentSeason != null)
		{
			VM.ThePoster = VM.Poster;
		}
		else if (e.PropertyName == "IsLiked")
		{
			UpdateWatchListFontIcon(VM.IsLiked);
		}
		else if (e.PropertyName == "CurrentSeason")
		{
			changeSeasonButton.Visibility = Visibility.Visible;
		}
		else if (e.PropertyName == "Completed")
		{
			if (VM.CurrentSeason != null)
			{
				if (!tab.Items.Any(c => c.Key == "EPISODES"))
				{
					tab.Items.Add(new ParallaxGalleryControl.TabViewItem() { Priority = 1, Key = "EPISODES", DisplayName = "TT_EPISODES".Translate(), BodyContent = PullOutByTag(Reserved_Container, "Reserved_Episode") });
				}
			}

			if (VM.BelongsToCollection?.Payload is ICollectionItem item)
			{
				if (item.IMDbs.IsNotEmptyItems())
				{
					var cont = new HeaderdHListControl();
					cont.HeaderText = item.Name;
					var imagewidth = 160;
					if (IsIOS)
					{
						imagewidth = IsiPad && IsM1 ? 230 : 200;
					}
					cont.ItemSize = new Size(imagewidth, imagewidth / 2 * 3 + 70);

					var items = item.IMDbs.Select(c => new MoviesFinder.IMDbItem() { IMDbId = c }).ToArray();

					if (items.Length > 10)
					{
						cont.ShowSeeAll = true;
					}

					cont.Items.AddRange(items);
					cont.InitLoadMore();

					belongsToCollectionSection.Visibility = Visibility.Visible;
					belongsToCollectionSection.Children.Clear();
					belongsToCollectionSection.Children.Add(cont);
				}
			}

			var suggestions = VM?.ItemDetail?.RelatedIMDbIds?.Select(c => new MoviesFinder.IMDbItem() { IMDbId = c }).ToArray();

			if (suggestions.IsNotEmptyItems())
			{
				if (!tab.Items.Any(c => c.Key == "SUGGESTED"))
				{
					tab.Items.Add(new ParallaxGalleryControl.TabViewItem() { Priority = 2, Key = "SUGGESTED", DisplayName = "TT_SUGGESTED".Translate(), BodyContent = GetUISuggestion(suggestions) });

					var cont = new HeaderdHListControl();
					cont.HeaderText = "TT_SUGGESTED".Translate();
					var imagewidth = 160;
					if (IsIOS)
					{
						imagewidth = IsiPad && IsM1 ? 230 : 200;
					}
					cont.ItemSize = new Size(imagewidth, imagewidth / 2 * 3 + 70);
					if (suggestions.Length > 10)
					{
						cont.ShowSeeAll = true;
					}
					cont.Items.AddRange(suggestions);
					cont.InitLoadMore();
					suggestSection.Children.Clear();
					suggestSection.Children.Add(cont);
				}
			}

			var peoples = VM.PeoplesItems?.ToArray();

			if (peoples.IsNotEmptyItems())
			{
				if (!tab.Items.Any(c => c.Key == "CASTS"))
				{
					tab.Items.Add(new ParallaxGalleryControl.TabViewItem() { Priority = 3, Key = "CASTS", DisplayName = "TT_CASTS".Translate(), BodyContent = GetUICasts(peoples.Select(xx => new MoviesFinder.CastItem() { Birthday = xx.Birthday, CharacterOrRole = xx.CharacterOrRole, IdOrName = xx.IdOrName, Name = xx.Name, Poster = xx.Poster }).ToArray()) });

					var cont = new HeaderdHListControl();
					cont.HeaderText = "TT_CASTS".Translate();
					var imagewidth = 160;
					if (IsIOS)
					{
						imagewidth = IsiPad && IsM1 ? 230 : 200;
					}
					cont.ItemSize = new Size(imagewidth, imagewidth / 2 * 3 + 70);
					cont.LoadAll = true;
					var items = peoples.Select(xx => new MoviesFinder.CastItem() { Birthday = xx.Birthday, CharacterOrRole = xx.CharacterOrRole, IdOrName = xx.IdOrName, Name = xx.Name, Poster = xx.Poster }).ToArray();
					cont.Items.AddRange(items);
					cont.InitLoadMore();
					castSection.Children.Clear();
					castSection.Children.Add(cont);
				}
			}

			if (!tab.Items.Any(c => c.Key == "DETAILS"))
			{
				tab.Items.Add(new ParallaxGalleryControl.TabViewItem() { Priority = 5, Key = "DETAILS", DisplayName = "TT_DETAILS".Translate(), BodyContent = PullOutByTag(Reserved_Container, "Reserved_Spec") });
			}

			if (tab.Items.IsNotEmptyItems())
			{
				this.tab.Apply();

				this.tab.SelectItem(tab.Items.OrderBy(c => c.Priority).FirstOrDefault());
			}
		}
		else if (e.PropertyName == "ItemDetail")
		{
			var vm = VM?.ItemDetail;

			if (vm != null && vm.OriginalTitle.IsNotEmptyItems() && vm.Title.IsNotEmptyItems() && vm.OriginalTitle == vm.Title)
			{
				vm.OriginalTitle = string.Empty;
			}

			var logobase64 = VM?.ItemDetail?.LogoBase64;
			if (logobase64 != null && logobase64.IsNotEmptyItems())
			{
				var logoBytes = Convert.FromBase64String(logobase64);
				await currentMovieDetailPage.GenericDispatherActionAsync(async () =>
				{
					var logo = new Image();
					SetImageSource(logo, logoBytes);
					titleLogoGrid.Children.Add(logo);
					titleLogo.Visibility = Visibility.Visible;
					titleText.Visibility = Visibility.Collapsed;
				}, Windows.UI.Core.CoreDispatcherPriority.Normal);
			}
		}
	}

	private void ChangeCastToDevice()
	{
		if (IsCasting)
		{
			playIcon.Glyph = "E957".TryUniCode();
			playTrailerIcon.Glyph = "E957".TryUniCode();
		}
		else
		{
			playIcon.Glyph = "E768".TryUniCode();
			playTrailerIcon.Glyph = "E768".TryUniCode();
		}
	}

	public bool IsCasting
	{
		get
		{
			return VM.GoogleTV.IsCasting || (AppGlobalSettings.CastToDevice && AppGlobalSettings.CurrentDevice.IsNotEmptyItems());
		}
	}

	private void UpdateWatchListFontIcon(bool isIn)
	{
		if (isIn)
		{
			addWatchFontIcon.FontFamily = GlobalApp.SymbolFontFamily;
			addWatchFontIcon.Glyph = "E8FB".ToUnicode();
		}
		else
		{
			addWatchFontIcon.FontFamily = GlobalApp.SymbolFontFamily;
			addWatchFontIcon.Glyph = "E710".ToUnicode();
		}
	}

	bool HasUserId => !string.IsNullOrEmpty(AppGlobalSettings.UserID);

	bool _poster = false;

	public static IUIElementPresenter? UIElementPresenter { get; set; }
	public static bool AddScroller { get; set; }

	public Action? HideSelf { get; set; }

	public event PropertyChangedEventHandler PropertyChanged;
	public SimpleCommand AddWatchlistCommand { get; set; }

	private void ChangeSeasonGrid_Tapped(object sender, TappedRoutedEventArgs e)
	{
		ChangeSeasonCommand.Execute(null);
	}

	public SimpleCommand ChangeSeasonCommand { get; set; }

	private void moreButton_Tapped(object sender, TappedRoutedEventArgs e)
	{
		MoreCommand.Execute(null);
	}

	public string IMDbID { get; set; }

	public ObservableCollection<IMDb.Crew> Casts { get; set; } = new();

	private void PosterImage_Tapped(object sender, TappedRoutedEventArgs e)
	{
		_poster = !_poster;
		ChangeImage(_poster);
	}

	private void ChangeImage(bool poster)
	{
		string? thumbnail = null;

		if (poster && VM.CurrentSeason != null && !String.IsNullOrEmpty(VM.CurrentSeason.PosterUrl))
		{
			thumbnail = VM.CurrentSeason.PosterUrl;
		}

		string httpPosterUrl = null;
		if (this.IMDbID != null && VM.MovieBasic is IMovie imdb)
		{
			var posterUrl = poster ? imdb.PosterUrl : imdb.PictureUrl;
			if (!string.IsNullOrEmpty(thumbnail))
			{
				// Large image
				httpPosterUrl = IOC.Container.GetInstance<IAppSettings>().MovieImageUrl + thumbnail;
			}
			else if (!string.IsNullOrEmpty(posterUrl) && posterUrl != "N/A" && httpPosterUrl != posterUrl)
			{
				httpPosterUrl = posterUrl;
			}
		}

		VM.ThePoster = httpPosterUrl;
	}

	public void RaiseOnNavigatedTo(object e)
	{
		if (e is string imdbid)
		{
			IMDbID = imdbid;

			if (!_inited)
			{
				MovieDetailPage_Loaded(this, default);
			}
		}
	}

	protected override void OnNavigatedTo(Microsoft.UI.Xaml.Navigation.NavigationEventArgs e)
	{
		base.OnNavigatedTo(e);

		if (e.Parameter is string p)
		{
			RaiseOnNavigatedTo(p);
		}
	}

	private bool _inited;

	/// <summary>Loads the title of IMDbID once.</summary>
	private async void MovieDetailPage_Loaded(object sender, RoutedEventArgs e)
	{
		if (_inited || IMDbID == null)
		{
			return;
		}
		_inited = true;
		VM.PropertyChanged += (s, a) =>
		{
			if (a.PropertyName == nameof(VM.DownloadProgress))
			{
				DownloadProgress = VM.DownloadProgress;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DownloadProgress)));
			}
		};
		await VM.LoadAsync(IMDbID);
		BestFile = VM.BestFile;
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BestFile)));
		UpdateWatchListFontIcon(VM.IsLiked);
		ChangeCastToDevice();
	}

	public bool NeedDispather => !DispatcherQueue.HasThreadAccess;

	public async Task GenericDispatherActionAsync(Action action, Windows.UI.Core.CoreDispatcherPriority level  = default)
	{
		if (NeedDispather)
		{
			IOC.RunAtUI(action);
		}
		else
		{
			try
			{
				action?.Invoke();
			}
			catch (Exception)
			{
			}
		}
	}
	public UIElementCollection TheParent => root.Children;

	public UIElementCollection TheModalParent { get; set; }

	public double DownloadProgress { get; set; }


	private UIElement? GetUISuggestion(IIMDbItem[]? items)
	{
		if(items.IsNotEmptyItems())
		{
			var cont = new WrapHListControl(2, 6, 6)
			{

				BottomMargin = GetSafeArea().Item2,

				HorizontalAlignment = HorizontalAlignment.Center
			};

			if (items.Length % 2 == 0 || items.Length == 1)
			{
				cont.Items.AddRange(items);
			}
			else
			{
				cont.Items.AddRange(items.Take(items.Length - 1));
			}
			cont.InitLoadMore();
			return cont;
		}

		return null;
	}

	private UIElement? GetUICasts(MoviesFinder.CastItem[] crews)
	{
		var cont = new WrapHListControl(3, 6, 6)
		{
			BottomMargin = GetSafeArea().Item2,
			
			HorizontalAlignment = HorizontalAlignment.Center
		};

		cont.Items.AddRange(crews);
		cont.InitLoadMore();
		return cont;
	}

	public void Item_PlayRequest(EpisodeItem? sender, FrameworkElement source)
	{
		if (sender != null)
		{
			var episode = VM.CurrentSeason.Episodes.FirstOrDefault(c => c.EpisodeIndex == sender.EpisodeIndex);
			if (episode != null)
			{
				VM.EpisodeItemSelected(episode, source);
			}
		}
	}

	private void ExecuteLoadItemsCommand()
	{
		Casts.Clear();
	}

	public TheFile? BestFile { get; set; }

	public void LoadMore()
	{
		if (tab.Items.IsNotEmptyItems())
		{
			foreach (var item in tab.Items)
			{
				if (item?.BodyContent is IHasMoreItems more)
				{
					more.LoadMore();
				}
			}
		}
	}
}
