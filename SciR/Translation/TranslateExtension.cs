using System;
using SciR.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SciR.Translation
{
    /// <summary>
    /// {local:Translate Text=key} gives the ScirResources string of that key.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return ScirResources.ResourceManager.GetString(Text, ScirResources.Culture);
        }
    }
}
