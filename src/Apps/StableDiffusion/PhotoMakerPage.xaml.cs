#pragma warning disable CS0108
namespace WhisperUI;

public sealed partial class PhotoMakerPage : Page
{
 

    public StableDiffusionPageViewModel VM = IOC.Container.GetInstance<StableDiffusionPageViewModel>();
    public PhotoMakerPage()
    {
        this.InitializeComponent();
        this.maintxt.Text = ApplicationShared.UpdateAppName();
        this.Loaded += PhotoMakerPage_Loaded;
        VM.GetXamlRootCallback = () => this.XamlRoot;
        VM.RelativeProgress = rbar;
    }


    private void Grid_DragOver(object sender, DragEventArgs e)
    {
        e.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.Link;
    }

    private async void Grid_Drop(object sender, DragEventArgs e)
    {
        if (e.DataView.Contains(Windows.ApplicationModel.DataTransfer.StandardDataFormats.StorageItems))
        {
            var items = await e.DataView.GetStorageItemsAsync();
            if (items.Count > 0)
            {
                foreach (var item in items)
                {
                    await VM.TryAddStorageItem(item);
                }
            }
        }

    }







    private async void PhotoMakerPage_Loaded(object sender, RoutedEventArgs e)
    {


        await DelayedLoadAsync();



    }











    private async Task DelayedLoadAsync()
    {


         await Task.Delay(500); IOC.RunAtUI(async () =>
         {

             await VM.LoadAsync();
         });

    }

  


    private void ResetBtn_PointerEntered(object sender, PointerRoutedEventArgs e)
    {
        this.resetNewTopicText.Visibility = Visibility.Visible;
    }
    private void ResetBtn_PointerExited(object sender, PointerRoutedEventArgs e)
    {
        this.resetNewTopicText.Visibility = Visibility.Collapsed;
    }

    private void UsePromptBtn_PointerEntered(object sender, PointerRoutedEventArgs e)
    {
        this.usePromptNewTopicText.Visibility = Visibility.Visible;
    }

    private void UsePromptBtn_PointerExited(object sender, PointerRoutedEventArgs e)
    {
        this.usePromptNewTopicText.Visibility= Visibility.Collapsed;
    }
}
