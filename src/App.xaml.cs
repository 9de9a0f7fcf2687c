using System;
using System.Windows;
using Microsoft.Phone.Controls;
using Windows.Phone.Speech.Recognition;
using Windows.Phone.Speech.Synthesis;
using Windows.Phone.Speech.VoiceCommands;

namespace OpenThesaurus
{
    public partial class App : Application
    {
        /// <summary>
        /// Search address of the synonym service; the escaped term follows. The environment variable
        /// THESAURUS_API_URL overrides it.
        /// </summary>
        public static readonly string API_URL = Environment.GetEnvironmentVariable("THESAURUS_API_URL")
            ?? "https://www.openthesaurus.de/synonyme/search?format=application/json&q=";
        public const string API_PARAMETER_SIMILARWORDS = "&similar=true";
        public const string API_PARAMETER_SUBSTRING = "&substring=true";
        /// <summary>
        /// The API version the service reports and the data model in DAOs/Search.cs follows.
        /// </summary>
        public const string API_VERSION = "0.2";

        public static PhoneApplicationFrame RootFrame { get; private set; }

        public SpeechSynthesizer textToSpeechSynthesizer;
        public SpeechRecognizerUI speechToTextControl;

        /// <summary>
        /// Whether the device has a speech engine for text to speech, asked each time.
        /// </summary>
        public bool TtsAvailable
        {
            get { return InstalledVoices.All.Count > 0; }
        }

        /// <summary>
        /// Whether the device has a speech recognizer, asked each time.
        /// </summary>
        public bool SttAvailable
        {
            get { return InstalledSpeechRecognizers.All.Count > 0; }
        }

        /// <summary>
        /// Constructor: loads the resources, creates the root frame, the speech engines and installs the voice commands.
        /// </summary>
        public App()
        {
            InitializeComponent();

            RootFrame = new PhoneApplicationFrame();
            RootVisual = RootFrame;

            textToSpeechSynthesizer = new SpeechSynthesizer();
            speechToTextControl = new SpeechRecognizerUI();

            installVoiceCommands();
        }

        /// <summary>
        /// Installs the voice commands, so that "ShowSynonyms" opens the search page with the dictated term.
        /// </summary>
        private async void installVoiceCommands()
        {
            try
            {
                await VoiceCommandService.InstallCommandSetsFromFileAsync(new Uri("ms-appx:///VoiceCommandDefinition.xml"));
            }
            catch (Exception) { }
        }
    }
}
