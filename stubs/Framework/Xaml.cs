// Stand-in for Xamarin.Forms.Xaml and Xamarin.Forms.Internals: name scopes, the XAML attributes and markup
// extensions, and the runtime XAML loader that builds a page from its embedded .xaml.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Internals
{
    public interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
    }

    public class NameScope : INameScope
    {
        static readonly BindableProperty NameScopeProperty = BindableProperty.Create("NameScope", typeof(INameScope), typeof(NameScope));
        readonly Dictionary<string, object> names = new Dictionary<string, object>();

        public void RegisterName(string name, object scopedElement) => names.Add(name, scopedElement);
        public object FindByName(string name) => names.TryGetValue(name, out var element) ? element : null;
        public static INameScope GetNameScope(BindableObject bindable) => (INameScope)bindable.GetValue(NameScopeProperty);
        public static void SetNameScope(BindableObject bindable, INameScope value) => bindable.SetValue(NameScopeProperty, value);
    }

    public static class ResourceLoader
    {
        public static Func<AssemblyName, string, string> ResourceProvider { get; set; }
    }
}

namespace Xamarin.Forms.Xaml.Internals
{
    public static class XamlLoader
    {
        public static Func<Type, string> XamlFileProvider { get; set; }
    }
}

namespace Xamarin.Forms.Xaml
{
    public enum XamlCompilationOptions { Skip = 1, Compile = 2 }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class)]
    public class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { XamlCompilationOptions = xamlCompilationOptions; }
        public XamlCompilationOptions XamlCompilationOptions { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class XamlFilePathAttribute : Attribute
    {
        public XamlFilePathAttribute(string filePath) { FilePath = filePath; }
        public string FilePath { get; }
    }

    public interface IMarkupExtension
    {
        object ProvideValue(IServiceProvider serviceProvider);
    }

    public interface IMarkupExtension<out T> : IMarkupExtension
    {
        new T ProvideValue(IServiceProvider serviceProvider);
    }

    public class BindingExtension : IMarkupExtension<BindingBase>
    {
        public string Path { get; set; }
        public BindingBase ProvideValue(IServiceProvider serviceProvider) => new Binding(Path);
        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    public static class Extensions
    {
        const string X = "http://schemas.microsoft.com/winfx/2009/xaml";

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            var assembly = callingType.Assembly;
            // The XAML comes from the first manifest resource whose name ends in .TypeName.xaml,
            // unlike Xamarin.Forms, which finds it through XamlResourceIdAttribute.
            var resource = assembly.GetManifestResourceNames().First(n => n.EndsWith("." + callingType.Name + ".xaml"));
            var scope = new NameScope();
            NameScope.SetNameScope((BindableObject)(object)view, scope);
            Build(XDocument.Load(assembly.GetManifestResourceStream(resource)).Root, view, view, scope);
            return view;
        }

        static Type TypeOf(string name, XNamespace xmlns)
        {
            var ns = xmlns.NamespaceName.StartsWith("clr-namespace:") ? xmlns.NamespaceName.Substring(14).Split(';')[0] : "Xamarin.Forms";
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(ns + "." + name)).First(t => t != null);
        }

        static object Build(XElement element, object target, object root, NameScope scope)
        {
            target ??= Activator.CreateInstance(TypeOf(element.Name.LocalName, element.Name.Namespace));
            foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name != XName.Get("Class", X)))
            {
                if (attribute.Name == XName.Get("Name", X)) scope.RegisterName(attribute.Value, target);
                else Set(element, target, attribute.Name.LocalName, attribute.Value, root);
            }
            foreach (var child in element.Elements())
            {
                var name = child.Name.LocalName;
                // Children go to Layout.Children or to a property literally named Content, whereas
                // Xamarin.Forms follows ContentPropertyAttribute; a property element here must be
                // an IList that receives its items.
                if (name.Contains('.'))
                {
                    var list = (IList)target.GetType().GetProperty(name.Split('.')[1]).GetValue(target);
                    foreach (var item in child.Elements()) list.Add(Build(item, null, root, scope));
                }
                else if (target is Layout layout) layout.Children.Add((View)Build(child, null, root, scope));
                else target.GetType().GetProperty("Content").SetValue(target, Build(child, null, root, scope));
            }
            return target;
        }

        static void Set(XElement element, object target, string name, string value, object root)
        {
            var parts = name.Split('.');
            var owner = parts.Length == 2 ? TypeOf(parts[0], XNamespace.None) : target.GetType();
            name = parts.Last();
            var property = parts.Length == 2 ? null : owner.GetProperty(name);
            var bindable = (BindableProperty)owner.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null);
            var handler = owner.GetEvent(name);
            if (handler != null)
            {
                handler.AddEventHandler(target, Delegate.CreateDelegate(handler.EventHandlerType, root, value));
                return;
            }
            object result;
            if (value.StartsWith("{"))
            {
                var markup = value.Trim('{', '}').Split(' ', 2);
                // Only the positional path is read, so {Binding Path=Name} yields the path
                // "Path=Name", and options such as Mode or Converter are not supported as in
                // Xamarin.Forms.
                if (markup[0] == "Binding")
                {
                    ((BindableObject)target).SetBinding(bindable, new Binding(markup[1]));
                    return;
                }
                // The value is read once, so later changes to the resource do not reach the target
                // as they would with a real DynamicResource.
                if (markup[0] == "DynamicResource") result = Application.Current.Resources[markup[1]];
                else
                {
                    var prefixed = markup[0].Split(':');
                    var extension = Activator.CreateInstance(TypeOf(prefixed[1] + "Extension", element.GetNamespaceOfPrefix(prefixed[0])));
                    foreach (var pair in markup[1].Split(',').Select(p => p.Split('=')))
                        extension.GetType().GetProperty(pair[0].Trim()).SetValue(extension, pair[1].Trim());
                    // Extensions get a null service provider and only string property values.
                    result = ((IMarkupExtension)extension).ProvideValue(null);
                }
            }
            else result = TypeDescriptor.GetConverter(property?.PropertyType ?? bindable.ReturnType).ConvertFromInvariantString(value);
            if (property != null) property.SetValue(target, result);
            else ((BindableObject)target).SetValue(bindable, result);
        }
    }
}
