using ImageMagick;
using OpenAIImagesStandIn;
using StableDiffusionStandIn;
using WhisperUI.Stubs;
using WhisperUI.Apps.WhisperUI;

namespace WhisperUI.Tests;

public class ImagesAndVideoTests : IDisposable
{
    readonly string _folder = Directory.CreateTempSubdirectory("images-tests").FullName;

    // The results go beside their sources unless a test picks a save location.
    public ImagesAndVideoTests() => AppGlobalSettings.SaveLocationPath = null;

    public void Dispose() => Directory.Delete(_folder, true);

    string MakeImage(string name, MagickFormat format)
    {
        var path = Path.Combine(_folder, name);
        using var image = new MagickImage(MagickColors.OrangeRed, 64, 48);
        image.Write(path, format);
        return path;
    }

    /// <summary>A HEIF photo (AV1-coded: ffmpeg writes that HEIF brand, and no HEVC encoder for stills is at hand).</summary>
    string MakeHeif(string name)
    {
        var path = Path.Combine(_folder, name);
        CLIToolBox.RunFFmpegAsync(["-f", "lavfi", "-i", "color=c=red:s=64x48", "-frames:v", "1", "-c:v", "libaom-av1", "-still-picture", "1", "-f", "avif", path],
            TimeSpan.Zero, null, default).Wait();
        return path;
    }

    string MakeAudio(string name)
    {
        var path = Path.Combine(_folder, name);
        CLIToolBox.RunFFmpegAsync(["-f", "lavfi", "-i", "sine=frequency=440:duration=1", path], TimeSpan.Zero, null, default).Wait();
        return path;
    }

    [Fact]
    public async Task HeicStudioConvertsDroppedPhotosToJpeg()
    {
        var vm = IOC.Container.GetInstance<HeicConversionPageViewModel>();
        vm.IsHeicStudioApp = true;
        vm.SelectedItem.Add(new HeicFileItem { Path = MakeHeif("photo.heif") });
        Assert.False(vm.CanDrop);

        await vm.GenerateNowAsync();

        var item = vm.SelectedItem[0];
        Assert.Equal(Path.Combine(_folder, "photo.jpg"), item.NewPath);
        Assert.Equal(("HEIF", "JPG", 100.0), (item.FromFormat, item.ToFormat, item.ProgressValue));
        using var converted = new MagickImage(item.NewPath);
        Assert.Equal((MagickFormat.Jpeg, 64u, 48u), (converted.Format, converted.Width, converted.Height));
    }

    [Fact]
    public async Task AacStudioConvertsWithFFmpegBesideTheSourceWithoutOverwriting()
    {
        var vm = IOC.Container.GetInstance<HeicConversionPageViewModel>();
        vm.IsHeicStudioApp = false;
        vm.IsAacStudioApp = true;
        var source = MakeAudio("voice.wav");
        File.WriteAllText(Path.Combine(_folder, "voice.m4a"), "an older file");
        vm.SelectedItem.Add(new HeicFileItem { Path = source });

        await vm.GenerateNowAsync();

        var item = vm.SelectedItem[0];
        Assert.Equal(Path.Combine(_folder, "voice (1).m4a"), item.NewPath);
        var info = await CLIToolBox.OpenMediaInfoFileAsync(item.NewPath);
        Assert.Equal("aac", (string)info.Json["streams"][0]["codec_name"]);
        Assert.InRange(info.GetDuration().TotalSeconds, 0.9, 1.2);
        Assert.Contains("time=", item.Log);

        item.Delete();
        Assert.False(File.Exists(Path.Combine(_folder, "voice (1).m4a")));
        Assert.Null(item.NewPath);
    }

    [Fact]
    public async Task AFileThatCannotBeConvertedKeepsItsReasonAndLeavesNoOutput()
    {
        var text = Path.Combine(_folder, "notes.heic");
        File.WriteAllText(text, "not an image");
        var item = new HeicFileItem { Path = text };

        await item.ConvertAsync(StudioConversion.Jpeg, null);
        await new HeicFileItem { Path = text }.ConvertAsync(StudioConversion.Hevc, null);

        Assert.Null(item.NewPath);
        Assert.False(string.IsNullOrEmpty(item.Log));
        Assert.Equal(["notes.heic"], Directory.GetFiles(_folder).Select(Path.GetFileName));
    }

