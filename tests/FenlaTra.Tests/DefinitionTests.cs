/*
 * Exercises the definition business classes against the test database: employers with their
 * supervisors and contracts, supply places with their categories, a two-level consumer item
 * category tree, and Excel imports of contracts and consumer items. The internal helpers Employer
 * and Contract seed an employer and a contract, and other test classes reuse them. Each test finds
 * its rows again through readAll, often with Single, so it depends on having added exactly the
 * rows it looks for.
 */
using System.Collections.Generic;
using System.Linq;

namespace FenlaTra.Tests
{
    public class DefinitionTests : Database
    {
        /// <summary>
        /// Creates the employer and returns its id by finding it again by company name; Single
        /// throws if no row or two rows carry that name, so call this once per test.
        /// </summary>
        internal static int Employer()
        {
            new BEmployer().create(new EEmployer { companyName = "فولاد", economicCode = "11", address1 = "اصفهان", address2 = "", address3 = "" });
            return new BEmployer().readAll().Single(e => e.companyName == "فولاد").id;
        }

        /// <summary>
        /// Adds a contract under employerId and reads it back by code; the code parameter lets a
        /// test add more than one contract without the Single lookup throwing.
        /// </summary>
        internal static EContract Contract(int employerId, string code = "C1")
        {
            new BContract().addContract(new EContract { code = code, title = "تعمیرات", amount = "1000", startDate = "1403/01/01", endtDate = "1403/12/29",
                preNumber = "FS", dayUrgencyN = 30, dayUrgencyU = 10, dayUrgencyH = 5, dayUrgencyE = 2, costCenter = 2 }, employerId);
            return new BContract().readAll().Single(c => c.code == code);
        }

        [Fact]
        public void AnEmployerGetsASupervisorAndAContractThatIsEdited()
        {
            int employer = Employer();
            Assert.True(new BEmployer().addSupervisor(new ESupervisor { name = "حسن", family = "نوری", mobile = "0912" }, employer).ok);
            // Single on both the employer list and its supervisors relies on this test having
            // added exactly one of each.
            ESupervisor s = new BEmployer().readAll().Single().supervisors.Single();
            s.mobile = "0913";
            Assert.True(new BEmployer().editSupervisor(s, employer).ok);
            Assert.Equal("0913", new BEmployer().readAll().Single().supervisors.Single().mobile);

            EContract c = Contract(employer);
            // The cast gives the expected tuple the element type of dayUrgencyU, since tuples with
            // different element types never compare equal.
            Assert.Equal(("فولاد", (byte)10), (c.employer.companyName, c.dayUrgencyU));
            c.title = "ساخت";
            // addContract on a contract that already has an id works as an edit: the list still
            // holds one contract, now with the new title.
            Assert.True(new BContract().addContract(c, employer).ok);
            Assert.Equal("ساخت", new BContract().readAll().Single().title);
        }

        [Fact]
        public void ASupplyPlaceKeepsOnlyItsTickedCategories()
        {
            new BSupplyPlace().addCategory(new ESupplyCategory { name = "ریخته گری", type = true });
            new BSupplyPlace().addCategory(new ESupplyCategory { name = "ورق", type = false });
            List<int> ids = new BSupplyPlace().readAllCategory().Select(c => c.id).ToList();
            Assert.True(new BSupplyPlace().addSupplyPlace(new ESupplyPlace { name = "کارگاه الف", tel = "021" }, ids).ok);
            ESupplyPlace p = new BSupplyPlace().readAllSupplyPlace().Single();
            Assert.Equal(2, p.category.Count);
            // Editing with only the second id replaces the whole category set, so the place's link
            // to the first category is dropped rather than kept.
            Assert.True(new BSupplyPlace().editSupplyPlace(p, new List<int> { ids[1] }).ok);
            Assert.Equal("ورق", new BSupplyPlace().readAllSupplyPlace().Single().category.Single().name);
            // A place with an empty name is refused.
            Assert.False(new BSupplyPlace().addSupplyPlace(new ESupplyPlace { name = "" }, ids).ok);
        }

        [Fact]
        public void AConsumerItemIsSavedUnderASubCategoryButNotUnderTheRoot()
        {
            // A parent of -1 adds a top-level category, which reads back with a null parent; the
            // next call nests a child under it, and that child appears in the root's
            // childeCategory list.
            new BConsumerItem().addConsumerCategory("پیچ", -1);
            int top = new BConsumerItem().readConsumerCategoryAll().Single().id;
            new BConsumerItem().addConsumerCategory("پیچ M8", top);
            var categories = new BConsumerItem().readConsumerCategoryAll();
            EConsumerItemCategory sub = categories.Single(c => c.parent != null);
            Assert.Equal(sub.id, categories.Single(c => c.parent == null).childeCategory.Single().id);

            // Only the category id is filled in; the read-back shows the saved item resolved to
            // the full subcategory, name included.
            Assert.True(new BConsumerItem().addConsumerItem(new EConsumerItem { category = new EConsumerItemCategory { id = sub.id }, specification = "M8x40", demensions = "40", price = 5, buyDate = "1403/01/01", factorNumber = 9 }).ok);
            Assert.Equal("پیچ M8", new BConsumerItem().readConsumerAll().Single().category.name);
            // An item that points at category -1 is refused.
            Assert.False(new BConsumerItem().addConsumerItem(new EConsumerItem { category = new EConsumerItemCategory { id = -1 }, specification = "x" }).ok);
        }

        [Fact]
        public void ExcelImportsReportTheRowsTheyCannotReadAndSaveTheOthers()
        {
            Employer();
            // The first array is the header, so the data rows are rows 2 to 4. Row 2 gives its
            // amount with a thousands separator, row 3 has text in the eighth cell where row 2 has
            // a number, and row 4 names an employer that does not exist.
            string path = Workbook(
                new object[] { "کارفرما", "کد" },
                new object[] { "فولاد", "C7", "قرارداد", "1403/01/01", "1403/12/29", "FS", "5,000", 30, 10, 5, 2, 1, 0 },
                new object[] { "فولاد", "C8", "قرارداد", "1403/01/01", "1403/12/29", "FS", "5000", "سی", 10, 5, 2, 1, 0 },
                new object[] { "ناشناس", "C9", "قرارداد", "1403/01/01", "1403/12/29", "FS", "5000", 30, 10, 5, 2, 1, 0 });
            // The import as a whole reports success while its message lists the rows it could not
            // read. Only the C7 contract is saved, with its amount stored as 5000 without the
            // comma.
            Result r = new BExcelFile().createMultiConteract(new BExcelFile().loadContractFromExcel(path));
            Assert.True(r.ok);
            Assert.Contains("ردیف 3", r.message);
            Assert.Contains("ردیف 4", r.message);
            Assert.Equal("5000", new BContract().readAll().Single().amount);

            new BConsumerItem().addConsumerCategory("مهره", 0);
            // The consumer item row begins with the category name, which matches the category
            // added just before.
            path = Workbook(new object[] { "دسته" }, new object[] { "مهره", "M10", "10", 7, "1403/02/02", 3 });
            Assert.True(new BExcelFile().createMultiConsumerItem(new BExcelFile().loadConsumerItemFromExcel(path), admin).ok);
            Assert.Equal("M10", new BConsumerItem().readConsumerAll().Single().specification);
            // A workbook with only its header row loads as null, not as an empty list.
            Assert.Null(new BExcelFile().loadConsumerItemFromExcel(Workbook(new object[] { "دسته" })));
        }
    }
}
