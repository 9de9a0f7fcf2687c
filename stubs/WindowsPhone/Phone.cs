// Stand-in for the Windows Phone 8 platform (Microsoft.Phone.*, navigation, isolated storage, speech) and for the
// device itself: only the members that the app uses. What the device shows or says goes to PhoneDevice.Output; what the
// user answers, says and has set on the device comes from the host example or a test.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Xml.Linq;
using Microsoft.Phone;
using Microsoft.Phone.Controls;
using Newtonsoft.Json;

namespace Microsoft.Phone
{
    /// <summary>The device: its settings, its user, and what it shows or says.</summary>
    public static class PhoneDevice
    {
        public static Action<string> Output = Console.WriteLine;
        /// <summary>The user's answer to the next message box that asks OK or Cancel.</summary>
        public static MessageBoxResult Answer = MessageBoxResult.OK;
        /// <summary>What the user says next into the microphone.</summary>
        public static string Microphone = "";
        public static bool LightTheme;
        public static bool SpeechEngines = true;
        public static string StorageFolder = Path.Combine(AppContext.BaseDirectory, "IsolatedStore");

        /// <summary>The phone theme's resources, which app and pages fall back to.</summary>
        internal static ResourceDictionary Theme()
        {
            var theme = new ResourceDictionary(null);
            // The accent is fixed in this stub, while on a phone PhoneAccentColor follows the
            // accent the user has chosen in the settings.
            theme["PhoneAccentColor"] = Color.FromArgb(255, 27, 161, 226);
            theme["PhoneLightThemeVisibility"] = LightTheme ? Visibility.Visible : Visibility.Collapsed;
            theme["PhoneForegroundBrush"] = new SolidColorBrush(LightTheme ? Color.FromArgb(222, 0, 0, 0) : Color.FromArgb(255, 255, 255, 255));
            theme["PhoneFontFamilyNormal"] = new FontFamily("Segoe WP");
            theme["PhoneFontSizeNormal"] = 20.0;
            // These styles are empty in this stub, while the phone theme's title styles set font,
            // size and color.
            theme["PhoneTextTitle1Style"] = new Style();
            theme["PhoneTextTitle2Style"] = new Style();
            return theme;
        }
    }

    /// <summary>The phone's one UI thread: posted work runs in order on the thread that pumps it.</summary>
    public sealed class UiThread : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        int pending;

        public override void Post(SendOrPostCallback d, object state) { queue.Add(() => d(state)); }
        public override void OperationStarted() { Interlocked.Increment(ref pending); }
        public override void OperationCompleted() { Interlocked.Decrement(ref pending); queue.Add(() => { }); }

        /// <summary>Runs the action on this thread as the UI thread, then the work it starts until the app is idle.</summary>
        public void Run(Action action)
        {
            SynchronizationContext previous = Current;
            SetSynchronizationContext(this);
            try
            {
                action();
                Action work;
                while (queue.TryTake(out work, Volatile.Read(ref pending) > 0 ? 10000 : 0)) work();
            }
            finally { SetSynchronizationContext(previous); }
        }
    }
}

namespace Microsoft.Phone.Controls
{
    public enum SupportedPageOrientation { Portrait, Landscape, PortraitOrLandscape }
    public enum PageOrientation { None, Portrait, Landscape }

    public class PhoneApplicationPage : UserControl
    {
        public Shell.ApplicationBar ApplicationBar { get; set; }
        public SupportedPageOrientation SupportedOrientations { get; set; }
        public PageOrientation Orientation { get; set; }
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }
        protected internal virtual void OnNavigatedTo(NavigationEventArgs e) { }
        protected internal virtual void OnBackKeyPress(CancelEventArgs e) { }
    }

    public class PhoneApplicationFrame : ContentControl
    {
        readonly NavigationService navigationService;
        public PhoneApplicationFrame() { navigationService = new NavigationService(this); }
        public bool Navigate(Uri source) { return navigationService.Navigate(source); }

        /// <summary>The back key: the page may cancel it; else the frame goes back, or with nothing behind the app leaves (false).</summary>
        public bool UserBackKey()
        {
            var e = new CancelEventArgs();
            ((PhoneApplicationPage)Content).OnBackKeyPress(e);
            if (e.Cancel) return true;
            if (!navigationService.CanGoBack) return false;
            navigationService.GoBack();
            return true;
        }
    }
}

