/*
 * Describes one media entry with title, text, image and a type string. IsVideo and IsPhoto compare
 * VLC_CH_TYPE with the names of ZenvivanMediaType.video and ZenvivanMediaType.photo using exact,
 * case-sensitive equality, so a null or differently cased type makes both false.
 */
using SollaRia.Enum;
using SollaRia.Utils;
using Newtonsoft.Json;
using System;

namespace SollaRia.Models.Zenvivan.ServiceAccommodation.Properties
{
   public class Media
    {
        public string VLC_CH_TITRE { get; set; }
        public string VLC_CH_TXT { get; set; }
        public string VLC_CH_IMAGE { get; set; }
        public string VLC_CH_TYPE { get; set; }

        [JsonIgnore]
        public bool IsVideo
        {
            get
            {
                return ZenvivanMediaType.video.ToString().Equals(VLC_CH_TYPE);
            }
        }

        [JsonIgnore]
        public bool IsPhoto
        {
            get
            {
                return ZenvivanMediaType.photo.ToString().Equals(VLC_CH_TYPE);
            }
        }
    }
}
