using System;
using System.Collections.Generic;
using EntityLayer;
using EntityLayer.Definitions;

namespace BusinessLogicLayer
{
    public class BBuyService
    {
        public List<EActivity> readBuySerrviceAll(pageType page) { throw new NotImplementedException(); }
        public Result addActivityBuyService(List<int> requestIds, EActivity activity, int userId) { throw new NotImplementedException(); }
        public Result editActivityBuyService(EActivity activity) { throw new NotImplementedException(); }
        public Result reversActivityBuyService(string description, int activityId, int userId) { throw new NotImplementedException(); }
        public Result submitRemittance(int buyServiceId, int donePlaceId, long forecastAmount, string paymentMethod, int userId) { throw new NotImplementedException(); }
        public Result confirmRemittance(int buyServiceId, bool confirm, string description, int userId) { throw new NotImplementedException(); }
        public Result sendToPlace(EBuyService buyService, int userId) { throw new NotImplementedException(); }
        public Result reciveFromPlace(EBuyService buyService, string description, int transfereeUserId, int userId) { throw new NotImplementedException(); }
    }
}
