/*
 * Describes a room type with a count, nbRoom; whenever nbRoom is nonzero, the counter is shown and
 * the background changes from "#FFFFFF" to a second color string.
 */
using System;
using SollaRia.Helpers;

namespace SollaRia.Models.Zenvivan.ServiceMove
{
    public class Room
    {
        public long TPI_N_ID { get; set; }
        public string TPIT_CH_TITRE { get; set; }
        public string TPI_CH_IMAGESVG { get; set; }
        public long nbRoom { get; set; }

        public bool counterVisible
        { 
            get 
            {
                // Only zero hides the counter; any other value, negatives included, shows it.
                if (nbRoom.Equals(0))
                {
                    return false;
                }
                else {
                    return true;
                }
            }
        }
        public string roomStatusBgColor
        {
            get
            {
                if (nbRoom.Equals(0))
                {
                    return "#FFFFFF";
                }
                else
                {
                    return "#E94041";
                }
            }
        }
    }
}
