using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.UI.Xaml.Controls;
using System.Collections.ObjectModel;
using dalnefen.Toolkit14;
using static dalnefen.Toolkit14.SetttingsGroup;

namespace WhisperUI
{
	public class ModelStyleControlViewModel : ViewModelBase
	{

		public SimpleCommand DisplayConfigCommand;

		public ObservableCollection<ConversationStyleMenuItem> MenuItems = new ObservableCollection<ConversationStyleMenuItem>();

		public EventHandler<ConversationStyleMenuItem> MenuItemSelected;
		private string _ConnectionState;
		private string _ConnectionUpload;
		private string _ConnectionDownload;
		private string _Message;
		private readonly ICustomEvent customEvent;
		public ModelStyleControlViewModel(INavigation navigation, ICustomEvent customEvent, IWindowAccessor windowAccessor)
		{
			InitCommands();

			this.Navigation = navigation;
			this.customEvent = customEvent;
			this.WindowAccessor = windowAccessor;
		}

		private void InitCommands()
		{
			DisplayConfigCommand = new SimpleCommand((_) =>
			{
				MenuItems.Where(c => c.Selected == true).ToList().ForEach((c) =>
				{
					c.IsOpen = true;
				});

				MenuItems.Where(c => c.Selected == false).ToList().ForEach((c) =>
				{
					c.IsOpen = false;
				});
			});
		}


		public string ConnectionState
		{
			get => _ConnectionState;
			set => base.Set(nameof(ConnectionState), ref _ConnectionState, value);
		}
		public string ConnectionUpload
		{
			get => _ConnectionUpload;
			set => base.Set(nameof(ConnectionUpload), ref _ConnectionUpload, value);
		}
		public string ConnectionDownload
		{
			get => _ConnectionDownload;
			set => base.Set(nameof(ConnectionDownload), ref _ConnectionDownload, value);
		}
		public string Message
		{
			get => _Message;
			set => base.Set(nameof(Message), ref _Message, value);
		}

		public INavigation Navigation { get; }
		public IWindowAccessor WindowAccessor { get; }

		public override async Task LoadAsync()
		{
			using (base.MakeBusy())
			{
				using (customEvent.StartOp("ModelStyleControlViewModel_LoadAsync"))
				{
					MenuItems.Add(new ConversationStyleMenuItem()
					{
						ColorProfile = 0,
						Key = "FasterWhisper_Code_Faster",
						DisplayName = "Faster",
						Subtitle = new Translatable()
						{
							Key = "FasterWhisper_Code_More",
							DisplayName = "More"
						},
						WhisperModelName = "tiny"

					});
					MenuItems.Add(new ConversationStyleMenuItem()
					{
						ColorProfile = 1,
						Key = "FasterWhisper_Code_Balanced",
						DisplayName = "Balanced",
						Subtitle = new Translatable()
						{
							Key = "FasterWhisper_Code_More",
							DisplayName = "More"
						},
						WhisperModelName = "small"
					});
					MenuItems.Add(new ConversationStyleMenuItem()
					{
						ColorProfile = 2,
						Key = "FasterWhisper_Code_Precise",
						DisplayName = "Precise",
						Subtitle = new Translatable()
						{
							Key = "FasterWhisper_Code_More",
							DisplayName = "More"
						},
						WhisperModelName = "medium"
					});

					foreach (var item in MenuItems)
					{
						item.PropertyChanged += (_, e) =>
						{
							if (e.PropertyName == nameof(item.Selected))
							{
								if (item.Selected)
								{
									AppGlobalSettings.FasterWhisperModelName = item.WhisperModelName;
									AppGlobalSettings.FasterWhisperProfileID = item.ColorProfile;
									MenuItemSelected?.Invoke(this, item);

									MenuItems.Where(c => c != item).ToList().ForEach((c) =>
									{
										c.Selected = false;
									});
								}
							}

						};
					}

					var selected = MenuItems.FirstOrDefault(c => c.ColorProfile == AppGlobalSettings.FasterWhisperProfileID) ?? MenuItems.FirstOrDefault();
					if (selected != null)
					{
						selected.Selected = true;
						AppGlobalSettings.FasterWhisperModelName = selected.WhisperModelName;
					}
				}
			}
		}
	}

}
