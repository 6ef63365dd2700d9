// The stand-in Android phone that runs the app: the host's part only. It starts the MainLauncher activity on the
// main looper, then takes one line at a time (a number taps, b is back, q quits, an empty line shows the screen,
// or a number answers the open dialog) and prints the screen as text once the UI is idle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Gms.Ads;
using Android.OS;
using Android.Runtime;
using ButtonCircle.FormsPlugin.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Application = Xamarin.Forms.Application;

namespace Device
{
    public class Phone
    {
        readonly StringBuilder log = new StringBuilder();
        readonly TextWriter echo;
        readonly Assembly app = Assembly.Load("Deadpool");
        readonly List<Action> taps = new List<Action>();
        Dictionary<View, IVisualElementRenderer> renderers = new Dictionary<View, IVisualElementRenderer>();
        Dictionary<View, IVisualElementRenderer> onScreen;
        Activity activity;
        TaskCompletionSource<string> question;
        string title;
        string[] choices;

        public Phone(TextWriter echo = null)
        {
            this.echo = echo;
            Host.Print = Print;
            Host.Ask = Ask;
            Directory.CreateDirectory(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath);
        }

        public static void Main()
        {
            var phone = new Phone(Console.Out);
            phone.Start();
            for (var line = Console.ReadLine(); line != null && line != "q"; line = Console.ReadLine()) phone.Send(line);
        }

        public string Start() => Run(() =>
        {
            var type = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            activity = (Activity)Activator.CreateInstance(type);
            type.GetMethod("OnCreate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(activity, new object[] { null });
        });

        public string Send(string line) => Run(() =>
        {
            int.TryParse(line, out var number);
            if (question != null)
            {
                if (number < 1 || number > choices.Length) return;
                var answered = question;
                question = null;
                answered.SetResult(choices[number - 1]);
            }
            else if (line == "b") (Application.Current?.MainPage as NavigationPage)?.PopAsync();
            else if (number >= 1 && number <= taps.Count) taps[number - 1]();
        });

        string Run(Action action)
        {
            int start;
            lock (log) start = log.Length;
            Looper.MainLooper.Post(_ => action(), null);
            do Thread.Sleep(100); while (!Host.Idle);
            var shown = new ManualResetEventSlim();
            Looper.MainLooper.Post(_ => { Screen(); shown.Set(); }, null);
            shown.Wait();
            lock (log) return log.ToString(start, log.Length - start);
        }

        void Print(string line)
        {
            lock (log)
            {
                log.AppendLine(line);
                echo?.WriteLine(line);
            }
        }

        Task<string> Ask(string title, string[] choices)
        {
            this.title = title;
            this.choices = choices;
            return (question = new TaskCompletionSource<string>()).Task;
        }

        void Screen()
        {
            taps.Clear();
            Print("----");
            if (question != null)
            {
                Print(title);
                for (var i = 0; i < choices.Length; i++) Print($"  {i + 1}. {choices[i]}");
                return;
            }
            if (Application.Current?.MainPage is NavigationPage navigation && navigation.CurrentPage is ContentPage page)
            {
                Print(page.Title);
                foreach (var item in page.ToolbarItems) Tap("menu " + item.Text, item.Activate);
                onScreen = new Dictionary<View, IVisualElementRenderer>();
                Show(page.Content);
                renderers = onScreen;
            }
            foreach (var dialog in Host.Dialogs) Print("progress dialog");
        }

        void Show(View view)
        {
            if (view == null || !view.IsVisible) return;
            var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            var text = view is Image image ? "image " + image.Source
                : view is Button button ? "button " + (button.Text ?? ((CircleButton)button).Icon)
                : Render(view) is AdView ad ? $"banner {ad.AdUnitId} loads {ad.Loads}" : null;
            if (view is Button clicked) Tap(text, clicked.SendClicked);
            else if (tap != null) Tap(text ?? view.GetType().Name, () => tap.SendTapped(view));
            else if (text != null) Print(text);
            foreach (var child in view.LogicalChildren.OfType<View>()) Show(child);
        }

        object Render(View view)
        {
            var export = app.GetCustomAttributes<ExportRendererAttribute>().FirstOrDefault(e => e.Handler == view.GetType());
            if (export == null) return null;
            if (!renderers.TryGetValue(view, out var renderer))
            {
                renderer = (IVisualElementRenderer)Activator.CreateInstance(export.Target, activity);
                renderer.SetElement(view);
            }
            return (onScreen[view] = renderer).View;
        }

        void Tap(string text, Action action)
        {
            taps.Add(action);
            Print($"[{taps.Count}] {text}");
        }
    }
}
