/*
 * Checks the search page: its start screen, a search's request and result lists, tapping results,
 * the double-tap reset, the two-character minimum and how service failures are reported.
 */
using System;
using Microsoft.Phone.Shell;
using OpenThesaurus.Resources;
using Phone;
using Xunit;

namespace Tests
{
    public class SearchTests : PhoneTest
    {
        [Fact]
        public void StartShowsTheSearchPage()
        {
            // With the input empty, the submit button is disabled and dimmed, and the textual hint
            // shows below it.
            Assert.Equal("== Search ==\nimage Assets/Logo.png\nSynonyme\ninput txtSearchInput: \"\"\n"
                + "button btnSubmit [image Assets/search.png] (disabled) (dimmed)\n" + AppResources.TextualHint + "\n"
                + "menu: Verlauf | Optionen | Kontaktformular | Bewerten | Info\n", new TextPhone().Screen());
        }

        [Fact]
        public void SearchShowsSynonymsSimilarAndSubstringTerms()
        {
            var phone = new TextPhone();
            bool? progressWhileLoading = null;
            var answer = Service.Answer;
            // Wraps the recorded answer to sample the progress indicator while the request is in
            // flight; after the answer arrives the screen shows no progress line.
            Service.Answer = query => { progressWhileLoading = SystemTray.GetProgressIndicator(phone.Page).IsVisible; return answer(query); };

            phone.Do("type txtSearchInput Haus");
            string screen = phone.Do("tap btnSubmit");

            // The slash in the format value is escaped as %2f, and both similar and substring
            // results are asked for by default.
            Assert.Equal("format=application%2fjson&q=Haus&similar=true&substring=true", Assert.Single(Requests));
            Assert.True(progressWhileLoading);
            Assert.DoesNotContain("(progress", screen);
            // Each synonym row has a speak button named after its row number, here row 1 after
            // Gebäude.
            Assert.Contains("button [Gebäude]\nbutton ttsButtonInRow_1 [image Assets/transport.play.png]\n", screen);
            Assert.Contains("button [Bude [umgangssprachlich]]\n", screen);
            Assert.Contains(AppResources.MessageSimilarResults + "\nbutton [Laus]\n", screen);
            Assert.Contains(AppResources.MessageSubStringResults + "\nbutton [Wohnhaus]\n", screen);
            Assert.DoesNotContain(AppResources.TextualHint, screen);
            Assert.Contains("button btnSubmit [image Assets/search.png]\n", screen);
        }

        [Fact]
        public void UnknownWordShowsNoResultLabelAndSimilarTerms()
        {
            var phone = new TextPhone();
            phone.Do("type txtSearchInput Hous");
            // Enter in the input searches just as the button does; Hous has no direct result, so
            // no row gets a speak button.
            string screen = phone.Do("key txtSearchInput Enter");

            Assert.Contains(AppResources.MessageNoDirectResultsFound + "\n" + AppResources.MessageSimilarResults + "\nbutton [Haus]\n", screen);
            Assert.DoesNotContain("ttsButtonInRow", screen);
        }

        [Fact]
        public void TappingAResultSearchesItsTerm()
        {
            TextPhone phone = Searched("Haus");
            string screen = phone.Do("tap Bude");

            Assert.Contains("input txtSearchInput: \"Bude\"", screen);
            // Requests[1] is the second query, the one sent by tapping the result.
            Assert.Contains("q=Bude&", Requests[1]);
            Assert.Contains("button [Buch]", screen);
        }

        [Theory]
        [InlineData("Haus", "Maus (Tier)", "Maus")]
        [InlineData("jubeln", "(sich) freuen", "(sich) freuen")]
        public void TappedTermIsCutAtItsFirstBracketUnlessItStartsWithOne(string search, string tapped, string searched)
        {
            // Maus (Tier) is cut at its first bracket and searched as Maus, while (sich) freuen
            // starts with a bracket and is searched whole.
            Assert.Contains("input txtSearchInput: \"" + searched + "\"", Searched(search).Do("tap " + tapped));
        }

        [Fact]
        public void DoubleTapResetsThePage()
        {
            TextPhone phone = Searched("Haus");
            string screen = phone.Do("doubletap txtSearchInput");

            Assert.Contains("input txtSearchInput: \"\"\nbutton btnSubmit [image Assets/search.png] (disabled) (dimmed)\n" + AppResources.TextualHint + "\nmenu", screen);
        }

        [Fact]
        public void FewerThanTwoCharactersSearchNothing()
        {
            var phone = new TextPhone();
            phone.Do("type txtSearchInput H");
            // With one character, Enter sends nothing and the button stays disabled, so UserTap
            // refuses the tap and the device output records it.
            phone.Do("key txtSearchInput Enter");
            phone.Do("tap btnSubmit");

            Assert.Empty(Requests);
            Assert.Contains("btnSubmit takes no tap", Said);
        }

        [Fact]
        public void ServiceErrorsAreReported()
        {
            var phone = new TextPhone();
            phone.Do("type txtSearchInput Haus");
            var answer = Service.Answer;

            // Three failures in turn: a thrown exception gives the network error, a non-JSON body
            // gives the internal error, and a changed apiVersion gives only a warning.
            Service.Answer = query => throw new InvalidOperationException();
            phone.Do("tap btnSubmit");
            Service.Answer = query => "<html>kein JSON</html>";
            phone.Do("tap btnSubmit");
            Service.Answer = query => answer(query).Replace("\"apiVersion\":\"0.2\"", "\"apiVersion\":\"0.3\"");
            string screen = phone.Do("tap btnSubmit");

            Assert.Equal(new[] {
                "message box \"" + AppResources.MessageBoxTitleInfo + "\": " + AppResources.MessageNetworkError,
                "message box \"" + AppResources.MessageBoxTitleInfo + "\": " + AppResources.MessageInternalError,
                "message box \"" + AppResources.MessageBoxTitleWarning + "\": " + AppResources.MessageApiChanged }, Said);
            // Despite the apiVersion warning, the results of that last answer are still shown.
            Assert.Contains("button [Gebäude]", screen);
        }
    }
}
