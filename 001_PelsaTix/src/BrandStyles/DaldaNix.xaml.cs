/*
 * Backs a XAML resource dictionary whose markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.BrandStyles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DaldaNix : ResourceDictionary
    {
        public DaldaNix()
        {
            // Without this call the resources defined in the XAML are never loaded.
            InitializeComponent();
        }
    }
}
