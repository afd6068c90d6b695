/*
 * Defines the data shapes for a satisfaction survey and the view state a screen binds to.
 * QQGetQQData wraps a server reply: an errors string and one QQDataModel with the survey's answers
 * as strings. QQModel holds a single rating entry. Its JsonIgnore members are left out of JSON and
 * only drive display: two fixed labels, submit-button flags, and whether the comment box shows for
 * the current Rating.
 */
using SollaRia.Helpers;
using SollaRia.i18n;
using Newtonsoft.Json;
using System;

namespace SollaRia.Models.FenbeLix
{
    /// <summary>
    /// Reply envelope: errors carries any error text and response the survey answers. Either may be
    /// null, depending on the JSON received.
    /// </summary>
    public class QQGetQQData
    {
        public string errors { get; set; }

        public QQDataModel response { get; set; }
    }

    public class QQDataModel
    {
        public string survey_number { get; set; }
        public string tel_rep_service { get; set; }
        public string tech_impression_of_movers { get; set; }
        public string tel_request_handling { get; set; }
        public string tech_time_management { get; set; }
        public string comm_quote_accuracy { get; set; }
        public string tech_movers_expertise { get; set; }
        public string comm_account_administration { get; set; }
        public string tech_tracking_accuracy { get; set; }
        public string comm_volume_estimation { get; set; }
        public string serv_dest_branch_service { get; set; }
        public string serv_operational_management { get; set; }
        public string other_reason_for_choosing_us { get; set; }
        public string comments { get; set; }
        public string use_service_again { get; set; }
        public string not_use_service_again { get; set; }
        public string participate_surveys { get; set; }
        public string reason_for_choosing_us_ids { get; set; }
    }
   
    public class QQModel
    {
        public long QQ_ID { get; set; }
        public string FileNumber { get; set; }
        public string Type { get; set; }
        public string Rating { get; set; }
        public string Comment { get; set; }
        public string ContactPreference { get; set; }
        public DateTime?EmailSentOS { get; set; }

        public DateTime?EmailSentDS { get; set; }

        /// <summary>
        /// The getter always returns the localized resource text, and the empty setter discards any
        /// assigned value, so bindings can write to it without effect.
        /// </summary>
        [JsonIgnore]
        public string questionLabel
        {
            get
            {
                return AppResource.FENBELIX_QS_QUESTION;
            }
            set
            {

            }
        }
        [JsonIgnore]
        public string commentLabel
        {
            get
            {
                return AppResource.FENBELIX_QS_COMMENT_QUESTION;
            }
            set
            {

            }
        }
        [JsonIgnore]
        public bool showSubmitButton { get; set; }
        [JsonIgnore]
        public bool showCommentSubmitButton { get; set; }

        /// <summary>
        /// Derived from Rating on every read. Null or empty gives false, "2" gives true, "3" gives
        /// true and "4" gives false. Convert.ToInt32 throws a FormatException for text that is not
        /// an integer.
        /// </summary>
        [JsonIgnore]
        public bool showComment 
        { 
            get
            {
                if (string.IsNullOrEmpty(Rating) || (Convert.ToInt32(Rating) > 3))
                {
                    return false;
                }
                return true;
            }
            set
            {

            }       
        }

        /// <summary>
        /// FileNumber is copied from Settings.SeletedFenbeLixSurveyNo once, at construction. When
        /// Newtonsoft.Json deserializes, it calls this constructor first, and a FileNumber in the
        /// JSON then overwrites the default.
        /// </summary>
        public QQModel()
        {
            FileNumber = Settings.SeletedFenbeLixSurveyNo;
        }
    }
}
