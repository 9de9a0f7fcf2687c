using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Microsoft.Phone.Controls;


namespace OpenThesaurus
{
    public partial class History : PhoneApplicationPage
    {
        public History()
        {
            InitializeComponent();
            fillSearchHistory();
        }

        //Create a button in the stack panel for each term in the search history
        private void fillSearchHistory()
        {
            // With no history the panel keeps its declared contents and no buttons are built.
            if (Search.searchTermHistory.Count > 0)
            {
                // Clearing first keeps buttons from doubling if this runs again on the same page.
                HistoryStackPanel.Children.Clear();
                //One instance reused by all UI elements
                SolidColorBrush historyElementBorderColor = new SolidColorBrush((Color)Application.Current.Resources["PhoneAccentColor"]);

                // Buttons appear in the same order as the history collection.
                foreach(string searchTerm in Search.searchTermHistory)
                {
                    Button b = null;
                    Border border = null;

                    //Border
                    border = new Border();
                    border.CornerRadius = new CornerRadius(25);
                    border.BorderBrush = historyElementBorderColor;
                    border.BorderThickness = new Thickness(3.0,3.0,3.0,3.0);
                    border.Margin = new Thickness(0,0,0,10);

                    //Term Button
                    TextBlock txtHistoryTerm = new TextBlock();
                    txtHistoryTerm.Text = searchTerm;
                    txtHistoryTerm.TextAlignment = TextAlignment.Left;
                    txtHistoryTerm.TextWrapping = TextWrapping.Wrap;
                    txtHistoryTerm.HorizontalAlignment = HorizontalAlignment.Stretch;
                    txtHistoryTerm.VerticalAlignment = VerticalAlignment.Stretch;
                    b = new Button();
                    b.HorizontalAlignment = HorizontalAlignment.Stretch;
                    b.VerticalAlignment = VerticalAlignment.Stretch;    
                    b.BorderThickness = new Thickness(0, 0, 0, 0);
                    b.Click += new RoutedEventHandler(OnTermButtonClicked);
                    // The click handler reads the term back from this TextBlock, so the content
                    // must stay a TextBlock holding the full term.
                    b.Content = txtHistoryTerm;

                    border.Child = b;

                    //Add element to panel
                    HistoryStackPanel.Children.Add(border);
                }
            }
        }

        private void OnTermButtonClicked(object sender, RoutedEventArgs e)
        {
            // This cast needs the sender to be a Button whose content is a TextBlock. Any other
            // content throws here.
            string historySearchTerm = ((sender as Button).Content as TextBlock).Text;
            //Change search term so that it doesn't contain metadata
            historySearchTerm = Search.removeMetaDataFromSearchTerm(historySearchTerm);

            // The cleaned term goes into the query string escaped. Search reads it as if it had
            // been dictated for the ShowSynonyms command.
            NavigationService.Navigate(new Uri(string.Format("/Search.xaml?voiceCommandName=ShowSynonyms&dictatedSearchTerms={0}", Uri.EscapeDataString(historySearchTerm)), UriKind.Relative));
        }
    }
}
