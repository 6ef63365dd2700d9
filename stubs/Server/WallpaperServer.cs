// The stand-in wallpaper server www.wallpapers.example: serves the files of a folder under /Deadpool/, 404 otherwise.
// It also answers proxy-form requests, so the app's HTTP calls reach it through http_proxy.
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Server
{
    public static class WallpaperServer
    {
        public static WebApplication Start(string folder, params string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var app = builder.Build();
            app.MapGet("/Deadpool/{**file}", (string file) =>
            {
                var path = Path.Combine(Path.GetFullPath(folder), file);
                return File.Exists(path) ? Results.File(path, "image/jpeg") : Results.NotFound();
            });
            app.StartAsync().Wait();
            return app;
        }

        public static void Main(string[] args)
        {
            Start(args[0], args[1..]).WaitForShutdown();
        }
    }
}
