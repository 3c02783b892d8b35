using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using P = DocumentFormat.OpenXml.Presentation;
using D = DocumentFormat.OpenXml.Drawing;
using Newtonsoft.Json.Linq;
using UglyToad.PdfPig.Writer;
using WhisperUI.Stubs;

namespace WhisperUI.Tests;

// The chat tests set the flavour flags and the LLM settings that the whole app reads: they run one at a time,
// in the collection of the start's tests, which set flavour flags too.
[Collection("Test collection for WhisperUI.Tests.StartTests")]
public class ChatTests : IDisposable
{
    static readonly LLMServiceStandIn Server = new();
    readonly string _folder = Directory.CreateTempSubdirectory("chat-tests").FullName;

    public ChatTests()
    {
        var settings = IOC.Container.GetInstance<IAppSettings>();
        settings.LLMEndpoint = Server.Url;
        settings.LLMModel = "test-model";
    }

    public void Dispose() => Directory.Delete(_folder, true);

    static Llama2ChatPageViewModel NewChat()
    {
        var vm = IOC.Container.GetInstance<Llama2ChatPageViewModel>();
        vm.LoadAsync().Wait();
        return vm;
    }

    static async Task<MessageItem> SendAsync(Llama2ChatPageViewModel vm, string text)
    {
        vm.InputMessage = text;
        await vm.SendAsync();
        return vm.Messages.Last();
    }

    static JArray SentMessages => (JArray)Server.LastRequest["messages"];

    static string TextOf(JToken message) => message["content"] is JArray parts ? (string)parts[0]["text"] : (string)message["content"];

    string WriteFile(string name, byte[] bytes)
    {
        var path = Path.Combine(_folder, name);
        File.WriteAllBytes(path, bytes);
        return path;
    }

    [Fact]
    public async Task ChatSendsTheQuestionAndStreamsTheReplyIntoTheLastMessage()
    {
        var vm = NewChat();
        Assert.True(vm.IsReady);
        var reply = await SendAsync(vm, " Hello there ");
        Assert.Equal(["Hello there", "[test-model] Hello there"], vm.Messages.Select(m => m.Message.Trim()));
        Assert.True(reply.IsSystemMessage);
        Assert.Equal("Hello there", vm.Messages[0].ToString());
        Assert.Equal("[test-model] Hello there", vm.TranslatedText);
        Assert.Equal("", vm.InputMessage);
        Assert.False(vm.IsResponding);

        await SendAsync(vm, "And again");
        Assert.Equal(["user", "assistant", "user"], SentMessages.Select(m => (string)m["role"]));

        vm.ResetCommand.Execute(null);
        Assert.Empty(vm.Messages);
        vm.InputMessage = "   ";
        await vm.SendAsync();
        Assert.Empty(vm.Messages);
    }

    [Fact]
    public async Task AddedDocumentsAreReadAndSentWithTheQuestion()
    {
        var docx = Path.Combine(_folder, "notes.docx");
        using (var word = WordprocessingDocument.Create(docx, WordprocessingDocumentType.Document))
        {
            word.AddMainDocumentPart().Document = new Document(new Body(new Paragraph(new Run(new Text("The password is swordfish.")))));
        }
        var pdf = new PdfDocumentBuilder();
        var font = pdf.AddStandard14Font(UglyToad.PdfPig.Fonts.Standard14Fonts.Standard14Font.Helvetica);
        pdf.AddPage(UglyToad.PdfPig.Content.PageSize.A4).AddText("Meeting on Tuesday", 12, new UglyToad.PdfPig.Core.PdfPoint(50, 700), font);
        var pdfPath = WriteFile("agenda.pdf", pdf.Build());
        var vm = NewChat();

        await vm.AddDocumentAsync(docx);
        await vm.AddDocumentAsync(pdfPath);
        await vm.AddDocumentAsync(WriteFile("tool.exe", [1, 2]));
        Assert.Equal(2, vm.Files.Count);
        Assert.False(vm.CanDrop);

        await SendAsync(vm, "What is the password?");
        var context = (string)SentMessages[0]["content"];
        Assert.Equal("system", (string)SentMessages[0]["role"]);
        Assert.Contains("swordfish", context);
        Assert.Contains("Meeting on Tuesday", context);

        vm.SelectedFiles = new([vm.Files[1]]);
        vm.RemoveSelectedCommand.Execute(null);
        await SendAsync(vm, "And now?");
        Assert.DoesNotContain("Tuesday", (string)SentMessages[0]["content"]);
    }

    [Fact]
    public async Task PhotosGoWithTheQuestionAsAVisionMessage()
    {
        var vm = NewChat();
        vm.AddPhoto(WriteFile("cat.png", [137, 80, 78, 71]));
        vm.AddPhoto(WriteFile("cat.txt", [1]));
        Assert.Single(vm.Photos);

        var reply = await SendAsync(vm, "What is this?");
        Assert.Equal("[test-model] (1 images) What is this?", reply.Message.Trim());
        var image = SentMessages[0]["content"].Single(p => (string)p["type"] == "image_url");
        Assert.Equal("data:image/png;base64,iVBORw==", (string)image["image_url"]["url"]);
    }

