/*
 * A phone page whose constructor only runs InitializeComponent, with no further logic.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;


namespace OpenThesaurus
{
    public partial class Info : PhoneApplicationPage
    {
        public Info()
        {
            InitializeComponent();
        }
    }
}
