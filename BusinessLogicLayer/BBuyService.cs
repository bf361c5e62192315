using System;
using System.Collections.Generic;
using EntityLayer;
using EntityLayer.Definitions;

namespace BusinessLogicLayer
{
    public class BBuyService
    {
        public List<EActivity> readBuySerrviceAll(pageType page) { throw new NotImplementedException(); }
        /// <summary>An outsourcing of the activity's type (planning or preparation) for each request, waiting for its remittance.</summary>
        public Result addActivityBuyService(List<int> requestIds, EActivity activity, int userId)
        {
            EBuyService b = activity.buyService;
            return Db.Run("برون سپاری برای " + requestIds.Count + " درخواست ثبت شد", (c, t) =>
            {
                object picture = BActivity.insertPicture(c, t, b.picture);
                foreach (int requestId in requestIds)
                {
                    int activityId = BActivity.insert(c, t, requestId, activity.activityType, b.requiredDate, userId);
                    Db.Exec(c, t, "INSERT INTO buy_service (activity_id, status, technical_description, no, unit, required_date, aplicant_user_id, supply_category_id, supply_place_id, picture_id) " +
                        "VALUES ($1, $2, $3, $4, $5, $6, $7, $8, $9, $10)", activityId, (int)BuyServiceStatus.BuyServiceToApplicant, b.technicalDescription ?? "", b.no, b.unit ?? "",
                        b.requiredDate, b.aplicant?.id ?? userId, b.supplyPlaceCategory?.id, b.supplyPlace?.id, picture);
                }
            });
        }
        /// <summary>The edit carries no activity id; the outsourcing is found by its own id.</summary>
        public Result editActivityBuyService(EActivity activity)
        {
            EBuyService b = activity.buyService;
            return Db.Run("برون سپاری ویرایش شد", (c, t) =>
            {
                if (Db.Exec(c, t, "UPDATE buy_service SET technical_description = $2, no = $3, unit = $4, required_date = $5, supply_category_id = $6, supply_place_id = $7, picture_id = $8 WHERE id = $1",
                    b.id, b.technicalDescription ?? "", b.no, b.unit ?? "", b.requiredDate, b.supplyPlaceCategory?.id, b.supplyPlace?.id, BActivity.insertPicture(c, t, b.picture)) != 1)
                    throw new InvalidOperationException("برون سپاری پیدا نشد");
                Db.Exec(c, t, "UPDATE activity SET require_date = $2 WHERE id = (SELECT activity_id FROM buy_service WHERE id = $1)", b.id, b.requiredDate);
            });
        }
        public Result reversActivityBuyService(string description, int activityId, int userId) { throw new NotImplementedException(); }
        public Result submitRemittance(int buyServiceId, int donePlaceId, long forecastAmount, string paymentMethod, int userId) { throw new NotImplementedException(); }
        public Result confirmRemittance(int buyServiceId, bool confirm, string description, int userId) { throw new NotImplementedException(); }
        public Result sendToPlace(EBuyService buyService, int userId) { throw new NotImplementedException(); }
        public Result reciveFromPlace(EBuyService buyService, string description, int transfereeUserId, int userId) { throw new NotImplementedException(); }
    }
}
