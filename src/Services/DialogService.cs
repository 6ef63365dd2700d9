/*
 * Shows a Loading progress dialog on ContextMenuService.Activity and keeps only the latest one,
 * which Close dismisses; Close before any Show does nothing.
 */
using Android.App;

namespace Deadpool.Services
{
    public static class DialogService
    {
        private static ProgressDialog progressDialog;

        public static void ShowProgressDialog()
        {
            progressDialog = ProgressDialog.Show(ContextMenuService.Activity, "", "Loading...");
        }

        public static void CloseProgressDialog()
        {
            progressDialog?.Dismiss();
        }
    }
}
