namespace Deadpool.Views {
    using Deadpool.ViewModels;
    using System;
    using System.Reflection;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [Xamarin.Forms.Xaml.XamlFilePathAttribute("Views\\ItemsPage.xaml")]
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public class ItemsPage : Xamarin.Forms.ContentPage {
        
        private Deadpool.ViewModels.ItemsViewModel viewModel;

        private object admob;

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.FlexLayout flexLayout;

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.StackLayout StackAdmob;

        public ItemsPage() {
            this.InitializeComponent();
            this.BindingContext = this.viewModel = new ItemsViewModel();

            Deadpool.Models.Globals.CurrentPage = this;

            Deadpool.Services.ContextMenuService.ConfigureTimer();
            Deadpool.Services.ContextMenuService.LoadNewInterstitialAd();
            Deadpool.Services.DialogService.ShowProgressDialog();
        }

        protected override void OnAppearing() {
            base.OnAppearing();
            
            // ---------------------------------------------------------------------
            // Suscribe's view to a new response message sent when new items
            // have been loaded, with the purpose to warn the view and invoke
            // the DoWork method, which downloads the images to local storage.
            // ---------------------------------------------------------------------
            Xamarin.Forms.MessagingCenter.Subscribe<ItemsPage>(this, "items", (o) =>
            {
                this.DoWork();

            });

            Deadpool.Services.ContextMenuService.Activity.RunOnUiThread(async () =>
            {
                // ---------------------------------------------------------------------
                // Sets the AdMob view source.
                // ---------------------------------------------------------------------
                if (StackAdmob.Children.Count == 0)
                {
                    StackAdmob.Children.Add(admob as View);
                }
                else
                {
                    admob = StackAdmob.Children[0];
                }

                Deadpool.Models.Globals.AdMobView = StackAdmob.Children[0];

                // ---------------------------------------------------------------------
                // Obtains the list of items from the server.
                // ---------------------------------------------------------------------                
                await Task.Delay(50);
                if (viewModel.Items.Count == 0)
                {
                    viewModel.LoadItemsCommand.Execute(null);
                    await this.GetItems();
                }

            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Removes the AdMob view from its container; it is added
            // back when the page appears again.
            StackAdmob.Children.Clear();
        }

        private void DoWork()
        {
            System.Threading.Thread thread = new System.Threading.Thread(async () =>
            {
                await this.GetFiles();                
            });

            thread.Start();
        }

        private async System.Threading.Tasks.Task GetItems()
        {
            // ---------------------------------------------------------------------
            // The process is lineal from start to finish, respecting the order of
            // the list given to the viewmodel.
            // ---------------------------------------------------------------------
            await Task.Run(() =>
            {
                var mainActivity = (Deadpool.Droid.MainActivity)Xamarin.Forms.Forms.Context;

                // ---------------------------------------------------------------------
                // Gets all the photos from the server and creates every single
                // square for each corresponding item.
                // ---------------------------------------------------------------------
                mainActivity.RunOnUiThread(async () =>
                {
                    // We clears the container in order to avoid multiple items
                    // that overlap the photo you want to show.
                    flexLayout.Children.Clear();

                    int count = 0;
                    foreach (var item in viewModel.Items)
                    {
                        if (count == 25 || count == viewModel.Items.Count - 1)
                            Deadpool.Services.DialogService.CloseProgressDialog();

                        count = count + 1;

                        await Task.Delay(100);

                        // Create a new Stacklayout in order to build the corresponding parent view
                        StackLayout itemLayout = new StackLayout()
                        {
                            WidthRequest = 120,
                            HeightRequest = 120,
                            Margin = new Thickness(5),
                        };


                        // Sets the image from the preloaded thumbnail, so we don't have to
                        // download it again, or from the URI otherwise.
                        ImageSource imageSource = null;
                        try
                        {
                            String path = Android.OS.Environment.ExternalStorageDirectory + "/" + Deadpool.Services.ContextMenuService.Activity.PackageName + "/";
                            if (!System.IO.Directory.Exists(path))
                            {
                                System.IO.Directory.CreateDirectory(path);
                            }
                            
                            string[] subitem = item.Path.Split('/');
                            string fileName = subitem[subitem.Length - 1];
                            string destPath = path + "thumb_" + fileName;
                            Java.IO.File file = new Java.IO.File(destPath);
                            if (file.Exists())
                            {
                                imageSource = ImageSource.FromFile(destPath);

                            }
                            else
                            {
                                imageSource = new UriImageSource
                                {
                                    // The URI is built by the list item 
                                    Uri = new Uri(item.Path),
                                    CachingEnabled = false
                                };
                            }
                        }
                        catch
                        {
                            imageSource = null;
                        }



                        // Create the new image and assign it the correct URI
                        var image = new Image() { Source = imageSource };
                        image.HeightRequest = 120;
                        image.WidthRequest = 120;
                        image.Aspect = Aspect.AspectFill;

                        var tapGestureRecognizer = new TapGestureRecognizer();
                        tapGestureRecognizer.Tapped += tapImage_Tapped;
                        image.GestureRecognizers.Add(tapGestureRecognizer);

                        itemLayout.Children.Add(image);

                        flexLayout.Children.Add(itemLayout);

                        await Task.Delay(100);


                    }

                    // We send a message to the view in order to warn it, and launch the
                    // corresponding process that downloads the images to local storage.
                    MessagingCenter.Send(this, "items");


                });
            });

        }

        private async void tapImage_Tapped(object sender, EventArgs e)
        {
            // ---------------------------------------------------------------------
            // When the user clicks an image, we build an URI from the source
            // in orden to send it to the corresponding page.
            // ---------------------------------------------------------------------
            if (sender == null)
                return;

            var image = sender as Image;
            string uri = "";
            if (image.Source is Xamarin.Forms.UriImageSource)
            {
                UriImageSource uriImageSource = image.Source as UriImageSource;
                uri = uriImageSource.Uri.AbsoluteUri;
            }
            else if (image.Source is Xamarin.Forms.FileImageSource)
            {
                FileImageSource fileImageSource = image.Source as FileImageSource;
                uri = fileImageSource.File;
            }

            string[] subitem = uri.Split('/');
            string fileName = subitem[subitem.Length - 1];

            string[] split = fileName.Split('_');
            if (split.Length == 3)
            {
                fileName = split[1] + "_" + split[2];
            }

            string newUri = "http://www.wallpapers.example/Deadpool/" + fileName;

            Deadpool.Services.ContextMenuService.ShowInterstitialAd();
            await base.Navigation.PushAsync(new ItemDetailPage(new Deadpool.ViewModels.ItemDetailViewModel(newUri)));


        }

        // Event's handler for the rate app or other apps menu clicks
        void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            this.viewModel.ToolbarItemCommand.Execute(sender as ToolbarItem);
        }

        private async System.Threading.Tasks.Task GetFiles()
        {
           await Task.Run(async() =>
           {
               String directory = Android.OS.Environment.ExternalStorageDirectory + "/" + Deadpool.Services.ContextMenuService.Activity.PackageName + "/";
               if (!System.IO.Directory.Exists(directory))
               {
                   System.IO.Directory.CreateDirectory(directory);
               }
               foreach (var item in viewModel.Items)
               {

                   string path = item.Path;

                   string[] subitem = path.Split('/');
                   string base_item = subitem[subitem.Length - 1];

                   string thumb_file = "thumb_" + base_item;

                   String newPath = directory + base_item;
                   String newPathThumb = directory + thumb_file;

                   Java.IO.File file = new Java.IO.File(newPath);
                   Java.IO.File fileThumb = new Java.IO.File(newPathThumb);

                   Java.Net.HttpURLConnection connection;

                   if (!file.Exists())
                   {
                       Android.OS.StrictMode.ThreadPolicy policy = new Android.OS.StrictMode.ThreadPolicy.Builder().PermitAll().Build();
                       Android.OS.StrictMode.SetThreadPolicy(policy);

                       Java.Net.URL url = new Java.Net.URL("http://www.wallpapers.example/Deadpool/" + base_item);

                       try
                       {
                           connection = (Java.Net.HttpURLConnection)url.OpenConnection();
                           connection.DoInput = true;
                           await connection.ConnectAsync();
                           var stream = connection.InputStream;
                           var bitmap = await Android.Graphics.BitmapFactory.DecodeStreamAsync(stream);
                           using (System.IO.FileStream fs = new System.IO.FileStream(newPath, System.IO.FileMode.Create))
                           {
                               bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 100, fs);
                           }
                       }
                       catch
                       {
                           if (file.Exists())
                               System.IO.File.Delete(newPath);
                       }
                   }

                   await Task.Delay(150);

                   if (!fileThumb.Exists())
                   {
                       Android.OS.StrictMode.ThreadPolicy policy = new Android.OS.StrictMode.ThreadPolicy.Builder().PermitAll().Build();
                       Android.OS.StrictMode.SetThreadPolicy(policy);

                       Java.Net.URL url = new Java.Net.URL(path);

                       try
                       {
                           connection = (Java.Net.HttpURLConnection)url.OpenConnection();
                           connection.DoInput = true;
                           await connection.ConnectAsync();
                           var stream = connection.InputStream;
                           var bitmap = await Android.Graphics.BitmapFactory.DecodeStreamAsync(stream);
                           using (System.IO.FileStream fs = new System.IO.FileStream(newPathThumb, System.IO.FileMode.Create))
                           {
                               bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 100, fs);
                           }
                       }
                       catch
                       {
                           if (fileThumb.Exists())
                               System.IO.File.Delete(newPathThumb);
                       }
                   }

                   await Task.Delay(150);

               }
               GC.Collect();


           });


        }


        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void InitializeComponent() {
            if (Xamarin.Forms.Internals.ResourceLoader.ResourceProvider != null && Xamarin.Forms.Internals.ResourceLoader.ResourceProvider(typeof(ItemsPage).GetTypeInfo().Assembly.GetName(), "Views/ItemsPage.xaml") != null) {
                this.__InitComponentRuntime();
                return;
            }
            if ((Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider != null) && (Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider(this.GetType()) != null)) {
                this.__InitComponentRuntime();
                return;
            }
            Xamarin.Forms.Xaml.BindingExtension __BindingExtension_1 = new Xamarin.Forms.Xaml.BindingExtension();
            Xamarin.Forms.Xaml.BindingExtension __BindingExtension_2 = new Xamarin.Forms.Xaml.BindingExtension();
            Xamarin.Forms.ToolbarItem rateApp = new Xamarin.Forms.ToolbarItem();
            Xamarin.Forms.Xaml.BindingExtension __BindingExtension_3 = new Xamarin.Forms.Xaml.BindingExtension();
            Xamarin.Forms.ToolbarItem otherApps = new Xamarin.Forms.ToolbarItem();
            Xamarin.Forms.RowDefinition row1 = new Xamarin.Forms.RowDefinition();
            Xamarin.Forms.RowDefinition row2 = new Xamarin.Forms.RowDefinition();
            Xamarin.Forms.FlexLayout __flexLayout = new Xamarin.Forms.FlexLayout();
            Xamarin.Forms.ScrollView __ScrollView_1 = new Xamarin.Forms.ScrollView();
            Xamarin.Forms.Xaml.BindingExtension __BindingExtension_4 = new Xamarin.Forms.Xaml.BindingExtension();
            Deadpool.Utils.AdMobView __AdMobView_1 = new Deadpool.Utils.AdMobView();
            Xamarin.Forms.StackLayout __StackLayout_1 = new Xamarin.Forms.StackLayout();
            Xamarin.Forms.Grid contenedor = new Xamarin.Forms.Grid();
            ItemsPage itemsPage = this;
            Xamarin.Forms.Internals.NameScope scope = new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(itemsPage, scope);
            ((Xamarin.Forms.Internals.INameScope)scope).RegisterName(
                        "BrowseItemsPage",
                        itemsPage);
            if ((itemsPage.StyleId == null)) {
                itemsPage.StyleId = "BrowseItemsPage";
            }
            Xamarin.Forms.Internals.NameScope.SetNameScope(rateApp, scope);
            Xamarin.Forms.Internals.NameScope.SetNameScope(otherApps, scope);
            Xamarin.Forms.Internals.NameScope.SetNameScope(contenedor, scope);
            Xamarin.Forms.Internals.NameScope.SetNameScope(row1, scope);
            Xamarin.Forms.Internals.NameScope.SetNameScope(row2, scope);
            Xamarin.Forms.Internals.NameScope.SetNameScope(__ScrollView_1, scope);
            Xamarin.Forms.Internals.NameScope.SetNameScope(__flexLayout, scope);
            ((Xamarin.Forms.Internals.INameScope)scope).RegisterName(
                        "flexLayout",
                        __flexLayout);
            if ((__flexLayout.StyleId == null)) {
                __flexLayout.StyleId = "flexLayout";
            }
            Xamarin.Forms.Internals.NameScope.SetNameScope(__StackLayout_1, scope);
            ((Xamarin.Forms.Internals.INameScope)scope).RegisterName(
                        "StackAdmob",
                        __StackLayout_1);
            if ((__StackLayout_1.StyleId == null)) {
                __StackLayout_1.StyleId = "StackAdmob";
            }
            Xamarin.Forms.Internals.NameScope.SetNameScope(__AdMobView_1, scope);
            this.flexLayout = __flexLayout;
            this.StackAdmob = __StackLayout_1;
            __BindingExtension_1.Path = "Title";
            Xamarin.Forms.BindingBase __bindingBase_1 = ((Xamarin.Forms.Xaml.IMarkupExtension<Xamarin.Forms.BindingBase>)__BindingExtension_1).ProvideValue(null);
            itemsPage.SetBinding(Xamarin.Forms.Page.TitleProperty, __bindingBase_1);
            __BindingExtension_2.Path = "RateAppText";
            Xamarin.Forms.BindingBase __bindingBase_2 = ((Xamarin.Forms.Xaml.IMarkupExtension<Xamarin.Forms.BindingBase>)__BindingExtension_2).ProvideValue(null);
            rateApp.SetBinding(Xamarin.Forms.MenuItem.TextProperty, __bindingBase_2);
            rateApp.Order = Xamarin.Forms.ToolbarItemOrder.Secondary;
            ((Xamarin.Forms.MenuItem)(rateApp)).Clicked += new System.EventHandler(this.ToolbarItem_Clicked);
            itemsPage.ToolbarItems.Add(rateApp);
            __BindingExtension_3.Path = "MoreAppsText";
            Xamarin.Forms.BindingBase __bindingBase_3 = ((Xamarin.Forms.Xaml.IMarkupExtension<Xamarin.Forms.BindingBase>)__BindingExtension_3).ProvideValue(null);
            otherApps.SetBinding(Xamarin.Forms.MenuItem.TextProperty, __bindingBase_3);
            otherApps.Order = Xamarin.Forms.ToolbarItemOrder.Secondary;
            ((Xamarin.Forms.MenuItem)(otherApps)).Clicked += new System.EventHandler(this.ToolbarItem_Clicked);
            itemsPage.ToolbarItems.Add(otherApps);
            contenedor.SetValue(Xamarin.Forms.VisualElement.BackgroundColorProperty, new Xamarin.Forms.Color(0.2509804070157385D, 0.2509804070157385D, 0.2509804070157385D, 1D));
            row1.SetValue(Xamarin.Forms.RowDefinition.HeightProperty, new Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("*"));
            contenedor.RowDefinitions.Add(row1);
            row2.SetValue(Xamarin.Forms.RowDefinition.HeightProperty, new Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("Auto"));
            contenedor.RowDefinitions.Add(row2);
            Xamarin.Forms.Grid.SetRow(__ScrollView_1, 0);
            __flexLayout.SetValue(Xamarin.Forms.FlexLayout.WrapProperty, new Xamarin.Forms.FlexWrapTypeConverter().ConvertFromInvariantString("Wrap"));
            __flexLayout.SetValue(Xamarin.Forms.FlexLayout.JustifyContentProperty, new Xamarin.Forms.FlexJustifyTypeConverter().ConvertFromInvariantString("SpaceAround"));
            __ScrollView_1.Content = __flexLayout;
            contenedor.Children.Add(__ScrollView_1);
            __StackLayout_1.SetValue(Xamarin.Forms.View.VerticalOptionsProperty, Xamarin.Forms.LayoutOptions.End);
            __StackLayout_1.SetValue(Xamarin.Forms.View.HorizontalOptionsProperty, Xamarin.Forms.LayoutOptions.Center);
            __StackLayout_1.SetValue(Xamarin.Forms.View.MarginProperty, new Xamarin.Forms.Thickness(0D, 0D, 0D, 0D));
            __StackLayout_1.SetValue(Xamarin.Forms.Grid.RowProperty, 1);
            __BindingExtension_4.Path = "AdUnitId";
            Xamarin.Forms.BindingBase __bindingBase_4 = ((Xamarin.Forms.Xaml.IMarkupExtension<Xamarin.Forms.BindingBase>)__BindingExtension_4).ProvideValue(null);
            __AdMobView_1.SetBinding(Deadpool.Utils.AdMobView.AdUnitIdProperty, __bindingBase_4);
            __StackLayout_1.Children.Add(__AdMobView_1);
            contenedor.Children.Add(__StackLayout_1);
            itemsPage.SetValue(Xamarin.Forms.ContentPage.ContentProperty, contenedor);
        }
        
        private void __InitComponentRuntime() {
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(ItemsPage));
            this.flexLayout = this.FindByName<Xamarin.Forms.FlexLayout>("flexLayout");
            this.StackAdmob = this.FindByName<Xamarin.Forms.StackLayout>("StackAdmob");
        }
    }
}
