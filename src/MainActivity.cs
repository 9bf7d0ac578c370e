/*
 * Main screen where the logged-in driver switches between the available, unavailable and
 * in-transit statuses held in App.loggedMotorista. Each change writes the status, saves it through
 * App.traceController, and starts or stops LocatorForegroundService with intents carrying App's
 * action constants. Starting a trip asks for order numbers in a dialog, fetches each one into
 * App.currentPedidos, sets the transit cooldown, persists the orders and opens ViagemActivity.
 * SwitchButtonStatus enables the buttons and sets the texts for the current status. OnCreate
 * restores that state, and for a driver already in transit it reloads the orders and cooldown
 * saved in Preferences.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Tracing;

using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;

using Xamarin.Essentials;
using Newtonsoft.Json;

using TraceCargasX.Services;
using TraceCargasX.Models;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace TraceCargasX
{
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme")]
    public class MainActivity : AppCompatActivity
    {
        /// <summary>
        /// Built at the end of OnCreate. The click handlers read them only when clicked, so both
        /// are set by then.
        /// </summary>
        Intent startServiceIntent, stopServiceIntent;

        LinearLayout btnDisponivel, btnIndisponivel, btnIniciarViagem;
        TextView tvMensagem, tvIniciarViagem, tvIniciarViagemDesc;

        AlertDialog dialogIniciarViagem, dialogLoader;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_main);

            tvMensagem = FindViewById<TextView>(Resource.Id.tv_selecione);
            tvIniciarViagem = FindViewById<TextView>(Resource.Id.tv_iniciar_viagem);
            tvIniciarViagemDesc = FindViewById<TextView>(Resource.Id.tv_iniciar_viagem_desc);

            dialogLoader = new AlertDialog.Builder(this)
                .SetTitle("Alterando status")
                .SetView(new ProgressBar(this))
                .Create();

            btnDisponivel = FindViewById<LinearLayout>(Resource.Id.btn_disponivel);
            // The status is set on the shared driver before the save call, which takes no
            // arguments. If the save fails, the status falls back to unavailable rather than to
            // whatever it was before.
            btnDisponivel.Click += async (sender, e) =>
            {
                ShowLoadingDialog(true, "Alterando status.");

                App.loggedMotorista.status = App.STATUS_DISPONIVEL;
                var result = await App.traceController.SaveMotoristaAsync();

                if (result)
                {
                    // The location service runs while the driver is available.
                    StartService(startServiceIntent);
                    tvMensagem.Text = GetString(Resource.String.selecione1);
                    Toast toast = Toast.MakeText(this, "Status alterado para disponível.", ToastLength.Short);
                    toast.Show();
                    // Available is now the current status, so its own button is disabled and the
                    // other two are enabled.
                    SwitchButtonStatus(false, true, true);
                } else
                {
                    App.loggedMotorista.status = App.STATUS_INDISPONIVEL;
                }

                ShowLoadingDialog(false, "Alterando status.");
            };

            btnIndisponivel = FindViewById<LinearLayout>(Resource.Id.btn_indisponivel);
            btnIndisponivel.Click += async (sender, e) => {
                ShowLoadingDialog(true, "Alterando status.");

                // The service is stopped before the save. If the save fails, the earlier status is
                // restored and the service is started again.
                StartService(stopServiceIntent);

                var status = App.loggedMotorista.status;
                App.loggedMotorista.status = App.STATUS_INDISPONIVEL;
                var result = await App.traceController.SaveMotoristaAsync();

                if (result)
                {

                    tvMensagem.Text = GetString(Resource.String.selecione2);
                    
                    Toast toast = Toast.MakeText(this, "Status alterado para indisponível.", ToastLength.Short);
                    toast.Show();

                    SwitchButtonStatus(true, false, false);
                } else
                {
                    App.loggedMotorista.status = status;
                    StartService(startServiceIntent);
                }

                ShowLoadingDialog(false, "Alterando status.");
            };
            
            btnIniciarViagem = FindViewById<LinearLayout>(Resource.Id.btn_iniciar_viagem);
            // The service is started on every click, before the orders are checked.
            btnIniciarViagem.Click += async (sender, e) =>
            {
                StartService(startServiceIntent);

                // Orders already loaded means a trip is being continued. The status goes straight
                // to in transit and ViagemActivity opens without asking again, and the save result
                // is not checked here.
                if (App.currentPedidos.Count > 0)
                {
                    ShowLoadingDialog(true, "Buscando pedidos.");

                    App.loggedMotorista.status = App.STATUS_TRANSITO;
                    await App.traceController.SaveMotoristaAsync();

                    ShowLoadingDialog(false, "Alterando status.");

                    SwitchButtonStatus(true, true, true);
                    StartActivity(typeof(ViagemActivity));
                }
                else
                {
                    // These views are placeholders. The OK handler captures the variables, which
                    // are reassigned below to the dialog's own views once it is shown.
                    EditText inputPedido = new EditText(this);

                    RadioButton rbCurta = new RadioButton(this);
                    RadioButton rbLonga = new RadioButton(this);

                    dialogIniciarViagem = new AlertDialog.Builder(this)
                       .SetTitle("Iniciar viagem")
                       .SetView(Resource.Layout.alert_iniciar_viagem)
                        .SetMessage("Digite o número de um ou mais pedidos (separados por vírgula, sem espaços):")
                       .SetPositiveButton("OK", async (senderAlert, args) =>
                       {
                           ShowLoadingDialog(true, "Buscando pedidos.");

                           // Splits on commas only. For example, "12,34" gives "12" and "34",
                           // while "12, 34" sends " 34" with its space, and an empty field sends
                           // one empty string.
                           String[] pedidosId = inputPedido.Text.Split(",");

                           foreach (var pedidoId in pedidosId)
                           {
                               var pedido = await App.traceController.GetPedidoAsync(pedidoId);

                               if (pedido != null)
                               {
                                   // Found orders are appended to the existing list, so a number
                                   // entered twice is added twice.
                                   App.currentPedidos.Add(pedido);
                                   Toast toast = Toast.MakeText(this, "Pedido " + pedidoId + " encontrado.", ToastLength.Short);
                                   toast.Show();
                               }
                               else
                               {
                                   Toast toast = Toast.MakeText(this, "Pedido " + pedidoId + " não foi encontrado.", ToastLength.Short);
                                   toast.Show();
                               }
                           }


                           // A short trip sets 5 minutes and a long trip sets 20. If neither
                           // option is checked, the previous value stays, which is 5 at process
                           // start.
                           if (rbCurta.Checked)
                           {
                               App.MINUTOS_COOLDOWN_TRANSITO = App.MINUTOS_COOLDOWN_CURTA_DISTANCIA;
                           }

                           if (rbLonga.Checked)
                           {
                               App.MINUTOS_COOLDOWN_TRANSITO = App.MINUTOS_COOLDOWN_LONGA_DISTANCIA;
                           }

                           // If no order was found, only the loader closes and the driver keeps
                           // the current status.
                           if (App.currentPedidos.Count > 0)
                           {
                               // Saved before the status changes so OnCreate can restore the
                               // orders and the cooldown whenever the status is in transit.
                               App.SavePedidosLocally();

                               App.loggedMotorista.status = App.STATUS_TRANSITO;
                               await App.traceController.SaveMotoristaAsync();

                               ShowLoadingDialog(false, "Alterando status.");
                                
                               StartActivity(typeof(ViagemActivity));
                           }
                           else
                           {
                               ShowLoadingDialog(false, "Buscando pedidos.");
                           }
                       })
                       .SetNegativeButton("Cancelar", (senderAlert, args) =>
                       {

                       })
                       .Create();

                    dialogIniciarViagem.Show();

                    // The dialog's views are looked up after Show has built its layout. These
                    // assignments change the variables the OK handler reads.
                    inputPedido = dialogIniciarViagem.FindViewById<EditText>(Resource.Id.edt_pedido);

                    rbCurta = dialogIniciarViagem.FindViewById<RadioButton>(Resource.Id.rb_curta);
                    rbLonga = dialogIniciarViagem.FindViewById<RadioButton>(Resource.Id.rb_longa);
                }
            };

            TextView tvUsuario = FindViewById<TextView>(Resource.Id.tv_usuario);
            // Reads the driver stored at login.
            tvUsuario.Text = "Olá, " + App.loggedMotorista.email;

            startServiceIntent = new Intent(this, typeof(LocatorForegroundService));
            startServiceIntent.SetAction(App.ACTION_START_SERVICE);

            stopServiceIntent = new Intent(this, typeof(LocatorForegroundService));
            stopServiceIntent.SetAction(App.ACTION_STOP_SERVICE);
            
            // Restores the screen from the status loaded at login. An unavailable driver leaves
            // the service stopped.
            if (App.loggedMotorista.status == App.STATUS_DISPONIVEL)
            {
                SwitchButtonStatus(false, true, true);
                StartService(startServiceIntent);
            } else if (App.loggedMotorista.status == App.STATUS_INDISPONIVEL) {
                SwitchButtonStatus(true, false, false);
            } else if (App.loggedMotorista.status == App.STATUS_TRANSITO)
            {
                try
                {
                    // The fallback "[]" gives an empty list when nothing was saved.
                    App.currentPedidos = JsonConvert.DeserializeObject<List<Pedido>>(Preferences.Get("currentPedidos", "[]"));
                    // Falls back to the short-distance 5 minutes when no cooldown was stored.
                    App.MINUTOS_COOLDOWN_TRANSITO = Preferences.Get("currentCooldown", App.MINUTOS_COOLDOWN_CURTA_DISTANCIA);

                    SwitchButtonStatus(true, true, true);
                    StartService(startServiceIntent);
                }
                catch (Exception e)
                {
                    // A failed restore is only logged. The buttons keep their layout state and the
                    // service is not started.
                    Console.WriteLine(e);
                }
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Forwarded so Essentials can complete its own permission requests.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Copies any extras into the intent. On Android 8.0 (API 26) and later it uses
        /// StartForegroundService, and on earlier versions StartService.
        /// </summary>
        public static void StartForegroundService<T>(Context context, Bundle args = null) where T : Service
        {
            var intent = new Intent(context, typeof(T));

            if (args != null)
            {
                intent.PutExtras(args);
            }

            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                context.StartForegroundService(intent);
            }
            else
            {
                context.StartService(intent);
            }
        }

        /// <summary>
        /// A true flag makes its button clickable with the white background, and a false one makes
        /// it unclickable with the unavailable background. The texts then follow
        /// App.loggedMotorista.status, and any other status leaves them unchanged.
        /// </summary>
        void SwitchButtonStatus(bool disponivel, bool indisponivel, bool emviagem)
        {
            if (disponivel == true)
            {
                btnDisponivel.Clickable = true;
                btnDisponivel.Background = GetDrawable(Resource.Drawable.rounded_white_button);
            } else
            {
                btnDisponivel.Clickable = false;
                btnDisponivel.Background = GetDrawable(Resource.Drawable.rounded_button_unavailable);
            }
    
            if (indisponivel == true)
            {
                btnIndisponivel.Clickable = true;
                btnIndisponivel.Background = GetDrawable(Resource.Drawable.rounded_white_button);
            }
            else
            {
                btnIndisponivel.Clickable = false;
                btnIndisponivel.Background = GetDrawable(Resource.Drawable.rounded_button_unavailable);
            }
            
            if (emviagem == true)
            {
                btnIniciarViagem.Clickable = true;
                btnIniciarViagem.Background = GetDrawable(Resource.Drawable.rounded_white_button);
            } else
            {
                btnIniciarViagem.Clickable = false;
                btnIniciarViagem.Background = GetDrawable(Resource.Drawable.rounded_button_unavailable);
            }
            
            switch (App.loggedMotorista.status)
            {
                case App.STATUS_DISPONIVEL:
                    tvMensagem.Text = GetString(Resource.String.selecione1);
                    tvIniciarViagem.Text = GetString(Resource.String.iniciar_viagem);
                    tvIniciarViagemDesc.Text = GetString(Resource.String.iniciar_viagem_desc);
                    break;
                case App.STATUS_INDISPONIVEL:
                    tvMensagem.Text = GetString(Resource.String.selecione2);
                    tvIniciarViagem.Text = GetString(Resource.String.iniciar_viagem);
                    tvIniciarViagemDesc.Text = GetString(Resource.String.iniciar_viagem_desc);
                    break;
                case App.STATUS_TRANSITO:
                    tvMensagem.Text = GetString(Resource.String.selecione3);
                    tvIniciarViagem.Text = GetString(Resource.String.continuar_viagem);
                    tvIniciarViagemDesc.Text = GetString(Resource.String.continuar_viagem_desc);
                    break;
            }
        }

        /// <summary>
        /// Resets the three texts from the status each time the screen comes to the front. Unlike
        /// SwitchButtonStatus, it leaves the buttons' state as it is.
        /// </summary>
        protected override void OnResume()
        {
            if (App.loggedMotorista.status == App.STATUS_DISPONIVEL)
            {
                tvIniciarViagem.Text = GetString(Resource.String.iniciar_viagem);
                tvIniciarViagemDesc.Text = GetString(Resource.String.iniciar_viagem_desc);
                tvMensagem.Text = GetString(Resource.String.selecione1);
            }
            else if (App.loggedMotorista.status == App.STATUS_INDISPONIVEL)
            {
                tvIniciarViagem.Text = GetString(Resource.String.iniciar_viagem);
                tvIniciarViagemDesc.Text = GetString(Resource.String.iniciar_viagem_desc);
                tvMensagem.Text = GetString(Resource.String.selecione2);
            }
            else if (App.loggedMotorista.status == App.STATUS_TRANSITO)
            {
                tvIniciarViagem.Text = GetString(Resource.String.continuar_viagem);
                tvIniciarViagemDesc.Text = GetString(Resource.String.continuar_viagem_desc);
                tvMensagem.Text = GetString(Resource.String.selecione3);
            }

            base.OnResume();
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        protected override void OnStop()
        {
            base.OnStop();
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        /// <summary>
        /// The title is set on every call, including dismissals, so the dialog keeps the last title
        /// passed in until the next call.
        /// </summary>
        void ShowLoadingDialog(bool timeToShow, String alertTitle = "Alterando status.")
        {
            dialogLoader.SetTitle(alertTitle);
            if (timeToShow)
            {
                dialogLoader.Show();
            }
            else
            {
                dialogLoader.Dismiss();
            }
        }
    }
}
