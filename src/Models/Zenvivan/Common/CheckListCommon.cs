/*
 * Bundles a list of services, a list of documents and a hasCheckList flag; nothing here ties the
 * flag to whether checkList holds items.
 */
using SollaRia.Models.Common;
using SollaRia.Models.Zenvivan.Dashboard;
using System.Collections.Generic;

namespace SollaRia.Models.Zenvivan.Common
{
  public  class CheckListCommon
    {
        public List<Service> serviceList { get; set; }
        public List<Document> checkList { get; set; }
        public bool hasCheckList { get; set; }
    }
}
