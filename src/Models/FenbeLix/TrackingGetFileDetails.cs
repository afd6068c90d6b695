/*
 * Describes one tracked shipment file returned by the server. TrackingGetFileDetails is the
 * envelope holding an errors string and the model. The model is a partial class split into two
 * parts. The first part holds the JSON fields: contact, origin and destination address parts,
 * dates, and stage_data groups. It also builds multi-line addresses and a phone-list height. The
 * second part nests a listener interface through which a loaded model is handed on.
 */
using SollaRia.Utils;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SollaRia.Models.FenbeLix
{
        public class TrackingGetFileDetails
        {

            public string errors { get; set; }
            public TrackingGetFileDetailsModel response { get; set; }

        }

        public partial class TrackingGetFileDetailsModel
        {
            public string survey_number { get; set; }
            public string first_name { get; set; }
            public string last_name { get; set; }
            public string email { get; set; }
            /// <summary>
            /// A client can have several phone numbers; ClientCellphoneHeight sizes the list from
            /// this count.
            /// </summary>
            public List<string> client_cellphone { get; set; }
            public string transport_mode { get; set; }
            public string enq_ref_num { get; set; }
            public string shipment_inspector { get; set; }
            public string stringshipment_coordinator { get; set; }
            public string mr_goodmove_email { get; set; }
            public string origin_address1 { get; set; }
            public string origin_address2 { get; set; }
            public string origin_address3 { get; set; }
            public string origin_postal_code { get; set; }
            public string origin_country { get; set; }
            public string origin_city { get; set; }
            public string destination_address1 { get; set; }
            public string destination_address2 { get; set; }
            public string destination_address3 { get; set; }
            public string destination_postal_code { get; set; }
            public string destination_country { get; set; }
            public string destination_city { get; set; }
            public string date_logged { get; set; }
            public string pickup_date { get; set; }
            public string last_updated { get; set; }
            public string packing_date { get; set; }

            public List<StageDataObject> stage_data { get; set; }

            /// <summary>
            /// Each part goes through TextUtils.AddNextLine in a fixed order: three address lines,
            /// then postal code and city joined by a space, then country. When postal code and city
            /// are both null, a single space is passed for that line.
            /// </summary>
            [JsonIgnore]
            public string FullDepartureAddress => TextUtils.AddNextLine(origin_address1) + TextUtils.AddNextLine(origin_address2) + TextUtils.AddNextLine(origin_address3) + TextUtils.AddNextLine(origin_postal_code + " " + origin_city) + TextUtils.AddNextLine(origin_country);

            [JsonIgnore]
            public string FullDestinationAddress => TextUtils.AddNextLine(destination_address1) + TextUtils.AddNextLine(destination_address2) + TextUtils.AddNextLine(destination_address3) + TextUtils.AddNextLine(destination_postal_code + " " + destination_city) + TextUtils.AddNextLine(destination_country);
            /// <summary>
            /// 40 units per phone number, so 2 numbers give 80. A null list gives 0.
            /// </summary>
            [JsonIgnore]
            public double ClientCellphoneHeight => client_cellphone != null ? client_cellphone.Count * 40 : 0;
    }


    public partial class TrackingGetFileDetailsModel
    {
        /// <summary>
        /// Callback contract: the implementer receives the loaded TrackingGetFileDetailsModel
        /// through onReturnTrackingGetFileDetailsModel.
        /// </summary>
        public interface GetTrackingGetFileDetailsModelListener
        {
            void onReturnTrackingGetFileDetailsModel(TrackingGetFileDetailsModel data);
        }
    }
}
