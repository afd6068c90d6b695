/*
 * One name–value pair of a tracking stage, read from JSON.
 */
namespace SollaRia.Models.FenbeLix
{
    public class StageDataItem
     {
        public string stage_field_name { get; set; }
        public string stage_field_value { get; set; }
    }
}
