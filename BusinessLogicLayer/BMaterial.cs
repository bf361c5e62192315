using System;
using System.Collections.Generic;
using EntityLayer;
using EntityLayer.Definitions;
using Npgsql;

namespace BusinessLogicLayer
{
    public class BMaterial
    {
        public List<EActivity> readMaterialAll(pageType page) { throw new NotImplementedException(); }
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

        public Result deleteMaterials(List<EMaterial> materials, int userId) =>
            Db.Run(materials.Count + " مورد متریال حذف شد", (c, t) =>
            {
                foreach (var m in materials)
                    Db.Exec(c, t, "DELETE FROM material WHERE id = $1", m.id);
            });
        public Result addStoreMaterials(EActivity activity, int userId) { throw new NotImplementedException(); }
        public Result updateIsMaterial(int materialId, long amount, MaterialStatus status, int userId) { throw new NotImplementedException(); }
        public Result reciveFromPlace(EMaterial material) { throw new NotImplementedException(); }
        public Result deliveryMaterials(List<int> activityIds, int transfereePersonelId, int userId) { throw new NotImplementedException(); }
        public Result submitRemittance(int materialId, int supplyPlaceId, long forecastAmount, string paymentMethod, int userId) { throw new NotImplementedException(); }
        public Result confirmRemittance(int materialId, bool confirm, string description, int userId) { throw new NotImplementedException(); }
    }
}
