// Stands in for Xamarin.CommunityToolkit's helpers (XCT, LocalizationResourceManager) and the namespaces the app names.
using System.Collections.Generic;
using System.Resources;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Behaviors")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]

namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        public static void Init()
        {
        }
    }

    // Holds the resource managers whose texts the app shows.
    public class LocalizationResourceManager
    {
        readonly List<ResourceManager> managers = new List<ResourceManager>();

        public static LocalizationResourceManager Current { get; } = new LocalizationResourceManager();

        public void Init(ResourceManager resource) => managers.Add(resource);
    }
}

namespace Xamarin.CommunityToolkit.Effects
{
    static class Namespace
    {
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    static class Namespace
    {
    }
}

namespace Xamarin.CommunityToolkit.ObjectModel
{
    static class Namespace
    {
    }
}
