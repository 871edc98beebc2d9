// Stands in for Mono.Android's Android.Runtime.ResourceIdManager, which the head's generated Resource classes call.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        // On Android this copies the resource ids of library assemblies into the app's Resource class.
        // The head's Resource class holds no ids and no library brings resources, so there is nothing to copy.
        public static void UpdateIdValues()
        {
        }
    }
}
