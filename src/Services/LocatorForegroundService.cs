/*
 * Runs an Android foreground service driven by start and stop intent actions, with an ongoing
 * notification. A start action, unless the service is already running, promotes it to the
 * foreground and begins ServiceEvents, a self-repeating loop. Each pass of the loop saves the
 * driver through App.traceController and then, by the driver's status, waits and repeats, records
 * a location for each current order, or sends the stop action to this same service. A stop action
 * clears IsStarted, which ends the loop at its next check, removes the notification and stops the
 * service. IsStarted is the state that OnStartCommand and the loop share.
 */
using System;
using System.Text;
using SQLite;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Support.V4.App;
using static Android.App.Notification;
using TraceCargasX.Models;

namespace TraceCargasX.Services
{
    [Service()]
    public class LocatorForegroundService : Service
    {
        /// <summary>
        /// StartForeground rejects an id of zero, so any nonzero constant works here.
        /// </summary>
        public const int SERVICE_RUNNING_NOTIFICATION_ID = 10000;
        /// <summary>
        /// This flag keeps a second start action from launching a second loop, and each pass of the
        /// loop reads it to decide whether to go on.
        /// </summary>
        bool IsStarted = false;
        /// <summary>
        /// The same id names both the channel created below and the channel the notification is
        /// built on.
        /// </summary>
        string ChannelId = "channel_01";


        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            var notificationManager = (NotificationManager)GetSystemService(NotificationService);
            // Channels exist only from Android O onward, and there a notification must name a
            // registered channel, so the channel is created before the notification is built.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                string name = GetString(Resource.String.notification_channel_name);
                var channel = new NotificationChannel(ChannelId, name, NotificationImportance.Default);
                notificationManager.CreateNotificationChannel(channel);
            }

            // This pending intent opens MainActivity and is attached to the notification's action
            // button.
            var pendingIntent = PendingIntent.GetActivity(this, 0, new Intent(this, typeof(MainActivity)), 0);

            var notification = new Builder(this, ChannelId)
                        .SetContentTitle(Resources.GetString(Resource.String.notification_channel_name))
                        .SetContentText(Resources.GetString(Resource.String.notification_channel_description))
                        .SetSmallIcon(Resource.Drawable.notification_template_icon_bg)
            .AddAction(Resource.Drawable.notification_template_icon_bg, GetText(Resource.String.notification_channel_stop_service), pendingIntent)
                        .SetOngoing(true)
                        .Build();

            // When the system recreates a sticky service the intent can be null; ?. then makes
            // both comparisons false, and the command only returns Sticky.
            if (intent?.Action == App.ACTION_START_SERVICE)
            {
                // Start the service
                if (!IsStarted)
                {
                    IsStarted = true;

                    StartForeground(SERVICE_RUNNING_NOTIFICATION_ID, notification);

                    System.Console.WriteLine("Iniciando Serviço.");

                    /// INSERIR LOCALIZACAO.
                    ServiceEvents();

                }
                else
                {
                    System.Console.WriteLine("Serviço já iniciado.");

                }
            }
            else if (intent?.Action == App.ACTION_STOP_SERVICE)
            {
                System.Console.WriteLine("Parando serviço");
                // Stop the service
                IsStarted = false;
                StopForeground(true);
                StopSelf();
            }
            // Sticky asks the system to recreate the service after it is killed, in which case it
            // delivers a null intent.
            return StartCommandResult.Sticky;
        }

        /// <summary>
        /// Runs until the service is stopped by calling itself after each delay; each call saves the
        /// driver first, then acts on its status. A status matching no case ends the loop.
        /// </summary>
        public async void ServiceEvents()
        {
            // The flag is checked only at the start of a pass, so a stop takes effect after the
            // current delay ends.
            if (!IsStarted) return;
            // The driver is saved before the status is read, on every pass.
            await App.traceController.SaveMotoristaAsync();
            switch (App.loggedMotorista.status)
            {
                case App.STATUS_DISPONIVEL:
                    //A cada 30 minutos
                    await System.Threading.Tasks.Task.Delay(60000 * App.MINUTOS_COOLDOWN_DISPONIVEL);
                    ServiceEvents();
                    break;
                // For an unavailable driver the loop ends here, and the stop intent makes
                // OnStartCommand clear IsStarted and stop the service.
                case App.STATUS_INDISPONIVEL:
                    // Sends the stop action's STOP_SERVICE back to this service.
                    StopService().ActionIntent.Send();
                    break;
                case App.STATUS_TRANSITO:
                    // ToArray takes a snapshot, so orders removed from App.currentPedidos during
                    // the awaits do not break the enumeration.
                    foreach (Pedido p in App.currentPedidos.ToArray())
                    {
                        // Locations are fetched one order at a time, in list order.
                        await App.GetMotoristaLocation(p.id);
                    }
                    await System.Threading.Tasks.Task.Delay(60000 * App.MINUTOS_COOLDOWN_TRANSITO);
                    ServiceEvents();
                    break;
            }
        }

        public override IBinder OnBind(Intent intent)
        {
            // Returning null lets the service be started but not bound.
            return null;
        }

        /// <summary>
        /// Builds an action whose pending intent sends ACTION_STOP_SERVICE to this service. The
        /// loop fires that intent directly and does not display the action.
        /// </summary>
        public Notification.Action StopService()
        {
            // GetType() targets the class of the running instance.
            Intent stopServiceIntent = new Intent(this, GetType());

            stopServiceIntent.SetAction(App.ACTION_STOP_SERVICE);

            PendingIntent stopServicePendingIntent =
                PendingIntent.GetService(this, 0, stopServiceIntent, 0);

            var stopServiceAction = new Notification.Action.Builder(Resource.Drawable.notification_template_icon_bg,
                                                    GetText(Resource.String.notification_channel_stop_service),
                                                    stopServicePendingIntent);

            return stopServiceAction.Build();
        }
    }
}
