/*
 * A compiled XAML resource dictionary whose entries come from its paired markup file.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelsaTix.BrandStyles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LanvoTo : ResourceDictionary
    {
        public LanvoTo()
        {
            // Loads the compiled XAML entries; without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
