using dalnefen.Toolkit14;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace WhisperUI
{
    public sealed partial class NPStatusBarControl : UserControl
    {
        NPStatusBarControlViewModel VM = IOC.Container.GetInstance<NPStatusBarControlViewModel>();
       
        public NPStatusBarControl()
        {
            this.InitializeComponent();
            VM.GetXamlRootCallback = new Func<XamlRoot>(() => { return this.XamlRoot; });       
            VM.LanguageButton = langBtn;         
            this.Loaded += Page_Loaded;
            if (AppGlobalSettings.IsJustNotepadApp == false) 
            {
                justnotepadLeftRegion.Visibility= Visibility.Collapsed;
            } 
            if(AppGlobalSettings.IsTranscribeProApp) 
            {
                topButton.Visibility= Visibility.Collapsed;
            }
        }

        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var group = await SettingsService.LocalSettings.GetFoldGroupAsync();
                var defaultFolder = group.Folders.OfType<SingleFolder>().FirstOrDefault(f => f?.IsDefault == true);
                if (defaultFolder != null)
                {
                    await VM.LoadWorkspace(defaultFolder);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
