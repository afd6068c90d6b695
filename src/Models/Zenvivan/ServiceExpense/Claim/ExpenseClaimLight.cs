/*
 * Summarises one expense claim with id, creation time, type, title, two amount strings and a
 * status; StatusTranslation turns the status into localized AppResource text and sets StatusColor
 * as a side effect.
 */
using SollaRia.Enum;
using SollaRia.i18n;
using Newtonsoft.Json;
using System;

namespace SollaRia.Models.Zenvivan.ServiceExpense.Claim
{
    public class ExpenseClaimLight
    {
        public long EXR_N_ID { get; set; }
        public DateTime EXR_DT_CREATION { get; set; }
        public string EXR_CH_TYPE { get; set; }
        public string EXR_CH_TITRE { get; set; }
        public string montantEuro { get; set; }
        public string montantUsd { get; set; }
        public string status { get; set; }
        public string StatusColor { get; set; }

        public string StatusTranslation
        {
            get
            {
                string trans = "";
                // status must be non-null. Matching uses its lower-case form, so "Paid" and "PAID"
                // both reach the "paid" case, and "empty" reuses the in-progress text and color.
                // An unmatched status returns an empty string and leaves StatusColor unchanged.
                switch (status.ToLower())
                {
                    case "in progress":
                        this.StatusColor = "#FBB32D";
                        trans = AppResource.FOLLOW_UP_IN_PROGRESS;
                        break;
                    case "paid":
                        this.StatusColor = "#41B983";
                        trans = AppResource.FOLLOW_UP_PAID;
                        break;
                    case "empty":
                        this.StatusColor = "#FBB32D";
                        trans = AppResource.FOLLOW_UP_IN_PROGRESS;
                        break;
                    case "draft":
                        this.StatusColor = "#00B6CE";
                        trans = AppResource.FOLLOW_UP_DRAFT;
                        break;
                }
                return trans;
            }
        }

    }

}
