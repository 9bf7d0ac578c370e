/*
 * Holder deriving from Java.Lang.Object that keeps two settable TextView references, Origem and
 * Destino.
 */
using System;

using Android.Widget;
using Android.Support.V7.Widget;
using Java.Lang;
using TraceCargasX.Models;

namespace TraceCargas.Adapters
{
    public class ViewHolder : Java.Lang.Object
    {
        public TextView Origem { get; set; }
        public TextView Destino { get; set; }
    }
}
