using System;
using PelsaTix.Resources.Custom;
using Xamarin.Forms;

[assembly: Dependency(typeof(PelsaTix.Droid.AutoFillManager))]
namespace PelsaTix.Droid
{
    /// <summary>
    /// The device's autofill manager, registered for the app's DependencyService as the Android
    /// head registers it. No autofill service runs here, so Commit prints what it ends.
    /// </summary>
    public class AutoFillManager : ICrossAutoFillManager
    {
        public void Commit()
        {
            Console.WriteLine("[autofill] commit");
        }
    }
}