namespace System.Windows.Navigation
{
    public enum NavigationMode { New, Back, Forward, Refresh, Reset }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationMode NavigationMode { get; }
        internal NavigationEventArgs(NavigationMode mode) { NavigationMode = mode; }
    }

    public sealed class NavigationContext
    {
        public IDictionary<string, string> QueryString { get; } = new Dictionary<string, string>();
    }

    public sealed class JournalEntry
    {
        public Uri Source { get; }
        internal readonly PhoneApplicationPage Page;
        internal JournalEntry(Uri source, PhoneApplicationPage page) { Source = source; Page = page; }
    }

    /// <summary>The frame's navigation: pages of the app's assembly by their XAML path, and a back stack.</summary>
    public sealed class NavigationService
    {
        readonly PhoneApplicationFrame frame;
        readonly Stack<JournalEntry> backStack = new Stack<JournalEntry>();
        Uri currentSource;

        internal NavigationService(PhoneApplicationFrame frame) { this.frame = frame; }

        public bool CanGoBack { get { return backStack.Count > 0; } }

        public bool Navigate(Uri source)
        {
            string[] parts = source.OriginalString.Split(new[] { '?' }, 2);
            var page = (PhoneApplicationPage)XamlLoader.Create(Application.Current.GetType().Assembly, parts[0]);
            page.NavigationContext = new NavigationContext();
            foreach (string pair in parts.Length > 1 ? parts[1].Split('&') : new string[0])
            {
                string[] nameValue = pair.Split(new[] { '=' }, 2);
                page.NavigationContext.QueryString[nameValue[0]] = Uri.UnescapeDataString(nameValue.Length > 1 ? nameValue[1] : "");
            }
            // Navigation is synchronous in this stub: the new page is created, shown and given
            // OnNavigatedTo before Navigate returns, and the page being left gets no
            // OnNavigatingFrom or OnNavigatedFrom. On the phone, navigation completes later and
            // the page being left is told first.
            if (frame.Content != null) backStack.Push(new JournalEntry(currentSource, (PhoneApplicationPage)frame.Content));
            Show(page, source, NavigationMode.New);
            return true;
        }

        public void GoBack()
        {
            JournalEntry entry = backStack.Pop();
            Show(entry.Page, entry.Source, NavigationMode.Back);
        }

        public JournalEntry RemoveBackEntry() { return backStack.Count > 0 ? backStack.Pop() : null; }

        void Show(PhoneApplicationPage page, Uri source, NavigationMode mode)
        {
            currentSource = source;
            frame.Content = page;
            page.NavigationService = this;
            page.OnNavigatedTo(new NavigationEventArgs(mode));
            page.RaiseLoaded();
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public class ApplicationBar
    {
        /// <summary>
        /// Both flags start false in this stub, whereas a Windows Phone ApplicationBar is visible
        /// and has its menu enabled by default.
        /// </summary>
        public bool IsVisible { get; set; }
        public bool IsMenuEnabled { get; set; }
        public List<ApplicationBarMenuItem> MenuItems { get; } = new List<ApplicationBarMenuItem>();
    }

    public class ApplicationBarMenuItem
    {
        public string Text { get; set; }
        public event EventHandler Click;
        public ApplicationBarMenuItem(string text) { Text = text; }
        public void UserClick() { Click?.Invoke(this, EventArgs.Empty); }
    }

    public class ProgressIndicator
    {
        public bool IsVisible { get; set; }
        public bool IsIndeterminate { get; set; }
        public string Text { get; set; }
    }

    public static class SystemTray
    {
        static readonly DependencyProperty IsVisibleProperty = new DependencyProperty(), ProgressIndicatorProperty = new DependencyProperty();
        public static void SetIsVisible(DependencyObject element, bool isVisible) { element.SetValue(IsVisibleProperty, isVisible); }
        public static void SetProgressIndicator(DependencyObject element, ProgressIndicator indicator) { element.SetValue(ProgressIndicatorProperty, indicator); }
        public static ProgressIndicator GetProgressIndicator(DependencyObject element) { return (ProgressIndicator)element.GetValue(ProgressIndicatorProperty); }
    }
}

namespace Microsoft.Phone.Tasks
{
    public class WebBrowserTask
    {
        public Uri Uri { get; set; }
        public void Show() { PhoneDevice.Output("browser opens " + Uri); }
    }

    public class MarketplaceReviewTask
    {
        public void Show() { PhoneDevice.Output("store opens the review page of this app"); }
    }
}

namespace System.IO.IsolatedStorage
{
    /// <summary>The app's settings, kept in a file of the device's storage folder that the next start reads.</summary>
    public sealed class IsolatedStorageSettings
    {
        static IsolatedStorageSettings current;
        readonly Dictionary<string, object> values;

        IsolatedStorageSettings(Dictionary<string, object> values) { this.values = values; }

        static string FilePath { get { return Path.Combine(PhoneDevice.StorageFolder, "ApplicationSettings.json"); } }

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                // Values are read back through Json.NET as its own types, such as whole numbers as
                // long and objects as JObject, not as the types that were stored, unlike the
                // phone's settings, which restore the stored types.
                return current ?? (current = new IsolatedStorageSettings(File.Exists(FilePath)
                    ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
                    : new Dictionary<string, object>()));
            }
        }

        internal static void Reset() { current = null; }

        public object this[string key] { get { return values[key]; } set { values[key] = value; } }
        public bool Contains(string key) { return values.ContainsKey(key); }
        public void Add(string key, object value) { values.Add(key, value); }

        /// <summary>
        /// Settings reach the file only through Save in this stub, while on the phone they are also
        /// saved when the app closes.
        /// </summary>
        public void Save()
        {
            Directory.CreateDirectory(PhoneDevice.StorageFolder);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
        }
    }
}

