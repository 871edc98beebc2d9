/*
 * Routing effect carrying an AutofillContentType to the platform effect registered under the name
 * passed to the base constructor.
 */
using System;
using Xamarin.Forms;

namespace PelsaTix.Resources.Custom
{
    public class AutoFillEffect : RoutingEffect
    {
        public AutofillContentType Type { set; get; }
        public AutoFillEffect() : base("PelsaTix.Resources.Custom.AutoFillEffect")
        {
        }
    }
}