    [Fact]
    public async Task TranslationSendsOnlyTheLastMessageWithTheTargetLanguage()
    {
        AppGlobalSettings.IsSubtitleTranslatorApp = true;
        try
        {
            var vm = NewChat();
            Assert.False(string.IsNullOrEmpty(vm.TargetLanguage));
            vm.TargetLanguage = "French";
            vm.SourceLanguage = "English";
            await SendAsync(vm, "Good morning");
            await SendAsync(vm, "Good night");
            Assert.Equal(2, SentMessages.Count);
            Assert.Equal("Translate the user's text from English into French. Reply with the translation only.", (string)SentMessages[0]["content"]);
            Assert.Equal("Good night", TextOf(SentMessages[1]));
            Assert.Equal("[test-model] Good night", vm.TranslatedText);

            vm.TargetLanguageOverride = "Klingon";
            await SendAsync(vm, "Hello");
            Assert.Contains("into Klingon", (string)SentMessages[0]["content"]);
        }
        finally
        {
            AppGlobalSettings.IsSubtitleTranslatorApp = false;
        }
    }

    [Fact]
    public async Task LlamaCppServerModeAndAnUnreachableServer()
    {
        var settings = IOC.Container.GetInstance<IAppSettings>();
        using var llama = new LLMServiceStandIn();
        settings.LlamaCppServerUrl = llama.Url;
        AppGlobalSettings.UseLlamaCppServer = true;
        try
        {
            var vm = NewChat();
            Assert.Equal(llama.Url, vm.ActiveLLM);
            await SendAsync(vm, "Via llama");
            Assert.Equal("Via llama", TextOf(llama.LastRequest["messages"][0]));

            settings.LlamaCppServerUrl = "http://localhost:1/v1";
            var reply = await SendAsync(vm, "Anyone?");
            Assert.False(string.IsNullOrWhiteSpace(reply.Message));
            Assert.DoesNotContain("Anyone?", reply.Message);
            Assert.False(vm.IsResponding);
            Assert.True(vm.IsReady);
        }
        finally
        {
            AppGlobalSettings.UseLlamaCppServer = false;
        }
    }

    [Fact]
    public void ChatFlavoursOpenTheGPTShellWithTheirPages()
    {
        AppGlobalSettings.IsChatPDFApp = true;
        try
        {
            Assert.Equal(typeof(GPTShellPage), AppGlobalSettings.RootPageType);
            Assert.Equal([typeof(ChatPDFPage), typeof(AIPPTXQnAPage), typeof(AIDOCXQnAPage), typeof(AIXLSXQnAPage)], GPTShellPageViewModel.CreateMenuItems().Select(m => m.PageType));
        }
        finally
        {
            AppGlobalSettings.IsChatPDFApp = false;
        }
        AppGlobalSettings.IsSubtitleTranslatorApp = true;
        try
        {
            var menu = GPTShellPageViewModel.CreateMenuItems();
            Assert.Equal([typeof(TranslateGPTPage), typeof(TranslateProPage), typeof(AIQuickTranslatorPage), typeof(TranslatePage)], menu.Select(m => m.PageType));
            Assert.Equal("Translate", menu[0].Title);
        }
        finally
        {
            AppGlobalSettings.IsSubtitleTranslatorApp = false;
        }
        Assert.Contains(typeof(Llama2ChatPage), GPTShellPageViewModel.CreateMenuItems().Select(m => m.PageType));
    }

    [Fact]
    public async Task PresetsShippedWithTheAppHaveAPromptAndATitle()
    {
        var presets = await IOC.Container.GetInstance<QuestionsPresetsControlViewModel>().GetPresetsAsync();
        Assert.NotEmpty(presets);
        Assert.All(presets, p => Assert.False(string.IsNullOrWhiteSpace(p.prompt)));
        Assert.Equal("Explain simply", presets[0].title.Translate());
        Assert.Equal("test-model", await GPTCommon.GetCurrentModelGPTPathAsync());
    }

    [Fact]
    public void AGeneratedImageIsDownloadedUnderANameNotYetTaken()
    {
        var vm = IOC.Container.GetInstance<ChatImageBubbleControlViewModel>();
        Assert.False(vm.HasImage);
        vm.Item = new MessageItem { ImagePath = [Path.Combine(_folder, "missing.png"), WriteFile("photo.png", [1, 2, 3])] };
        var downloads = Path.Combine(_folder, "Downloads");
        Assert.Equal(Path.Combine(downloads, "photo.png"), vm.Download(downloads));
        Assert.Equal(Path.Combine(downloads, "photo (1).png"), vm.Download(downloads));
        Assert.Equal([1, 2, 3], File.ReadAllBytes(Path.Combine(downloads, "photo (1).png")));
    }

    [Fact]
    public async Task AssistantShowsEachMessageOnceComplete()
    {
        var vm = IOC.Container.GetInstance<AssistantMaxPageViewModel>();
        await vm.LoadAsync();
        var scrolled = 0;
        vm.ScrollToBottomCallback = () => scrolled++;
        vm.CurrentMessage = "Hi";
        await vm.SendAsync();
        Assert.Equal([("user", "Hi"), ("assistant", "[test-model] Hi")], vm.ChatMessages.Select(m => (m.Role, m.Content)));
        Assert.Equal(2, scrolled);
        vm.CurrentMessage = "Wait";
        var stopped = vm.SendAsync();
        vm.StopRespondingCommand.Execute(null);
        await stopped;
        vm.CurrentMessage = "Again";
        await vm.SendAsync();
        Assert.Equal(["Hi", "[test-model] Hi", "Wait", "Again", "[test-model] Again"], vm.ChatMessages.Select(m => m.Content));
        vm.ClearChatCommand.Execute(null);
        Assert.Empty(vm.ChatMessages);
    }

