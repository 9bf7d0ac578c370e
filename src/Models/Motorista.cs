/*
 * Describes a driver with vehicle, contact, area, status, last coordinates and last-online time.
 * The SQLite attributes make id an auto-numbered primary key when the record is stored.
 */
using System;
using SQLite;

namespace TraceCargasX.Models
{
    public class Motorista
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public string idMotorista { get; set; }
        public string email { get; set; }
        public string veiculoTipo { get; set; }
        public string veiculoPlaca { get; set; }
        public string cpf { get; set; }
        public string nrTelefone { get; set; }
        public string area { get; set; }
        /// <summary>
        /// This value is compared with the App.STATUS_* constants by the locator service's loop and
        /// set by the trip screen.
        /// </summary>
        public string status { get; set; }
        public double latitude { get; set; }
        public double longitude { get; set; }

        public DateTime lastOnline { get; set; }
    }
}
