/*
 * Reads and writes consumer categories and items. readConsumerCategoryAll returns the categories
 * flat and links parents and children in place. readConsumerAll gives each item a category object
 * built only from its joined name. Adding and editing an item both go through save, which inserts
 * on id 0, updates otherwise and turns exceptions into a Fail result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EntityLayer;

namespace BusinessLogicLayer
{
    public class BConsumerItem
    {
        /// <summary>Every category in one flat list; top ones have no parent, childeCategory holds the direct children.</summary>
        public List<EConsumerItemCategory> readConsumerCategoryAll()
        {
            // Rows with parent 0 are top categories, and all rows are loaded before linking, so a
            // parent listed after its child is still found.
            var rows = Db.Read("SELECT * FROM consumer_category ORDER BY id", r => (category: new EConsumerItemCategory { id = r.Int("id"), name = r.Str("name") }, parent: r.Int("parent_id")));
            foreach (var row in rows.Where(x => x.parent != 0))
            {
                // Single needs exactly one row with the parent's id. The same objects go into the
                // parent and child links, so the returned flat list and the tree share them.
                var parent = rows.Single(p => p.category.id == row.parent).category;
                row.category.parent = parent;
                parent.childeCategory.Add(row.category);
            }
            return rows.Select(x => x.category).ToList();
        }

        /// <summary>
        /// Each item gets its own category object holding only id and name, not the linked one from
        /// readConsumerCategoryAll.
        /// </summary>
        public List<EConsumerItem> readConsumerAll() =>
            Db.Read("SELECT i.*, c.name FROM consumer_item i JOIN consumer_category c ON c.id = i.category_id ORDER BY i.id", r => new EConsumerItem
            {
                id = r.Int("id"),
                category = new EConsumerItemCategory { id = r.Int("category_id"), name = r.Str("name") },
                specification = r.Str("specification"),
                demensions = r.Str("demensions"),
                price = r.Long("price"),
                buyDate = r.Str("buy_date"),
                factorNumber = r.Int("factor_number")
            });

        /// <summary>A parent id of -1 (the tree's root) or 0 adds a top category.</summary>
        public Result addConsumerCategory(string name, int parentId)
        {
            if (string.IsNullOrWhiteSpace(name))
                return Db.Fail("عنوان دسته بندی را بنویسید");
            // Any parentId of 0 or less is stored as NULL, which makes the category a top one.
            Db.Execute("INSERT INTO consumer_category (name, parent_id) VALUES ($1, $2)", name, parentId > 0 ? (object)parentId : null);
            return Db.Ok("دسته بندی ثبت شد");
        }

        public Result editConsumerCategory(string name, int categoryId)
        {
            if (string.IsNullOrWhiteSpace(name))
                return Db.Fail("عنوان دسته بندی را بنویسید");
            return Db.Execute("UPDATE consumer_category SET name = $2 WHERE id = $1", categoryId, name) == 1
                ? Db.Ok("دسته بندی ویرایش شد") : Db.Fail("دسته بندی پیدا نشد");
        }

        public Result addConsumerItem(EConsumerItem item) => save(item, PublicVariable.gUserId);

        public Result editConsumerItem(EConsumerItem item) => save(item, PublicVariable.gUserId);

        /// <summary>
        /// A missing category or a category id of 0 or less is refused before any database work.
        /// </summary>
        internal static Result save(EConsumerItem item, int userId)
        {
            if (item.category == null || item.category.id <= 0)
                return Db.Fail("یکی از دسته بندی ها را انتخاب کنید");
            try
            {
                // One args array serves both statements: the insert uses $2 to $8 and the update
                // $1 to $7. A null demensions becomes an empty string.
                var args = new object[] { item.id, item.category.id, item.specification, item.demensions ?? "", item.price, item.buyDate, item.factorNumber, userId };
                if (item.id == 0)
                {
                    // NULLIF stores a userId of 0 as NULL.
                    Db.Execute("INSERT INTO consumer_item (category_id, specification, demensions, price, buy_date, factor_number, user_id) VALUES ($2, $3, $4, $5, $6, $7, NULLIF($8, 0))", args);
                    return Db.Ok("قطعه ثبت شد");
                }
                // The update leaves user_id unchanged, and zero updated rows means the id was not
                // found.
                return Db.Execute("UPDATE consumer_item SET (category_id, specification, demensions, price, buy_date, factor_number) = ($2, $3, $4, $5, $6, $7) WHERE id = $1", args) == 1
                    ? Db.Ok("قطعه ویرایش شد") : Db.Fail("قطعه پیدا نشد");
            }
            catch (Exception ex)
            {
                // An exception from either statement comes back as a Fail result carrying its
                // message rather than being thrown.
                return Db.Fail("قطعه ثبت نشد: " + ex.Message);
            }
        }
    }
}
