/*
 * Shows one order's route: it takes the order id from the starting intent, waits for that order's
 * locations from the shared trace controller and lists them.
 */
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Widget;
using TraceCargasX.Models;

namespace TraceCargasX
{
    [Activity(Label = "ViagemRotaActivity")]
    public class ViagemRotaActivity : AppCompatActivity
    {
        ListView lvRota;

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_viagem_rota);
            lvRota = FindViewById<ListView>(Resource.Id.lv_rota);

            // A missing extra gives 0, and that 0 is still shown in the title and used in the
            // query.
            int pedidoId = Intent.GetIntExtra("pedidoId", 0);
            Title = "Rota do pedido: " + pedidoId;

            var routeLocations = await App.traceController.GetRouteLocationsAsync(pedidoId);
            // A null result becomes an empty list, so the adapter is never given null.
            lvRota.Adapter = new Adapters.RouteAdapter(this, routeLocations ?? new List<RouteLocation>());
        }
    }
}
