/*
 * Holds the state shared by the activities: the logged-in driver, the current orders, the trace
 * controller, the locator and a SQLite helper that is built on first use. It also holds the
 * status, cooldown and service action constants. OnCreate creates the controller, the locator and
 * a blank driver before any activity runs. SavePedidosLocally stores the orders and the transit
 * cooldown in Preferences, where MainActivity restores them. GetMotoristaLocation queues a
 * location fix in SQLite and, when online, uploads the queued rows and removes each one that
 * uploads.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;

using TraceCargasX.Services;
using TraceCargasX.Models;

using Xamarin.Essentials;
using Newtonsoft.Json;

namespace TraceCargasX
{
    /// <summary>
    /// Registered as the Android Application, so the runtime creates it before any activity, and
    /// its static fields serve as state for the whole process.
    /// </summary>
    [Application]
    public class App : Application
    {
        public static Motorista loggedMotorista;
        /// <summary>
        /// Starts empty. MainActivity appends fetched orders to it and, when a trip is resumed,
        /// replaces it with the list stored by SavePedidosLocally.
        /// </summary>
        public static List<Pedido> currentPedidos = new List<Pedido>();
        public static TraceController traceController;
        public static Locator locator;
        public static SQLiteHelper db;

        /// <summary>
        /// Not const, because MainActivity overwrites it with the short (5) or long (20) distance
        /// value and SavePedidosLocally persists it.
        /// </summary>
        public static int MINUTOS_COOLDOWN_TRANSITO = 5;
        public const int MINUTOS_COOLDOWN_DISPONIVEL = 30;
        public const int MINUTOS_COOLDOWN_LONGA_DISTANCIA = 20;
        public const int MINUTOS_COOLDOWN_CURTA_DISTANCIA = 5;

        /// <summary>
        /// Compared with the driver's status and used as switch case labels in MainActivity, which
        /// requires them to be const.
        /// </summary>
        public const string STATUS_DISPONIVEL = "Disponível";
        public const string STATUS_INDISPONIVEL = "Indisponível";
        public const string STATUS_TRANSITO = "Em trânsito";

        /// <summary>
        /// Set as Intent actions when MainActivity starts or stops the location foreground service.
        /// </summary>
        public const string ACTION_START_SERVICE = "TraceCargas.action.START_SERVICE";
        public const string ACTION_STOP_SERVICE = "TraceCargas.action.STOP_SERVICE";
        public const string ACTION_RESTART_TIMER = "TraceCargas.action.RESTART_TIMER";
        public const string ACTION_MAIN_ACTIVITY = "TraceCargas.action.MAIN_ACTIVITY";

        public App(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public override void OnCreate()
        {
            // Created before base.OnCreate so these static services exist before any activity uses
            // them. loggedMotorista stays a blank placeholder until login replaces it.
            traceController = new TraceController();
            locator = new Locator();
            loggedMotorista = new Motorista();

            base.OnCreate();
        }

        public static SQLiteHelper SQLiteDb
        {
            get
            {
                // Built on first access, in the MyDocuments folder, and reused after that.
                if (db == null)
                {
                    db = new SQLiteHelper(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments),
                        "TraceCargasDB.db3"));
                }
                return db;
            }
        }

        public static void SavePedidosLocally()
        {
            var jsonList = JsonConvert.SerializeObject(currentPedidos);

            // Stored under keys that MainActivity reads back when the driver's status is in
            // transit.
            Preferences.Set("currentPedidos", jsonList);
            Preferences.Set("currentCooldown", MINUTOS_COOLDOWN_TRANSITO);

            System.Console.WriteLine("Pedidos salvos localmente");
            System.Console.WriteLine(jsonList);
        }

        public static async Task GetMotoristaLocation(int pedidoId)
        {
            // The fix is saved locally first, so it is kept even when there is no connection.
            var mLoc = await locator.GetLocAsync();

            mLoc.idMotorista = loggedMotorista.id;
            mLoc.idPedido = pedidoId;

            int resultLocal = await SQLiteDb.SaveMotoristaLocationAsync(mLoc);
            // Results 1 and 0 are logged, and any other value passes without a message.
            switch (resultLocal)
            {
                case 1:
                    System.Console.WriteLine("location saved offline");
                    break;
                case 0:
                    System.Console.WriteLine("location could not be saved offline");
                    break;
            }

            var connectionProfile = Xamarin.Essentials.Connectivity.NetworkAccess;
            // Reads the whole local queue, including fixes left over from earlier offline calls.
            var mlocsList = await SQLiteDb.GetMotoristaLocationAsync();

            if (connectionProfile == Xamarin.Essentials.NetworkAccess.Internet)
            {
                foreach (var m in mlocsList)
                {
                    // The local id is kept and written back before the delete, so the delete
                    // targets the queued row even if the upload call changes it.
                    var id = m.id;
                    int result = await traceController.SaveMotoristaLocationAsync(m, true);

                    if (result == 1)
                    {
                        m.id = id;
                        await SQLiteDb.DeleteMotoristaLocationAsync(m);
                        System.Console.WriteLine("location saved online");
                    }
                    else
                    {
                        // A failed upload leaves the row in the queue for the next call.
                        System.Console.WriteLine("location could not be saved online");
                    }
                }
            }
        }
    }
}
