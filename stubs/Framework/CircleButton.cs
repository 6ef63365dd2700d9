// Stand-in for the ButtonCircle plugin (ButtonCircle.FormsPlugin.Abstractions): a round button with an icon.
using Xamarin.Forms;

namespace ButtonCircle.FormsPlugin.Abstractions
{
    public class CircleButton : Button
    {
        public string Icon { get; set; }
        public int BorderThickness { get; set; }
    }
}
