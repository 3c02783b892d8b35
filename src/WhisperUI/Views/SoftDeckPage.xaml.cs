using dalnefen.Toolkit14;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.XPath;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Security.Authentication.Web;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Notifications;
using Windows.UI.Popups;
using WinRT;

namespace WhisperUI;


public sealed partial class SoftDeckPage : Page
{

    public SoftDeckPageViewModel VM = IOC.Container.GetInstance<SoftDeckPageViewModel>();
    public ThemeColorViewModel ThemeColorVM = IOC.Container.GetInstance<ThemeColorViewModel>();


    public SoftDeckPage()
    {
      
        InitializeComponent();
        cvs.Source = CreateItems();

        ReloadPopulateGridWithButtons();
        this.Loaded += SoftDeckPage_Loaded;
        VM.GetXamlRootCallback = () => this.XamlRoot;

        VM.PropertyChanged += (a, b) =>
        {
            if (b.PropertyName == nameof(VM.RowsCount) || b.PropertyName == nameof(VM.ColumnsCount) || b.PropertyName == nameof(VM.ButtonSize) || b.PropertyName == nameof(VM.Deleted))
            {
                ReloadPopulateGridWithButtons();
            }
        };
        picker.PropertyChanged += async (a, b) =>
        {
            if (a is SoftDeckIconPickerPackage package)
            {
                var p = editPanel.Children.OfType<ISoftDeckPluginItem>().FirstOrDefault();
                if (p is not null)
                {
                    var folder = this.GetCurrentProfileSaveFolder();
                    var jsonPath = Path.Combine(folder, p.Id + ".json");
                    var json = (await File.ReadAllTextAsync(jsonPath)).FromJObject();
                    json.AddPropertyValue("IconPath", package.Path);
                     await File.WriteAllTextAsync(jsonPath, json.ToJSONString(true, true));
                    ReloadPopulateGridWithButtons();
                }
            }
        };
        if (AppGlobalSettings.IsUno5App)
        {
            ThemeColorVM.GetXamlRootCallback = () => this.XamlRoot;

            ThemeColorVM.DarkThemeColor = (41, 43, 48);
            ThemeColorVM.LightThemeColor = (219, 219, 219);
            ThemeColorVM.BrushCallback = (c) =>
            {
                this.Background = c;
            };

            ThemeColorVM.ReloadThemeColor();
        }
    }

    private void ListView_DragItemsStarting(object sender, DragItemsStartingEventArgs e)
    {
        if (e.Items[0] is SoftDeckPluginItem item)
        {
            e.Data.SetText(item?.ToJSONString());
            e.Data.RequestedOperation = DataPackageOperation.Move;
        }
    }
    private void LeftGrid_DragOver(object sender, DragEventArgs e)
    {
        e.AcceptedOperation = DataPackageOperation.Move;
    }

    private async void LeftGrid_Drop(object sender, DragEventArgs e)
    {
        if (e.DataView.Contains(StandardDataFormats.Text))
        {
            var deferral = e.GetDeferral();
            var json = await e.DataView.GetTextAsync();
            if (json.IsNotEmptyItems())
            {
                var item = json.FromJSONObject<SoftDeckPluginItem>();
                if (item.Name.IsNotEmptyItems())
                {
                    if (sender is FrameworkElement frameworkElement)
                    {
                        if (frameworkElement.Tag is SoftDeckPluginItemHandler handler)
                        {
                            await this.SetupPluginItemAsync(item, handler, null);
                        }
                    }
                }
            }
            deferral.Complete();
        }
    }


    public static Control CreateControlInstance(string? controlName)
    {
        Control? instance = null;
        if (!string.IsNullOrEmpty(controlName))
        {
            Type? type = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(assembly => assembly.GetTypes())
                .FirstOrDefault(type => type.Name == controlName);

            if (type != null && typeof(Control).IsAssignableFrom(type))
            {
                instance = (Control)Activator.CreateInstance(type);
            }
        }
        return instance;
    }


