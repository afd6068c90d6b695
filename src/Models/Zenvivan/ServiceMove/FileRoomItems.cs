/*
 * Groups the items of one room under a title and SVG name. Currency is not serialized; the
 * constructor copies it from Settings, and that also happens during JSON deserialization.
 */
using SollaRia.Helpers;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SollaRia.Models.Zenvivan.ServiceMove
{
    public class FileRoomItems
    {
        public long VIRI_N_ID { get; set; }
        public string Title { get; set; }
        public string TPI_CH_IMAGESVG { get; set; }
        public ObservableCollection<RoomItem> RoomItems { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string Currency { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public int HeightOfFileRoomItem { 
            // Grows by 72 per item, so 3 items give 216; RoomItems must be non-null, and the empty
            // setter ignores assignments.
            get { return RoomItems.Count * 72; }
            set { }
        }


        public FileRoomItems()
        {
            Currency = Settings.MoveSelectedVICurrency;
        }

        public interface GetSummaryListListener
        {
            void onReturnSummaryList(List<FileRoomItems> dataList);
        }
    }
}