    [Fact]
    public async Task QuickTranslatorTranslatesIntoTheChosenLanguageAndSwaps()
    {
        var vm = IOC.Container.GetInstance<AIQuickTranslatorViewModel>();
        await vm.LoadAsync();
        Assert.Equal(Microsoft.UI.Xaml.Visibility.Collapsed, vm.LoadingOverlayVisibility);
        await vm.TranslateAsync();
        Assert.Null(vm.TranslatedText);

        vm.SourceText = "Bonjour";
        vm.TargetLanguageIndex = vm.TargetLanguages.IndexOf("German");
        await vm.TranslateAsync();
        Assert.Equal("Translate the user's text into German. Reply with the translation only.", (string)SentMessages[0]["content"]);
        Assert.Equal("[test-model] Bonjour", vm.TranslatedText);
        Assert.Equal(Microsoft.UI.Xaml.Visibility.Collapsed, vm.StopButtonVisibility);

        vm.SwapCommand.Execute(null);
        Assert.Equal(("[test-model] Bonjour", "Bonjour"), (vm.SourceText, vm.TranslatedText));
        Assert.Equal(0, vm.SourceLanguageIndex);

        vm.SourceLanguageIndex = vm.SourceLanguages.IndexOf("French");
        vm.SwapCommand.Execute(null);
        Assert.Equal(("German", "French"), (vm.SourceLanguages[vm.SourceLanguageIndex], vm.TargetLanguages[vm.TargetLanguageIndex]));
    }

    [Fact]
    public async Task SubtitleIsTranslatedLineByLineKeepingItsCuesAndConverts()
    {
        var vm = IOC.Container.GetInstance<WhisperUI.Apps.WhisperUI.TranslatePageViewModel>();
        vm.TargetLanguage = "French";
        var srt = Path.Combine(_folder, "talk.srt");
        File.WriteAllText(srt, "1\n00:00:01,000 --> 00:00:02,500\nHello\n\n2\n00:00:03,000 --> 00:00:04,000\nGoodbye\n");
        await vm.LoadFileAsync(srt);
        Assert.Equal(["Hello", "Goodbye"], vm.Items);
        Assert.False(vm.CanDrop);

        await vm.TranslateAsync();
        Assert.Equal(Path.Combine(_folder, "talk.French.srt"), vm.TranslatedPath);
        Assert.Equal("1\n00:00:01,000 --> 00:00:02,500\n[test-model] Hello\n\n2\n00:00:03,000 --> 00:00:04,000\n[test-model] Goodbye\n",
            File.ReadAllText(vm.TranslatedPath).Replace("\r\n", "\n"));
        Assert.Contains("into French", (string)SentMessages[0]["content"]);

        var vtt = vm.ConvertSubtitle();
        Assert.Equal(Path.Combine(_folder, "talk.French.vtt"), vtt);
        Assert.Equal("WEBVTT\n\n00:00:01.000 --> 00:00:02.500\n[test-model] Hello\n\n00:00:03.000 --> 00:00:04.000\n[test-model] Goodbye\n",
            File.ReadAllText(vtt).Replace("\r\n", "\n"));
    }

    [Fact]
    public async Task TranscriptJsonHasItsTextsTranslated()
    {
        var vm = IOC.Container.GetInstance<WhisperUI.Apps.WhisperUI.TranslatePageViewModel>();
        vm.TargetLanguage = "Spanish";
        vm.SuggestFile = Path.Combine(_folder, "meeting.json");
        vm.TextContent = "{\"segments\":[{\"start\":0,\"text\":\"Hi all\"},{\"start\":2,\"text\":\"Let's start\"}]}";
        Assert.Equal(["Hi all", "Let's start"], vm.Items);
        await vm.TranslateAsync();
        var saved = JObject.Parse(File.ReadAllText(Path.Combine(_folder, "meeting.Spanish.json")));
        Assert.Equal(["[test-model] Hi all", "[test-model] Let's start"], saved["segments"].Select(t => (string)t["text"]));
        Assert.Equal(2, (int)saved["segments"][1]["start"]);
        Assert.Null(vm.ConvertSubtitle());
    }

    string WriteDocx(string name, string text)
    {
        var path = Path.Combine(_folder, name);
        using var word = WordprocessingDocument.Create(path, WordprocessingDocumentType.Document);
        word.AddMainDocumentPart().Document = new Document(new Body(new Paragraph(new Run(new Text(text)))));
        return path;
    }

