/*
 * Document record from the API plus computed display flags. The JsonIgnore properties are
 * recomputed from the string fields on every read and kept out of JSON. The nested listener
 * interface hands a loaded list of documents to a caller.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SollaRia.Models.Common
{
    public class Document
    {
        public long LTD_N_ID { get; set; }
        public string TLTD_CH_TITRE { get; set; }
        public string TLTD_CH_DESCRIPTION { get; set; }
        public string DOC_CH_FICHIER { get; set; }
        public string DOC_EXTENSION { get; set; }
        public string DCK_CH_COMMENTAIRES { get; set; }
        public string Base64 { get; set; }
        public string Base { get; set; }

        [JsonIgnore]
        public bool HasDescription => !string.IsNullOrEmpty(TLTD_CH_DESCRIPTION);
        [JsonIgnore]
        public bool HasNoAttachment => string.IsNullOrEmpty(DOC_CH_FICHIER);
        /// <summary>
        /// True exactly when DOC_CH_FICHIER is non-empty.
        /// </summary>
        [JsonIgnore]
        public bool IsViewIconVisible => !HasNoAttachment;
        [JsonIgnore]
        public bool HasComments => !string.IsNullOrEmpty(DCK_CH_COMMENTAIRES);
        [JsonIgnore]
        public string ViewIconColor => HasComments ? "#E94041" : "#41B983";

        public interface GetDocumentListListener
        {
            void onReturnCheckList(List<Document> checkList);
        }
    }
}
