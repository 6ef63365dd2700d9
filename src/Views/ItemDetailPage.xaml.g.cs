namespace Deadpool.Views {
    using Xamarin.Forms;

    [Xamarin.Forms.Xaml.XamlFilePathAttribute("Views\\ItemDetailPage.xaml")]
    public partial class ItemDetailPage : Xamarin.Forms.ContentPage {

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.AbsoluteLayout AbsLayout;

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Deadpool.CustomControls.ImageButton MenuButton;

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.StackLayout StackWallpaper;

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.StackLayout StackShare;

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.StackLayout StackAdmob;

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void InitializeComponent() {
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(ItemDetailPage));
            AbsLayout = this.FindByName<Xamarin.Forms.AbsoluteLayout>("AbsLayout");
            MenuButton = this.FindByName<Deadpool.CustomControls.ImageButton>("MenuButton");
            StackWallpaper = this.FindByName<Xamarin.Forms.StackLayout>("StackWallpaper");
            StackShare = this.FindByName<Xamarin.Forms.StackLayout>("StackShare");
            StackAdmob = this.FindByName<Xamarin.Forms.StackLayout>("StackAdmob");
        }
    }
}