    [Fact]
    public async Task WordQnAAnswersFromTheDocumentAndExportsTheChat()
    {
        var vm = IOC.Container.GetInstance<AIDOCXQnAPageViewModel>();
        await vm.OpenAsync(WriteFile("old.doc", [1]));
        Assert.False(vm.IsDOCXLoaded);
        Assert.Contains(".docx", vm.StatusMessage);

        await vm.OpenAsync(WriteDocx("contract.docx", "The rent is 900 euros."));
        Assert.True(vm.IsDOCXLoaded);
        Assert.False(vm.CanAskQuestion);
        vm.CurrentQuestion = "How much is the rent?";
        await vm.AskQuestionAsync();
        Assert.Contains("The rent is 900 euros.", (string)SentMessages[0]["content"]);
        Assert.Equal(["user", "assistant"], vm.ChatMessages.Select(m => m.Role));
        Assert.Equal("[test-model] How much is the rent?", vm.ChatMessages[1].Content);
        Assert.Equal("", vm.CurrentQuestion);
        Assert.Contains("contract.docx", vm.ExportText());
        Assert.Contains("[test-model] How much is the rent?", vm.ExportText());

        vm.CurrentQuestion = "And the deposit?";
        await vm.AskQuestionAsync();
        Assert.Equal(["system", "user", "assistant", "user"], SentMessages.Select(m => (string)m["role"]));

        vm.DOCXFiles[0].RemoveCommand.Execute(null);
        Assert.False(vm.IsDOCXLoaded);
        Assert.False(vm.CanAskQuestion);
    }

    [Fact]
    public async Task PowerPointQnAReadsTheSlidesInOrder()
    {
        var path = Path.Combine(_folder, "deck.pptx");
        using (var deck = PresentationDocument.Create(path, PresentationDocumentType.Presentation))
        {
            var presentation = deck.AddPresentationPart();
            presentation.Presentation = new P.Presentation(new P.SlideIdList());
            uint id = 256;
            foreach (var text in new[] { "Q3 revenue grew 12%", "Next: hire two engineers" })
            {
                var slide = presentation.AddNewPart<SlidePart>();
                slide.Slide = new P.Slide(new P.CommonSlideData(new P.ShapeTree(new P.Shape(new P.TextBody(new D.Paragraph(new D.Run(new D.Text(text))))))));
                presentation.Presentation.SlideIdList.Append(new P.SlideId { Id = id++, RelationshipId = presentation.GetIdOfPart(slide) });
            }
        }
        var vm = IOC.Container.GetInstance<AIPPTXQnAPageViewModel>();
        await vm.OpenAsync(path);
        Assert.Equal("Q3 revenue grew 12%\nNext: hire two engineers", vm.PPTXFiles[0].Text);
        vm.CurrentQuestion = "What grew?";
        await vm.AskQuestionAsync();
        Assert.Contains("Q3 revenue grew 12%", (string)SentMessages[0]["content"]);
    }

    [Fact]
    public async Task ExcelQnAGivesEachSheetAsRowsAndReportsAnUnreachableServer()
    {
        var path = Path.Combine(_folder, "sales.xlsx");
        using (var workbook = new ClosedXML.Excel.XLWorkbook())
        {
            var sheet = workbook.AddWorksheet("Sales");
            sheet.Cell(1, 1).Value = "Month";
            sheet.Cell(1, 2).Value = "Total";
            sheet.Cell(2, 1).Value = "May";
            sheet.Cell(2, 2).Value = 1200;
            workbook.SaveAs(path);
        }
        var vm = IOC.Container.GetInstance<AIXLSXQnAPageViewModel>();
        await vm.OpenAsync(path);
        Assert.Equal("## Sales\nMonth\tTotal\nMay\t1200\n", vm.XLSXFiles[0].Text.Replace("\r\n", "\n"));

        var settings = IOC.Container.GetInstance<IAppSettings>();
        settings.LLMEndpoint = "http://localhost:1/v1";
        try
        {
            vm.CurrentQuestion = "Total in May?";
            await vm.AskQuestionAsync();
            Assert.Equal(["user", "tool"], vm.ChatMessages.Select(m => m.Role));
            Assert.False(vm.IsBusy);
        }
        finally
        {
            settings.LLMEndpoint = Server.Url;
        }
    }

    [Fact]
    public async Task AskTubeAnswersFromTheVideosCaptions()
    {
        var vm = IOC.Container.GetInstance<AIAskTubePageViewModel>();
        vm.YouTubeUrl = "not a video";
        Assert.False(vm.CanLoadVideo);
        vm.YouTubeUrl = "https://www.youtube.com/watch?v=dQw4w9WgXcQ";
        Assert.True(vm.CanLoadVideo);

        vm.SetVideo(vm.YouTubeUrl, "Baking bread", "Chef · 00:10:00", "A recipe", "[00:00:05] Use 500 grams of flour");
        Assert.True(vm.IsVideoLoaded);
        vm.CurrentQuestion = "How much flour?";
        await vm.AskQuestionAsync();
        Assert.Contains("[00:00:05] Use 500 grams of flour", (string)SentMessages[0]["content"]);
        Assert.True(vm.ChatMessages[0].IsUserMessage);

        vm.SetVideo(vm.YouTubeUrl, "Silent film", "", "", "");
        Assert.Empty(vm.ChatMessages);
        Assert.Equal("This video has no captions: answers come from its title and description.", vm.StatusMessage);
    }

