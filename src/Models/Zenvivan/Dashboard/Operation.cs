/*
 * Describes one operation with its type, distance, volume, loading and delivery places and an
 * amount with currency; JsonIgnore members hold layout sizes, colors, an image path and two
 * visibility flags computed from other fields.
 */
using SollaRia.Enum;
using Newtonsoft.Json;
using System;

namespace SollaRia.Models.Zenvivan.Dashboard
{
    public class Operation
    {
        public Operation()
        {
        }

        public long OPE_N_ID { get; set; }
        public long VIN_N_ID { get; set; }
        public string OPE_CH_TYPE { get; set; }
        public string OPE_CH_TYPE_VOLUME { get; set; }
        [JsonIgnore]
        public bool IsDistanceVisible { get { return OPE_CH_TYPE.Equals(OperationType.Route.ToString()); } }
        public double OPE_N_INFO_KM { get; set; }
        public double OPE_N_INFO_VOLUME_REEL { get; set; }
        public string MCH_CH_VILLE { get; set; }
        public string PaysChargement { get; set; }
        public string MLI_CH_VILLE { get; set; }
        public string PaysLivraison { get; set; }
        public bool IsSubmitted { get; set; }
        [JsonIgnore]
        public int HeightSize { get; set; } = 135;
        [JsonIgnore]
        public int WidthSize { get; set; } = 150;
        [JsonIgnore]
        public string BackgroundColor { get; set; }
        [JsonIgnore]
        public string TextColor { get; set; }
        [JsonIgnore]
        public string CachedImageSrc { get; set; }
        [JsonIgnore]
        public bool IsMontantVisible { get { return Montant != 0; } }
        public double Montant { get; set; }
        public string Currency { get; set; }
        public string CurrencySymbol { get; set; }
    }
}
