/*
 * CollectionView subclass that adds nothing, because its constructor is empty.
 */
using Xamarin.Forms;

namespace PelsaTix.Resources.Custom
{
    public class CustomCollectionView : CollectionView
    {
        public CustomCollectionView()
        {

        }
    }
}
