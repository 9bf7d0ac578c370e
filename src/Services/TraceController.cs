/*
 * Wraps one HttpClient whose base address comes from the TRACECARGAS_API_URL environment variable,
 * or a fixed URL when that is unset. Reads build a relative path and go through GetAsync, which
 * turns a JSON body into the requested type. Writes go through SendAsync, which sends the object
 * as UTF-8 JSON and reports only the status. SaveMotoristaAsync reads App.loggedMotorista, so that
 * must be set before it is called.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TraceCargasX.Models;

namespace TraceCargasX.Services
{
    /// <summary>
    /// The app's client of the Trace Cargas portal's web API. A failed call (portal unreachable, not
    /// found, any non-success) gives null, false or 0.
    /// </summary>
    public class TraceController
    {
        /// <summary>
        /// Relative paths such as "pedidos/7" are added under the base address only if it ends with
        /// a slash; otherwise they replace its last segment.
        /// </summary>
        readonly HttpClient client = new HttpClient
        {
            BaseAddress = new Uri(Environment.GetEnvironmentVariable("TRACECARGAS_API_URL") ?? "https://portal.example/api/")
        };

        public Task<Motorista> GetMotoristaAsync(string email)
        {
            return GetAsync<Motorista>("motoristas?email=" + Uri.EscapeDataString(email));
        }

        public Task<Pedido> GetPedidoAsync(string id)
        {
            return GetAsync<Pedido>("pedidos/" + Uri.EscapeDataString(id));
        }

        public Task<List<RouteLocation>> GetRouteLocationsAsync(int idPedido)
        {
            // idPedido is an int, so unlike the string keys above it needs no escaping.
            return GetAsync<List<RouteLocation>>("routelocations?idPedido=" + idPedido);
        }

        public Task<bool> SaveMotoristaAsync()
        {
            return SendAsync(HttpMethod.Put, "motoristas/" + App.loggedMotorista.id, App.loggedMotorista);
        }

        /// <summary>
        /// 1 when the portal stored the location, else 0. With newId the location goes without its local
        /// SQLite id, so that the portal gives it its own.
        /// </summary>
        public async Task<int> SaveMotoristaLocationAsync(MotoristaLocation motoristaLocation, bool newId)
        {
            if (newId)
            {
                // This changes the caller's object, so its local id is gone after the call.
                motoristaLocation.id = 0;
            }
            return await SendAsync(HttpMethod.Post, "motoristalocations", motoristaLocation) ? 1 : 0;
        }

        async Task<T> GetAsync<T>(string path) where T : class
        {
            try
            {
                var response = await client.GetAsync(path);
                return response.IsSuccessStatusCode ? JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync()) : null;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                return null;
            }
        }

        async Task<bool> SendAsync(HttpMethod method, string path, object body)
        {
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                var response = await client.SendAsync(new HttpRequestMessage(method, path) { Content = content });
                // The response body is ignored; only the status code decides the result.
                return response.IsSuccessStatusCode;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                return false;
            }
        }
    }
}
