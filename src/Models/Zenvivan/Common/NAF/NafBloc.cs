/*
 * A block of questions read from JSON, with its ids, title and question list. JsonIgnore fields
 * hold its visibility and layout height.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SollaRia.Models.Zenvivan.Common.NAF
{
    public class NafBloc
    {
        public long BLO_N_ID { get; set; }
        public long MIQ_N_ID { get; set; }
        public string TBLO_CH_TITRE
        {
            get;
            set;
        }
        public List<LISTEQUESTION> LISTEQUESTION { get; set; }
        [JsonIgnore]        
        public bool isBlockVisible { get; set; }
        /// <summary>
        /// Both default to hidden or zero until the form logic sets them.
        /// </summary>
        [JsonIgnore]
        public bool isTitleVisible { get; set; } = false;
        [JsonIgnore]
        public int HeightOfBlockParent { get; set; } = 0;
    }
}
