/*
 * Drives the app's secondary pages through TextPhone commands and checks the text screen, the
 * device output collected in Said and the service queries collected in Requests. The pages covered
 * are the search history, options that persist across a new TextPhone, the info and contact links,
 * rating, and back navigation with its exit prompt.
 */
using Microsoft.Phone;
using OpenThesaurus.Resources;
using Phone;
using Xunit;

namespace Tests
{
    public class PageTests : PhoneTest
    {
        [Fact]
        public void HistoryListsSearchedTermsAndSearchesATappedOne()
        {
            TextPhone phone = Searched("Hund");
            // A second search, started with the Enter key, so that the history holds two terms in
            // order: Hund, then Regen.
            phone.Do("type txtSearchInput Regen");
            phone.Do("key txtSearchInput Enter");
            string history = phone.Do("menu " + AppResources.SearchTermHistory);

            Assert.StartsWith("== History ==\n" + AppResources.SearchTermHistory + "\n", history);
            Assert.Contains("button [Hund]\nbutton [Regen]\n", history);
            // Tapping a history entry searches it again: the input shows Hund and the first result
            // button is Hund.
            string screen = phone.Do("tap Hund");
            Assert.Contains("input txtSearchInput: \"Hund\"\nbutton btnSubmit [image Assets/search.png]\nbutton [Hund]", screen);
        }

        [Fact]
        public void OptionSwitchedOffIsLeftOutOfSearchesAndKeptAfterRestart()
        {
            var phone = new TextPhone();
            Assert.Contains("[x] " + AppResources.OptionSimilarResults + "\n[x] " + AppResources.OptionSubstringResults, phone.Do("menu " + AppResources.TitleOptions));
            // The tap toggles the checkbox, so the similar-results option now reads unchecked.
            Assert.Contains("[ ] " + AppResources.OptionSimilarResults, phone.Do("tap cbSimilarResults"));

            // A new TextPhone within the same test acts as the restart, and the option must read
            // back unchecked.
            phone = new TextPhone();
            Assert.Contains("[ ] " + AppResources.OptionSimilarResults + "\n[x] " + AppResources.OptionSubstringResults, phone.Do("menu " + AppResources.TitleOptions));
            phone.Do("back");
            phone.Do("type txtSearchInput Haus");
            phone.Do("tap btnSubmit");
            // With similar results off, the one query carries no similar parameter; compare the
            // default query in SearchTests, which ends in similar=true&substring=true.
            Assert.EndsWith("q=Haus&substring=true", Assert.Single(Requests));
        }

        [Fact]
        public void InfoShowsTextsAndOpensLinks()
        {
            var phone = new TextPhone();
            string info = phone.Do("menu " + AppResources.Info);

            Assert.Contains("== Info ==\nInfo\n" + AppResources.InfoTop + "\nlink \"www.openthesaurus.de\" -> https://www.openthesaurus.de/\n" + AppResources.CopyrightHint
                + "\nimage Assets/CopyrightData.png\nlink \"" + AppResources.Copyright1 + "\"", info);
            Assert.Contains(AppResources.InfoRepository + "\nlink \"" + AppResources.RepositoryLink + "\" -> https://repository.example/", info);
            phone.Do("tap " + AppResources.Copyright2);
            Assert.Equal("browser opens https://www.gnu.org/licenses/lgpl-2.1.html", Assert.Single(Said));
        }

        [Fact]
        public void ContactFormOpensTheBrowser()
        {
            new TextPhone().Do("menu " + AppResources.ContactForm);

            Assert.Equal("browser opens http://feedback.example/Kontaktformular.asp", Assert.Single(Said));
        }

        [Fact]
        public void RateOpensTheStore()
        {
            new TextPhone().Do("menu " + AppResources.Rate);

            Assert.Equal("store opens the review page of this app", Assert.Single(Said));
        }

        [Fact]
        public void BackReturnsWithResultsKeptAndLeavesOnlyWhenConfirmed()
        {
            TextPhone phone = Searched("Haus");
            phone.Do("menu " + AppResources.Info);

            // Back from Info returns to the search page with the earlier results still shown, and
            // no new query is sent.
            Assert.Contains("button [Bude [umgangssprachlich]]", phone.Do("back"));
            // Preloads the reply for the next message box. MessageBox.Show resets the answer to OK
            // after each OKCancel box, so the first exit question gets Cancel and keeps the app
            // open, and the second gets OK and closes it; that is two questions in all.
            phone.Do("answer Cancel");
            Assert.StartsWith("== Search ==", phone.Do("back"));
            Assert.Equal("(the app has closed)", phone.Do("back"));
            Assert.Equal(2, Said.FindAll(s => s == "message box \"" + AppResources.Question + "\": " + AppResources.ExitQuestion).Count);
            Assert.Single(Requests);
        }
    }
}
