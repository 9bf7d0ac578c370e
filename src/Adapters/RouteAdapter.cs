/*
 * Feeds route stops to a list view. It holds the caller's list itself, so changes appear after a
 * data-set notification. Each row shows a one-based stop number, the stop name and two composed
 * address lines.
 */
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using TraceCargasX.Models;

namespace TraceCargasX.Adapters
{
    public class RouteAdapter : BaseAdapter<RouteLocation>
    {

        List<RouteLocation> routeLocations;
        Android.App.Activity context;

        public RouteAdapter(Android.App.Activity context, List<RouteLocation> routeLocations) : base()
        {
            this.context = context;
            this.routeLocations = routeLocations;
        }
        public override RouteLocation this[int position]
        {
            get { return routeLocations[position]; }
        }
        public override int Count
        {
            get { return routeLocations.Count; }
        }
        public override long GetItemId(int position)
        {
            // Position doubles as the item id, just as in the order adapter.
            return position;
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            RouteLocation item = routeLocations[position];
            View view = convertView;
            if (view == null) // no view to re-use, create new
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.list_item_locais, null);
            }
            // The number comes from the position, not from the item: position 0 shows "1".
            // Numbering therefore follows list order and renumbers after any removal.
            view.FindViewById<TextView>(Resource.Id.route_number).Text = (position+1).ToString();
            view.FindViewById<TextView>(Resource.Id.route_nome).Text = item.nomeRoute;
            view.FindViewById<TextView>(Resource.Id.route_endereco).Text = item.enderecoLinha1;
            view.FindViewById<TextView>(Resource.Id.route_endereco_2).Text = item.enderecoLinha2;
            return view;
        }
    }
}