    [Fact]
    public async Task ImageQnASendsThePictureWithEachQuestion()
    {
        var vm = IOC.Container.GetInstance<AIImageQnAPageViewModel>();
        vm.Question = "What is it?";
        Assert.False(vm.CanAskQuestion);
        vm.SelectedImagePath = WriteFile("dog.jpg", [255, 216, 255]);
        Assert.False(vm.CanDrop);
        await vm.AskQuestionAsync();
        Assert.Equal("[test-model] (1 images) What is it?", vm.Conversation[1].Content);
        vm.Question = "What colour?";
        await vm.AskQuestionAsync();
        Assert.Equal(["user", "assistant", "user"], SentMessages.Select(m => (string)m["role"]));
        Assert.Equal("data:image/jpeg;base64,/9j/", (string)SentMessages[2]["content"][1]["image_url"]["url"]);

        vm.ClearImageCommand.Execute(null);
        Assert.Empty(vm.Conversation);
        Assert.True(vm.CanDrop);
    }

    [Fact]
    public async Task SpreadsheetGeneratorWritesTheTableTheAIReturns()
    {
        var vm = IOC.Container.GetInstance<AIXLSXGeneratorPageViewModel>();
        await vm.AddPathsAsync([WriteFile("notes.txt", "Costs: rent 900, food 300"u8.ToArray()), WriteFile("tool.exe", [1])]);
        Assert.Single(vm.InputFiles);
        Assert.False(vm.CanGenerate);

        vm.GenerationInstructions = "Tabulate the costs";
        await vm.GenerateAsync();
        Assert.False(vm.HasGeneratedXlsx);
        Assert.Equal("The AI's answer holds no table.", vm.StatusMessage);

        await vm.AddPathsAsync([WriteFile("table.json", System.Text.Encoding.UTF8.GetBytes(
            "{\"sheets\":[{\"name\":\"Costs\",\"columns\":[\"Item\",\"Euros\"],\"rows\":[[\"rent\",900],[\"food\",300]]}]}"))]);
        await vm.GenerateAsync();
        Assert.True(vm.CanSave);
        Assert.Contains("Costs: rent 900, food 300", TextOf(SentMessages[1]));
        Assert.Equal("## Costs\nItem\tEuros\nrent\t900\nfood\t300\n", SpreadsheetText.Read(vm.GeneratedXlsxPath).Replace("\r\n", "\n"));
        File.Delete(vm.GeneratedXlsxPath);
    }

    [Fact]
    public async Task OrganizerMovesTheChosenFilesAsPlannedAndUndoes()
    {
        var desk = Directory.CreateDirectory(Path.Combine(_folder, "Desk")).FullName;
        File.WriteAllText(Path.Combine(desk, "cat.png"), "c");
        File.WriteAllText(Path.Combine(desk, "report.pdf"), "r");
        File.WriteAllText(Path.Combine(desk, "song.mp3"), "s");
        Directory.CreateDirectory(Path.Combine(desk, "Pictures"));
        File.WriteAllText(Path.Combine(desk, "Pictures", "cat.png"), "older");
        var vm = IOC.Container.GetInstance<AIDesktopOrganizerPageViewModel>();
        vm.SelectedFolderPath = desk;
        await vm.ScanAsync();
        Assert.Equal([("cat.png", "Images"), ("report.pdf", "Documents"), ("song.mp3", "Music")], vm.ScannedFiles.Select(f => (f.FileName, f.Category)));

        // The stand-in LLM answers with the user's words, so the plan is written in the instruction.
        vm.UserInstruction = "{\"summary\":\"Tidy\",\"operations\":[{\"file\":\"cat.png\",\"destination\":\"Pictures\",\"reason\":\"photo\"},"
            + "{\"file\":\"report.pdf\",\"destination\":\"Work/2026\"},{\"file\":\"song.mp3\",\"destination\":\"../Outside\"},{\"file\":\"ghost.txt\",\"destination\":\"X\"}]}";
        await vm.GeneratePlanAsync();
        Assert.Contains("cat.png, Images", TextOf(SentMessages[1]));
        Assert.Equal(["cat.png", "report.pdf"], vm.PlannedOperations.Select(o => o.FileName));
        Assert.Equal("Tidy", vm.PlanSummary);

        vm.PlannedOperations[1].IsSelected = false;
        vm.ExecutePlan();
        Assert.Equal("done", vm.PlannedOperations[0].Status);
        Assert.Equal("c", File.ReadAllText(Path.Combine(desk, "Pictures", "cat (1).png")));
        Assert.True(File.Exists(Path.Combine(desk, "report.pdf")));
        Assert.True(vm.CanUndo);

        vm.UndoLast();
        Assert.Equal("c", File.ReadAllText(Path.Combine(desk, "cat.png")));
        Assert.Equal("older", File.ReadAllText(Path.Combine(desk, "Pictures", "cat.png")));
        Assert.False(vm.CanUndo);

        // A file moved out of a sub-folder that is gone by the undo goes back into it, made again.
        vm.IncludeSubfolders = true;
        await vm.ScanAsync();
        vm.UserInstruction = "{\"summary\":\"Old\",\"operations\":[{\"file\":\"Pictures/cat.png\",\"destination\":\"Old\"}]}";
        await vm.GeneratePlanAsync();
        vm.ExecutePlan();
        Directory.Delete(Path.Combine(desk, "Pictures"));
        vm.UndoLast();
        Assert.Equal("older", File.ReadAllText(Path.Combine(desk, "Pictures", "cat.png")));
    }

