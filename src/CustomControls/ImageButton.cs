/*
 * An image that acts as a button: each tap goes through a TapGestureRecognizer to
 * TransitionCommand, which turns the image and then runs the bindable Command, if one is set.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Deadpool.CustomControls
{
    public enum ButtonType
    {
        Primary
    }

    public class ImageButton : Image
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create("Command", typeof(ICommand), typeof(ImageButton));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public ButtonType ButtonType { get; set; }

        public ICommand TransitionCommand { get; }

        public ImageButton()
        {
            TransitionCommand = new Command(() =>
            {
                // A rotation of 0 becomes 45, and any other value, not only 45, goes back to 0.
                Rotation = Rotation == 0 ? 45 : 0;
                Command?.Execute(null);
            });
            GestureRecognizers.Add(new TapGestureRecognizer { Command = TransitionCommand });
        }
    }
}