namespace Windows.Phone.Speech.Synthesis
{
    public class VoiceInformation { }

    public static class InstalledVoices
    {
        public static IReadOnlyList<VoiceInformation> All { get { return PhoneDevice.SpeechEngines ? new[] { new VoiceInformation() } : new VoiceInformation[0]; } }
    }

    public class SpeechSynthesizer
    {
        /// <summary>
        /// The returned task is complete at once in this stub, while on the phone it completes
        /// after the text has been spoken.
        /// </summary>
        public Task SpeakTextAsync(string text)
        {
            PhoneDevice.Output("speaks: " + text);
            return Task.CompletedTask;
        }
    }
}

namespace Windows.Phone.Speech.Recognition
{
    public class SpeechRecognizerInformation { }

    public static class InstalledSpeechRecognizers
    {
        public static IReadOnlyList<SpeechRecognizerInformation> All { get { return PhoneDevice.SpeechEngines ? new[] { new SpeechRecognizerInformation() } : new SpeechRecognizerInformation[0]; } }
    }

    public class SpeechRecognitionResult { public string Text { get; internal set; } }
    public class SpeechRecognitionUIResult { public SpeechRecognitionResult RecognitionResult { get; internal set; } }

    public class SpeechRecognizerUI
    {
        /// <summary>Listens: the result is what the user says into the microphone.</summary>
        public Task<SpeechRecognitionUIResult> RecognizeWithUIAsync()
        {
            string said = PhoneDevice.Microphone;
            PhoneDevice.Microphone = "";
            PhoneDevice.Output("listens and hears: " + said);
            // This stub always gives a finished recognition with no status or confidence, while on
            // the phone the result also tells whether recognition succeeded or was cancelled.
            return Task.FromResult(new SpeechRecognitionUIResult { RecognitionResult = new SpeechRecognitionResult { Text = said } });
        }
    }
}

namespace Windows.Phone.Speech.VoiceCommands
{
    /// <summary>Installs the app's voice command file; the phone opens the app at a spoken command's target.</summary>
    public static class VoiceCommandService
    {
        static readonly Dictionary<string, XElement> commands = new Dictionary<string, XElement>();

        public static Task InstallCommandSetsFromFileAsync(Uri file)
        {
            XDocument definitions = XDocument.Load(Path.Combine(AppContext.BaseDirectory, file.AbsolutePath.TrimStart('/')));
            foreach (XElement command in definitions.Descendants().Where(e => e.Name.LocalName == "Command"))
                commands[(string)command.Attribute("Name")] = command;
            return Task.CompletedTask;
        }

        /// <summary>The page the phone opens when the user speaks an installed command with these words for its phrase topic.</summary>
        public static Uri UriFor(string commandName, string words)
        {
            XElement command = commands[commandName];
            string target = (string)command.Elements().First(e => e.Name.LocalName == "Navigate").Attribute("Target");
            string topic = Regex.Match(command.Elements().First(e => e.Name.LocalName == "ListenFor").Value, @"\{(\w+)\}").Groups[1].Value;
            // The phone's voice command URI also carries a "reco" parameter with the whole
            // recognized phrase, which this stub leaves out.
            return new Uri(target + "?voiceCommandName=" + commandName + "&" + topic + "=" + Uri.EscapeDataString(words), UriKind.Relative);
        }
    }
}
