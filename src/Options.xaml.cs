/*
 * Persists two boolean search options in the application's isolated storage settings and mirrors
 * them in two check boxes. When the content panel loads, each key is looked up, parsed as a bool
 * and applied to its box; an absent or unreadable value is replaced by its default of true, which
 * is both stored and shown. Checking or unchecking a box writes that box's current state back
 * under the same key and saves the settings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;


namespace OpenThesaurus
{
    public partial class Options : PhoneApplicationPage
    {
        //ApplicationSettings keys
        public const string OPTION_SIMILAR_RESULTS = "similarresults";
        /// <summary>
        /// Default applied when the key is absent or its stored value cannot be read as a bool; the
        /// substring default below serves the same role.
        /// </summary>
        private const bool OPTION_SIMILAR_RESULTS_DEFAULT_VALUE = true;
        public const string OPTION_SUBSTRING_RESULTS = "substringresults";
        private const bool OPTION_SUBSTRING_RESULTS_DEFAULT_VALUE = true;


        #region constructor

        public Options()
        {
            InitializeComponent();
        }
        #endregion


        #region CheckBox Events

        /// <summary>
        /// Checked and Unchecked for each box call the same store method, which reads the box's
        /// current IsChecked rather than the event, so one path covers both directions.
        /// </summary>
        private void cbSimilarWords_Checked(object sender, RoutedEventArgs e)
        {
            insertOrUpdateStoredUserSettings(OPTION_SIMILAR_RESULTS);
        }

        private void cbSubstrings_Checked(object sender, RoutedEventArgs e)
        {
            insertOrUpdateStoredUserSettings(OPTION_SUBSTRING_RESULTS);
        }

        private void cbSimilarWords_Unchecked(object sender, RoutedEventArgs e)
        {
            insertOrUpdateStoredUserSettings(OPTION_SIMILAR_RESULTS);
        }

        private void cbSubstrings_Unchecked(object sender, RoutedEventArgs e)
        {
            insertOrUpdateStoredUserSettings(OPTION_SUBSTRING_RESULTS);
        }
        #endregion


        #region Event Handlers

        /// <summary>
        /// Re-reads both options from storage whenever the content panel raises Loaded.
        /// </summary>
        private void ContentPanel_Loaded(object sender, RoutedEventArgs e)
        {
            initializeOptionsFromStorage();
        }
        #endregion


        #region Init Options UI

        /// <summary>
        /// This function is called when the main panel is loaded.
        /// </summary>
        public void initializeOptionsFromStorage()
        {
            // Each key is loaded by its own call with its own default, so one option's state never
            // depends on the other's.
            initializeOptionsFromStorage(OPTION_SIMILAR_RESULTS, OPTION_SIMILAR_RESULTS_DEFAULT_VALUE);
            initializeOptionsFromStorage(OPTION_SUBSTRING_RESULTS, OPTION_SUBSTRING_RESULTS_DEFAULT_VALUE);
        }

        private void initializeOptionsFromStorage(string key, bool defaultValue)
        {
            if (IsolatedStorageSettings.ApplicationSettings.Contains(key))
            {
                try
                {
                    // The stored object is turned into lowercase text before parsing, so a stored
                    // true becomes "true"; a null entry or non-boolean text throws and falls to
                    // the catch below.
                    bool val = bool.Parse(IsolatedStorageSettings.ApplicationSettings[key].ToString().ToLower());

                    // A key matching neither case is parsed but changes no box.
                    switch (key)
                    {
                        case OPTION_SIMILAR_RESULTS:
                            cbSimilarResults.IsChecked = val;
                            break;
                        case OPTION_SUBSTRING_RESULTS:
                            cbSubstrings.IsChecked = val;
                            break;
                    }
                }
                catch (Exception)
                {
                    // An unreadable entry is overwritten with the default, so the next load finds
                    // a valid bool.
                    setDefaultValueAndUpdateUi(key, defaultValue);
                }
            }
            else
            {
                try
                {
                    // Key absent: the default is written and shown; any exception here is ignored
                    // and the box keeps whatever state it already had.
                    setDefaultValueAndUpdateUi(key, defaultValue);
                }
                catch (Exception)
                {
                }
            }
        }

        private void setDefaultValueAndUpdateUi(string key, bool defaultValue)
        {
            // The indexer adds the entry when missing and replaces it otherwise, then the matching
            // box is set to the same value.
            IsolatedStorageSettings.ApplicationSettings[key] = defaultValue;

            switch (key)
            {
                case OPTION_SIMILAR_RESULTS:
                    cbSimilarResults.IsChecked = defaultValue;
                    break;
                case OPTION_SUBSTRING_RESULTS:
                    cbSubstrings.IsChecked = defaultValue;
                    break;
            }
        }
        #endregion


        #region Store the values from the UI

        /// <summary>
        /// This method will cause the data of the indicated option to be updated
        /// by reading the results from the UI component and overwriting the
        /// stored data with the updated value.
        /// </summary>
        private void insertOrUpdateStoredUserSettings(string key)
        {
            try
            {
                IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

                // When the similar-results key is missing it is added as true; otherwise, and for
                // the substring key in both cases, the box's IsChecked, a nullable bool, is
                // stored.
                switch (key)
                {
                    case OPTION_SIMILAR_RESULTS:
                        if (!settings.Contains(OPTION_SIMILAR_RESULTS))
                        {
                            settings.Add(OPTION_SIMILAR_RESULTS, true);
                        }
                        else
                        {
                            settings[OPTION_SIMILAR_RESULTS] = cbSimilarResults.IsChecked;
                        }
                        break;
                    case OPTION_SUBSTRING_RESULTS:
                        if (!settings.Contains(OPTION_SUBSTRING_RESULTS))
                        {
                            settings.Add(OPTION_SUBSTRING_RESULTS, cbSubstrings.IsChecked);
                        }
                        else
                        {
                            settings[OPTION_SUBSTRING_RESULTS] = cbSubstrings.IsChecked;
                        }
                        break;
                }

                // Save writes the changed dictionary to isolated storage; any exception from the
                // lookup, write or save is swallowed here.
                settings.Save();
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
