// Stand-in for Xamarin.Forms (core): bindable objects and one-way bindings, elements, views, layouts, pages,
// navigation, commands, messaging, and the value types and converters the app names.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Android.Runtime;

namespace Xamarin.Forms
{
    /// <summary>
    /// Models Xamarin.Forms objects as property bags: BindableObject stores values per
    /// BindableProperty, raises PropertyChanged when a value changes, and pushes one-way bindings
    /// from its BindingContext. Element passes that context down to logical children (gesture
    /// recognizers, layout children, page content, toolbar items) unless a child set its own.
    /// NavigationPage keeps a page stack and fires the appearing and disappearing events.
    /// Converters turn XAML strings into colours, thicknesses, rectangles, layout options and grid
    /// lengths.
    /// </summary>
    public class BindableProperty
    {
        public string PropertyName { get; private set; }
        public Type ReturnType { get; private set; }
        public object DefaultValue { get; private set; }

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null) =>
            new BindableProperty { PropertyName = propertyName, ReturnType = returnType, DefaultValue = defaultValue ?? (returnType.IsValueType ? Activator.CreateInstance(returnType) : null) };
    }

    public abstract class BindingBase { }

    public class Binding : BindingBase
    {
        public Binding(string path) { Path = path; }
        public string Path { get; }
    }

    public class BindableObject : INotifyPropertyChanged
    {
        readonly Dictionary<BindableProperty, object> values = new Dictionary<BindableProperty, object>();
        readonly Dictionary<BindableProperty, Binding> bindings = new Dictionary<BindableProperty, Binding>();
        object context;
        bool ownContext;

        public event PropertyChangedEventHandler PropertyChanged;

        public object GetValue(BindableProperty property) => values.TryGetValue(property, out var value) ? value : property.DefaultValue;

        public void SetValue(BindableProperty property, object value)
        {
            if (Equals(GetValue(property), value)) return;
            values[property] = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property.PropertyName));
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            bindings[targetProperty] = (Binding)binding;
            Apply(targetProperty);
        }

        public object BindingContext
        {
            get => context;
            set { ownContext = true; SetContext(value); }
        }

        internal void Inherit(object value)
        {
            if (!ownContext) SetContext(value);
        }

        void SetContext(object value)
        {
            if (context is INotifyPropertyChanged old) old.PropertyChanged -= SourceChanged;
            context = value;
            if (value is INotifyPropertyChanged source) source.PropertyChanged += SourceChanged;
            foreach (var property in bindings.Keys.ToList()) Apply(property);
            OnBindingContextChanged();
        }

        protected virtual void OnBindingContextChanged() { }

        void SourceChanged(object sender, PropertyChangedEventArgs e)
        {
            foreach (var binding in bindings.Where(b => b.Value.Path == e.PropertyName).ToList()) Apply(binding.Key);
        }

        /// <summary>
        /// Reads the one property named by the path through reflection, so dotted paths, modes and
        /// converters are not supported; a path that names no property throws here, where
        /// Xamarin.Forms only logs a binding error.
        /// </summary>
        void Apply(BindableProperty property)
        {
            if (context != null) SetValue(property, context.GetType().GetProperty(bindings[property].Path).GetValue(context));
        }
    }

    public class Element : BindableObject
    {
        public string StyleId { get; set; }
        public virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();

        protected override void OnBindingContextChanged()
        {
            foreach (var child in LogicalChildren) child.Inherit(BindingContext);
        }
    }

    public class VisualElement : Element
    {
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create("BackgroundColor", typeof(Color), typeof(VisualElement));
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create("IsVisible", typeof(bool), typeof(VisualElement), true);
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public double WidthRequest { get; set; }
        public double HeightRequest { get; set; }
        /// <summary>
        /// These are plain properties here: setting Rotation raises no PropertyChanged and cannot
        /// be a binding target, unlike Xamarin.Forms, where it is bindable; Y always stays 0.
        /// </summary>
        public double Rotation { get; set; }
        public double Y { get; }
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create("VerticalOptions", typeof(LayoutOptions), typeof(View));
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create("HorizontalOptions", typeof(LayoutOptions), typeof(View));
        public static readonly BindableProperty MarginProperty = BindableProperty.Create("Margin", typeof(Thickness), typeof(View));
        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
        public IList<IGestureRecognizer> GestureRecognizers { get; } = new List<IGestureRecognizer>();
        public override IEnumerable<Element> LogicalChildren => GestureRecognizers.OfType<Element>();
    }

    public interface IGestureRecognizer { }

    public class TapGestureRecognizer : Element, IGestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(TapGestureRecognizer));
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public event EventHandler Tapped;

        /// <summary>
        /// Runs Command with null and without a CanExecute check, whereas Xamarin.Forms passes
        /// CommandParameter and honours CanExecute.
        /// </summary>
        public void SendTapped(View sender)
        {
            Command?.Execute(null);
            Tapped?.Invoke(sender, EventArgs.Empty);
        }
    }

    public enum Aspect { AspectFit, AspectFill, Fill }

    public class Image : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create("Source", typeof(ImageSource), typeof(Image));
        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Aspect Aspect { get; set; }
    }

    public enum FontAttributes { None, Bold, Italic }

    public class Button : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(Button));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(Button));
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public double FontSize { get; set; }
        public FontAttributes FontAttributes { get; set; }
        public Color TextColor { get; set; }
        public Color BorderColor { get; set; }
        public int BorderRadius { get; set; }
        /// <summary>
        /// Only runs Command with null; Xamarin.Forms also raises Clicked and checks CanExecute.
        /// </summary>
        public void SendClicked() => Command?.Execute(null);
    }

    public class ScrollView : View
    {
        public View Content { get; set; }
        public override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Append(Content);
    }

    public class Layout : View
    {
        public IList<View> Children { get; } = new List<View>();
        public override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(Children);
    }

    public enum StackOrientation { Vertical, Horizontal }

    public class StackLayout : Layout
    {
        public StackOrientation Orientation { get; set; }
    }

    public class RowDefinition : BindableObject
    {
        public static readonly BindableProperty HeightProperty = BindableProperty.Create("Height", typeof(GridLength), typeof(RowDefinition));
    }

    public class Grid : Layout
    {
        public static readonly BindableProperty RowProperty = BindableProperty.Create("Row", typeof(int), typeof(Grid));
        public IList<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public static void SetRow(BindableObject bindable, int value) => bindable.SetValue(RowProperty, value);
    }

    [Flags]
    public enum AbsoluteLayoutFlags { None = 0, XProportional = 1, YProportional = 2, WidthProportional = 4, HeightProportional = 8, PositionProportional = 3, SizeProportional = 12, All = 15 }

    public class AbsoluteLayout : Layout
    {
        public static readonly BindableProperty LayoutBoundsProperty = BindableProperty.Create("LayoutBounds", typeof(Rectangle), typeof(AbsoluteLayout));
        public static readonly BindableProperty LayoutFlagsProperty = BindableProperty.Create("LayoutFlags", typeof(AbsoluteLayoutFlags), typeof(AbsoluteLayout));
        public static void SetLayoutBounds(BindableObject bindable, Rectangle bounds) => bindable.SetValue(LayoutBoundsProperty, bounds);
        public static void SetLayoutFlags(BindableObject bindable, AbsoluteLayoutFlags flags) => bindable.SetValue(LayoutFlagsProperty, flags);
    }

    public enum FlexWrap { NoWrap, Wrap, Reverse }
    public enum FlexJustify { Start, Center, End, SpaceBetween, SpaceAround, SpaceEvenly }

    public class FlexWrapTypeConverter : EnumConverter { public FlexWrapTypeConverter() : base(typeof(FlexWrap)) { } }
    public class FlexJustifyTypeConverter : EnumConverter { public FlexJustifyTypeConverter() : base(typeof(FlexJustify)) { } }

    public class FlexLayout : Layout
    {
        public static readonly BindableProperty WrapProperty = BindableProperty.Create("Wrap", typeof(FlexWrap), typeof(FlexLayout));
        public static readonly BindableProperty JustifyContentProperty = BindableProperty.Create("JustifyContent", typeof(FlexJustify), typeof(FlexLayout));
    }

    public class MenuItem : Element
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(MenuItem));
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public event EventHandler Clicked;
        /// <summary>
        /// Only raises Clicked; in Xamarin.Forms, Activate also runs the item's Command.
        /// </summary>
        public void Activate() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public enum ToolbarItemOrder { Default, Primary, Secondary }

    public class ToolbarItem : MenuItem
    {
        public ToolbarItemOrder Order { get; set; }
    }

    public interface INavigation
    {
        Task PushAsync(Page page);
        Task<Page> PopAsync();
    }

    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(Page));
        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public IList<ToolbarItem> ToolbarItems { get; } = new List<ToolbarItem>();
        public INavigation Navigation { get; internal set; }
        public override IEnumerable<Element> LogicalChildren => ToolbarItems;

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        public virtual void SendAppearing() => OnAppearing();
        public virtual void SendDisappearing() => OnDisappearing();

        /// <summary>
        /// No sheet is shown: the question goes to Host.Ask with the destruction button first, then
        /// the others, then cancel, with nulls dropped.
        /// </summary>
        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons) =>
            Host.Ask(title, new[] { destruction }.Concat(buttons).Append(cancel).Where(b => b != null).ToArray());
    }

    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create("Content", typeof(View), typeof(ContentPage));
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Append(Content);
    }

    public class NavigationPage : Page, INavigation
    {
        readonly List<Page> stack = new List<Page>();

        public NavigationPage(Page root)
        {
            stack.Add(root);
            root.Navigation = this;
        }

        public Page CurrentPage => stack.Last();

        public override void SendAppearing() => CurrentPage.SendAppearing();
        public override void SendDisappearing() => CurrentPage.SendDisappearing();

        public Task PushAsync(Page page)
        {
            CurrentPage.SendDisappearing();
            stack.Add(page);
            page.Navigation = this;
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync()
        {
            if (stack.Count == 1) return Task.FromResult<Page>(null);
            var page = CurrentPage;
            page.SendDisappearing();
            stack.Remove(page);
            CurrentPage.SendAppearing();
            return Task.FromResult(page);
        }
    }

    public class ResourceDictionary : Dictionary<string, object> { }

    public class Application : Element
    {
        public Application() { Current = this; }
        public static Application Current { get; private set; }
        public Page MainPage { get; set; }
        public ResourceDictionary Resources { get; set; }
    }

    public class Command : ICommand
    {
        readonly Action<object> execute;
        public Command(Action<object> execute) { this.execute = execute; }
        public Command(Action execute) : this(_ => execute()) { }
        /// <summary>
        /// CanExecute is always true and CanExecuteChanged is dropped, unlike the Xamarin.Forms
        /// Command, which takes a canExecute function and raises the event from ChangeCanExecute.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object parameter) => true;
        public void Execute(object parameter) => execute(parameter);
    }

    public static class MessagingCenter
    {
        /// <summary>
        /// Subscribers are held strongly and never removed, because there is no Unsubscribe;
        /// Xamarin.Forms keeps them by weak reference.
        /// </summary>
        static readonly List<(object subscriber, string message, Type sender, Action<object> callback)> subscriptions = new List<(object, string, Type, Action<object>)>();

        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback) where TSender : class
        {
            lock (subscriptions) subscriptions.Add((subscriber, message, typeof(TSender), s => callback((TSender)s)));
        }

        public static void Send<TSender>(TSender sender, string message) where TSender : class
        {
            lock (subscriptions)
                foreach (var s in subscriptions.Where(s => s.message == message && s.sender == typeof(TSender)).ToList()) s.callback(sender);
        }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name) => (T)Internals.NameScope.GetNameScope(element).FindByName(name);
    }

    public abstract class ImageSource
    {
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };
        public static ImageSource FromUri(Uri uri) => new UriImageSource { Uri = uri };
    }

    public class FileImageSource : ImageSource
    {
        public string File { get; set; }
        public override string ToString() => File;
    }

    public class UriImageSource : ImageSource
    {
        public Uri Uri { get; set; }
        public bool CachingEnabled { get; set; }
        public override string ToString() => Uri.ToString();
    }

    public class ValueConverter : TypeConverter
    {
        readonly Func<string, object> convert;
        protected ValueConverter(Func<string, object> convert) { this.convert = convert; }
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) => convert((string)value);
        internal static double[] Numbers(string value) => value.Split(',').Select(n => double.Parse(n, CultureInfo.InvariantCulture)).ToArray();
    }

    public class ColorTypeConverter : ValueConverter
    {
        public ColorTypeConverter() : base(v => v.StartsWith("#") ? Color.FromHex(v) : typeof(Color).GetField(v).GetValue(null)) { }
    }

    [TypeConverter(typeof(ColorTypeConverter))]
    public struct Color
    {
        public Color(double r, double g, double b, double a) { R = r; G = g; B = b; A = a; }
        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }
        public static readonly Color White = new Color(1, 1, 1, 1);

        /// <summary>
        /// Reads six hex digits only and fixes alpha at 1, unlike Xamarin.Forms, which also parses
        /// #RGB, #ARGB and #AARRGGBB; for #B71C1C, R = 183/255 ≈ 0.72 and G = B = 28/255 ≈ 0.11.
        /// </summary>
        public static Color FromHex(string hex)
        {
            var rgb = Convert.ToInt32(hex.TrimStart('#'), 16);
            return new Color((rgb >> 16 & 255) / 255.0, (rgb >> 8 & 255) / 255.0, (rgb & 255) / 255.0, 1);
        }
    }

    public class ThicknessTypeConverter : ValueConverter
    {
        public ThicknessTypeConverter() : base(v =>
        {
            var n = Numbers(v);
            // Takes either one value or four (left, top, right, bottom); two values, which
            // Xamarin.Forms reads as horizontal and vertical, throw here.
            return n.Length == 1 ? new Thickness(n[0]) : new Thickness(n[0], n[1], n[2], n[3]);
        }) { }
    }

    [TypeConverter(typeof(ThicknessTypeConverter))]
    public struct Thickness
    {
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; }
        public double Top { get; }
        public double Right { get; }
        public double Bottom { get; }
    }

    public class RectangleTypeConverter : ValueConverter
    {
        public RectangleTypeConverter() : base(v =>
        {
            var n = Numbers(v);
            return new Rectangle(n[0], n[1], n[2], n[3]);
        }) { }
    }

    [TypeConverter(typeof(RectangleTypeConverter))]
    public struct Rectangle
    {
        public Rectangle(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }
        public double X { get; }
        public double Y { get; }
        public double Width { get; }
        public double Height { get; }
    }

    public class LayoutOptionsConverter : ValueConverter
    {
        /// <summary>
        /// Only Center and End exist, so Start, Fill or any AndExpand name throws here, though
        /// Xamarin.Forms accepts them.
        /// </summary>
        public LayoutOptionsConverter() : base(v => typeof(LayoutOptions).GetField(v).GetValue(null)) { }
    }

    public enum LayoutAlignment { Start, Center, End, Fill }

    [TypeConverter(typeof(LayoutOptionsConverter))]
    public struct LayoutOptions
    {
        public LayoutOptions(LayoutAlignment alignment) { Alignment = alignment; }
        public LayoutAlignment Alignment { get; }
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End);
    }

    public enum GridUnitType { Absolute, Star, Auto }

    public class GridLengthTypeConverter : ValueConverter
    {
        public GridLengthTypeConverter() : base(v => v == "Auto" ? new GridLength(1, GridUnitType.Auto)
            : v.EndsWith("*") ? new GridLength(v == "*" ? 1 : Numbers(v.TrimEnd('*'))[0], GridUnitType.Star)
            : new GridLength(Numbers(v)[0], GridUnitType.Absolute)) { }
    }

    [TypeConverter(typeof(GridLengthTypeConverter))]
    public struct GridLength
    {
        public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
    }

    public static class Forms
    {
        public static Android.Content.Context Context { get; private set; }
        /// <summary>
        /// Only stores the context; no platform setup is done.
        /// </summary>
        public static void Init(Android.Content.Context activity, Android.OS.Bundle bundle) { Context = activity; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class ExportRendererAttribute : Attribute
    {
        public ExportRendererAttribute(Type handler, Type target) { Handler = handler; Target = target; }
        public Type Handler { get; }
        public Type Target { get; }
    }
}