    [Fact]
    public async Task CocktailsAreSearchedBrowsedAndDiscussed()
    {
        var vm = IOC.Container.GetInstance<AICocktailsEssentialsPageViewModel>();
        await vm.LoadAsync();
        Assert.Equal(8, vm.FilteredCocktails.Count);
        Assert.Equal("Mojito", vm.SelectedCocktail.Title);

        vm.SearchText = "ginger";
        Assert.Equal(["Moscow Mule"], vm.FilteredCocktails.Select(c => c.Title));
        Assert.Equal("Moscow Mule", vm.SelectedCocktail.Title);
        vm.SearchText = "lime";
        Assert.Equal("4 of 4", vm.CocktailCountText);
        vm.NextCocktailCommand.Execute(null);
        Assert.Equal("Mojito", vm.SelectedCocktail.Title);
        vm.PreviousCocktailCommand.Execute(null);
        vm.PreviousCocktailCommand.Execute(null);
        Assert.Equal("Daiquiri", vm.SelectedCocktail.Title);
        vm.NextCocktailCommand.Execute(null);
        vm.NextCocktailCommand.Execute(null);

        vm.FlipCardCommand.Execute(null);
        Assert.True(vm.SelectedCocktail.IsFlipped);
        vm.UserMessage = "Can I use brown sugar?";
        await vm.SendMessageAsync();
        Assert.Contains("looking at the Mojito", (string)SentMessages[0]["content"]);
        Assert.Equal("[test-model] Can I use brown sugar?", vm.ChatMessages[1].Content);
        Assert.False(vm.IsAIThinking);
    }

    [Fact]
    public async Task CurrencyConverterConvertsTheTypedArithmeticAtTheSourcesRates()
    {
        var settings = IOC.Container.GetInstance<IAppSettings>();
        using var server = new LocalServer();
        server.Add("/latest/USD", "application/json", "{\"base_code\":\"USD\",\"time_last_update_utc\":\"Thu, 10 Dec 2026\",\"rates\":{\"EUR\":0.5,\"GBP\":0.25,\"JPY\":100,\"CNY\":5,\"BTC\":0.00001}}");
        settings.CurrencyRatesUrl = server.Url + "/latest/USD";
        settings.CurrencyRatesCache = null;
        settings.DisplayedCurrencyCodes = ["EUR", "USD", "JPY", "BTC"];
        var vm = IOC.Container.GetInstance<AICurrencyPageViewModel>();
        await vm.LoadAsync();
        Assert.Equal(["EUR", "USD", "JPY", "BTC"], vm.DisplayedCurrencies.Select(c => c.Code));
        Assert.Equal("Thu, 10 Dec 2026", vm.LastUpdateText);
        Assert.Equal("127.0.0.1", vm.DataSourceText);

        var eur = vm.DisplayedCurrencies[0];
        eur.IsSelected = true;
        eur.Amount = "10+2*5-";
        Assert.Equal(["10+2*5-", "40", "4000", "0.0004"], vm.DisplayedCurrencies.Select(c => c.Amount));
        eur.Amount = "1/0";
        Assert.Equal("", vm.DisplayedCurrencies[1].Amount);

        vm.RemoveCurrencyCommand.Execute(vm.DisplayedCurrencies[3]);
        Assert.Equal(["EUR", "USD", "JPY"], settings.DisplayedCurrencyCodes);
        Assert.Contains("\"EUR\":0.5", settings.CurrencyRatesCache);

        var picker = new CurrencySelectionDialogViewModel();
        vm.FillSelection(picker);
        picker.Initialize();
        picker.ToggleCurrency(picker.FiatCurrencies.Single(c => c.Code == "GBP"));
        Assert.Equal(["USD", "EUR", "GBP", "JPY"], picker.GetSelectedCurrencyCodes());
        Assert.Equal([eur], vm.DisplayedCurrencies.Where(c => c.IsSelected));

        vm.UserMessage = "Is the euro strong?";
        await vm.SendMessageAsync();
        Assert.Contains("1 USD = 0.5 EUR, 1 USD = 1 USD, 1 USD = 100 JPY", (string)SentMessages[0]["content"]);
        Assert.Equal("[test-model] Is the euro strong?", vm.ChatMessages[1].Content);
    }