    [Fact]
    public async Task CancelledFilesAreNotConverted()
    {
        var vm = IOC.Container.GetInstance<HeicConversionPageViewModel>();
        vm.IsHeicStudioApp = true;
        var cts = new CancellationTokenSource();
        var item = new HeicFileItem { Path = MakeImage("a.png", MagickFormat.Png), CancellationToken = cts };
        vm.SelectedItem.Add(item);
        item.CancelCommand.Execute(null);

        await vm.GenerateNowAsync();
        Assert.Null(item.NewPath);

        vm.CloseCommand.Execute(null);
        Assert.True(vm.CanDrop);
    }

    [Fact]
    public async Task MegaZoomUpscalesDroppedPhotosFourTimesIntoTheOutputFolder()
    {
        var vm = IOC.Container.GetInstance<MegaZoomPageViewModel>();
        var output = Directory.CreateDirectory(Path.Combine(_folder, "out")).FullName;
        var photo = MakeImage("cat.jpg", MagickFormat.Jpeg);
        File.WriteAllText(Path.Combine(_folder, "readme.txt"), "not a photo");

        vm.OutputFolderPath = null;
        await vm.UpscaleAsync([photo]);
        Assert.Empty(vm.Photos);

        vm.OutputFolderPath = output;
        vm.ScaleTimesCommand.Execute(null);
        await vm.UpscaleAsync(Directory.GetFiles(_folder));

        var upscaled = Assert.Single(vm.Photos);
        Assert.Equal((Path.Combine(output, "cat_4x.png"), 0.0), (vm.SelectedItem, vm.ProgressValue));
        using var image = new MagickImage(upscaled);
        Assert.Equal((256u, 192u), (image.Width, image.Height));
    }

    string MakeVideo(string name)
    {
        var path = Path.Combine(_folder, name);
        CLIToolBox.RunFFmpegAsync(["-f", "lavfi", "-i", "testsrc=duration=3:size=160x120:rate=10", "-c:v", "libx264", "-g", "10", path],
            TimeSpan.Zero, null, default).Wait();
        return path;
    }

    [Fact]
    public async Task FastVideoCutCopiesTheRangeFromItsKeyframeWithoutReencoding()
    {
        var vm = IOC.Container.GetInstance<FastVideoCutPageViewModel>();
        string previewed = null;
        vm.VideoSourceChanged += p => previewed = p;
        Assert.True(await vm.LoadFileAsync(MakeVideo("clip.mp4")));
        Assert.Equal((3000.0, 3000.0, Path.Combine(_folder, "clip.mp4")), (vm.DurationMsDouble, vm.OutMs, previewed));
        Assert.StartsWith("160x120 · h264", vm.MediaInfoText);

        vm.CurrentPreviewMs = 1500;
        vm.SetInCommand.Execute(null);
        Assert.Equal("Starts at the keyframe 00:01.000", vm.SnapText);
        vm.InMs = 1000;
        vm.OutMs = 2000;
        await vm.CutAsync();

        Assert.Equal(Path.Combine(_folder, "clip_00.01.000-00.02.000.mp4"), vm.OutputPath);
        var cut = await CLIToolBox.OpenMediaInfoFileAsync(vm.OutputPath);
        Assert.Equal("h264", (string)cut.Json["streams"][0]["codec_name"]);
        Assert.InRange((double)cut.Json["streams"][0]["duration"], 0.9, 1.3);
    }

    [Fact]
    public async Task FastVideoCutRefusesAnEmptyRangeAndAFileThatIsNoVideo()
    {
        var vm = IOC.Container.GetInstance<FastVideoCutPageViewModel>();
        var text = Path.Combine(_folder, "notes.mp4");
        File.WriteAllText(text, "not a video");
        Assert.False(await vm.LoadFileAsync(text));
        Assert.False(vm.HasFile);

        await vm.LoadFileAsync(MakeVideo("clip.mp4"));
        vm.InMs = 2000;
        vm.OutMs = 1000;
        await vm.CutAsync();
        Assert.Null(vm.OutputPath);
        Assert.Equal("The end must come after the start", vm.StatusText);

        AppGlobalSettings.SaveLocationPath = Path.Combine(_folder, "gone");
        vm.OutMs = 3000;
        await vm.CutAsync();
        Assert.Null(vm.OutputPath);
        Assert.NotEqual("Cutting...", vm.StatusText);
    }

