/*
 * Shows the driver's current trip: the open orders from App.currentPedidos in a list, with their
 * ids in the activity title. Tapping an order offers navigation to its route screen, or to its
 * origin or destination in a map app. The menu closes orders by typed ids, removing them from the
 * shared list, saving it and refreshing the screen. When no orders remain it goes back, which sets
 * the driver available, saves the driver behind a loading dialog and leaves. Back is refused while
 * any order is still open.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Support.V7.App;
using Android.Widget;
using Android.Net;
using System.Net.Http;
using TraceCargasX.Models;
using AlertDialog = Android.Support.V7.App.AlertDialog;
using Uri = Android.Net.Uri;

namespace TraceCargasX
{
    [Activity(Label = "ViagemActivity")]
    public class ViagemActivity : AppCompatActivity
    {
        /// <summary>
        /// This progress dialog is built once in OnCreate and shown while the driver is saved on
        /// leaving.
        /// </summary>
        AlertDialog dialogLoader;
        /// <summary>
        /// It is recreated on each item tap and kept in a field so the button handlers can dismiss
        /// it.
        /// </summary>
        AlertDialog dialogNavigation;

        ListView lvPedidos;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_viagem_layout);
            lvPedidos = FindViewById<ListView>(Resource.Id.lv_pedidos);
            // The adapter keeps this same list instance, so removals made when orders are closed
            // affect what the list reads once it is notified of them.
            lvPedidos.Adapter = new Adapters.PedidoAdapter(this, App.currentPedidos);
            lvPedidos.ItemClick += LvPedidos_ItemClick;

            RefreshTitle();

            // It is created up front so ShowLoadingDialog shows and dismisses the same instance.
            dialogLoader = new AlertDialog.Builder(this).SetTitle("Encerrando viagem...").SetView(new ProgressBar(this)).Create();
        }

        private void LvPedidos_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // GetItemAtPosition returns a Java-wrapped object, so the Pedido is read back through
            // its Instance property by reflection. If that property is absent, pedido is null.
            var objPedido = lvPedidos.GetItemAtPosition(e.Position);
            var pedidoProp = objPedido.GetType().GetProperty("Instance");
            Pedido pedido = pedidoProp == null ? null : (pedidoProp.GetValue(objPedido, null) as Pedido);

            // Unlike the adapter's comma-joined text, these queries join parts with spaces and
            // include the postal code field, for example "Rua A Centro Campinas SP 13000-000".
            var endOrigem = pedido.endOrigem + " " + pedido.bairroOrigem + " " + pedido.municipioOrigem + " " + pedido.ufOrigem + " " + pedido.cepOrigem;
            var endDestino = pedido.endDestino + " " + pedido.bairroDestino + " " + pedido.municipioDestino + " " + pedido.ufDestino + " " + pedido.cepDestino;

            dialogNavigation = new AlertDialog.Builder(this).SetTitle("Navegar para").SetView(Resource.Layout.app_nav).SetNegativeButton("Cancelar", new EventHandler<DialogClickEventArgs>((senderAlert, args) =>
            {
            })).Create();

            // Show must come before FindViewById, because the dialog's content view exists only
            // once it has been shown.
            dialogNavigation.Show();

            var btnRoute = dialogNavigation.FindViewById<Button>(Resource.Id.btn_nav_rota);
            var btnOrigem = dialogNavigation.FindViewById<Button>(Resource.Id.btn_nav_origem);
            var btnDestino = dialogNavigation.FindViewById<Button>(Resource.Id.btn_nav_destino);

            btnRoute.Click += (senderAlert, args) =>
            {
                Intent intent = new Intent(this, typeof(ViagemRotaActivity));
                // The route screen receives the order id under the extra key "pedidoId".
                intent.PutExtra("pedidoId", pedido.id);
                StartActivity(intent);
                dialogNavigation.Dismiss();
            };

            btnOrigem.Click += (senderAlert, args) =>
            {
                // A geo URI at 0,0 with a q query asks a map app to search for the address. Spaces
                // become '+', so "Rua A Centro" becomes "Rua+A+Centro"; other characters are
                // passed through unencoded.
                Uri gmmIntentUri = Uri.Parse("geo:0,0?q="+endOrigem.Replace(' ','+'));
                Intent mapIntent = new Intent(Intent.ActionView, gmmIntentUri);
                StartActivity(mapIntent);
                dialogNavigation.Dismiss();
            };

            btnDestino.Click += (senderAlert, args) =>
            {
                Uri gmmIntentUri = Uri.Parse("geo:0,0?q=" + endDestino.Replace(' ', '+'));
                Intent mapIntent = new Intent(Intent.ActionView, gmmIntentUri);
                StartActivity(mapIntent);
                dialogNavigation.Dismiss();
            };
        }

        void RefreshTitle()
        {
            // The title is rebuilt from scratch each time: with orders 12 and 15 it becomes
            // "Pedidos: 12 15 ".
            Title = "Pedidos: ";
            foreach (Pedido p in App.currentPedidos)
            {
                Title += p.id + " ";
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_viagem, menu);
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.action_encerrar:
                    var inputPedido = new EditText(this);
                    inputPedido.SetRawInputType(Android.Text.InputTypes.ClassNumber);
                    RefreshTitle();
                    var dialog = new AlertDialog.Builder(this).SetTitle("Encerrar viagem").SetView(inputPedido).SetMessage("Digite o número de um ou mais pedidos (separados por vírgula, sem espaços):").SetPositiveButton("OK", new EventHandler<DialogClickEventArgs>((senderAlert, args) =>
                    {
                        // Input "12,15" splits into "12" and "15". Each piece is matched against
                        // order ids as text, so " 15" with a space, or an unknown id, removes
                        // nothing.
                        String[] pedidosEncerrar = inputPedido.Text.Split(",");
                        foreach (String pedidoId in pedidosEncerrar)
                        {
                            // RemoveAll drops every order with that id, and the list is saved and
                            // the title refreshed after each id.
                            App.currentPedidos.RemoveAll(p => p.id.ToString() == pedidoId);
                            App.SavePedidosLocally();
                            RefreshTitle();
                        }
                        ((Adapters.PedidoAdapter)lvPedidos.Adapter).NotifyDataSetChanged();
                        // With no orders left, back navigation runs the path that marks the driver
                        // available.
                        if(App.currentPedidos.Count == 0)
                        {
                            OnBackPressed();
                        }
                    }));

                    dialog.SetNegativeButton("Cancelar", new EventHandler<DialogClickEventArgs>((senderAlert, args) => {
                    }));

                    dialog.Create().Show();
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        public override async void OnBackPressed()
        {
            // While orders remain, back is blocked and the dialog only informs.
            if (App.currentPedidos.Count > 0)
            {
                var dialog = new AlertDialog.Builder(this).SetTitle("Encerrar viagem").SetMessage("Você ainda possui pedidos em aberto. Favor finalizar a entrega antes de voltar.").SetPositiveButton("OK", new EventHandler<DialogClickEventArgs>((senderAlert, args) =>
                {
                }));

                dialog.Create().Show();
            } else
            {
                // The loader stays up during the save, and base.OnBackPressed runs only after the
                // save completes.
                ShowLoadingDialog(true);
                // The locator service's loop reads this status on its next pass.
                App.loggedMotorista.status = App.STATUS_DISPONIVEL;
                await App.traceController.SaveMotoristaAsync();
                ShowLoadingDialog(false);
                base.OnBackPressed();
            }
        }

        /// <summary>
        /// true shows the single loader dialog created in OnCreate, and false dismisses it.
        /// </summary>
        private void ShowLoadingDialog(Boolean timeToShow)
        {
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