    [Fact]
    public async Task SqlBuilderGeneratesFromTheSchemaRunsAndExports()
    {
        var db = Path.Combine(_folder, "shop.db");
        using (var setup = new Microsoft.Data.Sqlite.SqliteConnection($"Data Source={db};Pooling=False"))
        {
            setup.Open();
            using var command = setup.CreateCommand();
            command.CommandText = "CREATE TABLE people (name TEXT, age INTEGER); INSERT INTO people VALUES ('Ann', 41), ('Bo', 29), ('Cy, Jr', NULL);";
            command.ExecuteNonQuery();
        }
        var settings = IOC.Container.GetInstance<IAppSettings>();
        settings.SqlProvider = "SQLite";
        settings.SqlConnectionString = $"Data Source={db};Pooling=False";
        var vm = IOC.Container.GetInstance<AISQLQueryBuilderPageViewModel>();
        Assert.Equal("SQLite: shop.db", vm.ConnectionDisplayText);
        vm.SetQueryTypeCommand.Execute("SELECT");
        vm.NaturalLanguageQuery = "```sql\nSELECT name, age FROM people ORDER BY age\n```";
        await vm.GenerateSQLAsync();
        Assert.True(vm.IsConnectionSuccessful);
        Assert.Contains("people: CREATE TABLE people (name TEXT, age INTEGER)", (string)SentMessages[0]["content"]);
        Assert.Equal("SELECT name, age FROM people ORDER BY age", vm.GeneratedSQL);
        Assert.Equal(1, vm.ChatHistoryCount);

        await vm.ExecuteSQLAsync();
        Assert.Equal("3 rows", vm.ResultsStatus);
        Assert.Equal("name   | age\n-------+-----\nCy, Jr | NULL\nBo     | 29\nAnn    | 41\n", vm.QueryResultsText.Replace("\r\n", "\n"));
        vm.ExportCsv(Path.Combine(_folder, "r.csv"));
        Assert.Equal(["name,age", "\"Cy, Jr\",", "Bo,29", "Ann,41"], File.ReadAllLines(Path.Combine(_folder, "r.csv")));
        vm.ExportJson(Path.Combine(_folder, "r.json"));
        Assert.Equal(41, (int)JArray.Parse(File.ReadAllText(Path.Combine(_folder, "r.json")))[2]["age"]);
        vm.ExportExcel(Path.Combine(_folder, "r.xlsx"));
        Assert.StartsWith("## Results\nname\tage\nCy, Jr\nBo\t29", SpreadsheetText.Read(Path.Combine(_folder, "r.xlsx")).Replace("\r\n", "\n"));

        vm.GeneratedSQL = "UPDATE people SET age = age + 1 WHERE age IS NOT NULL";
        await vm.ExecuteSQLAsync();
        Assert.Equal("2 rows changed", vm.ResultsStatus);
        Assert.False(vm.HasQueryResults);
        vm.GeneratedSQL = "SELECT x FROM nowhere";
        await vm.ExecuteSQLAsync();
        Assert.Equal("The query failed", vm.ResultsStatus);
        Assert.Contains("nowhere", vm.QueryResultsText);
    }

    [Fact]
    public async Task SqlBuilderReadsAPostgreSQLSchemaForTheAI()
    {
        using var postgres = new PostgresServer();
        var settings = IOC.Container.GetInstance<IAppSettings>();
        settings.SqlProvider = "PostgreSQL";
        settings.SqlConnectionString = $"Host=127.0.0.1;Port={postgres.Port};Username=postgres;Database=postgres;Pooling=false";
        var vm = IOC.Container.GetInstance<AISQLQueryBuilderPageViewModel>();
        Assert.Equal($"PostgreSQL: postgres@127.0.0.1", vm.ConnectionDisplayText);
        vm.GeneratedSQL = "CREATE TABLE people (name text, age integer)";
        await vm.ExecuteSQLAsync();
        vm.NaturalLanguageQuery = "```sql\nSELECT count(*) AS n FROM people\n```";
        await vm.GenerateSQLAsync();
        Assert.Contains("people: name text, age integer", (string)SentMessages[0]["content"]);
        await vm.ExecuteSQLAsync();
        Assert.Equal("1 rows", vm.ResultsStatus);
    }

    [Fact]
    public async Task PowerShellAssistantRunsTheProposedCommand()
    {
        var vm = IOC.Container.GetInstance<AIPowerShellPageViewModel>();
        // The stand-in LLM answers with the user's words: the task carries the command in a code block.
        vm.UserInput = "Multiply\n```powershell\nWrite-Output (6*7); Write-Error 'careful'\n```";
        await vm.GenerateCommandAsync();
        Assert.Contains("PowerShell 7", (string)SentMessages[0]["content"]);
        Assert.Equal("Write-Output (6*7); Write-Error 'careful'", vm.GeneratedCommand);
        Assert.True(vm.ShowCommandPreview);

        await vm.ExecuteCommandAsync();
        Assert.False(vm.ShowCommandPreview);
        Assert.Equal(["user", "assistant", "tool"], vm.ChatMessages.Select(m => m.Role));
        Assert.StartsWith("42", vm.ChatMessages[2].Content);
        Assert.Contains("careful", vm.ChatMessages[2].Content);
        Assert.True(vm.IsNotBusy);
    }

    static void Run(string program, params string[] arguments)
    {
        using var process = System.Diagnostics.Process.Start(program, arguments);
        process.WaitForExit();
        Assert.Equal(0, process.ExitCode);
    }

    static int FreePort() => TestSetup.FreePort();