    [Fact]
    public async Task BatchResizerWritesTheDroppedImagesToTheirLongestSide()
    {
        var vm = IOC.Container.GetInstance<AIBatchImageResizerPageViewModel>();
        var output = Path.Combine(_folder, "out");
        MakeImage("wide.png", MagickFormat.Png);
        // A portrait photo stored sideways: its EXIF orientation turns it upright.
        using (var portrait = new MagickImage(MagickColors.Blue, 64, 48))
        {
            var exif = new ExifProfile();
            exif.SetValue(ExifTag.Orientation, (ushort)6);
            portrait.SetProfile(exif);
            portrait.Orientation = Orientation.RightTop;
            portrait.Write(Path.Combine(_folder, "tall.jpg"));
        }
        File.WriteAllText(Path.Combine(_folder, "readme.txt"), "not an image");
        vm.AddFiles([_folder]);
        Assert.Equal(["48 × 64", "64 × 48"], vm.ImageItems.OrderBy(i => i.FileName).Select(i => i.DimensionsText));

        vm.IsPercentageMode = false;
        vm.IsMaxDimensionMode = true;
        vm.MaxDimension = 32;
        vm.SelectedFormatIndex = 1;
        vm.OutputFolder = output;
        Assert.Equal("32 × 24", vm.ImageItems.Single(i => i.FileName == "wide.png").NewDimensionsText);
        await vm.ResizeAllAsync();

        using var image = new MagickImage(Path.Combine(output, "wide.jpg"));
        Assert.Equal((MagickFormat.Jpeg, 32u, 24u), (image.Format, image.Width, image.Height));
        using (var tall = new MagickImage(Path.Combine(output, "tall.jpg"))) Assert.Equal((24u, 32u), (tall.Width, tall.Height));
        Assert.Equal("2 of 2 resized", vm.StatusText);

        // Into the images' own folder, as their format: a resized copy beside the original, which stays.
        (vm.SelectedFormatIndex, vm.OutputFolder) = (0, _folder);
        await vm.ResizeAllAsync();
        using var original = new MagickImage(Path.Combine(_folder, "wide.png"));
        using var copy = new MagickImage(Path.Combine(_folder, "wide_32x24.png"));
        Assert.Equal((64u, 32u), (original.Width, copy.Width));
    }

    [Fact]
    public void BatchResizerSizeFollowsTheChosenMode()
    {
        var vm = IOC.Container.GetInstance<AIBatchImageResizerPageViewModel>();
        vm.ScalePercentage = 25;
        Assert.Equal((100u, 50u), vm.NewSize(400, 200));

        vm.IsPercentageMode = false;
        vm.IsPixelMode = true;
        (vm.TargetWidth, vm.TargetHeight) = (300, 300);
        Assert.Equal((300u, 150u), vm.NewSize(400, 200));
        vm.MaintainAspectRatio = false;
        Assert.Equal((300u, 300u), vm.NewSize(400, 200));

        vm.IsPixelMode = false;
        vm.IsMaxDimensionMode = true;
        vm.MaxDimension = 1000;
        Assert.Equal((400u, 200u), vm.NewSize(400, 200));
    }

    [Fact]
    public async Task VideoUpscalerDoublesADroppedVideoWithFFmpeg()
    {
        var vm = IOC.Container.GetInstance<MegaZoomPageViewModel>();
        vm.OutputFolderPath = Directory.CreateDirectory(Path.Combine(_folder, "out")).FullName;

        await vm.UpscaleAsync([MakeVideo("clip.mp4")]);

        Assert.Equal(Path.Combine(_folder, "out", "clip_2x.mp4"), Assert.Single(vm.Photos));
        var video = (await CLIToolBox.OpenMediaInfoFileAsync(vm.SelectedItem)).Json["streams"][0];
        Assert.Equal((320, 240), ((int)video["width"], (int)video["height"]));
    }

    [Fact]
    public async Task FrameRateEnhancerInterpolatesTheVideoToTheChosenRate()
    {
        var vm = IOC.Container.GetInstance<AIVideoFrameRateEnhancherPageViewModel>();
        vm.SetVideo(MakeVideo("clip.mp4"));
        (vm.SelectedQualityIndex, vm.SelectedFPSIndex) = (0, 0);

        await vm.EnhanceAsync();

        var video = (await CLIToolBox.OpenMediaInfoFileAsync(vm.EnhancedVideoPath)).Json["streams"][0];
        Assert.Equal(("30/1", "30 fps"), ((string)video["r_frame_rate"], vm.StatusText));
        File.Delete(vm.EnhancedVideoPath);

        // An AVI's PCM sound cannot be copied into the MP4: it is encoded to AAC.
        var avi = Path.Combine(_folder, "clip.avi");
        await CLIToolBox.RunFFmpegAsync(["-f", "lavfi", "-i", "testsrc=duration=1:size=160x120:rate=10", "-f", "lavfi", "-i", "sine=duration=1",
            "-c:v", "mpeg4", "-c:a", "pcm_s16le", avi], TimeSpan.Zero, null, default);
        vm.SetVideo(avi);
        await vm.EnhanceAsync();
        Assert.Equal("30 fps", vm.StatusText);
        File.Delete(vm.EnhancedVideoPath);
    }

