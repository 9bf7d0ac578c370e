/*
 * Describes one stop on an order's route, linked by idPedido. Its name and address parts are split
 * into two display lines by enderecoLinha1 and enderecoLinha2.
 */
namespace TraceCargasX.Models
{
    public class RouteLocation
    {
        public int id { get; set; }
        public int idPedido { get; set; }
        public string nomeRoute { get; set; }
        public string endRoute { get; set; } = "";
        public string bairroRoute { get; set; } = "";
        public string municipioRoute { get; set; } = "";
        public string cepRoute { get; set; } = "";
        public string ufRoute { get; set; } = "";

        public string enderecoLinha1
        {
            get
            {
                return endRoute + " - " + bairroRoute;
            }
        }

        public string enderecoLinha2
        {
            get
            {
                // With "Campinas", "13000-000" and "SP" this gives "Campinas - 13000-000 - SP";
                // empty parts still keep their " - " separators.
                return municipioRoute + " - " + cepRoute + " - " + ufRoute;
            }
        }
    }
}
