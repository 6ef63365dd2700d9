// Stand-in for Xamarin.Forms.Platform.Android: the activity that loads the app, renderers and the image loader.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        /// <summary>
        /// This stub only raises Appearing on the main page, whereas Xamarin.Forms also builds the
        /// native views and sets them as the activity's content.
        /// </summary>
        protected void LoadApplication(Application application) => application.MainPage.SendAppearing();
    }

    public interface IVisualElementRenderer
    {
        object View { get; }
        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class ViewRenderer<TElement, TNativeView> : IVisualElementRenderer where TElement : View
    {
        protected ViewRenderer(Context context) { Context = context; }
        public Context Context { get; }
        public TElement Element { get; private set; }
        public TNativeView Control { get; private set; }
        object IVisualElementRenderer.View => Control;

        public void SetElement(VisualElement element)
        {
            var old = Element;
            Element = (TElement)element;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
        protected void SetNativeControl(TNativeView control) => Control = control;
    }

    public class ImageLoaderSourceHandler
    {
        static readonly HttpClient client = new HttpClient();

        public async Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default)
        {
            using (var stream = await client.GetStreamAsync(((UriImageSource)imagesource).Uri, cancelationToken))
                return await BitmapFactory.DecodeStreamAsync(stream);
        }
    }
}
