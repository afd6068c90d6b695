/*
 * Describes a dashboard service tile with two ids, a title, a progress value and an optional SVG
 * name; JsonIgnore members derive the image path, the image flags and Title.
 */
using Newtonsoft.Json;

namespace SollaRia.Models.Zenvivan.Dashboard
{
	public class Service
	{
        public Service()
        {
        }

        public long PAB_N_ID { get; set; }
        public long DPR_N_ID { get; set; }
        public string TPAB_CH_LIBELLE { get; set; }
        [JsonIgnore]
        public int HeightSize { get; set; } = 135;
        [JsonIgnore]
        public int WidthSize { get; set; } = 150;
        public float Avancement { get; set; }
        public string PAB_CH_IMAGE_SVG { get; set; }
        [JsonIgnore]
        public string ImageIcon { get { return IsSVGImage ? "resource://SollaRia.Resources." + PAB_CH_IMAGE_SVG : string.Empty; } set { } }
        public bool PAB_CH_PROGRESS_BAR { get; set; }
        [JsonIgnore]
        public string CachedImageSrc { get; set; }
        [JsonIgnore]
        public bool IsCachedImage { get { return !string.IsNullOrEmpty( CachedImageSrc); } }

        [JsonIgnore]
        public bool IsSVGImage { get { return !string.IsNullOrEmpty(PAB_CH_IMAGE_SVG); } }

        [JsonIgnore]
        public string Title { get { return TPAB_CH_LIBELLE; } }

        [JsonIgnore]
        public string BackgroundColor { get; set; }
        [JsonIgnore]
        public string TextColor { get; set; }
    }
}
