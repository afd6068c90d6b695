/*
 * Holds vehicle details for a TYP_N_ID; every other field, Year and Value included, is stored as a
 * string rather than a number.
 */
namespace SollaRia.Models.Zenvivan.ServiceMove
{
    public class VehicleItemFile
    {
        public long TYP_N_ID { get; set; }
        public string Make { get; set; }
        public string Model { get; set; }
        public string Year { get; set; }
        public string RegNo { get; set; }
        public string Vin { get; set; }
        public string EnergyLabel { get; set; }
        public string Value { get; set; }
    }
}
