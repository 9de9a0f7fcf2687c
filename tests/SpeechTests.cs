/*
 * Checks text-to-speech on result rows, German dictation in the search box, the hidden microphone
 * in other cultures or the message shown without speech engines, and starting the app from voice
 * commands.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone;
using OpenThesaurus.Resources;
using Phone;
using Xunit;

namespace Tests
{
    public class SpeechTests : PhoneTest
    {
        [Fact]
        public void SpeakButtonSpeaksItsRow()
        {
            // Row 4 speaks its term and its bracketed note on separate lines, and nothing else is
            // output.
            Searched("Haus").Do("tap ttsButtonInRow_4");

            Assert.Equal("speaks: Bude\n[umgangssprachlich]", Assert.Single(Said));
        }

        [Fact]
        public void DictationInGermanSearchesWhatWasSaid()
        {
            // The German culture shows the microphone button, and the light theme picks the black
            // icons.
            CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
            PhoneDevice.LightTheme = true;
            var phone = new TextPhone();
            Assert.Contains("button btnStt [image Assets/microphoneBlack.png]\ninput txtSearchInput", phone.Screen());
            // With the microphone shown, the input sits in grid column 1 and spans one column.
            Assert.Equal(1, Grid.GetColumn((FrameworkElement)phone.Find("txtSearchInput")));
            Assert.Equal(1, Grid.GetColumnSpan((FrameworkElement)phone.Find("txtSearchInput")));

            // Preloads what dictation hears; the trailing full stop is dropped before the term is
            // searched.
            phone.Do("say Auto.");
            string screen = phone.Do("tap btnStt");

            Assert.Contains("input txtSearchInput: \"Auto\"", screen);
            Assert.Contains("q=Auto&", Assert.Single(Requests));
            Assert.Contains("ttsButtonInRow_0 [image Assets/transport.play.black.png]", screen);
        }

        [Fact]
        public void MicrophoneStaysHiddenInAnotherCulture()
        {
            CultureInfo.CurrentUICulture = new CultureInfo("en-US");

            Assert.DoesNotContain("btnStt", new TextPhone().Screen());
        }

        [Fact]
        public void WithoutSpeechEnginesTheAppSaysSo()
        {
            CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
            TextPhone phone = Searched("Haus");
            phone.Do("speech off");
            // With the engines off, both the speak button and the microphone give an info box, and
            // dictation sends no second query.
            phone.Do("tap ttsButtonInRow_0");
            phone.Do("tap btnStt");

            Assert.Equal(new[] {
                "message box \"" + AppResources.MessageBoxTitleInfo + "\": " + AppResources.MessageNoTextToSpeechEngineAvailable,
                "message box \"" + AppResources.MessageBoxTitleInfo + "\": " + AppResources.MessageNoSpeechToTextEngineAvailable }, Said);
            Assert.Single(Requests);
        }

        [Fact]
        public void VoiceCommandOpensTheSearchForTheDictatedTerm()
        {
            // Starting from a voice command searches the dictated term, and back closes the app at
            // once instead of asking.
            var phone = new TextPhone("voice ShowSynonyms Katze");

            Assert.Contains("input txtSearchInput: \"Katze\"\nbutton btnSubmit [image Assets/search.png]\nbutton [Katze]", phone.Screen());
            Assert.Equal("(the app has closed)", phone.Do("back"));
        }

        [Theory]
        [InlineData("/Search.xaml?voiceCommandName=OpenApp&dictatedSearchTerms=Katze")]
        [InlineData("voice ShowSynonyms")]
        public void OtherVoiceCommandOrEmptyTermOnlyOpensThePage(string start)
        {
            // An OpenApp command, even with a term, or ShowSynonyms without a term only opens the
            // empty search page and sends no query.
            Assert.Contains("input txtSearchInput: \"\"", new TextPhone(start).Screen());
            Assert.Empty(Requests);
        }
    }
}