    [Fact]
    public async Task SshAssistantRunsTheProposedCommandOnTheHost()
    {
        // Debian's openssh-server on this machine, with its own host key, and a user with a new password (CI runs as root).
        const string user = "chatsshtest";
        var password = Guid.NewGuid().ToString("N");
        Run("/bin/sh", "-c", $"id {user} >/dev/null 2>&1 || useradd -M -d /tmp -s /bin/sh {user}; echo '{user}:{password}' | chpasswd");
        var key = Path.Combine(_folder, "host_key");
        Run("ssh-keygen", "-q", "-t", "ed25519", "-N", "", "-f", key);
        var port = FreePort();
        var config = Path.Combine(_folder, "sshd_config");
        File.WriteAllLines(config, [$"Port {port}", "ListenAddress 127.0.0.1", $"HostKey {key}", "PasswordAuthentication yes",
            "KbdInteractiveAuthentication no", "UsePAM no", "StrictModes no", $"PidFile {_folder}/sshd.pid", $"AllowUsers {user}"]);
        Directory.CreateDirectory("/run/sshd");
        using var sshd = System.Diagnostics.Process.Start("/usr/sbin/sshd", ["-D", "-e", "-f", config]);
        try
        {
            var vm = IOC.Container.GetInstance<AISSHPageViewModel>();
            vm.UserInput = "who am I";
            await vm.GenerateCommandAsync();
            Assert.Equal("Connect to a host first.", vm.ChatMessages.Single().Content);

            (vm.SSHHost, vm.SSHPort, vm.SSHUsername, vm.SSHPassword) = ("127.0.0.1", port, user, "wrong");
            for (var i = 0; i < 50 && !vm.ChatMessages.Last().Content.Contains("denied"); i++)
            {
                await vm.ConnectAsync();
                await Task.Delay(100);
            }
            Assert.False(vm.IsConnected);
            vm.SSHPassword = password;
            await vm.ConnectAsync();
            Assert.True(vm.IsConnected);
            Assert.Equal("Disconnect", vm.ConnectButtonText);

            vm.UserInput = "Greet\n```sh\necho hi from $(whoami); ls /nowhere\n```";
            await vm.GenerateCommandAsync();
            Assert.Contains("Linux server reached over SSH", (string)SentMessages[0]["content"]);
            await vm.ExecuteCommandAsync();
            Assert.StartsWith("hi from chatsshtest", vm.ChatMessages.Last().Content);
            Assert.Contains("/nowhere", vm.ChatMessages.Last().Content);
            vm.Disconnect();
            Assert.True(vm.IsNotConnected);
        }
        finally
        {
            sshd.Kill();
            sshd.WaitForExit();
        }
    }

    [Fact]
    public async Task ConversationStyleSetsTheChatsTemperature()
    {
        var settings = IOC.Container.GetInstance<IAppSettings>();
        try
        {
            var styles = IOC.Container.GetInstance<ConversationStyleControlViewModel>();
            await styles.LoadAsync();
            styles.MenuItems[0].Selected = true;
            Assert.Equal(1.0f, settings.LLMTemperature);
            await SendAsync(NewChat(), "Write a poem");
            Assert.Equal(1.0, (double)Server.LastRequest["temperature"]);
            styles.DisplayConfigCommand.Execute(null);
            Assert.Equal([true, false, false], styles.MenuItems.Select(m => m.IsOpen));
        }
        finally
        {
            settings.LLMTemperature = null;
        }
    }

    [Fact]
    public async Task TheChosenTranscriptionProfileIsTheModelFasterWhisperRuns()
    {
        var profiles = IOC.Container.GetInstance<ModelStyleControlViewModel>();
        await profiles.LoadAsync();
        var page = IOC.Container.GetInstance<FasterWhisperPageViewModel>();
        try
        {
            ConversationStyleMenuItem chosen = null;
            profiles.MenuItemSelected += (s, item) => chosen = item;
            profiles.MenuItems[2].Selected = true;
            profiles.MenuItems[0].Selected = true;
            Assert.Equal([true, false, false], profiles.MenuItems.Select(m => m.Selected));
            Assert.Same(profiles.MenuItems[0], chosen);
            Assert.Equal(("tiny", 0), (AppGlobalSettings.FasterWhisperModelName, AppGlobalSettings.FasterWhisperProfileID));
            page.InputFiles.Clear();
            page.Commands.Clear();
            page.InputFiles.Add(WriteFile("notes.wav", [1, 2, 3]));
            await page.GenerateAsync();
            Assert.Contains("--model tiny", page.Commands.Single());
        }
        finally
        {
            page.InputFiles.Clear();
            page.Commands.Clear();
            page.Messages.Clear();
            (AppGlobalSettings.FasterWhisperModelName, AppGlobalSettings.FasterWhisperProfileID) = ("small", 1);
        }
    }

    [Fact]
    public async Task DictationOnTheChatWritesTheLinesHeardIntoTheMessage()
    {
        var dictation = IOC.Container.GetInstance<DictationPageViewModel>();
        dictation.ResetCommand.Execute(null);
        var wav = Path.Combine(_folder, "spoken.wav");
        System.Diagnostics.Process.Start("espeak-ng", new[] { "-w", wav, "Good morning everybody." }).WaitForExit();
        dictation.SelectedItem = new AudioDevice { Id = wav, IsFile = true };
        var vm = IOC.Container.GetInstance<Llama2ChatPageViewModel>();
        vm.InputMessage = "Note:";
        await vm.RecordAsync();
        Assert.True(vm.HasDictationPageViewModel);
        Assert.NotEmpty(dictation.Texts);
        Assert.Equal("Note: " + string.Join(" ", dictation.Texts), vm.InputMessage);
        Assert.False(vm.IsRecording);
    }

    [Fact]
    public async Task ChatStatusBarShowsTheModelInUseAndTheAppsLastMessage()
    {
        var bar = IOC.Container.GetInstance<WhisperU.GPTStatusBarControlViewModel>();
        await bar.LoadAsync();
        Assert.Equal("test-model", bar.ConnectionDownload);
        IOC.Container.GetInstance<IMessageHub>().Publish("Model ready");
        Assert.Equal("Model ready", bar.Message);
    }
}
