/*
 * Reads and writes supply places and their categories. readAllSupplyPlace runs one query for the
 * places, with two correlated counts over buy_service. It then loads every category and every
 * place–category link, and attaches the matching categories to each place in memory. Add and edit
 * share save, which runs in one Db.Run transaction: it writes the place row and then rebuilds its
 * category links. Category add and edit are single statements outside any transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EntityLayer;
using EntityLayer.Definitions;

namespace BusinessLogicLayer
{
    public class BSupplyPlace
    {
        public List<ESupplyCategory> readAllCategory() =>
            Db.Read("SELECT * FROM supply_category ORDER BY id", r => new ESupplyCategory { id = r.Int("id"), name = r.Str("name"), type = r.Bool("type") });

        /// <summary>Every place with its categories and its counts of outsourcing in progress and done there.</summary>
        public List<ESupplyPlace> readAllSupplyPlace()
        {
            // $1 is Done and $2 is Canceled, so do_number counts rows in any other status and
            // final_number counts Done rows; a place with one Done, one Canceled and one other row
            // gets 1 and 1.
            var list = Db.Read("SELECT p.*, " +
                "(SELECT count(*) FROM buy_service b WHERE b.done_place_id = p.id AND b.status NOT IN ($1, $2)) AS do_number, " +
                "(SELECT count(*) FROM buy_service b WHERE b.done_place_id = p.id AND b.status = $1) AS final_number FROM supply_place p ORDER BY p.id",
                r => new ESupplyPlace
                {
                    id = r.Int("id"),
                    name = r.Str("name"),
                    address = r.Str("address"),
                    tel = r.Str("tel"),
                    fax = r.Str("fax"),
                    mobile = r.Str("mobile"),
                    economicCode = r.Str("economic_code"),
                    operatorName = r.Str("operator_name"),
                    quality = r.Int("quality"),
                    doNumber = r.Int("do_number"),
                    finalNumber = r.Int("final_number")
                }, (int)BuyServiceStatus.Done, (int)BuyServiceStatus.Canceled);
            var categories = readAllCategory();
            var links = Db.Read("SELECT * FROM supply_place_category", r => (place: r.Int("place_id"), category: r.Int("category_id")));
            foreach (var p in list)
                p.category = links.Where(l => l.place == p.id).Select(l => categories.Single(c => c.id == l.category)).ToList();
            return list;
        }

        public Result addSupplyPlace(ESupplyPlace place, List<int> categoryIds) => save(place, categoryIds, true);

        public Result editSupplyPlace(ESupplyPlace place, List<int> categoryIds) => save(place, categoryIds, false);

        /// <summary>Stores the place and replaces its category set.</summary>
        private Result save(ESupplyPlace place, List<int> categoryIds, bool isNew)
        {
            if (string.IsNullOrWhiteSpace(place.name))
                return Db.Fail("نام محل را بنویسید");
            // $1 is the place id, and the seven columns take $2 to $8 in the order the arguments
            // are passed below.
            const string columns = "(name, address, tel, fax, mobile, economic_code, operator_name) = ($2, $3, $4, $5, $6, $7, $8)";
            return Db.Run(isNew ? "محل تامین ثبت شد" : "محل تامین ویرایش شد", (c, t) =>
            {
                // A new place is first inserted with an empty name only to obtain its id, so both
                // paths can then share one UPDATE.
                int id = isNew ? Convert.ToInt32(Db.Value(c, t, "INSERT INTO supply_place (name) VALUES ('') RETURNING id")) : place.id;
                // Missing optional fields are stored as empty strings. A count other than 1 means
                // the id was not found; the throw makes Db.Run roll back and return a failed
                // Result.
                if (Db.Exec(c, t, "UPDATE supply_place SET " + columns + " WHERE id = $1", id, place.name, place.address ?? "", place.tel ?? "",
                    place.fax ?? "", place.mobile ?? "", place.economicCode ?? "", place.operatorName ?? "") != 1)
                    throw new InvalidOperationException("محل تامین پیدا نشد");
                // Old links are deleted and the sent set is inserted, with Distinct dropping
                // repeated ids; a null list throws here, which Run turns into a failure.
                Db.Exec(c, t, "DELETE FROM supply_place_category WHERE place_id = $1", id);
                foreach (int category in categoryIds.Distinct())
                    Db.Exec(c, t, "INSERT INTO supply_place_category (place_id, category_id) VALUES ($1, $2)", id, category);
            });
        }

        public Result addCategory(ESupplyCategory category)
        {
            if (string.IsNullOrWhiteSpace(category.name))
                return Db.Fail("نام رسته را بنویسید");
            // A database error here is not caught, so it reaches the caller instead of becoming a
            // failed Result.
            Db.Execute("INSERT INTO supply_category (name, type) VALUES ($1, $2)", category.name, category.type);
            return Db.Ok("رسته ثبت شد");
        }

        public Result editCategory(ESupplyCategory category)
        {
            if (string.IsNullOrWhiteSpace(category.name))
                return Db.Fail("نام رسته را بنویسید");
            // Only the name changes and type is kept; a count other than 1 reports the category as
            // not found.
            return Db.Execute("UPDATE supply_category SET name = $2 WHERE id = $1", category.id, category.name) == 1
                ? Db.Ok("رسته ویرایش شد") : Db.Fail("رسته پیدا نشد");
        }
    }
}
