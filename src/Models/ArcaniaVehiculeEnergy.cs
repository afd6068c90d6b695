/*
 * Vehicle energy entry holding a single label string.
 */
namespace SollaRia.Models
{
    public class ArcaniaVehiculeEnergy
    {
        public string TTVE_CH_LABEL { get; set; }
    }
}
