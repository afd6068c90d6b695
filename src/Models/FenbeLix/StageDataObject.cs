/*
 * Groups stage name–value items under a title and works out the layout height they need.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SollaRia.Models.FenbeLix
{
    public class StageDataObject
     {
        public string Title { get; set; }
        public List<StageDataItem> StageDataItems { get; set; }

        /// <summary>
        /// 72 units per item, so 3 items give 216. A null list gives 0.
        /// </summary>
        [JsonIgnore]
        public double StageDataItemsHeight => StageDataItems != null ? StageDataItems.Count * 72 : 0;
    }
}
