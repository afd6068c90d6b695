/*
 * Login record that bundles credentials, device and source data with ids, language, client style
 * and the contact fields of two person field sets (FAM_ and PERSO_).
 */
namespace SollaRia.Models.Zenvivan
{
    public class Login
    {
        public string LoginEmail { get; set; }
        public string Pwd { get; set; }
        public string Token { get; set; }
        public string OsStyle { get; set; }
        public string Source { get; set; }
        public string Base { get; set; }
        public long FAM_N_ID { get; set; }
        public long FAMS_N_ID { get; set; }
        public long CLI_N_ID { get; set; }
        public long idlog { get; set; }
        public string Ip { get; set; }
        public string FAM_CH_LANGUE { get; set; }
        public string CLI_CH_STYLE { get; set; }
        public string CLI_CH_RAISON_SOCIAL { get; set; }
        public string FAM_CH_FIRSTNAME { get; set; }
        public string FAM_CH_LASTNAME { get; set; }
        public string FAM_CH_TEL { get; set; }
        public string FAM_CH_EMAIL { get; set; }
        public string PERSO_CH_PRENOM { get; set; }
        public string PERSO_CH_NOM { get; set; }
        public string PERSO_CH_TEL1 { get; set; }
        public string PERSO_CH_EMAIL { get; set; }

        /// <summary>
        /// Every field is a string or a long, so MemberwiseClone gives an independent copy;
        /// changing a property on the copy leaves the original unchanged.
        /// </summary>
        public Login ShallowCopy()
        {
            return (Login)this.MemberwiseClone();
        }
    }
}
