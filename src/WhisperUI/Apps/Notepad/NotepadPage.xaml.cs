using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using System;
using System.Linq;
using System.Text.Json;
using WinRT;

namespace WhisperUI;

#nullable disable
public sealed partial class NotepadPage : Page
{
    public NotepadPageViewModel VM = IOC.Container.GetInstance<NotepadPageViewModel>();

    public NotepadPage()
    {
        this.InitializeComponent();

        this.Loaded += NotepadPage_Loaded;
    }

    /// <summary>
    /// 拖动进入时改变鼠标样式为链接
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Grid_DragOver(object sender, DragEventArgs e)
    {
        //设置当拖放内容结束时，光标的样子为链接(当用户拖动着文件进入此区域时显示链接图标)
        e.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.Link;
    }

    /// <summary>
    /// 处理拖动事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void Grid_Drop(object sender, DragEventArgs e)
    {
        if (e.DataView.Contains(Windows.ApplicationModel.DataTransfer.StandardDataFormats.StorageItems))
        {
            var items = await e.DataView.GetStorageItemsAsync();

            if (items.Count > 0)
            {
                //读取拖入的第一个有内容的文件
                if (items.Any(c => c.IsOfType(Windows.Storage.StorageItemTypes.File)))
                {
                    foreach (var item in items)
                    {
                        if (item is Windows.Storage.StorageFile file)
                        {
                            try
                            {
                                var content = await Windows.Storage.FileIO.ReadTextAsync(file);

                                if (content.IsNotEmptyItems())
                                {
                                    VM.WebView2Hub.PostMessageCallback?.Invoke(content);

                                    break;
                                }
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }
                }
            }
        }
    }

    private async void NotepadPage_Loaded(object sender, RoutedEventArgs e)
    {
        await VM.LoadAsync();

        if (VM.WebView2 != null)
        {
            VM.Callback?.Invoke();

            webViewHost.Children.Add(VM.WebView2);

            VM.Callback = () =>
            {
                webViewHost.Children.Clear();
            };
        }
    }

    protected override async void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);

        if (e.Parameter is string hash)
        {
            if (VM.WebView2 != null)
            {
                await VM.WebView2.CoreWebView2.ExecuteScriptAsync("window.location.hash = " + JsonSerializer.Serialize(hash) + ";");
            }
        }
    }
}