    static string FreeUrl() => $"http://127.0.0.1:{TestSetup.FreePort()}";

    /// <summary>Runs the action with the image generation stand-in at the server setting's address.</summary>
    static async Task WithImagesServerAsync(Func<Task> action)
    {
        var url = FreeUrl() + "/v1";
        var settings = IOC.Container.GetInstance<IAppSettings>();
        var old = settings.ImageGenerationServerUrl;
        using var server = new OpenAIImagesServer(url);
        settings.ImageGenerationServerUrl = url;
        try { await action(); }
        finally { settings.ImageGenerationServerUrl = old; }
    }

    /// <summary>Runs the action with the Stable Diffusion stand-in at the server setting's address.</summary>
    static async Task WithServerAsync(Func<Task> action)
    {
        var url = FreeUrl();
        var settings = IOC.Container.GetInstance<IAppSettings>();
        var old = settings.StableDiffusionServerUrl;
        using var server = new StableDiffusionServer(url);
        settings.StableDiffusionServerUrl = url;
        try { await action(); }
        finally { settings.StableDiffusionServerUrl = old; }
    }

    [Fact]
    public Task FaceBlendSwapsTheSourceFaceIntoThePhoto() => WithServerAsync(async () =>
    {
        var vm = IOC.Container.GetInstance<AIFaceBlendPageViewModel>();
        var face = Path.Combine(_folder, "face.png");
        using (var image = new MagickImage(MagickColors.Blue, 30, 30)) image.Write(face);
        vm.SetSourceFile(face);
        await vm.SetTargetFileAsync(MakeImage("group.png", MagickFormat.Png));
        Assert.True(vm.CanProcess);

        await vm.ProcessAsync();

        using var result = new MagickImage(vm.OutputFilePath);
        var pixels = result.GetPixels();
        Assert.Equal((MagickColors.Blue, MagickColors.OrangeRed), (pixels.GetPixel(32, 24).ToColor(), pixels.GetPixel(2, 2).ToColor()));

        // A blend of 30%: the face shows through the opaque target by that much.
        (vm.SelectedModeIndex, vm.BlendPercent) = (1, 30);
        await vm.ProcessAsync();
        using var blended = new MagickImage(vm.OutputFilePath);
        Assert.InRange(blended.GetPixels().GetPixel(32, 24).ToColor().B / (double)Quantum.Max, 0.25, 0.35);
    });

    [Fact]
    public Task FaceBlendUpscalesAVideoFrameByFrame() => WithServerAsync(async () =>
    {
        var vm = IOC.Container.GetInstance<AIFaceBlendPageViewModel>();
        vm.SelectedModeIndex = 3;
        await vm.SetTargetFileAsync(MakeVideo("clip.mp4"));
        Assert.NotNull(vm.TargetThumbnailPath);

        await vm.ProcessAsync();
        Assert.True(vm.OutputFilePath != null, vm.StatusText);

        var video = (await CLIToolBox.OpenMediaInfoFileAsync(vm.OutputFilePath)).Json["streams"][0];
        Assert.Equal((320, 240, "30"), ((int)video["width"], (int)video["height"], (string)video["nb_frames"]));
        Assert.Equal(100, vm.VideoProgress);
    });

    [Fact]
    public Task FaceClonePutsTheFaceOnTheTrimmedPartOfTheVideo() => WithServerAsync(async () =>
    {
        var vm = IOC.Container.GetInstance<StableDiffusionPageViewModel>();
        vm.RestoresFaces = false;
        await vm.SetTargetAsync(MakeVideo("clip.mp4"));
        Assert.Equal(("160x120", TimeSpan.FromSeconds(3)), (vm.VideoSize, vm.EndTimeTS));
        await vm.SendAsync();
        Assert.Equal("Add a photo of the face first", vm.Logs.Last());

        vm.AddPhoto(MakeImage("face.png", MagickFormat.Png));
        vm.CutVideo = true;
        (vm.StartTimeTS, vm.EndTimeTS) = (TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(2));
        await vm.SendAsync();
        Assert.True(vm.UpscaledVideoPath != null, string.Join("\n", vm.Logs));

        var video = (await CLIToolBox.OpenMediaInfoFileAsync(vm.UpscaledVideoPath)).Json["streams"][0];
        Assert.Equal((160, "10"), ((int)video["width"], (string)video["nb_frames"]));
        // The page's Image shows no video (its MediaPlayerElement plays it).
        Assert.Null(new WhisperUI.Helpers.FuncConverter().Convert(vm.UpscaledVideoPath, typeof(Microsoft.UI.Xaml.Media.ImageSource),
            "FileImageSourceConverter_", ""));
        var frame = await CLIToolBox.ExtractVideoFrameAsync(vm.UpscaledVideoPath, "png".GetTmpFileWithExtension(), TimeSpan.FromSeconds(0.5));
        using var image = new MagickImage(frame);
        Assert.True(image.GetPixels().GetPixel(80, 60).ToColor().R > 200);
    });

