/*
 * A question read from JSON: id, whether it is mandatory, title, answer type, field, possible
 * answers and the stored value. It also carries JsonIgnore fields that a form sets to choose its
 * input kind (dropdown, text, numeric, date, checkbox), track visibility and hold the answer being
 * entered.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace SollaRia.Models.Zenvivan.Common.NAF
{
    public class LISTEQUESTION
    {
        public long QUE_N_ID { get; set; }
        public bool QUE_CH_OBLIGATOIRE { get; set; } 
        public string QUE_CH_TITRE { get; set; }
        public string QUE_CH_TYPE_REPONSE { get; set; }
        public string QUE_CH_CHAMP { get; set; }
        /// <summary>
        /// Possible answers for choice questions. Null when the JSON omits it.
        /// </summary>
        public List<LISTEREPONSE> LISTEREPONSE { get; set; } 
        public string MIQD_CH_VALEUR { get; set; }
        public long MIQD_N_ID { get; set; }
        [JsonIgnore]
        public string TitleText { get; set; }
        [JsonIgnore]
        public bool isTitreDisplayed { get; set; }
        [JsonIgnore]
        public bool isQuestionDisplayed { get; set; }
        [JsonIgnore]
        public string answer { get; set; }
        [JsonIgnore]
        public bool isDropdown { get; set; }
        [JsonIgnore]
        public bool isTextQues { get; set; }
        [JsonIgnore]
        public bool isNumeric { get; set; }
        [JsonIgnore]
        public bool isDate { get; set; }
        [JsonIgnore]
        public bool isCheckbox { get; set; }
        [JsonIgnore]
        public bool isSelected { get; set; }
        [JsonIgnore]
        public LISTEREPONSE DropDownSelectedValue { get; set; }
        /// <summary>
        /// Not nullable, so before anything is assigned it holds DateTime.MinValue.
        /// </summary>
        [JsonIgnore]
        public DateTime SelectedDate { get; set; }
    }
}
