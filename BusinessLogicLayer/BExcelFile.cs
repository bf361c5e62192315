using System;
using System.Collections.Generic;
using EntityLayer;

namespace BusinessLogicLayer
{
    public class BExcelFile
    {
        public List<EContract> loadContractFromExcel(string path) { throw new NotImplementedException(); }
        public Result createMultiConteract(List<EContract> contracts) { throw new NotImplementedException(); }
        public List<EConsumerItem> loadConsumerItemFromExcel(string path) { throw new NotImplementedException(); }
        public Result createMultiConsumerItem(List<EConsumerItem> items, int userId) { throw new NotImplementedException(); }
        public List<ERequest> loadRequestFromExcel(string path) { throw new NotImplementedException(); }
        public Result createMultiRequest(List<ERequest> requests, int userId) { throw new NotImplementedException(); }
    }
}