    [Fact]
    public Task BatchPhotoFacePutsTheFaceOnTheTargetPhoto() => WithServerAsync(async () =>
    {
        var vm = IOC.Container.GetInstance<StableDiffusionPageViewModel>();
        vm.RestoresFaces = false;
        var face = Path.Combine(_folder, "face.png");
        using (var image = new MagickImage(MagickColors.Blue, 30, 30)) image.Write(face);
        vm.AddPhoto(face);
        await vm.SetTargetAsync(MakeImage("target.png", MagickFormat.Png));

        await vm.SendAsync();

        using var result = new MagickImage(vm.UpscaledVideoPath);
        Assert.Equal(MagickColors.Blue, result.GetPixels().GetPixel(32, 24).ToColor());
    });

    [Fact]
    public Task StableDiffusionGeneratesImagesFromThePromptOrFromTheDroppedPhoto() => WithServerAsync(async () =>
    {
        var vm = IOC.Container.GetInstance<StableDiffusionPageViewModel>();
        vm.UseTestPromptCommand.Execute(null);
        vm.GenerationModeIndex = 1;
        await vm.SendAsync();

        Assert.Equal(("", 4), (vm.InputMessage, vm.Message.ImagePath.Length));
        using (var generated = new MagickImage(vm.Message.ImagePath[0])) Assert.Equal((512u, 512u), (generated.Width, generated.Height));

        vm.AddPhoto(MakeImage("start.png", MagickFormat.Png));
        vm.InputMessage = "the same, in blue";
        await vm.SendAsync();

        Assert.Equal(2, vm.Messages.Count);
        using var edited = new MagickImage(Assert.Single(vm.Message.ImagePath));
        Assert.Equal((64u, 48u), (edited.Width, edited.Height));
    });

    [Fact]
    public Task ImageUpscalerDoublesTheDroppedPhotos() => WithServerAsync(async () =>
    {
        var vm = IOC.Container.GetInstance<StableDiffusionPageViewModel>();
        vm.AddPhoto(MakeImage("small.png", MagickFormat.Png));
        await vm.SendAsync();

        using var upscaled = new MagickImage(Assert.Single(Assert.Single(vm.Messages).ImagePath));
        Assert.Equal((128u, 96u), (upscaled.Width, upscaled.Height));
        Assert.True(vm.CanDrop);
    });

    [Fact]
    public async Task StableDiffusionReportsAServerThatDoesNotAnswer()
    {
        var settings = IOC.Container.GetInstance<IAppSettings>();
        var old = settings.StableDiffusionServerUrl;
        settings.StableDiffusionServerUrl = "http://127.0.0.1:9";
        try
        {
            var vm = IOC.Container.GetInstance<StableDiffusionPageViewModel>();
            vm.InputMessage = "a cat";
            await vm.SendAsync();
            Assert.Empty(vm.Messages);
            Assert.Single(vm.Logs);
            Assert.True(vm.IsReady);
        }
        finally
        {
            settings.StableDiffusionServerUrl = old;
        }
    }

    [Fact]
    public Task TinyBananaGeneratesFromThePromptOrEditsTheInputImage() => WithImagesServerAsync(async () =>
    {
        var vm = IOC.Container.GetInstance<AITinyBananaPageViewModel>();
        vm.GenerateCommand.Execute("");
        Assert.False(vm.HasGeneratedImage);

        await vm.GenerateAsync("a banana on the moon");
        using (var generated = new MagickImage(vm.GeneratedImagePath)) Assert.Equal((1024u, 1024u), (generated.Width, generated.Height));

        vm.InputImagePath = MakeImage("photo.png", MagickFormat.Png);
        await vm.GenerateAsync("make it blue");
        Assert.Equal("", vm.StatusText);
        using var edited = new MagickImage(vm.GeneratedImagePath);
        Assert.Equal((64u, 48u), (edited.Width, edited.Height));
        Assert.NotEqual(MagickColors.OrangeRed, edited.GetPixels().GetPixel(0, 0).ToColor());
    });

