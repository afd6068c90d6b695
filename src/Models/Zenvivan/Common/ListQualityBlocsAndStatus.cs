/*
 * Models a quality questionnaire: blocs, each holding its questions, plus comments and a closed
 * flag for the whole set. Properties without JsonIgnore are the ones Newtonsoft.Json reads and
 * writes; the JsonIgnore properties hold screen state that is never serialized and starts at
 * false, zero or null after deserialization.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SollaRia.Models.Zenvivan.Common
{
    public class ListQualityBlocsAndStatus
    {
        public List<QualityBloc> qualityBlocs { get; set; }
        public string MIQ_CH_COMMENTAIRES { get; set; }
        public bool IsClosed { get; set; }
    }

    public class QualityBloc
    {
        public long? BLO_N_ID { get; set; }
        public string TBLO_CH_TITRE { get; set; }
        public List<QuestionQualiteBlocs> LISTEQUESTION { get; set; }
        /// <summary>
        /// Excluded from JSON, so after deserialization both visibility flags keep their false
        /// defaults and HeightOfBlockParent stays zero until assigned.
        /// </summary>
        [JsonIgnore]
        public bool isBlockVisible { get; set; } = false;
        [JsonIgnore]
        public bool isTitleVisible { get; set; } = false;
        [JsonIgnore]
        public int HeightOfBlockParent { get; set; }
    }
    public class QuestionQualiteBlocs
    {
        public long? MIQD_N_ID { get; set; }
        public bool QUE_CH_OBLIGATOIRE { get; set; }
        public string TQUE_CH_TITRE { get; set; }
        /// <summary>
        /// The answer is a string, so answers of every type travel as text.
        /// </summary>
        public string MIQD_N_VALEUR { get; set; }
        public string QUE_CH_TYPE_REPONSE { get; set; }
        /// <summary>
        /// The answer-type and selection flags are not serialized; the four IsItem...Selected flags
        /// are independent booleans, so nothing here keeps them mutually exclusive.
        /// </summary>
        [JsonIgnore]
        public string TitleText { get; set; }
        [JsonIgnore]
        public bool isTitreDisplayed { get; set; } = false;
        [JsonIgnore]
        public bool isQuestionDisplayed { get; set; } = false;
        [JsonIgnore]
        public bool isRadioQues { get; set; }
        [JsonIgnore]
        public bool isYesNoQues { get; set; }
        [JsonIgnore]
        public bool isTextQues { get; set; }
        [JsonIgnore]
        public bool IsItemOneSelected { get; set; }
        [JsonIgnore]
        public bool IsItemTwoSelected { get; set; }
        [JsonIgnore]
        public bool IsItemThreeSelected { get; set; }
        [JsonIgnore]
        public bool IsItemFourSelected { get; set; }
    }
}
