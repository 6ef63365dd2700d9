namespace Deadpool.Droid
{
    public partial class Resource
    {
        public partial class String
        {
            public const int ShareText = 2131099648;
            public const int WallpaperSetText = 2131099649;
        }
    }
}