    [Fact]
    public Task PhotoOpsEditsEachPhotoByThePromptAndBrowsesTheResults() => WithImagesServerAsync(async () =>
    {
        var vm = IOC.Container.GetInstance<AIPhotoOpsPageViewModel>();
        vm.AddImages([MakeImage("a.png", MagickFormat.Png), MakeImage("b.jpg", MagickFormat.Jpeg), Path.Combine(_folder, "notes.txt")]);
        vm.UserPrompt = "warmer light";

        await vm.ProcessAsync();

        Assert.Equal((2, "1 / 2", true, false), (vm.Outputs.Count, vm.OutputIndexDisplay, vm.CanGoNext, vm.CanGoPrevious));
        vm.NextOutputCommand.Execute(null);
        Assert.Equal((vm.Outputs[1], false), (vm.CurrentOutputPath, vm.CanGoNext));
        using var image = new MagickImage(vm.CurrentOutputPath);
        Assert.Equal((64u, 48u), (image.Width, image.Height));
    });

    [Fact]
    public async Task MediaPlayerFFControlShowsTheFrameAtTheSliderPosition()
    {
        var vm = IOC.Container.GetInstance<MediaPlayerFFControlViewModel>();
        async Task<string> NextImageAsync(string raise)
        {
            var shown = new TaskCompletionSource<string>();
            System.ComponentModel.PropertyChangedEventHandler handler = (a, b) => { if (b.PropertyName == "ImagePath") shown.TrySetResult(vm.ImagePath); };
            vm.PropertyChanged += handler;
            vm.RaisePropertyChanged(raise);
            var image = await shown.Task.WaitAsync(TimeSpan.FromSeconds(30));
            vm.PropertyChanged -= handler;
            return image;
        }
        vm.VideoPath = MakeVideo("clip.mp4");

        var first = await NextImageAsync("VideoPath");
        Assert.Equal((3000.0, true), (vm.VideoDuration, vm.HasImage));
        vm.VideoPosition.Push(2500);
        var later = await NextImageAsync("VideoPosition");

        Assert.False(File.Exists(first));
        using var frame = new MagickImage(later);
        Assert.Equal((160u, 120u), (frame.Width, frame.Height));
    }

    [Fact]
    public Task VideoCreatorMakesAVideoFromThePromptStartingFromTheImage() => WithImagesServerAsync(async () =>
    {
        var vm = IOC.Container.GetInstance<AIVideoCreatorPageViewModel>();
        Assert.False(vm.CanGenerate);
        vm.PromptText = "waves on a beach";
        vm.InputImagePath = MakeImage("beach.png", MagickFormat.Png);

        await vm.GenerateAsync();

        var info = await CLIToolBox.OpenMediaInfoFileAsync(vm.VideoPath);
        Assert.Equal((1280, 720), ((int)info.Json["streams"][0]["width"], (int)info.Json["streams"][0]["height"]));
        Assert.InRange(info.GetDuration().TotalSeconds, 3.9, 4.1);
        using var frame = new MagickImage(await CLIToolBox.ExtractVideoFrameAsync(vm.VideoPath, "png".GetTmpFileWithExtension(), TimeSpan.FromSeconds(1)));
        Assert.True(frame.GetPixels().GetPixel(640, 360).ToColor().R > 200);
    });

    /// <summary>Runs the action with the LLM stand-in (it answers with the user's message) at the LLM endpoint setting.</summary>
    static async Task WithLLMAsync(Func<Task> action)
    {
        var settings = IOC.Container.GetInstance<IAppSettings>();
        var old = settings.LLMEndpoint;
        using var llm = new LLMServiceStandIn();
        settings.LLMEndpoint = llm.Url;
        try { await action(); }
        finally { settings.LLMEndpoint = old; }
    }

    [Fact]
    public Task FFmpegAssistantRunsTheCommandTheLLMWrites() => WithLLMAsync(async () =>
    {
        var vm = IOC.Container.GetInstance<AIFFmpegPageViewModel>();
        await vm.SetFileAsync(MakeAudio("voice.wav"));
        Assert.Equal("audio", (string)vm.SelectedItem.Json["streams"][0]["codec_type"]);
        vm.UserPrompt = $"to mp3, please:\n```bash\nffmpeg -i \"{vm.ReferenceAudioPath}\" -c:a libmp3lame \"voice small.mp3\"\n```";

        await vm.GenerateCommandAsync();
        await vm.ExecuteCommandAsync();

        Assert.Equal((Path.Combine(_folder, "voice small.mp3"), "Done"), (vm.OutputFilePath, vm.ConversionStatus));
        Assert.Equal("mp3", (string)(await CLIToolBox.OpenMediaInfoFileAsync(vm.OutputFilePath)).Json["streams"][0]["codec_name"]);
    });

