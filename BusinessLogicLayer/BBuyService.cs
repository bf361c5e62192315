/*
 * Drives an outsourcing (a buy_service row) through its status steps, from creation together with
 * its activity to cancellation or receipt back. Creation and edit run in Db.Run with
 * BActivity.insert and insertPicture. Each later step goes through step, which hands Db.Step the
 * allowed source statuses, the target status and the extra columns to set. Along the main path,
 * submitRemittance moves BuyServiceToApplicant to BuyServiceToManager, and confirmRemittance moves
 * it to SendToPlace or back to CanceledAfterRemittance. sendToPlace then moves it to
 * ReciveAfterSendToPlace, and reciveFromPlace to Done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EntityLayer;
using EntityLayer.Definitions;

namespace BusinessLogicLayer
{
    public class BBuyService
    {
        /// <summary>Every outsourcing activity, of planning and of preparation, cancelled ones included.</summary>
        public List<EActivity> readBuySerrviceAll(pageType page) =>
            BActivity.load("a.activity_type IN ($1, $2)", (int)activityType.BuyService, (int)activityType.PlaningBuyService);

        /// <summary>
        /// The column fragments passed here start with a comma and number their values from $3,
        /// leaving $1 and $2 to Db.Step, and the values follow in that order.
        /// </summary>
        private static Result step(int id, BuyServiceStatus[] from, BuyServiceStatus to, string columns, string message, params object[] values) =>
            Db.Step("buy_service", id, from.Cast<int>().ToArray(), (int)to, columns, message, values);
        /// <summary>An outsourcing of the activity's type (planning or preparation) for each request, waiting for its remittance.</summary>
        public Result addActivityBuyService(List<int> requestIds, EActivity activity, int userId)
        {
            // One picture is stored before the loop, and its id is shared by every outsourcing
            // created. With an empty request list, only the picture is written.
            EBuyService b = activity.buyService;
            return Db.Run("برون سپاری برای " + requestIds.Count + " درخواست ثبت شد", (c, t) =>
            {
                object picture = BActivity.insertPicture(c, t, b.picture);
                foreach (int requestId in requestIds)
                {
                    // Each request gets its own activity of the given type. An applicant not set
                    // on the outsourcing defaults to the acting user.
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
                // The picture is stored first because its id is one of the update's arguments. An
                // id matching no row throws inside the Db.Run body.
                if (Db.Exec(c, t, "UPDATE buy_service SET technical_description = $2, no = $3, unit = $4, required_date = $5, supply_category_id = $6, supply_place_id = $7, picture_id = $8 WHERE id = $1",
                    b.id, b.technicalDescription ?? "", b.no, b.unit ?? "", b.requiredDate, b.supplyPlaceCategory?.id, b.supplyPlace?.id, BActivity.insertPicture(c, t, b.picture)) != 1)
                    throw new InvalidOperationException("برون سپاری پیدا نشد");
                // The owning activity's require_date is kept equal to the outsourcing's required
                // date.
                Db.Exec(c, t, "UPDATE activity SET require_date = $2 WHERE id = (SELECT activity_id FROM buy_service WHERE id = $1)", b.id, b.requiredDate);
            });
        }
        /// <summary>Cancels the outsourcing of the activity, with the reason in its description.</summary>
        public Result reversActivityBuyService(string description, int activityId, int userId) =>
            Db.Run("برون سپاری لغو شد", (c, t) =>
            {
                // The status <> $2 test makes a second cancel match no row and throw. The reason
                // is appended after a prefix and ends with a newline, so earlier notes stay and
                // each reason is its own line.
                if (Db.Exec(c, t, "UPDATE buy_service SET status = $2, description = description || $3 WHERE activity_id = $1 AND status <> $2",
                    activityId, (int)BuyServiceStatus.Canceled, "لغو: " + description + "\n") != 1)
                    throw new InvalidOperationException("برون سپاری پیدا نشد");
                Db.Exec(c, t, "UPDATE activity SET status = $2 WHERE id = $1", activityId, (int)activityStatus.Canceled);
            });

        /// <summary>The staff's remittance: done place, agreed amount and payment method, then the manager decides.</summary>
        public Result submitRemittance(int buyServiceId, int donePlaceId, long forecastAmount, string paymentMethod, int userId) =>
            step(buyServiceId, new[] { BuyServiceStatus.BuyServiceToApplicant, BuyServiceStatus.CanceledAfterRemittance, BuyServiceStatus.WaitToSendBuyServiceToPlace },
                BuyServiceStatus.BuyServiceToManager, ", done_place_id = $3, forecast_amount = $4, payment_method = $5, issue_remittance_date = $6", "حواله برای تایید مدیر ارسال شد",
                donePlaceId, forecastAmount, paymentMethod, PublicVariable.ToDayDate);

        /// <summary>The manager confirms (ready to send) or refuses with a reason (the staff may submit again).</summary>
        public Result confirmRemittance(int buyServiceId, bool confirm, string description, int userId) => confirm
            ? step(buyServiceId, new[] { BuyServiceStatus.BuyServiceToManager }, BuyServiceStatus.SendToPlace, ", confirm_remittance_date = $3", "حواله تایید شد", PublicVariable.ToDayDate)
            : step(buyServiceId, new[] { BuyServiceStatus.BuyServiceToManager }, BuyServiceStatus.CanceledAfterRemittance, ", description = description || $3", "حواله تایید نشد",
                "عدم تایید حواله: " + description + "\n");

        /// <summary>Stores the transport, driver, cost and contract of the sending.</summary>
        public Result sendToPlace(EBuyService b, int userId) =>
            step(b.id, new[] { BuyServiceStatus.SendToPlace }, BuyServiceStatus.ReciveAfterSendToPlace,
                ", transport_device = $3, transport_device_number = $4, driver_name = $5, driver_tel = $6, send_amount = $7, contract_date = $8, cost_contract = $9, no_contract = $10, cost_location = $11",
                "ارسال به محل ثبت شد", (int)b.transportDevice, b.transportDeviceNumber, b.driverName ?? "", b.driverTel, b.sendAmount, b.contractDate, b.costContract, b.noContract, b.costLocation);

        /// <summary>Receives the work back: final amount, transferee, date and note; the outsourcing and its activity are done.</summary>
        public Result reciveFromPlace(EBuyService b, string description, int transfereeUserId, int userId)
        {
            // Only ReciveAfterSendToPlace can move to Done. The date is today's, and a null note
            // still appends a newline.
            Result result = step(b.id, new[] { BuyServiceStatus.ReciveAfterSendToPlace }, BuyServiceStatus.Done,
                ", final_amount = $3, transferee_user_id = $4, done_date = $5, description = description || $6", "برون سپاری دریافت شد",
                b.finalAmount, transfereeUserId, PublicVariable.ToDayDate, (description ?? "") + "\n");
            // The activity is marked Done by a separate statement, run only after the step reports
            // success.
            if (result.ok)
                Db.Execute("UPDATE activity SET status = $2 WHERE id = (SELECT activity_id FROM buy_service WHERE id = $1)", b.id, (int)activityStatus.Done);
            return result;
        }
    }
}