    private async Task SetupPluginItemAsync(SoftDeckPluginItem softDeckPluginItem, SoftDeckPluginItemHandler handler, JObject json)
    {
        handler.SetupTextCallback(softDeckPluginItem.Name);

        var ctrl = CreateControlInstance(softDeckPluginItem.EditorControl);
        if (ctrl is not null)
        {
            if (json is not null && ctrl is ISoftDeckPluginItemLoader loader)
            {
                await loader.LoadAsync(json, handler);
            }
            else if (ctrl is ISoftDeckPluginItem control)
            {
                control.Id = Guid.NewGuid().ToString();
            }

            handler.Controller = ctrl;

            if (ctrl is ISoftDeckPluginItemSaver saver)
            {
                saver.PropertyChanged += async (a, b) =>
                {
                    await SaveContentAsync(handler, saver, softDeckPluginItem);
                };
            }

            this.editPanel.Children.Clear();
            this.editPanel.Children.Add(handler.Controller);
        }
    }

    private async Task SaveContentAsync(SoftDeckPluginItemHandler handler, ISoftDeckPluginItemSaver ctrl, SoftDeckPluginItem plugin)
    {
        var mre = StringLockerContainer.GetLocker(ctrl.Id);
        if (mre.WaitOne(TimeSpan.FromSeconds(10)))
        {
            try
            {
                handler.SetupTextCallback(ctrl.Title);


                var json = await ctrl.SaveAsync(handler.Location, plugin);
                if (json.IsNotEmptyItems())
                {
                    var folder = this.GetCurrentProfileSaveFolder();
                    await File.WriteAllTextAsync(Path.Combine(folder, ctrl.Id + ".json"), json);
                }
            }
            finally
            {
                mre.Set();
            }
        }
    }

