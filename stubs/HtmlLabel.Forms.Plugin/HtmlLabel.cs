// Stands in for HtmlLabel.Forms.Plugin: a Label that shows its Text as HTML.
using Xamarin.Forms;

namespace LabelHtml.Forms.Plugin.Abstractions
{
    public class HtmlLabel : Label
    {
        public HtmlLabel() => TextType = TextType.Html;
    }
}

namespace HtmlLabel.Forms.Plugin.Abstractions
{
    static class Namespace
    {
    }
}
