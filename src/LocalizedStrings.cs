/*
 * Hands out one static AppResources instance, shared by every LocalizedStrings object, through a
 * read-only property.
 */
using OpenThesaurus.Resources;

namespace OpenThesaurus
{

    public class LocalizedStrings
    {
        private static AppResources _localizedResources = new AppResources();

        public AppResources LocalizedResources { get { return _localizedResources; } }
    }
}
