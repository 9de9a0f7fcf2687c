// Host example: a text-mode phone. It starts the app at the manifest's start page (or at a URI, or by a voice command
// given at start), passes the user's actions to it, and shows the page as text. The phone's part and no more.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Microsoft.Phone;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Windows.Phone.Speech.VoiceCommands;

namespace Phone
{
    public class TextPhone
    {
        readonly UiThread uiThread = new UiThread();
        public PhoneApplicationFrame Frame { get; private set; }
        public bool Closed { get; private set; }
        public PhoneApplicationPage Page { get { return (PhoneApplicationPage)Frame.Content; } }

        /// <summary>Starts the app; start is null (the manifest's start page), a URI, or "voice COMMAND WORDS".</summary>
        public TextPhone(string start = null)
        {
            uiThread.Run(() =>
            {
                new OpenThesaurus.App();
                Frame = (PhoneApplicationFrame)Application.Current.RootVisual;
                Frame.Navigate(StartUri(start));
            });
        }

        static Uri StartUri(string start)
        {
            if (start == null)
            {
                XDocument manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "WMAppManifest.xml"));
                return new Uri("/" + (string)manifest.Descendants("DefaultTask").First().Attribute("NavigationPage"), UriKind.Relative);
            }
            string[] words = start.Split(new[] { ' ' }, 3);
            return words[0] == "voice" ? VoiceCommandService.UriFor(words[1], words.Length > 2 ? words[2] : "") : new Uri(start, UriKind.Relative);
        }

        /// <summary>Passes one action of the user to the app, waits until it is idle, and returns the page as text.</summary>
        public string Do(string action)
        {
            string[] words = action.Split(new[] { ' ' }, 3);
            string rest = action.Substring(words[0].Length).Trim();
            uiThread.Run(() =>
            {
                switch (words[0])
                {
                    case "type": ((TextBox)Find(words[1])).Text = words.Length > 2 ? words[2] : ""; break;
                    case "tap": if (!Find(rest).UserTap()) PhoneDevice.Output(rest + " takes no tap"); break;
                    case "doubletap": Find(rest).UserDoubleTap(); break;
                    case "key": Find(words[1]).UserKeyDown((Key)Enum.Parse(typeof(Key), words[2])); break;
                    case "menu": Page.ApplicationBar.MenuItems.First(item => item.Text == rest).UserClick(); break;
                    case "say": PhoneDevice.Microphone = rest; break;
                    case "speech": PhoneDevice.SpeechEngines = rest == "on"; break;
                    case "answer": PhoneDevice.Answer = (MessageBoxResult)Enum.Parse(typeof(MessageBoxResult), rest, true); break;
                    case "back": Closed = !Frame.UserBackKey(); break;
                    default: throw new InvalidOperationException("unknown action " + words[0]);
                }
            });
            return Screen();
        }

        IEnumerable<UIElement> Shown(UIElement element)
        {
            return element.Visibility == Visibility.Collapsed ? Enumerable.Empty<UIElement>() : new[] { element }.Concat(element.VisualChildren.SelectMany(Shown));
        }

        /// <summary>The shown element with this name, or the first button whose text (or its first line) is this.</summary>
        public UIElement Find(string nameOrText)
        {
            return Shown(Page).FirstOrDefault(e => (e as FrameworkElement)?.Name == nameOrText)
                ?? Shown(Page).OfType<ButtonBase>().FirstOrDefault(b => Label(b) == nameOrText || Label(b).Split('\n')[0] == nameOrText)
                ?? throw new InvalidOperationException("nothing shown is called " + nameOrText);
        }

        static string Label(ContentControl control)
        {
            if (control.Content is TextBlock) return ((TextBlock)control.Content).Text;
            if (control.Content is Image) return "image " + ((BitmapImage)((Image)control.Content).Source).UriSource;
            return control.Content as string ?? "";
        }

        /// <summary>The page as text: its texts, inputs, buttons, check boxes, links, images, progress and menu.</summary>
        public string Screen()
        {
            if (Closed) return "(the app has closed)";
            var screen = new StringBuilder("== " + Page.GetType().Name + " ==\n");
            ProgressIndicator progress = SystemTray.GetProgressIndicator(Page);
            if (progress != null && progress.IsVisible) screen.AppendLine("(progress: " + progress.Text + ")");
            Write(Page, screen);
            if (Page.ApplicationBar != null) screen.AppendLine("menu: " + string.Join(" | ", Page.ApplicationBar.MenuItems.Select(item => item.Text)));
            return screen.ToString();
        }

        static void Write(UIElement element, StringBuilder screen)
        {
            if (element.Visibility == Visibility.Collapsed) return;
            string state = (element is Control && !((Control)element).IsEnabled ? " (disabled)" : "") + (element.Opacity < 1 ? " (dimmed)" : "");
            if (element is CheckBox) screen.AppendLine((((CheckBox)element).IsChecked == true ? "[x] " : "[ ] ") + Label((CheckBox)element));
            else if (element is HyperlinkButton) screen.AppendLine("link \"" + Label((HyperlinkButton)element) + "\" -> " + ((HyperlinkButton)element).NavigateUri);
            else if (element is ButtonBase) screen.AppendLine(("button " + ((ButtonBase)element).Name).TrimEnd() + " [" + Label((ButtonBase)element).Replace("\n", " ") + "]" + state);
            else if (element is TextBox) screen.AppendLine("input " + ((TextBox)element).Name + ": \"" + ((TextBox)element).Text + "\"");
            else if (element is TextBlock) { if (((TextBlock)element).Text != "") screen.AppendLine(((TextBlock)element).Text); }
            else if (element is Image) screen.AppendLine("image " + ((BitmapImage)((Image)element).Source)?.UriSource);
            else foreach (UIElement child in element.VisualChildren) Write(child, screen);
        }
    }

    static class Program
    {
        /// <summary>Options: --light (light theme), --no-speech (no speech engines); then the start URI or voice command.</summary>
        static void Main(string[] args)
        {
            PhoneDevice.LightTheme = args.Contains("--light");
            PhoneDevice.SpeechEngines = !args.Contains("--no-speech");
            string start = string.Join(" ", args.Where(a => !a.StartsWith("--")));
            var phone = new TextPhone(start == "" ? null : start);
            Console.WriteLine(phone.Screen());
            string line;
            while (!phone.Closed && (line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "") continue;
                Console.WriteLine("> " + line.Trim());
                try { Console.WriteLine(phone.Do(line.Trim())); }
                catch (InvalidOperationException e) { Console.WriteLine(e.Message); }
            }
        }
    }
}