    private string GetCurrentProfileSaveFolder()
    {
        var profile = VM.Profile.IfEmptyUse("Default Profile");
        var folder = Path.Combine(FileSystemService.SoftDeckRootFolder, profile);
        if (!Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
        }
        return folder;
    }
    private async void ReloadPopulateGridWithButtons()
    {

        this.gridDynamic.ColumnDefinitions.Clear();
        this.gridDynamic.RowDefinitions.Clear();
        this.gridDynamic.Children.Clear();

        for (int i = 0; i < VM.RowsCount; i++)
        {
            this.gridDynamic.RowDefinitions.Add(new());
        }
        for (int i = 0; i < VM.ColumnsCount; i++)
        {
            this.gridDynamic.ColumnDefinitions.Add(new());
        }
        var folder = this.GetCurrentProfileSaveFolder();
        var files = Directory.GetFiles(folder, "*.json");
        var objects = files.Select(c => File.ReadAllText(c).TryFromJObject())
            .Where(c => c is not null)
            .DistinctBy(c => c.GetStringValue("Id"))
            .Select(c => new KeyValuePair<SoftDeckLocation, JObject>(c.ToJSONString().FromJSONObject(new { Location = new SoftDeckLocation() }).Location, c))
            .DistinctBy(c=>c.Key.ToString())
            .ToDictionary(c => c.Key.ToString(), c => c.Value);
        for (int row = 0; row < VM.RowsCount; row++)
        {
            for (int col = 0; col < VM.ColumnsCount; col++)
            {
                SoftDeckLocation location = new SoftDeckLocation()
                {
                    RowsCount = VM.RowsCount,
                    ColumnsCount = VM.ColumnsCount,
                    RowIndex = row,
                    ColumnIndex = col
                };
                var button = new SoftDeckButtonControl()
                {
                    Margin = new(0, 0, 6, 6),
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    Padding = new(3, 3, 3, 3),
                    Width = VM.ButtonSize,
                    Height = VM.ButtonSize
                };

                var handler = new SoftDeckPluginItemHandler()
                {
                    SetupTextCallback = c => button.Title = c,
                    Location = location
                };
                button.Tag = handler;
                button.AllowDrop = true;
                button.DragOver += LeftGrid_DragOver;
                button.Drop += LeftGrid_Drop;
                button.PropertyChanged += async (a, b) =>
                {
                    if (b.PropertyName == nameof(SoftDeckButtonControl.Clicked))
                    {
                        if (button.Tag is SoftDeckPluginItemHandler handler)
                        {
                            if (handler?.Controller is ISoftDeckPluginItemExecuter executer)
                            {
                                await executer?.ExecuteAsync();
                                var json = executer?.GetPayload();
                                await this.picker.SetupImageAsync(json?.GetStringValue("IconPath"));
                                this.editPanel.Children.Clear();
                                this.editPanel.Children.Add(handler.Controller);
                            }
                        }
                    }
                    if (b.PropertyName == nameof(SoftDeckButtonControl.Deleted))
                    {
                        if (button.Tag is SoftDeckPluginItemHandler handler)
                        {
                            if (handler?.Controller is ISoftDeckPluginItemLoader loader)
                            {
                                var mre = StringLockerContainer.GetLocker(loader.Id);
                                if (mre.WaitOne(TimeSpan.FromSeconds(10)))
                                {
                                    try
                                    {
                                        handler.SetupTextCallback(string.Empty);
                                        var folder = this.GetCurrentProfileSaveFolder();
                                        var file = Path.Combine(folder, loader.Id + ".json");
                                        System.IO.File.Delete(file);
                                        ReloadPopulateGridWithButtons();
                                    }
                                    finally
                                    {
                                        mre.Set();
                                    }
                                }
                            }
                        }
                    }
                };
                Grid.SetRow(button, row);
                Grid.SetColumn(button, col);
                this.gridDynamic.Children.Add(button);

                if (objects.TryGetValue(location.ToString(), out var json))
                {
                    var plugin = json.ToJSONString().FromJSONObject(new { Plugin = new SoftDeckPluginItem() }).Plugin;
                    if (button.Tag is SoftDeckPluginItemHandler p)
                    {
                        var img = json?.GetStringValue("IconPath");
                        if (img.IsNotEmptyItems())
                        {
                            Image image = new Image();
                            var bitmap = new BitmapImage();
                            bitmap.UriSource = new Uri(img);
                            image.Source = bitmap;
                            button.Source = image;
                        }
                        await SetupPluginItemAsync(plugin, p, json);
                    }
                }
            }
        }
    }

    private async void SoftDeckPage_Loaded(object sender, RoutedEventArgs e)
    {
        await LoadViewModelDelayedAsync();
    }

    private async Task LoadViewModelDelayedAsync()
    {
        await Task.Delay(500);
        IOC.RunAtUI(async () =>
        {
            await VM.LoadAsync();

        });
    }


    public static List<SoftDeckPluginItem> CreateItems()
    {
        List<SoftDeckPluginItem> items = new List<SoftDeckPluginItem>();

        var currentAssembly = Assembly.GetExecutingAssembly();
        var classesWithAttribute = currentAssembly.GetTypes()
            .Where(t => Attribute.IsDefined(t, typeof(SoftDeckCategoryAttribute)));
        foreach (var c in classesWithAttribute)
        {
            var attr = c.GetCustomAttribute<SoftDeckCategoryAttribute>();
            var dis = c.GetCustomAttribute<DisplayNameAttribute>()?.DisplayName ?? c.Name;
            SoftDeckPluginItem item = new SoftDeckPluginItem()
            {
                Catagory = attr.Category,
                Name = dis,
                EditorControl = c.Name
            };
            items.Add(item);
        }
        return items;
    }

    private async void ListView_ItemClick(object sender, ItemClickEventArgs e)
    {
        if (e.ClickedItem is SetttingsGroup.Item item)
        {
            var selectMode = this.list.SelectionMode;
        }
    }
}
