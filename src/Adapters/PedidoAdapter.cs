/*
 * Supplies Pedido rows to an Android list view. Each row shows the order's id, its origin and
 * destination names, the composed full addresses and the distance text, all read at the requested
 * position from the list given to the constructor.
 */
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using TraceCargasX.Models;

namespace TraceCargasX.Adapters
{
    /// <summary>
    /// Binds the list straight to the given list with no copy, so later changes to that list appear
    /// once NotifyDataSetChanged is called.
    /// </summary>
    public class PedidoAdapter : BaseAdapter<Pedido>
    {

        List<Pedido> pedidos;
        Android.App.Activity context;

        public PedidoAdapter(Android.App.Activity context, List<Pedido> pedidos) : base()
        {
            this.context = context;
            this.pedidos = pedidos;
        }
        public override Pedido this[int position]
        {
            get { return pedidos[position]; }
        }
        public override int Count
        {
            get { return pedidos.Count; }
        }
        public override long GetItemId(int position)
        {
            // The row id is the position itself, so an item's id shifts when items before it are
            // removed.
            return position;
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            Pedido item = pedidos[position];
            View view = convertView;
            if (view == null) // no view to re-use, create new
            {
                // Inflating with a null parent means the layout attributes on the row XML's root
                // are not applied against the list.
                view = context.LayoutInflater.Inflate(Resource.Layout.list_item_pedido, null);
            }
            // Every text field is set on each call, recycled views included, so no value from a
            // previously shown row carries over.
            view.FindViewById<TextView>(Resource.Id.pedido_cod).Text = item.id.ToString();
            view.FindViewById<TextView>(Resource.Id.pedido_nome_origem).Text = item.nomeOrigem;
            view.FindViewById<TextView>(Resource.Id.pedido_endereco_origem).Text = item.enderecoOrigemCompleto;
            view.FindViewById<TextView>(Resource.Id.pedido_nome_destino).Text = item.nomeDestino;
            view.FindViewById<TextView>(Resource.Id.pedido_endereco_destino).Text = item.enderecoDestinoCompleto;
            view.FindViewById<TextView>(Resource.Id.pedido_distancia).Text = item.distCompleta;
            return view;
        }
    }
}
