using System;
using System.Collections.Generic;
using System.Linq;
using EntityLayer;
using EntityLayer.Definitions;
using Npgsql;

namespace BusinessLogicLayer
{
    public class BMaterial
    {
        /// <summary>Every material activity, the store's own included, each material holding its activity.</summary>
        public List<EActivity> readMaterialAll(pageType page) =>
            BActivity.load("a.activity_type IN ($1, $2)", (int)activityType.Meterial, (int)activityType.MeterialConsume);

        private static Result step(int id, MaterialStatus[] from, MaterialStatus to, string columns, string message, params object[] values) =>
            Db.Step("material", id, from.Cast<int>().ToArray(), (int)to, columns, message, values);
        private const string columns = "consumer_item_id = $2, technical_description = $3, number = $4, unit = $5, employer_supply = $6, supply_category_id = $7, supply_place_id = $8, picture_id = $9";

        private static void save(NpgsqlConnection c, NpgsqlTransaction t, string sql, int id, EMaterial m) =>
            Db.Exec(c, t, sql, id, m.consumerItem?.id, m.technicalDescription ?? "", m.number, m.unit ?? "", m.employerSupply, m.supplyPlaceCategory?.id, m.supplyPlace?.id,
                BActivity.insertPicture(c, t, m.picture));

        private static void insert(NpgsqlConnection c, NpgsqlTransaction t, int activityId, List<EMaterial> materials)
        {
            foreach (var m in materials)
                save(c, t, "UPDATE material SET " + columns + " WHERE id = $1", Convert.ToInt32(Db.Value(c, t, "INSERT INTO material (activity_id) VALUES ($1) RETURNING id", activityId)), m);
        }

        /// <summary>A material activity, with its need-by date, for each request; with activity.id set the materials join that activity.</summary>
        public Result addMaterials(List<int> requestIds, EActivity activity, int userId)
        {
            if (activity.material.Count == 0)
                return Db.Fail("متریالی تعریف نشده است");
            return Db.Run(activity.material.Count + " مورد متریال ثبت شد", (c, t) =>
            {
                if (activity.id > 0)
                    insert(c, t, activity.id, activity.material);
                else
                    foreach (int requestId in requestIds)
                        insert(c, t, BActivity.insert(c, t, requestId, activity.activityType, activity.requireDate, userId), activity.material);
            });
        }

        /// <summary>Changes the fields the material form edits; the store's fields stay.</summary>
        public Result editMaterials(EActivity activity, int requestId, int userId) =>
            Db.Run(activity.material.Count + " مورد متریال ویرایش شد", (c, t) =>
            {
                foreach (var m in activity.material)
                    save(c, t, "UPDATE material SET " + columns + " WHERE id = $1", m.id, m);
            });

        /// <summary>Deletes the materials; an activity left with none goes too, with its prerequisite links.</summary>
        public Result deleteMaterials(List<EMaterial> materials, int userId) =>
            Db.Run(materials.Count + " مورد متریال حذف شد", (c, t) =>
            {
                foreach (var m in materials)
                {
                    object activityId = Db.Value(c, t, "DELETE FROM material WHERE id = $1 RETURNING activity_id", m.id);
                    if (Convert.ToInt64(Db.Value(c, t, "SELECT count(*) FROM material WHERE activity_id = $1", activityId)) > 0)
                        continue;
                    Db.Exec(c, t, "DELETE FROM activity_prerequisite WHERE activity_id = $1 OR prerequisite_id = $1", activityId);
                    Db.Exec(c, t, "DELETE FROM activity WHERE id = $1", activityId);
                }
            });
        /// <summary>The store's own material: an activity of no request.</summary>
        public Result addStoreMaterials(EActivity activity, int userId) => addMaterials(new List<int> { 0 }, activity, userId);

        /// <summary>The store's answer: in store (with the amount), a remittance to issue, or cancelled when the employer supplies it.</summary>
        public Result updateIsMaterial(int materialId, long amount, MaterialStatus status, int userId)
        {
            var from = new[] { MaterialStatus.WaitToStatusAndWaitForRemittance, MaterialStatus.ReciveAfterCancel };
            if (status == MaterialStatus.stay)
                from = Convert.ToBoolean(Db.Scalar("SELECT employer_supply FROM material WHERE id = $1", materialId)) ? from : new MaterialStatus[0];
            return step(materialId, from, status, ", amount = $3", "وضعیت متریال: " + status.materialStatusToString(), amount);
        }

        /// <summary>The staff's remittance: supply place, forecast amount and payment method, then the manager decides.</summary>
        public Result submitRemittance(int materialId, int supplyPlaceId, long forecastAmount, string paymentMethod, int userId) =>
            step(materialId, new[] { MaterialStatus.WaitToRemittance, MaterialStatus.WaitForRentmance }, MaterialStatus.ToManager,
                ", supply_place_id = $3, forecast_amount = $4, payment_method = $5, issue_remittance_date = $6", "حواله برای تایید مدیر ارسال شد",
                supplyPlaceId, forecastAmount, paymentMethod, PublicVariable.ToDayDate);

        /// <summary>The manager confirms (bought at the supply place) or refuses with a reason (the staff may submit again).</summary>
        public Result confirmRemittance(int materialId, bool confirm, string description, int userId) => confirm
            ? step(materialId, new[] { MaterialStatus.ToManager }, MaterialStatus.InSupplyPlace, ", confirm_remittance_date = $3", "حواله تایید شد", PublicVariable.ToDayDate)
            : step(materialId, new[] { MaterialStatus.ToManager }, MaterialStatus.WaitForRentmance, ", description = description || $3", "حواله تایید نشد",
                "عدم تایید حواله: " + description + "\n");

        /// <summary>Receives the material into the store: amounts, who pays, transferee, date and the note.</summary>
        public Result reciveFromPlace(EMaterial material) =>
            step(material.id, new[] { MaterialStatus.InSupplyPlace }, MaterialStatus.InStore,
                ", transport_amount = $3, total_amount = $4, cost_location = $5, transferee_user_id = NULLIF($6, 0), supply_date = $7, description = description || $8", "متریال در انبار دریافت شد",
                material.transportAmount, material.totalAmount, material.costLocation, material.transferee?.id ?? 0, PublicVariable.ToDayDate,
                string.Concat(material.description.Select(d => d.text + "\n")));

        /// <summary>Delivers the stored materials of the activities to the workshop person.</summary>
        public Result deliveryMaterials(List<int> activityIds, int transfereePersonelId, int userId)
        {
            int rows = Db.Execute("UPDATE material SET status = $2, delivery_date = $3, delivery_personel_id = $4 WHERE activity_id = ANY($1) AND status = $5",
                activityIds.ToArray(), (int)MaterialStatus.Done, PublicVariable.ToDayDate, transfereePersonelId, (int)MaterialStatus.InStore);
            return rows > 0 ? Db.Ok(rows + " مورد متریال به کارگاه تحویل شد") : Db.Fail("متریالی در انبار برای تحویل نیست");
        }
    }
}
