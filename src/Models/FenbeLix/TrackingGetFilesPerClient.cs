/*
 * Envelope for the list of a client's files: an errors string plus a dictionary of items, each
 * with a file id and a survey number.
 */
using System.Collections.Generic;

namespace SollaRia.Models.FenbeLix
{
        public class TrackingGetFilesPerClient
        {

            public string errors { get; set; }
            /// <summary>
            /// Newtonsoft.Json converts the JSON object's property names to the int keys. A name
            /// that is not an integer fails deserialization.
            /// </summary>
            public Dictionary<int, TrackingGetFilesPerClientItem> response { get; set; }

        }

      

        public class TrackingGetFilesPerClientItem
        {

            public int file_id { get; set; }
            public  string survey_number { get; set; }

           
        }

}
