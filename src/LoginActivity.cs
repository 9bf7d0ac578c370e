/*
 * Login screen and launcher activity. The entered email is looked up through App.traceController.
 * A found driver is stored in App.loggedMotorista, the email is remembered in Preferences, and
 * MainActivity is opened. While the lookup runs, a progress dialog is shown and both buttons are
 * disabled. A second button opens a registration page through an ActionView intent.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using System;
using System.Diagnostics.Tracing;
using TraceCargasX.Models;
using Xamarin.Essentials;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace TraceCargasX
{
    [Activity(Label = "Trace Cargas", Theme = "@style/AppTheme", MainLauncher = true)]
    public class LoginActivity : Activity
    {
        EditText edtEmail;
        Button btnLogin, btnCadastroLogin;
        TextView tvError;
        AlertDialog dialogLoader;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Essentials is initialised before Preferences is read below and before its permission
            // flow can call back into this activity.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);

            SetContentView(Resource.Layout.activity_login);

            dialogLoader = new AlertDialog.Builder(this)
                .SetTitle("Buscando motorista.")
                .SetView(new ProgressBar(this))
                .Create();

            edtEmail = FindViewById<EditText>(Resource.Id.edt_email);
            tvError = FindViewById<TextView>(Resource.Id.tv_error);

            // Prefills the last email that logged in. If none is saved, the prompt text itself
            // becomes the field's content.
            edtEmail.Text = Preferences.Get("userEmail", "Digite seu email");

            btnLogin = FindViewById<Button>(Resource.Id.btn_login);
            // btnCadastroLogin is assigned later in OnCreate, but this handler only runs on a
            // click after OnCreate has finished, so the field is set by then.
            btnLogin.Click += async (sender, e) =>
            {
                ShowLoadingDialog(true);

                tvError.Visibility = ViewStates.Invisible;
                btnLogin.Enabled = false;
                btnLogin.Background = GetDrawable(Resource.Drawable.rounded_button_unavailable);

                btnCadastroLogin.Enabled = false;
                btnCadastroLogin.Background = GetDrawable(Resource.Drawable.rounded_button_unavailable);

                // A null result means no driver matched the email, and the error text is shown.
                var motorista = await App.traceController.GetMotoristaAsync(edtEmail.Text);

                if (motorista != null)
                {
                    App.loggedMotorista = motorista;
                    Preferences.Set("userEmail", edtEmail.Text);

                    ShowLoadingDialog(false);
                    // This activity is not finished, so the code below still runs and re-enables
                    // the buttons.
                    StartActivity(typeof(MainActivity));
                } else
                {
                    tvError.Visibility = ViewStates.Visible;
                }

                btnLogin.Enabled = true;
                btnLogin.Background = GetDrawable(Resource.Drawable.rounded_button);

                btnCadastroLogin.Enabled = true;
                btnCadastroLogin.Background = GetDrawable(Resource.Drawable.rounded_button);

                // Reached on both paths, so the dialog is dismissed even when the lookup finds
                // nobody.
                ShowLoadingDialog(false);
            };

            btnCadastroLogin = FindViewById<Button>(Resource.Id.btn_cadastro_login);
            btnCadastroLogin.Click += (sender, e) =>
            {
                // The registration address is fixed in code and handed to whichever app handles
                // ActionView for it.
                Android.Net.Uri uri = Android.Net.Uri.Parse("https://portal.example/Identity/Account/Register");
                Intent intent = new Intent(Intent.ActionView, uri);
                StartActivity(intent);
            };
        }

        /// <summary>
        /// Shows or dismisses the single dialog built in OnCreate.
        /// </summary>
        void ShowLoadingDialog(bool timeToShow)
        {
            if (timeToShow)
            {
                dialogLoader.Show();
            } else
            {
                dialogLoader.Dismiss();
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Forwarded so Essentials can complete its own permission requests.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
