/*
 * Runs the app end to end on the emulated device against an in-process portal built from the seed
 * data, then checks both what the device shows and what the portal stored. Each test gets its own
 * temporary home folder and its own portal on a free local port, and environment variables point
 * the app at both. The portal's live JSON store is handed back to the tests, so they can assert
 * saved statuses and locations directly. A task gate in front of the portal can hold back POST
 * requests, which lets a test catch the app in the middle of a location send.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Android.Emulation;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;
using TraceCargasX.Models;
using TraceCargasX.Services;
using Xamarin.Essentials;
using Xunit;

namespace TraceCargasX.Tests
{
    /// <summary>
    /// Each test drives the app on the stand-in device, as a user would, against a portal stand-in of its
    /// own started from the seed data, with the app's files in a folder of its own.
    /// </summary>
    public sealed class AppTests : IDisposable
    {
        /// <summary>
        /// xUnit creates one instance per test, so each test gets a fresh folder, which Dispose
        /// removes with all its contents.
        /// </summary>
        readonly string home = Directory.CreateTempSubdirectory("tracecargas").FullName;
        readonly WebApplication portal;
        readonly JsonObject stored;
        Device device;
        /// <summary>
        /// Every POST to the portal awaits this task before it is handled; it starts completed so
        /// posts go through at once, and a test can swap in an unfinished task to hold the app's
        /// sends until it releases them.
        /// </summary>
        Task sending = Task.CompletedTask;

        public AppTests()
        {
            // With HOME set to the fresh folder and the XDG overrides cleared, the app's files for
            // this test fall under that folder; the offline store test opens TraceCargasDB.db3
            // there.
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
            // Port 0 lets the system pick a free port, and stored is the same JsonObject the
            // portal reads and changes, so the test sees each save as it happens.
            portal = Portal.Build(new[] { "--urls", "http://127.0.0.1:0" }, out stored);
            // The middleware is added before Start so it runs on every request; only POSTs wait on
            // the gate, so GETs and PUTs are never held.
            portal.Use(async (context, next) => { if (context.Request.Method == "POST") await sending; await next(); });
            portal.Start();
            // The URL is set only after Start because the bound port is known only then; "/api/"
            // matches the portal's route group.
            Environment.SetEnvironmentVariable("TRACECARGAS_API_URL", portal.Urls.First() + "/api/");
        }

        public void Dispose()
        {
            portal.StopAsync().Wait();
            Directory.Delete(home, true);
        }

        /// <summary>
        /// Each call gives a new device running the app, which acts as an app restart; files under
        /// the test's home folder carry over between runs.
        /// </summary>
        static Device Start() => new Device(typeof(App).Assembly);

        /// <summary>
        /// Replaces the current device, so every login begins a fresh run of the app.
        /// </summary>
        string LogIn(string email)
        {
            device = Start();
            device.Do("type edt_email " + email);
            return device.Do("tap btn_login");
        }

        /// <summary>
        /// Always logs in as the driver whose portal id is 2, and by default checks the
        /// short-distance radio button before confirming the order dialog.
        /// </summary>
        string StartTrip(string orders, string distance = "check rb_curta")
        {
            LogIn("maria@example.com");
            device.Do("tap btn_iniciar_viagem");
            device.Do("type edt_pedido " + orders);
            device.Do(distance);
            return device.Do("ok");
        }

        /// <summary>
        /// Reads the driver's status from the portal's store; First throws if no driver has that
        /// id.
        /// </summary>
        string Status(int id) => (string)stored["motoristas"].AsArray().First(m => (int)m["id"] == id)["status"];
        JsonArray Locations => stored["motoristalocations"].AsArray();
        /// <summary>
        /// Counts the fixes waiting in the app's local SQLite store, reached through the static
        /// App.SQLiteDb.
        /// </summary>
        static async Task<int> StoredOffline() => (await App.SQLiteDb.GetMotoristaLocationAsync()).Count;

        [Fact]
        public void LogIn_FindsTheDriverOnThePortal_OpensMain_AndRemembersTheEmail()
        {
            // A second Start after the login still shows the email, so it must have been saved to
            // a file rather than kept in a view.
            Assert.Contains("#edt_email \"Digite seu email\"", Start().Screen());
            var screen = LogIn("joao@example.com");
            Assert.Contains("== MainActivity", screen);
            Assert.Contains("\"Olá, joao@example.com\"", screen);
            Assert.Contains("#edt_email \"joao@example.com\"", Start().Screen());
        }

        [Fact]
        public async Task LogIn_WithAnUnknownEmailOrThePortalDown_ShowsTheError_AndGivesTheButtonsBack()
        {
            static void ErrorShown(string screen)
            {
                Assert.Contains("== LoginActivity", screen);
                Assert.Contains("#tv_error \"Motorista não encontrado.\"", screen);
                Assert.Contains("#btn_login \"Entrar\" [rounded_button]", screen);
                Assert.Contains("#btn_cadastro_login \"Cadastre-se\" [rounded_button]", screen);
                Assert.DoesNotContain("[dialog]", screen);
            }
            ErrorShown(LogIn("ninguem@example.com"));
            // With the portal stopped, even a known email must give the same error as an unknown
            // one, with the buttons enabled again and no loader dialog left open.
            await portal.StopAsync();
            ErrorShown(LogIn("joao@example.com"));
        }

        [Fact]
        public void Register_OpensThePortalsRegisterPageInAnotherApp()
        {
            Assert.Contains("* intent for another app: android.intent.action.VIEW https://portal.example/Identity/Account/Register",
                Start().Do("tap btn_cadastro_login"));
        }

        [Fact]
        public void AvailableDriver_HasTheServiceStarted_AndSettingUnavailableStopsIt()
        {
            var screen = LogIn("maria@example.com");
            Assert.Contains("* notification (Trace Cargas): Trace Cargas - Enviando sua localização ao portal [Abrir]", screen);
            Assert.Contains("Você está disponível.", screen);
            Assert.Contains("#btn_disponivel (unavailable) [rounded_button_unavailable]", screen);

            screen = device.Do("tap btn_indisponivel");
            Assert.Contains("* notification removed", screen);
            Assert.Contains("* toast: Status alterado para indisponível.", screen);
            Assert.Contains("#btn_iniciar_viagem (unavailable)", screen);
            Assert.Equal("Indisponível", Status(2));
        }

        [Fact]
        public void SetAvailable_SavesTheStatusOnThePortal_AndStartsTheService()
        {
            LogIn("joao@example.com");
            var screen = device.Do("tap btn_disponivel");
            Assert.Equal("Disponível", Status(1));
            Assert.Contains("* notification (Trace Cargas)", screen);
            Assert.Contains("* toast: Status alterado para disponível.", screen);
            Assert.Contains("#btn_iniciar_viagem [rounded_white_button]", screen);
        }

        [Fact]
        public async Task SetAvailable_WhenTheSaveFails_LeavesTheDriverUnavailable()
        {
            LogIn("joao@example.com");
            await portal.StopAsync();
            var screen = device.Do("tap btn_disponivel");
            // The app's in-memory driver must stay unavailable when the PUT cannot reach the
            // portal, and no toast may be shown.
            Assert.Equal(App.STATUS_INDISPONIVEL, App.loggedMotorista.status);
            Assert.DoesNotContain("* toast", screen);
            Assert.Contains("#btn_iniciar_viagem (unavailable)", screen);
        }

        [Fact]
        public void StartTrip_LooksUpEachOrder_AndOpensTheTripWithTheFoundOnes()
        {
            // Order 99 is not in the seed data, so only 101 opens the trip; the long-distance
            // choice is expected to set the long cooldown in Preferences.
            var screen = StartTrip("101,99", "check rb_longa");
            Assert.Contains("* toast: Pedido 101 encontrado.", screen);
            Assert.Contains("* toast: Pedido 99 não foi encontrado.", screen);
            Assert.Contains("== ViagemActivity: Pedidos: 101 \n", screen);
            Assert.Contains("#pedido_endereco_origem \"Rua das Flores 100,Centro,Campinas,SP\"", screen);
            Assert.Contains("#pedido_distancia \"Distância total: 40km\"", screen);
            Assert.Equal("Em trânsito", Status(2));
            Assert.Equal(App.MINUTOS_COOLDOWN_LONGA_DISTANCIA, Preferences.Get("currentCooldown", 0));
        }

        [Fact]
        public void StartTrip_WithNoOrderFound_StaysOnMainWithoutTheLoader()
        {
            // With no order found, the driver's status on the portal must stay available.
            var screen = StartTrip("99");
            Assert.Contains("== MainActivity", screen);
            Assert.DoesNotContain("[dialog]", screen);
            Assert.Equal("Disponível", Status(2));
        }

        [Fact]
        public void TappingAnOrder_OpensTheMapOnItsAddress_OrShowsItsRoute()
        {
            // Order 101 has route locations in the seed data and 103 has none, so the second route
            // screen must show no rows.
            StartTrip("101,103");
            Assert.Contains("[dialog] Navegar para", device.Do("item 0"));
            Assert.Contains("* intent for another app: android.intent.action.VIEW geo:0,0?q=Avenida+Brasil+2000+Jardim+América+Jundiaí+SP+13201-000",
                device.Do("tap btn_nav_destino"));

            device.Do("item 0");
            var route = device.Do("tap btn_nav_rota");
            Assert.Contains("== ViagemRotaActivity: Rota do pedido: 101", route);
            Assert.Contains("#route_number \"1\"", route);
            Assert.Contains("#route_nome \"Posto Rodovia\"", route);
            Assert.Contains("#route_endereco_2 \"Jundiaí - 13201-000 - SP\"", route);

            Assert.Contains("== ViagemActivity", device.Do("back"));
            device.Do("item 1");
            route = device.Do("tap btn_nav_rota");
            Assert.Contains("Rota do pedido: 103", route);
            Assert.DoesNotContain("row 0", route);
        }

        [Fact]
        public void ClosingOrders_TakesThemOff_AndClosingTheLastEndsTheTrip()
        {
            StartTrip("101,102");
            // Back with open orders shows a warning dialog and keeps the trip screen; ok only
            // closes that dialog.
            var screen = device.Do("back");
            Assert.Contains("Você ainda possui pedidos em aberto.", screen);
            Assert.Contains("== ViagemActivity", screen);
            device.Do("ok");

            device.Do("menu action_encerrar");
            // The order number goes into the dialog's field, which is found by its type name, not
            // by an id.
            device.Do("type EditText 101");
            screen = device.Do("ok");
            Assert.Contains("== ViagemActivity: Pedidos: 102 \n", screen);
            Assert.DoesNotContain("app crashed", screen);
            // The saved list of current orders must no longer hold order 101 after it is closed.
            Assert.DoesNotContain("\"id\":101", Preferences.Get("currentPedidos", null));

            device.Do("menu action_encerrar");
            device.Do("type EditText 102");
            Assert.Contains("== MainActivity", device.Do("ok"));
            Assert.Equal("Disponível", Status(2));
        }

        [Fact]
        public async Task InATrip_AfterARestart_FixesAreStoredOffline_AndSentWhenTheNetworkIsBack()
        {
            // After the trip starts, a new device acts as a restart; the GPS fix is set and the
            // network turned off before logging in, so the first fix must go to the offline store
            // and none to the portal.
            StartTrip("103");
            device = Start();
            device.Do("gps -23.5 -46.6");
            device.Do("net off");
            var screen = device.Do("tap btn_login");
            Assert.Contains("#tv_iniciar_viagem \"Continuar viagem\"", screen);
            Assert.Contains("* notification", screen);
            Assert.Equal(1, await StoredOffline());
            Assert.Empty(Locations);

            device.Do("net on");
            // Calling the send directly once the network is back is expected to deliver the stored
            // fix first, then a new one for order 103, and to empty the offline store.
            await App.GetMotoristaLocation(103);
            Assert.Equal(0, await StoredOffline());
            Assert.Equal(2, Locations.Count);
            Assert.Equal(-23.5, (double)Locations[0]["Latitude"]);
            Assert.Equal(103, (int)Locations[1]["idPedido"]);

            // The notification opens the main screen, and its trip button resumes the open trip.
            Assert.Contains("== MainActivity", device.Do("notification"));
            Assert.Contains("== ViagemActivity: Pedidos: 103 \n", device.Do("tap btn_iniciar_viagem"));
        }

        [Fact]
        public void ClosingAnOrder_WhileTheServiceIsSendingALocation_KeepsTheServiceRunning()
        {
            StartTrip("101,102");
            var portalAnswers = new TaskCompletionSource();
            // The unfinished task makes the portal hold every POST, so the service's location send
            // is still waiting while order 101 is closed.
            sending = portalAnswers.Task;
            device = Start();
            device.Do("tap btn_login");
            device.Do("tap btn_iniciar_viagem");
            device.Do("menu action_encerrar");
            device.Do("type EditText 101");
            device.Do("ok");
            // Releasing the gate lets the held POST finish; the app must not crash and the portal
            // must end with two stored fixes.
            portalAnswers.SetResult();
            Assert.DoesNotContain("app crashed", device.Do("net on"));
            Assert.Equal(2, Locations.Count);
        }

        [Fact]
        public async Task OfflineStore_Saves_Lists_GivesTheNewest_AndDeletes()
        {
            // Uses the store helper directly on its own database file in the test's home folder,
            // apart from any running app.
            var db = new SQLiteHelper(Path.Combine(home, "TraceCargasDB.db3"));
            // An empty store gives null for the newest fix.
            Assert.Null(await db.GetLastMotoristaLocationInsertedAsync());
            await db.SaveMotoristaLocationAsync(new MotoristaLocation { idPedido = 1 });
            await db.SaveMotoristaLocationAsync(new MotoristaLocation { idPedido = 2 });
            var newest = await db.GetLastMotoristaLocationInsertedAsync();
            Assert.Equal(2, newest.idPedido);
            // Deleting the newest fix leaves only the one for order 1.
            await db.DeleteMotoristaLocationAsync(newest);
            Assert.Equal(1, Assert.Single(await db.GetMotoristaLocationAsync()).idPedido);
        }
    }
}
