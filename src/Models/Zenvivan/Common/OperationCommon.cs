/*
 * Groups the lists a screen uses for operations (operations, steps, a room-item summary and
 * currencies) with show flags for three of them, and declares a listener interface through which
 * an OperationCommon is handed back.
 */
using SollaRia.Models.Zenvivan.Dashboard;
using SollaRia.Models.Zenvivan.ServiceMove;
using SollaRia.Models.Local;
using System.Collections.Generic;

namespace SollaRia.Models.Zenvivan.Common
{
    public class OperationCommon {
        public List<Operation> operationList { get; set; }
        public List<OperationStep> operationStepList { get; set; }
        public List<FileRoomItems> summaryList { get; set; }
        public List<ValInventoryCurrencyModel> currencyList { get; set; }
        public bool showCurrencyList { get; set; }
        public bool showSummaryList { get; set; }
        public bool showOperationStepList { get; set; }

        public interface OperationCommonListener
        {
            void onReturnOperationCommon(OperationCommon data);
        }

    }


}
