/*
 * Defines four item shapes: RoomItem and Item as id/name pairs, ItemCategory with a title and SVG
 * name, and ItemFile, the detailed record whose constructor seeds defaults. VIRI_N_AMOUNT is a
 * string in both RoomItem and ItemFile.
 */
using SollaRia.Helpers;

namespace SollaRia.Models.Zenvivan.ServiceMove
{
    public class RoomItem
    {
        public long IdItem { get; set; }
        public string ItemName { get; set; }
        public string VIRI_N_AMOUNT { get; set; }

    }


    public class Item
    {
        public long IdItem { get; set; }
        public string TYPT_CH_TITRE { get; set; }
    }

    public class ItemCategory
    {
        public long IdCategory { get; set; }
        public string TRUB_CH_TITRE { get; set; }
        public string RUB_CH_IMAGESVG { get; set; }
    }

    public class ItemFile
    {
        /// <summary>
        /// Starts a new entry with VIRI_N_ID 0, quantity 1 and a null amount, and copies lang and
        /// Currency from Settings; Currency is JsonIgnore, so only lang of those two is serialized.
        /// </summary>
        public ItemFile()
        {
            VIRI_N_ID = 0;
            lang = Settings.Language;
            Currency = Settings.MoveSelectedVICurrency;
            VIRI_N_QTY = 1;
            VIRI_N_AMOUNT = null;
        }

        public long VIRI_N_ID { get; set; }
        public bool VIRI_B_PRECIOUS { get; set; }
        public bool VIRI_B_VEHICULE { get; set; }
        public long VIR_N_ID { get; set; }
        public string VIRI_N_AMOUNT { get; set; }
        public long TYP_N_ID { get; set; }
        public string TYP_CH_IMAGESVG { get; set; }
        public string TYPT_CH_TITRE { get; set; }
        public long VIN_N_ID { get; set; }
        public long RUB_N_ID { get; set; }
        public double? VIRI_N_QTY { get; set; }
        public string VIRI_CH_COMPL_INFO { get; set; }
        public long IdItem { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public string Currency { get; set; }
        public string lang { get; set; }

    }

}
