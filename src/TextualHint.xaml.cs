using System.Windows.Controls;

namespace OpenThesaurus
{
    /// <summary>
    /// Hint how to search, shown in the empty result area of the search page.
    /// </summary>
    public partial class TextualHint : UserControl
    {
        public TextualHint()
        {
            InitializeComponent();
        }
    }
}
