/*
 * Runs the thesaurus search page: a term that is typed, dictated, passed in by a voice command or
 * tapped in the results is sent to the backend with a WebClient, and the JSON reply becomes rows
 * of bordered buttons in gridContent. getTranslationFromBackend builds the request URL from the
 * term and the stored options, shows a progress indicator and starts the download.
 * DownloadStringCompleted parses the reply, lays out synonym rows with speech buttons, then hint
 * rows followed by similar and substring term rows, and records the term in a static history list.
 * Tapping a result term strips its bracketed metadata and searches again, while a speech button
 * finds its term through the row number in its name. The submit button is enabled only for two or
 * more characters, disabled while a download runs and enabled again when it ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using OpenThesaurus.DAOs;
using OpenThesaurus.Resources;
using Newtonsoft.Json;
using Microsoft.Phone.Tasks;
using System.Windows.Navigation;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Scheduler;
using Windows.Phone.Speech.Recognition;
using Windows.Phone.Speech.Synthesis;
using System.Globalization;

namespace OpenThesaurus
{
    public partial class Search : PhoneApplicationPage
    {
        /// <summary>
        /// The cast application object, read for the speech engines and their availability flags;
        /// it is null if the running application is not of type App.
        /// </summary>
        private App currentApp = Application.Current as App;
        /// <summary>
        /// Created anew for each request in getTranslationFromBackend and hidden again in
        /// DownloadStringCompleted, so this field is the link between starting a request and
        /// finishing it.
        /// </summary>
        private ProgressIndicator progressIndicator;
        /// <summary>
        /// Static and internal, so the list lasts as long as the process and outlives page
        /// instances. Entries are added only after a reply has been parsed, and an entry is skipped
        /// if exactly the same string is already in the list.
        /// </summary>
        internal static List<string> searchTermHistory = new List<string>();
        /// <summary>
        /// Static and shared by all page instances; it is set in the constructor and read when
        /// choosing between the dark and light icons for the speech and playback buttons.
        /// </summary>
        private static bool lightThemeActive;
        /// <summary>
        /// Loaded from isolated storage when the page is loaded; the request builder reads the same
        /// settings directly from storage.
        /// </summary>
        private Options searchOptions;

        /// <summary>
        /// Constructor: Builds up the graphical user interface.
        /// </summary>
        public Search()
        {
            // Must run first, because every later step touches controls or the application bar
            // defined in the page markup.
            InitializeComponent();

            // Menu items are added here in code, and the order of the Add calls below is the order
            // in which they appear in the menu.
            initializeAppBarMenuItems();
            updateSubmitButtonStatus();
            initializeContentGridColumns();
            // This runs in the constructor, before the Loaded handler, so the theme flag is
            // already set when showWhiteOrDarkSttIcon reads it.
            checkForLightBackgroundTheme();

            searchOptions = new Options();
        }

        /// <summary>
        /// Handles navigation by voice command and searches for the dictated term.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Lets the base page finish its navigation handling before the query string is
            // inspected.
            base.OnNavigatedTo(e);

            // Only a fresh or refreshed navigation is handled, so returning to the page with the
            // back key does not run the dictated search a second time.
            if (e.NavigationMode == NavigationMode.New || e.NavigationMode == NavigationMode.Refresh)
            {
                // grab incoming URI
                string recoUriString, commandNameString, dictatedString;
                // TryGetValue leaves a missing key as null, so a normal launch without voice
                // parameters fails the command-name check below and does nothing.
                NavigationContext.QueryString.TryGetValue("reco", out recoUriString);
                NavigationContext.QueryString.TryGetValue("voiceCommandName", out commandNameString);
                NavigationContext.QueryString.TryGetValue("dictatedSearchTerms", out dictatedString);

                // Acts only on the ShowSynonyms command with non-empty dictated text. Emptying the
                // back stack makes CanGoBack false, so the next back press reaches the exit
                // question in OnBackKeyPress.
                if (commandNameString == "ShowSynonyms" && !string.IsNullOrEmpty(dictatedString))
                {
                    // remove voice recognition stuff
                    while (NavigationService.RemoveBackEntry() != null);

                    // search for result
                    txtSearchInput.Text = dictatedString;
                    // The text box is filled first because DownloadStringCompleted adds
                    // txtSearchInput.Text to the history, not the term that was passed in.
                    getTranslationFromBackend(dictatedString);
                }
            }
        }

        /// <summary>
        /// Backkey handler exits application if there is no more page in history.
        /// </summary>
        /// <param name="e">Key press event arguments</param>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // Pages further back in the history are left to the normal back navigation; only the
            // last page asks before the app closes.
            if (!NavigationService.CanGoBack)
            {
                MessageBoxResult result = MessageBox.Show(AppResources.ExitQuestion, AppResources.Question, MessageBoxButton.OKCancel);

                // Cancel keeps the app open; OK leaves the event alone, so the default back action
                // closes the app.
                if (result.Equals(MessageBoxResult.Cancel))
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Checks if the light background theme is active.
        /// </summary>
        private void checkForLightBackgroundTheme()
        {
            // Reads the phone theme resource, which is Visible only when the light theme is in
            // use.
            lightThemeActive = ((Visibility)this.Resources["PhoneLightThemeVisibility"] == Visibility.Visible);
        }

        /// <summary>
        /// Initializes the items in appBarMenu
        /// </summary>
        private void initializeAppBarMenuItems()
        {
            // Each item's label comes from the localized resources.
            ApplicationBarMenuItem appBarMenuItemHistory = new ApplicationBarMenuItem(AppResources.SearchTermHistory);
            appBarMenuItemHistory.Click += appBarHistory_Click;

            ApplicationBarMenuItem appBarMenuItemOptions = new ApplicationBarMenuItem(AppResources.TitleOptions);
            appBarMenuItemOptions.Click += appBarOptions_Click;

            ApplicationBarMenuItem appBarMenuItemCotactForm = new ApplicationBarMenuItem(AppResources.ContactForm);
            appBarMenuItemCotactForm.Click += appBarContactForm_Click;

            ApplicationBarMenuItem appBarMenuItemRating = new ApplicationBarMenuItem(AppResources.Rate);
            appBarMenuItemRating.Click += appBarRating_Click;

            ApplicationBarMenuItem appBarMenuItemInfo = new ApplicationBarMenuItem(AppResources.Info);
            appBarMenuItemInfo.Click += appBarInfo_Click;

            // Menu order: history, options, contact form, rating, info.
            this.ApplicationBar.MenuItems.Add(appBarMenuItemHistory);
            this.ApplicationBar.MenuItems.Add(appBarMenuItemOptions);
            this.ApplicationBar.MenuItems.Add(appBarMenuItemCotactForm);
            this.ApplicationBar.MenuItems.Add(appBarMenuItemRating);
            this.ApplicationBar.MenuItems.Add(appBarMenuItemInfo);
        }

        /// <summary>
        /// Called from the Loaded handler only when speech recognition is available.
        /// </summary>
        private void prepareStt()
        {
            // The microphone button appears only when the UI culture is exactly "de-DE"; any other
            // culture, including other German variants, keeps the text box at its default layout.
            if (CultureInfo.CurrentUICulture.Name == "de-DE")
            {
                this.btnStt.Visibility = Visibility.Visible;
                // Moves the text box into column 1 with a span of 1, which frees the rest of the
                // row for the microphone button made visible just above.
                Grid.SetColumn(this.txtSearchInput, 1);
                Grid.SetColumnSpan(this.txtSearchInput, 1);

                showWhiteOrDarkSttIcon();
            }
        }

        /// <summary>
        /// Adds columns in gridContent to set a standard column widths for the table layout.
        /// </summary>
        private void initializeContentGridColumns()
        {
            // gridContent gets two columns: column 0 holds the term buttons and column 1 holds the
            // speech buttons; hint and non-synonym rows span both.
            ColumnDefinition gridCol1 = new ColumnDefinition();
            ColumnDefinition gridCol2 = new ColumnDefinition();
            // Star widths split the grid width in the ratio 80 to 20, so on a 480-pixel-wide grid
            // the columns are 384 and 96 pixels.
            gridCol1.Width = new System.Windows.GridLength(80, GridUnitType.Star);
            gridCol2.Width = new System.Windows.GridLength(20, GridUnitType.Star);

            // These definitions are added once, in the constructor; later rendering adds rows
            // only.
            this.gridContent.ColumnDefinitions.Add(gridCol1);
            this.gridContent.ColumnDefinitions.Add(gridCol2);
        }

        /// <summary>
        /// Checks the new text while writting in search_textbox
        /// </summary>
        private void txtSearchInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            updateSubmitButtonStatus();
        }

        /// <summary>
        /// Checks the submit button if there are more or less 2 characters in serach textbox
        /// </summary>
        private void updateSubmitButtonStatus()
        {
            // With fewer than two characters the button is off: "a" disables it and "ab" enables
            // it. The Enter key handler applies the same threshold.
            if (txtSearchInput.Text.Length < 2)
            {
                disableSubmitButton();
            }
            else
            {
                enableSubmitButton();
            }
        }

        /// <summary>
        /// Enables the submit button for search
        /// </summary>
        private void enableSubmitButton()
        {
            // Full opacity together with IsEnabled marks the button as usable.
            btnSubmit.IsEnabled = true;
            btnSubmit.Opacity = 1;
        }

        /// <summary>
        /// Disables the submit button for search.
        /// </summary>
        private void disableSubmitButton()
        {
            // The lowered opacity is the visual cue that searching is not possible right now.
            btnSubmit.IsEnabled = false;
            btnSubmit.Opacity = 0.33;
        }

        /// <summary>
        /// Gets the translation result from openThesaurus backend
        /// </summary>
        /// <param name="searchTerm">The search term to translate from backend</param>
        private void getTranslationFromBackend(string searchTerm)
        {
            // The catch below only covers failures while the request is being set up, such as a
            // URI that cannot be built; a failure of the download itself arrives later in e.Error.
            try
            {
                // The term is trimmed and escaped as query data before it is appended to the base
                // address, so spaces, umlauts and reserved characters such as "&" and "#" reach the
                // service encoded. An empty term still produces a request. The submit button guards
                // against that, but voice input and term buttons do not.
                string openThesaurusUrl = App.API_URL + Uri.EscapeDataString(searchTerm.Trim());

                // combine text similarresults/substringresults results from isolated storage in Options
                if (IsolatedStorageSettings.ApplicationSettings.Contains(Options.OPTION_SIMILAR_RESULTS) && IsolatedStorageSettings.ApplicationSettings[Options.OPTION_SIMILAR_RESULTS] != null
                        && IsolatedStorageSettings.ApplicationSettings[Options.OPTION_SIMILAR_RESULTS].ToString().ToLower() == "true")
                {
                    // An option counts as on when its stored value, turned into a string and
                    // lowercased, equals "true", so a stored bool true and the string "True" both
                    // qualify. The parameters are appended after the escaped term.
                    openThesaurusUrl += App.API_PARAMETER_SIMILARWORDS;
                }

                // The substring option is checked on its own, so both parameters can be appended,
                // the similar-words one first.
                if (IsolatedStorageSettings.ApplicationSettings.Contains(Options.OPTION_SUBSTRING_RESULTS) && IsolatedStorageSettings.ApplicationSettings[Options.OPTION_SUBSTRING_RESULTS] != null
                        && IsolatedStorageSettings.ApplicationSettings[Options.OPTION_SUBSTRING_RESULTS].ToString().ToLower() == "true")
                {
                    openThesaurusUrl += App.API_PARAMETER_SUBSTRING;      
                }

                // configure and start progress indicator
                progressIndicator = new ProgressIndicator
                {
                    IsVisible = true,
                    IsIndeterminate = true,
                    Text = AppResources.ProgressIndicatorText
                };
                // A fresh indicator replaces any earlier one on the page and is stored in the
                // field so that the completion handler can hide it.
                SystemTray.SetProgressIndicator(this, progressIndicator);

                // configure and start WebClient
                var client = new WebClient
                {
                    Headers = {
                        [HttpRequestHeader.UserAgent] = 
                        "Mozilla/5.0 (compatible; MSIE; Windows Phone; Trident; IEMobile; ARM; Touch;)"
                    }
                };

                // Each search uses its own WebClient, and both handlers below are attached to that
                // client only.
                client.DownloadStringAsync(new Uri(openThesaurusUrl));
                client.DownloadStringCompleted += DownloadStringCompleted;
                client.DownloadProgressChanged += DownloadProgressChanged;
            }
            catch (Exception)
            {
                MessageBox.Show(AppResources.MessageNetworkError, AppResources.MessageBoxTitleInfo, MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Handles the event for changing the download progress.
        /// </summary>
        private void DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            // Keeps the button disabled while data is arriving; DownloadStringCompleted enables it
            // again when the request finishes, whatever the result.
            disableSubmitButton();
        }

        /// <summary>
        /// Handles the event for downloading the data.
        /// </summary>
        /// <param name="sender">The sender of the download event.</param>
        /// <param name="e">Provides data for the DownloadStringCompleted event.</param>
        private void DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // Hidden first, on every completion path, including errors and cancellation.
            progressIndicator.IsVisible = false;

            // Only a reply with no error that was not cancelled is rendered; anything else shows
            // the network error and leaves the earlier results as they were.
            if (e.Error == null && !e.Cancelled)
            {
                // Removes all earlier result elements. OnTtsButtonClicked depends on synonym
                // elements starting again at child index 0.
                gridContent.Children.Clear();
                // tableRow counts term rows (synonym, similar and substring) and, for synonyms,
                // also names the speech buttons.
                int tableRow = 0;
                // noResultRow counts rows that hold no term, namely the no-result label and the
                // two hints. Each element goes in row tableRow + noResultRow.
                int noResultRow = 0;

                try
                {
                    // scroll to top
                    this.scrollViewerContent.ScrollToVerticalOffset(0);

                    // parse whole backend JSON and check if result is valid (no error)
                    DAOs.Search backendTranslation = JsonConvert.DeserializeObject<DAOs.Search>(e.Result);
                    // A different API version only produces a warning; parsing and rendering go on
                    // regardless.
                    if (backendTranslation.metaData.apiVersion != App.API_VERSION)
                    {
                        MessageBox.Show(AppResources.MessageApiChanged, AppResources.MessageBoxTitleWarning, MessageBoxButton.OK);
                    }

                    // brush for border
                    SolidColorBrush brush = new SolidColorBrush((Color)Application.Current.Resources["PhoneAccentColor"]);

                    // result found?
                    if (backendTranslation.synsets.Count > 0)
		            {
                        Button clickableSynonymButton = null;
                        Border clickableSynonymBorder = null;
                        Button btnTextToSpeech = null;
                        Image ttsControlImage = null;

                        // load tts button image
                        BitmapImage ttsControlImageSource = null;
                        // A single image source is picked for the theme and shared by every speech
                        // button created below: black on a light background, the default icon
                        // otherwise.
                        if (lightThemeActive)
                        {
                            ttsControlImageSource = new BitmapImage(new Uri("Assets/transport.play.black.png", UriKind.RelativeOrAbsolute));
                        }
                        else
                        {
                            ttsControlImageSource = new BitmapImage(new Uri("Assets/transport.play.png", UriKind.RelativeOrAbsolute));
                        }

                        // iterate synonym page layout elements
                        foreach (Synset synset in backendTranslation.synsets)
                        {
                            foreach (Term term in synset.terms)
                            {
                                // build up dynamic synonym/meta data elements on page with extracted JSON object
                                clickableSynonymBorder = new Border();
                                // Every term sits in a rounded border in the accent colour; one
                                // brush object is shared by all the borders.
                                clickableSynonymBorder.CornerRadius = new CornerRadius(25);
                                clickableSynonymBorder.BorderBrush = brush;
                                clickableSynonymBorder.BorderThickness = new Thickness(3, 3, 3, 3);
                                clickableSynonymBorder.Margin = new Thickness(0, 0, 0, 10);

                                // init dynamic tts button
                                ttsControlImage = new Image();
                                // Each button needs its own Image control, because a UI element
                                // can have only one parent, even though the bitmap is shared.
                                ttsControlImage.Source = ttsControlImageSource;

                                btnTextToSpeech = new Button();
                                btnTextToSpeech.Content = ttsControlImage;
                                // The row number is written into the name, for example
                                // "ttsButtonInRow_3" for the fourth synonym, and
                                // OnTtsButtonClicked parses it back to find the matching term.
                                btnTextToSpeech.Name = "ttsButtonInRow_" + tableRow;
                                btnTextToSpeech.BorderThickness = new Thickness(1, 1, 1, 1);
                                btnTextToSpeech.Click += OnTtsButtonClicked;
                                btnTextToSpeech.VerticalAlignment = VerticalAlignment.Center;
                                btnTextToSpeech.HorizontalAlignment = HorizontalAlignment.Center;
                                btnTextToSpeech.Margin = new Thickness(0,0,0,10);

                                // When a term has a level, it is added on a new line in square
                                // brackets, for example "Term\n[level]".
                                // removeMetaDataFromSearchTerm later cuts the text at that "[".
                                string levelInformationForUI = "";
                                if (term.level != null)
                                {
                                    levelInformationForUI = "\n[" + term.level + "]";
                                }

                                TextBlock termLabel = new TextBlock();
                                // The label shows the term text as received, including any
                                // parenthesised note.
                                termLabel.Text = term.term + levelInformationForUI;
                                termLabel.TextAlignment = TextAlignment.Center;
                                termLabel.TextWrapping = TextWrapping.Wrap;
                                termLabel.HorizontalAlignment = HorizontalAlignment.Stretch;
                                termLabel.VerticalAlignment = VerticalAlignment.Stretch;

                                clickableSynonymButton = new Button();
                                clickableSynonymButton.HorizontalAlignment = HorizontalAlignment.Stretch;
                                clickableSynonymButton.VerticalAlignment = VerticalAlignment.Stretch;
                                clickableSynonymButton.BorderThickness = new Thickness(0, 0, 0, 0);
                                clickableSynonymButton.Click += OnTermButtonClicked;
                                clickableSynonymButton.Content = termLabel;

                                clickableSynonymBorder.Child = clickableSynonymButton;
                        		// Each term gets its own auto-height row, so a term that wraps
                        		// makes only its own row taller.
                        		RowDefinition row = new RowDefinition();
                                row.Height = new GridLength(0, GridUnitType.Auto);
                                gridContent.RowDefinitions.Add(row);
                                // The border is added before the speech button, so for synonym row
                                // n the border is child 2n and the button is child 2n+1.
                                // OnTtsButtonClicked relies on this order.
                                this.gridContent.Children.Add(clickableSynonymBorder);
                                clickableSynonymBorder.SetValue(Grid.RowProperty, tableRow);
                                clickableSynonymBorder.SetValue(Grid.ColumnProperty, 0);

                                this.gridContent.Children.Add(btnTextToSpeech);
                                btnTextToSpeech.SetValue(Grid.RowProperty, tableRow);
                                btnTextToSpeech.SetValue(Grid.ColumnProperty, 1);

                                // Advanced once per term across all synsets, so rows stay
                                // continuous when there are several synsets.
                                tableRow++;
                            }
                        }
                    }
                    else
                    {
                        // Shown instead of synonyms when the synsets list is empty; it takes row 0
                        // across both columns, since tableRow is still 0.
                        TextBlock noResultsLabel = new TextBlock();
                        noResultsLabel.Text = AppResources.MessageNoDirectResultsFound;
                        noResultsLabel.TextAlignment = TextAlignment.Center;
                        noResultsLabel.VerticalAlignment = VerticalAlignment.Top;
                        noResultsLabel.FontSize = 35;
                        noResultsLabel.Margin = new Thickness(0, 25, 0, 0);
                        noResultsLabel.TextWrapping = TextWrapping.Wrap;
                        RowDefinition row = new RowDefinition();
                        row.Height = new GridLength(0, GridUnitType.Auto);
                        gridContent.RowDefinitions.Add(row);
                        this.gridContent.Children.Add(noResultsLabel);
                        Grid.SetRow(noResultsLabel, tableRow);
                        Grid.SetColumn(noResultsLabel, 0);
                        Grid.SetColumnSpan(noResultsLabel, 2);

                        // Counts the label as a non-term row, so the hints and terms that follow
                        // start at row 1.
                        noResultRow++;
                    }

                    // similar results?
                    if(backendTranslation.similarterms != null && backendTranslation.similarterms.Count > 0)
                    {
                        // show hint for similar results
                        TextBlock similarTermsHint = new TextBlock();
                        // For example, 3 synonyms give tableRow 3 and noResultRow 0, so this hint
                        // takes row 3 and the similar terms take rows 4 onward.
                        similarTermsHint.Text = AppResources.MessageSimilarResults;
                        similarTermsHint.TextAlignment = TextAlignment.Center;
                        similarTermsHint.VerticalAlignment = VerticalAlignment.Top;
                        similarTermsHint.FontSize = 35;
                        similarTermsHint.Margin = new Thickness(0, 50, 0, 25);
                        similarTermsHint.TextWrapping = TextWrapping.Wrap;
                        RowDefinition rowSimilarTermsHint = new RowDefinition();
                        rowSimilarTermsHint.Height = new GridLength(0, GridUnitType.Auto);
                        gridContent.RowDefinitions.Add(rowSimilarTermsHint);
                        this.gridContent.Children.Add(similarTermsHint);
                        // The row index is the sum of both counters, which puts the hint just
                        // after whatever was placed before it.
                        Grid.SetRow(similarTermsHint, tableRow + noResultRow);
                        Grid.SetColumn(similarTermsHint, 0);
                        Grid.SetColumnSpan(similarTermsHint, 2);
                        // Incremented before the similar terms are placed, so the first of them
                        // lands in the row after the hint.
                        noResultRow++;

                        // add similar terms
                        Button clickableSimilarTermButton = null;
                        Border clickableSimilarBorder = null;                       

                        // Similar terms get no speech button and span both columns; their clicks
                        // go through the same handler as synonyms.
                        foreach (Similarterm similarTerm in backendTranslation.similarterms)
                        {
                            clickableSimilarBorder = new Border();
                            clickableSimilarBorder.CornerRadius = new CornerRadius(25);
                            clickableSimilarBorder.BorderBrush = brush;
                            clickableSimilarBorder.BorderThickness = new Thickness(3, 3, 3, 3);
                            clickableSimilarBorder.Margin = new Thickness(0, 0, 0, 10);

                            TextBlock termLabel = new TextBlock();
                            termLabel.Text = similarTerm.term;
                            termLabel.TextAlignment = TextAlignment.Center;
                            termLabel.TextWrapping = TextWrapping.Wrap;
                            termLabel.HorizontalAlignment = HorizontalAlignment.Stretch;
                            termLabel.VerticalAlignment = VerticalAlignment.Stretch;

                            clickableSimilarTermButton = new Button();
                            clickableSimilarTermButton.HorizontalAlignment = HorizontalAlignment.Stretch;
                            clickableSimilarTermButton.VerticalAlignment = VerticalAlignment.Stretch;
                            clickableSimilarTermButton.BorderThickness = new Thickness(0, 0, 0, 0);
                            clickableSimilarTermButton.Click += OnTermButtonClicked;
                            clickableSimilarTermButton.Content = termLabel;

                            clickableSimilarBorder.Child = clickableSimilarTermButton;
                            RowDefinition row = new RowDefinition();
                            row.Height = new GridLength(0, GridUnitType.Auto);
                            gridContent.RowDefinitions.Add(row);
                            this.gridContent.Children.Add(clickableSimilarBorder);
                            // Continuing the example, with tableRow 3 and noResultRow 1 the first
                            // similar term goes in row 4 and the second in row 5.
                            clickableSimilarBorder.SetValue(Grid.RowProperty, tableRow + noResultRow);
                            clickableSimilarBorder.SetValue(Grid.ColumnProperty, 0);
                            // Spanning both columns lets the border use the full width, since this
                            // row has no speech button.
                            clickableSimilarBorder.SetValue(Grid.ColumnSpanProperty, 2);

                            // Shares the term counter with synonyms, so the substring section
                            // below continues after the last similar term.
                            tableRow++;
                        }
                    }

                    // substring results?
                    if (backendTranslation.substringterms != null && backendTranslation.substringterms.Count > 0)
                    {
                        // show hint for substring results
                        TextBlock substringTermsHint = new TextBlock();
                        // Following the example, after two similar terms tableRow is 5 and
                        // noResultRow is 1, so this hint takes row 6.
                        substringTermsHint.Text = AppResources.MessageSubStringResults;
                        substringTermsHint.TextAlignment = TextAlignment.Center;
                        substringTermsHint.VerticalAlignment = VerticalAlignment.Top;
                        substringTermsHint.FontSize = 35;
                        substringTermsHint.Margin = new Thickness(0, 50, 0, 25);
                        substringTermsHint.TextWrapping = TextWrapping.Wrap;
                        RowDefinition rowSubstringTermsHint = new RowDefinition();
                        rowSubstringTermsHint.Height = new GridLength(0, GridUnitType.Auto);
                        gridContent.RowDefinitions.Add(rowSubstringTermsHint);
                        this.gridContent.Children.Add(substringTermsHint);
                        // Uses the same row sum as the similar-terms hint, so it follows either
                        // synonyms or similar terms, whichever came last.
                        Grid.SetRow(substringTermsHint, tableRow + noResultRow);
                        Grid.SetColumn(substringTermsHint, 0);
                        Grid.SetColumnSpan(substringTermsHint, 2);
                        noResultRow++;

                        // add substring terms
                        Button clickableSubstringTermButton = null;
                        Border clickableSubstringBorder = null;

                        // Laid out the same way as similar terms: full-width border, no speech
                        // button, and a click starts a new search.
                        foreach (Substringterm substringTerm in backendTranslation.substringterms)
                        {
                            clickableSubstringBorder = new Border();
                            clickableSubstringBorder.CornerRadius = new CornerRadius(25);
                            clickableSubstringBorder.BorderBrush = brush;
                            clickableSubstringBorder.BorderThickness = new Thickness(3, 3, 3, 3);
                            clickableSubstringBorder.Margin = new Thickness(0, 0, 0, 10);

                            TextBlock termLabel = new TextBlock();
                            termLabel.Text = substringTerm.term;
                            termLabel.TextAlignment = TextAlignment.Center;
                            termLabel.TextWrapping = TextWrapping.Wrap;
                            termLabel.HorizontalAlignment = HorizontalAlignment.Stretch;
                            termLabel.VerticalAlignment = VerticalAlignment.Stretch;

                            clickableSubstringTermButton = new Button();
                            clickableSubstringTermButton.HorizontalAlignment = HorizontalAlignment.Stretch;
                            clickableSubstringTermButton.VerticalAlignment = VerticalAlignment.Stretch;
                            clickableSubstringTermButton.BorderThickness = new Thickness(0, 0, 0, 0);
                            clickableSubstringTermButton.Click += OnTermButtonClicked;
                            clickableSubstringTermButton.Content = termLabel;

                            clickableSubstringBorder.Child = clickableSubstringTermButton;
                            RowDefinition row = new RowDefinition();
                            row.Height = new GridLength(0, GridUnitType.Auto);
                            gridContent.RowDefinitions.Add(row);
                            this.gridContent.Children.Add(clickableSubstringBorder);
                            // The first substring term goes in the row right after its hint,
                            // because noResultRow was increased just above.
                            clickableSubstringBorder.SetValue(Grid.RowProperty, tableRow + noResultRow);
                            clickableSubstringBorder.SetValue(Grid.ColumnProperty, 0);
                            clickableSubstringBorder.SetValue(Grid.ColumnSpanProperty, 2);

                            tableRow++;
                        }
                    }

                    // add search term to history
                    if (!searchTermHistory.Contains(this.txtSearchInput.Text))
                    {
                        // The text box content is recorded, which for tapped terms is the already
                        // cleaned term. A reply with no results is still recorded, because this
                        // step depends only on a successful parse.
                        searchTermHistory.Add(this.txtSearchInput.Text);
                    }
                }
                catch (Exception)
                {
                    // A parse or layout failure shows a generic message; elements already added to
                    // the grid before the failure remain visible.
                    MessageBox.Show(AppResources.MessageInternalError, AppResources.MessageBoxTitleInfo, MessageBoxButton.OK);
                }

            }
            else
            {
                // Covers both a failed and a cancelled download.
                MessageBox.Show(AppResources.MessageNetworkError, AppResources.MessageBoxTitleInfo, MessageBoxButton.OK);
            }
            // Runs after every outcome and undoes the disabling done in DownloadProgressChanged.
            enableSubmitButton();
            // Moves focus from the text box to the results area.
            this.scrollViewerContent.Focus();
        }

        /// <summary>
        /// async void so that speech can be awaited inside a click handler; the exceptions it can
        /// raise are caught inside.
        /// </summary>
        private async void OnTtsButtonClicked(object sender, RoutedEventArgs e)
        {
            // The engine availability flag is checked first, so nothing is parsed or looked up
            // when text-to-speech is missing.
            if (!currentApp.TtsAvailable)
            {
                MessageBox.Show(AppResources.MessageNoTextToSpeechEngineAvailable, AppResources.MessageBoxTitleInfo, MessageBoxButton.OK);
                return;
            }

            try
            {
                Button btnSender = sender as Button;

                // Reads the number after the first "_" in the button name, for example
                // "ttsButtonInRow_2" gives 2. A name without a number raises a parse exception,
                // which the catch below turns into a message.
                int tableRow = int.Parse(btnSender.Name.Substring(btnSender.Name.IndexOf("_") + 1));

                // Child 2n is the border of synonym row n, because synonyms are added first after
                // Children is cleared, with the border before the button. The label is read
                // through border, button and text block.
                TextBlock textBlock = ((this.gridContent.Children[tableRow * 2] as Border).Child as Button).Content as TextBlock;
                // The spoken text is the label exactly as displayed, so any bracketed level on its
                // second line is spoken too.
                if (textBlock.Text != String.Empty)
                {
                    // Awaited so that an error during speech reaches the catch below.
                    await currentApp.textToSpeechSynthesizer.SpeakTextAsync(textBlock.Text);
                }
                else
                {
                    MessageBox.Show(AppResources.MessageInternalError, AppResources.MessageBoxTitleInfo, MessageBoxButton.OK);
                }
            }
            catch (Exception)
            {
                MessageBox.Show(AppResources.MessageInternalError, AppResources.MessageBoxTitleInfo, MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Shared by the synonym, similar and substring buttons; all three put a TextBlock as their
        /// Content, which this cast depends on.
        /// </summary>
        private void OnTermButtonClicked(object sender, RoutedEventArgs e)
        {
            // The note and level are stripped before searching, so the label "Term\n[level]"
            // searches for "Term".
            string synBtnContent = removeMetaDataFromSearchTerm(((sender as Button).Content as TextBlock).Text);
            this.txtSearchInput.Text = synBtnContent;
            getTranslationFromBackend(synBtnContent);
        }

        /// <summary>
        /// Cuts the text at the first "(" and then at the first "[", then trims the result. For
        /// example "Haus (ugs.)" becomes "Haus". It is static and internal, so it can be used
        /// without a page instance.
        /// </summary>
        internal static string removeMetaDataFromSearchTerm(string searchTermToClean)
        {
            // A "(" at position 0 is not a cut point, because the check requires an index above 0,
            // so "(abc)" stays unchanged.
            int indexCut = searchTermToClean.IndexOf("(");
            string cleanTerm = searchTermToClean;
            // IndexOf returns -1 when there is no "(", which also fails this check and leaves the
            // text whole.
            if (indexCut > 0)
            {
                cleanTerm = searchTermToClean.Substring(0, indexCut);
            }

            // The second search runs on the already shortened text, so a "[" after an earlier "("
            // has already been removed.
            indexCut = cleanTerm.IndexOf("[");
            if (indexCut > 0)
            {
                cleanTerm = cleanTerm.Substring(0, indexCut);
            }

            // Trimming removes the space left before "(" and the newline left before "[".
            cleanTerm = cleanTerm.Trim();
            return cleanTerm;
        }

        /// <summary>
        /// Handles the Tap event of the btnSubmit control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.GestureEventArgs"/> instance containing the event data.</param>
        private void btnSubmit_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // The tap only fires while the button is enabled, which means the text has at least
            // two characters.
            getTranslationFromBackend(txtSearchInput.Text);
        }

        /// <summary>
        /// Handles the Click event of the appBarRating control.
        /// Shows the rating interface for this app in the store.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void appBarRating_Click(object sender, EventArgs e)
        {
            // Opens the store's review page for this app.
            MarketplaceReviewTask marketplaceReviewTask = new MarketplaceReviewTask();
            marketplaceReviewTask.Show();
        }

        /// <summary>
        /// Handles the Click event of the appBarInfo control.
        /// Goes to info page for infos about this app.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void appBarInfo_Click(object sender, EventArgs e)
        {
            // Goes to the info page within the app, so it joins the back stack.
            NavigationService.Navigate(new Uri("/Info.xaml", UriKind.Relative));
        }

        /// <summary>
        /// Handles the Loaded event of the txtSearchInput control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void txtSearchInput_Loaded(object sender, RoutedEventArgs e)
        {
            // Focuses the text box when it loads, so typing can start right away.
            txtSearchInput.Focus();
        }

        /// <summary>
        /// Handles the KeyDown event of the txtSearchInput control.
        /// Checks for the enter key to submit search.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        private void txtSearchInput_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter works as a submit key alongside the button.
            if (e.Key == Key.Enter)
            {
                updateSubmitButtonStatus();
                // Uses the same two-character minimum as updateSubmitButtonStatus, so Enter does
                // nothing when the button would be disabled.
                if (txtSearchInput.Text.Length > 1)
                {
                    getTranslationFromBackend(txtSearchInput.Text);
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the appBarHistory control.
        /// Jumps to the search term history 
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void appBarHistory_Click(object sender, EventArgs e)
        {
            // Opens the page that lists the search term history.
            NavigationService.Navigate(new System.Uri("/History.xaml", UriKind.Relative));
        }

        /// <summary>
        /// Handles the Click event of the appBarOptions control.
        /// Jumps to the option page
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void appBarOptions_Click(object sender, EventArgs e)
        {
            // Opens the options page, which holds the similar and substring settings read when a
            // request is built.
            NavigationService.Navigate(new System.Uri("/Options.xaml", UriKind.Relative));
        }

        /// <summary>
        /// Handles the Click event of the appBarContactForm control.
        /// Jumps to the ContactForm for Feedback
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void appBarContactForm_Click(object sender, EventArgs e)
        {
            // Opens the feedback form in the phone's browser, outside the app.
            WebBrowserTask webBrowserTask = new WebBrowserTask();
            webBrowserTask.Uri = new Uri("http://feedback.example/Kontaktformular.asp", UriKind.Absolute);
            webBrowserTask.Show();
        }

        /// <summary>
        /// async void so that recognition can be awaited from the click; any exception, including a
        /// cancelled recognition, is swallowed by the empty catch with no message.
        /// </summary>
        private async void btnStt_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Needs both the availability flag and a recognizer object; if either is missing,
                // the user gets a message instead.
                if (currentApp.SttAvailable && currentApp.speechToTextControl != null)
                {
                    // start recording by UI with voice portrait
                    SpeechRecognitionUIResult recognitionResult = await currentApp.speechToTextControl.RecognizeWithUIAsync();

                    string recoText = recognitionResult.RecognitionResult.Text;
                    // Every period is removed from the recognised text, for example "Haus."
                    // becomes "Haus", before it is searched.
                    recoText = recoText.Replace(".", "");
                    
                    this.txtSearchInput.Text = recoText;
                    getTranslationFromBackend(recoText);
                }
                else
                {
                    MessageBox.Show(AppResources.MessageNoSpeechToTextEngineAvailable, AppResources.MessageBoxTitleInfo, MessageBoxButton.OK);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// A double tap resets the page: it empties the text, turns the submit button off and
        /// clears the results.
        /// </summary>
        private void txtSearchInput_DoubleTap(object sender, GestureEventArgs e)
        {
            txtSearchInput.Text = "";
            updateSubmitButtonStatus();
            // Clearing all children is what lets showHint below pass its empty-grid check and add
            // the hint again.
            gridContent.Children.Clear();
            showHint();
        }

        /// <summary>
        /// Reads the stored options and sets up the optional microphone before showing the starting
        /// hint.
        /// </summary>
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Reads the options from isolated storage into the page's Options instance.
            searchOptions.initializeOptionsFromStorage();

            // Speech-to-text setup runs only when the app reports recognition as available;
            // prepareStt then checks the culture as well.
            if (currentApp.SttAvailable)
            {
                this.prepareStt();
            }

            // Because showHint checks whether the grid is empty, a repeated Loaded event does not
            // add a hint over results that are already shown.
            showHint();
        }

        /// <summary>
        /// Only the light theme changes the microphone icon; with the dark theme the image keeps
        /// the source set in the page markup.
        /// </summary>
        private void showWhiteOrDarkSttIcon()
        {
            if (lightThemeActive)
            {
                BitmapImage ttsControlImageSource = new BitmapImage(new Uri("Assets/microphoneBlack.png", UriKind.RelativeOrAbsolute));
                this.imageStt.Source = ttsControlImageSource;
            }
        }

        /// <summary>
        /// Adds the textual hint only when gridContent has no children, placing it in row 0 across
        /// both columns.
        /// </summary>
        private void showHint()
        {
            if (this.gridContent.Children.Count < 1)
            {
                TextualHint th = new TextualHint();

                RowDefinition thGridRow = new RowDefinition();
                thGridRow.Height = new GridLength(0, GridUnitType.Auto);
                gridContent.RowDefinitions.Add(thGridRow);
                this.gridContent.Children.Add(th);
                // Row 0 is used because the grid is empty at this point.
                Grid.SetRow(th, 0);
                Grid.SetColumn(th, 0);
                Grid.SetColumnSpan(th, 2);
            }
        }
        
    }
}
