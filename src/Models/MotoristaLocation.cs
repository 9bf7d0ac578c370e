/*
 * Holds one timestamped position reading tied to a driver id and an order id. It is stored as
 * SQLite rows under an auto-incremented key.
 */
using System;
using SQLite;

namespace TraceCargasX.Models
{
    public class MotoristaLocation
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public int idMotorista { get; set; }
        public int idPedido { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Speed { get; set; }
        public DateTime TimeStamp { get; set; }
    }
}
