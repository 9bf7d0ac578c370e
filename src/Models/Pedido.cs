/*
 * Holds one order's origin and destination parties and address parts, plus its distance, value and
 * cargo details. Read-only properties compose the address and distance text that the order list
 * displays.
 */
using System;

namespace TraceCargasX.Models
{
    public class Pedido
    {
        public int id { get; set; }
        public string codRastreio { get; set; }
        public string nomeOrigem { get; set; }
        /// <summary>
        /// Address parts start as empty strings rather than null, on both origin and destination.
        /// </summary>
        public string endOrigem { get; set; } = "";
        public string bairroOrigem { get; set; } = "";
        public string municipioOrigem { get; set; } = "";
        public string cepOrigem { get; set; } = "";
        public string ufOrigem { get; set; } = "";
        public string emailOrigem { get; set; }
        public string nomeDestino { get; set; }
        public string endDestino { get; set; } = "";
        public string bairroDestino { get; set; } = "";
        public string municipioDestino { get; set; } = "";
        public string cepDestino { get; set; } = "";
        public string ufDestino { get; set; } = "";
        public string emailDestino { get; set; }
        public DateTime inseridoEm {get;set;}
        public string inseridoPor { get; set; }
        public string distancia { get; set; }
        public double valorTotal { get; set; }
        public string carga { get; set; }
        public string veiculo { get; set; }
        public string carroceria { get; set; }
        public string descricao { get; set; }

        public string enderecoOrigemCompleto {
            get {
                // Parts are joined with commas and no spaces, and cepOrigem is left out. For
                // example "Rua A","Centro","Campinas","SP" gives "Rua A,Centro,Campinas,SP", and
                // empty parts leave adjacent commas.
                return endOrigem + "," + bairroOrigem + "," + municipioOrigem + "," + ufOrigem;
            }
        }

        public string enderecoDestinoCompleto
        {
            get
            {
                return endDestino + "," + bairroDestino + "," + municipioDestino + "," + ufDestino;
            }
        }

        public string distCompleta
        {
            get
            {
                // distancia is text appended as is: "12.5" gives "Distância total: 12.5km", and
                // null gives "Distância total: km".
                return "Distância total: " + distancia + "km";
            }
        }
    }
}
