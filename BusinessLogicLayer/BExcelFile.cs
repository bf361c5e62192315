using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ClosedXML.Excel;
using EntityLayer;
using EntityLayer.Definitions;

namespace BusinessLogicLayer
{
    /// <summary>
    /// Imports from the templates in Reports\ (row 1 is the header). A row that cannot be read stays in
    /// the loaded list as null, so the bulk save reports it by its row number and saves the others.
    /// </summary>
    public class BExcelFile
    {
        private static List<T> load<T>(string path, Func<Func<int, string>, T> read) where T : class
        {
            var list = new List<T>();
            using (var book = new XLWorkbook(path))
                foreach (var row in book.Worksheet(1).RowsUsed().Skip(1))
                {
                    try { list.Add(read(i => row.Cell(i).GetString().Trim())); }
                    catch (Exception) { list.Add(null); }
                }
            return list.Count == 0 ? null : list;
        }

        /// <summary>Saves each item and reports one line per sheet row; ok when any row was saved.</summary>
        private static Result saveAll<T>(List<T> items, Func<T, Result> save)
        {
            var report = new StringBuilder();
            int saved = 0;
            for (int i = 0; i < items.Count; i++)
            {
                Result r = items[i] == null ? Db.Fail("ردیف قابل خواندن نیست") : save(items[i]);
                if (r.ok) saved++;
                report.AppendLine("ردیف " + (i + 2) + ": " + r.message);
            }
            report.Append(saved + " از " + items.Count + " ردیف ذخیره شد");
            return new Result { ok = saved > 0, message = report.ToString() };
        }

        /// <summary>Columns: employer, code, title, start date, end date, pre-number, amount, days N, U, H, E, cost center, license code.</summary>
        public List<EContract> loadContractFromExcel(string path) => load(path, cell => new EContract
        {
            employer = new EEmployer { companyName = cell(1) },
            code = cell(2),
            title = cell(3),
            startDate = cell(4),
            endtDate = cell(5),
            preNumber = cell(6),
            amount = cell(7).Replace(",", ""),
            dayUrgencyN = byte.Parse(cell(8)),
            dayUrgencyU = byte.Parse(cell(9)),
            dayUrgencyH = byte.Parse(cell(10)),
            dayUrgencyE = byte.Parse(cell(11)),
            costCenter = int.Parse(cell(12)),
            licenseCode = int.Parse(cell(13))
        });

        /// <summary>Each contract joins the employer named in its row.</summary>
        public Result createMultiConteract(List<EContract> contracts)
        {
            var employers = new BEmployer().readAll();
            return saveAll(contracts, c =>
            {
                var employer = employers.FirstOrDefault(e => e.companyName == c.employer.companyName);
                return employer == null ? Db.Fail("کارفرما " + c.employer.companyName + " تعریف نشده است") : new BContract().addContract(c, employer.id);
            });
        }

        /// <summary>Columns: category, specification, dimensions, price, buy date, invoice number.</summary>
        public List<EConsumerItem> loadConsumerItemFromExcel(string path) => load(path, cell => new EConsumerItem
        {
            category = new EConsumerItemCategory { name = cell(1) },
            specification = cell(2),
            demensions = cell(3),
            price = long.Parse(cell(4).Replace(",", "")),
            buyDate = cell(5),
            factorNumber = int.Parse(cell(6))
        });

        /// <summary>Each item joins the category named in its row.</summary>
        public Result createMultiConsumerItem(List<EConsumerItem> items, int userId)
        {
            var categories = new BConsumerItem().readConsumerCategoryAll();
            return saveAll(items, i =>
            {
                var category = categories.FirstOrDefault(c => c.name == i.category.name);
                if (category == null)
                    return Db.Fail("دسته بندی " + i.category.name + " تعریف نشده است");
                i.category = category;
                return BConsumerItem.save(i, userId);
            });
        }

        /// <summary>Columns: contract code, employer code, process type (1, 2), urgency (1 to 4), license code, number, enter date, description.</summary>
        public List<ERequest> loadRequestFromExcel(string path) => load(path, cell => new ERequest
        {
            contract = new EContract { code = cell(1) },
            employerCode = cell(2),
            processType = (processType)int.Parse(cell(3)),
            urgency = (urgency)int.Parse(cell(4)),
            licenseCode = cell(5),
            number = cell(6) == "" ? 0 : int.Parse(cell(6)),
            enterDate = Divert.toShamsi(Divert.shamsiToMilady(cell(7))),
            descriptionRequest = cell(8),
            active = true
        });

        /// <summary>Each request joins the contract named by its code, received by the importing user.</summary>
        public Result createMultiRequest(List<ERequest> requests, int userId)
        {
            var contracts = new BContract().readAll();
            return saveAll(requests, r =>
            {
                var contract = contracts.FirstOrDefault(c => c.code == r.contract.code);
                if (contract == null)
                    return Db.Fail("قرارداد " + r.contract.code + " تعریف نشده است");
                if (r.processType < processType.EmergentInTheFactory || r.processType > processType.EmergentOutOfFactory || r.urgency < urgency.A || r.urgency > urgency.D)
                    return Db.Fail("نوع پردازش یا فوریت نامعتبر است");
                return new BRequest().addRequest(r, userId, contract.id, userId);
            });
        }
    }
}