    [Fact]
    public async Task FFmpegAssistantRunsOnlyFFmpegCommands()
    {
        var vm = IOC.Container.GetInstance<AIFFmpegPageViewModel>();
        await vm.SetFileAsync(MakeAudio("voice.wav"));
        vm.GeneratedCommand = $"rm -rf \"{_folder}\"";

        await vm.ExecuteCommandAsync();

        Assert.Equal("Only an ffmpeg command runs here", vm.ConversionStatus);
        Assert.True(Directory.Exists(_folder));
        Assert.Equal(["ffmpeg", "-i", "a b.wav", "c"], AIFFmpegPageViewModel.SplitCommandLine("ffmpeg -i 'a b.wav' \"c\""));
    }

    [Fact]
    public Task MediaToolkitConversesAboutTheVideoAndRunsTheCommand() => WithLLMAsync(async () =>
    {
        var vm = IOC.Container.GetInstance<WhisperUI.ViewModels.AIMediaToolkitPageViewModel>();
        await vm.SetFileAsync(MakeVideo("clip.mp4"));
        Assert.Equal((true, "160x120", "10 fps", "h264"), (vm.IsVideoFile, vm.VideoResolution, vm.VideoFramerate, vm.VideoCodec));

        vm.UserPrompt = $"```\nffmpeg -i \"{vm.ReferenceAudioPath}\" -t 1 -an short.mp4\n```";
        await vm.GenerateCommandAsync();
        await vm.ExecuteCommandAsync();

        Assert.Equal(["Media", "You", "ffmpeg", "Media"], vm.ChatMessages.Select(m => m.Header));
        Assert.Equal("ffmpeg -i \"" + vm.ReferenceAudioPath + "\" -t 1 -an short.mp4", vm.ChatMessages[2].Content);
        Assert.InRange((await CLIToolBox.OpenMediaInfoFileAsync(Path.Combine(_folder, "short.mp4"))).GetDuration().TotalSeconds, 0.9, 1.1);
    });

    /// <summary>A file dropped on a page: an IStorageItem that has only its path.</summary>
    public class DroppedFile : System.Reflection.DispatchProxy
    {
        public string FilePath;

        protected override object Invoke(System.Reflection.MethodInfo method, object[] args) =>
            method.Name == "get_Path" ? FilePath : throw new NotSupportedException(method.Name);

        public static Windows.Storage.IStorageItem Of(string path)
        {
            var item = Create<Windows.Storage.IStorageItem, DroppedFile>();
            ((DroppedFile)(object)item).FilePath = path;
            return item;
        }
    }

    [Fact]
    public Task FaceFusionInTheEnhancerAndColorizerAppsRestoresOrColoursTheDroppedPhoto() => WithServerAsync(async () =>
    {
        AppGlobalSettings.IsAIPhotoVideoEnhancerApp = true;
        var vm = IOC.Container.GetInstance<StableDiffusionPageViewModel>();
        AppGlobalSettings.IsAIPhotoVideoEnhancerApp = false;
        await vm.TryAddStorageItem(DroppedFile.Of(MakeImage("old.png", MagickFormat.Png)));

        await vm.SendAsync();

        using var restored = new MagickImage(vm.UpscaledVideoPath);
        Assert.Equal((64u, 48u), (restored.Width, restored.Height));
        Assert.Contains("restoring faces", vm.Logs[0]);

        AppGlobalSettings.IsPhotoVideoColorizerApp = true;
        vm = IOC.Container.GetInstance<StableDiffusionPageViewModel>();
        AppGlobalSettings.IsPhotoVideoColorizerApp = false;
        var grey = Path.Combine(_folder, "grey.png");
        using (var image = new MagickImage(MagickColors.Gray, 64, 48)) image.Write(grey);
        await vm.TryAddStorageItem(DroppedFile.Of(grey));
        await vm.SendAsync();

        using var coloured = new MagickImage(vm.UpscaledVideoPath);
        var pixel = coloured.GetPixels().GetPixel(32, 24).ToColor();
        Assert.False(pixel.R == pixel.G && pixel.G == pixel.B, pixel.ToString());
    });

