/*
 * Photo entry: optional id, base64 image data, a file path and an IsPhoto1 flag.
 */
namespace SollaRia.Models.Local
{
    public class PhotoModel
    {
        public long? id { get; set; }
        public string base64string { get; set; }
        public string ImagePath { get; set; }
        public bool IsPhoto1 { get; set; }
    }
}
