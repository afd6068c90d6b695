/*
 * Pairs an IdFam with a token, an OS style, a device id and a Base value.
 */
namespace SollaRia.Models.Zenvivan
{
    public class FamilyToken
    {
        public long IdFam { get; set; }
        public string Token { get; set; }
        public string OsStyle { get; set; }
        public string DeviceId { get; set; }
        public string Base { get; set; }
    }
}