    [Fact]
    public Task PhotoGeneratorMakesAnImageOfTheChosenShapeAndKeepsItsHistory() => WithImagesServerAsync(async () =>
    {
        var vm = IOC.Container.GetInstance<AIPhotoGeneratorPageViewModel>();
        vm.PromptText = "a fox in the snow";
        vm.IsAspectRatio16x9 = true;
        vm.StylePresets[2].IsSelected = true;
        vm.SelectStylePreset("anime");
        Assert.Equal((false, "a fox in the snow, in the style of anime"), (vm.IsAspectRatio1x1, vm.FullPrompt));

        await vm.GenerateAsync();
        vm.IsAspectRatio9x16 = true;
        await vm.GenerateAsync();

        Assert.Equal([0, 1], vm.ImageHistory.Select(h => h.Index));
        vm.SelectHistoryItemCommand.Execute(1);
        using var first = new MagickImage(vm.GeneratedImagePath);
        Assert.Equal((1536u, 1024u), (first.Width, first.Height));
    });

    [Fact]
    public Task PhotoGeneratorHasTheLLMRewriteThePromptAndStylesToggle() => WithLLMAsync(async () =>
    {
        var vm = IOC.Container.GetInstance<AIPhotoGeneratorPageViewModel>();
        vm.PromptText = "a fox";
        await vm.EnhancePromptAsync();
        Assert.Equal($"[{IOC.Container.GetInstance<IAppSettings>().LLMModel}] a fox", vm.PromptText);

        // A click: the style's toggle sets its IsSelected (TwoWay binding), then StylePreset_Click runs.
        void Click(StylePresetItem style) { style.IsSelected = !style.IsSelected; vm.SelectStylePreset(style.Key); }
        var (anime, oil) = (vm.StylePresets[2], vm.StylePresetsRow2[0]);
        Click(anime);
        Click(oil);
        Assert.Equal((oil, false), (vm.SelectedStyle, anime.IsSelected));
        Click(oil);
        Assert.Null(vm.SelectedStyle);
    });

    [Fact]
    public async Task FaceFusionCutsTheRangeAndRestoresTheWholeVideo()
    {
        var vm = IOC.Container.GetInstance<StableDiffusionPageViewModel>();
        var clip = MakeVideo("clip.mp4");
        await vm.SetTargetAsync(clip);
        vm.SetTime(TimeSpan.FromSeconds(0.8));
        vm.SetTime(TimeSpan.FromSeconds(2.2));
        Assert.Equal((0.8, 2.2), (vm.StartTimeTS.TotalSeconds, vm.EndTimeTS.TotalSeconds));

        // The range starts between keyframes (one a second): the cut is the range, not from the keyframe before.
        await vm.CutTimeAsync();
        Assert.NotEqual(clip, vm.VideoPath);
        Assert.InRange(vm.EndTimeTS.TotalSeconds, 1.3, 1.5);

        await vm.RestoreTimeAsync();
        Assert.Equal((clip, 3.0), (vm.VideoPath, vm.EndTimeTS.TotalSeconds));
    }
}

// Flavour flags are process-wide: this class joins StartTests' collection (xunit's default name for it), so that the
// two never run at the same time.
[Collection("Test collection for WhisperUI.Tests.StartTests")]
public class ImagesAndVideoFlavourTests
{
    [Fact]
    public void StudioFlavoursOpenHeicShellWithTheConversionPage()
    {
        AppGlobalSettings.IsAacStudioApp = true;
        try
        {
            Assert.Equal(typeof(HeicShellPage), AppGlobalSettings.RootPageType);
            Assert.Equal(typeof(HeicConversionPage), Assert.Single(HeicShellPageViewModel.CreateMenuItems()).PageType);
        }
        finally
        {
            AppGlobalSettings.IsAacStudioApp = false;
        }
    }

    [Fact]
    public void StableDiffusionAppOpensHeicShellWithItsPages()
    {
        AppGlobalSettings.IsStableDiffusionApp = true;
        try
        {
            Assert.Equal(typeof(HeicShellPage), AppGlobalSettings.RootPageType);
            Assert.Contains(typeof(PhotoMakerPage), HeicShellPageViewModel.CreateMenuItems().Select(m => m.PageType));
            Assert.Contains(typeof(FaceFusionWebPage), HeicShellPageViewModel.CreateMenuItems().Select(m => m.PageType));
            Assert.Same(IOC.Container.GetInstance<FaceFusionWebPageViewModel>(), IOC.Container.GetInstance<FaceFusionWebPageViewModel>());
        }
        finally
        {
            AppGlobalSettings.IsStableDiffusionApp = false;
        }
    }
}
