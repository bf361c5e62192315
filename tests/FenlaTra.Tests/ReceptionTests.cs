/*
 * Tests request reception against the database that `Database` provides, passing `admin` as every
 * user argument. `Request` adds a new request and reads it back. `Received` takes such a request
 * through final reception, which sends it to planning. The tests check codes and returns, edits
 * and contract moves, list pages, files and notes, an Excel import, the printed label, and which
 * tabs list each status.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Stimulsoft.Report;

namespace FenlaTra.Tests
{
    public class ReceptionTests : Database
    {
        /// <summary>A request added as WindowAddNewRequest adds it, on a contract whose employer has a supervisor.</summary>
        internal static ERequest Request(int followUp = 0)
        {
            // Uses the first stored contract. If there is none, `FirstOrDefault` yields null and a
            // fresh employer and contract are created through `DefinitionTests`.
            int contract = new BContract().readAll().FirstOrDefault()?.id ?? DefinitionTests.Contract(DefinitionTests.Employer()).id;
            var r = new ERequest { id = followUp, active = true, processType = processType.ساخت, urgency = urgency.B, licenseCode = "L1", number = 2,
                enterDate = "1403/01/05", descriptionRequest = "شفت", employerCode = "E-" + followUp };
            Assert.True(new BRequest().addRequest(r, admin, contract, admin).ok);
            // Reads back the request with the highest id across all pages, taken to be the one
            // just added.
            return new BRequest().readById(new BRequest().readAll(pageType.all, admin).Max(i => i.id));
        }

        /// <summary>The manager moves a new request to final reception, which then sends it to planning.</summary>
        internal static ERequest Received()
        {
            ERequest r = Request();
            new BEmployer().addSupervisor(new ESupervisor { name = "حسن", family = "نوری" }, r.contract.employer.id);
            // The request is set to `Builded` and re-read before the reception form is filled in.
            Assert.True(new BRequest().updateRequestEditStatus(r.id, statusRequest.Builded, admin).ok);
            r = new BRequest().readById(r.id);
            // Only the id is set and `First()` is taken. Two `Received` calls on the same contract
            // therefore give both requests the same supervisor.
            r.supervisor = new ESupervisor { id = new BContract().readAllSupervisorsByContractId(r.contract.id).First().id };
            r.mapNumber = 12;
            r.costCenter = 4;
            r.materialCode = "M1";
            r.relativeFiles = new List<EAtachFile> { new EAtachFile { id = -1, fileName = "map.pdf", uploadDate = "1403/01/05", fileGroup = fileGroup.مستندات, fileData = new byte[] { 1, 2 } } };
            Assert.True(new BRequest().updateRequest(r, admin).ok);
            return new BRequest().readById(r.id);
        }

        /// <summary>
        /// Builds the displayed code: the contract's `preNumber`, the code padded to four digits,
        /// then "-n" for a return. For example, `preNumber` "FS" with code 1 gives "FS0001", and
        /// with `beReturned` 1 it gives "FS0001-1".
        /// </summary>
        private static string Code(ERequestTravel i) => i.contract.preNumber + i.code.ToString("0000") + (i.beReturned != 0 ? "-" + i.beReturned : "");

        [Fact]
        public void ARequestIsListedWithItsCodeAndAReturnOfItGetsTheNextNumber()
        {
            ERequest first = Request();
            Assert.Equal(statusRequest.New, first.status);
            Assert.Equal("1403/01/15", first.authorizedDate);
            ERequestTravel listed = new BRequest().readAll(pageType.Recieved, admin).Single();
            Assert.Equal("FS0001", Code(listed));
            Assert.Equal(2, new BContract().getLastRequestCode(first.contract.id));

            Assert.Equal(1, new BContract().getLastReturnRequestCode(first.id));
            ERequest back = Request(first.id);
            // A return keeps its parent's code and gets `beReturned` 1.
            Assert.Equal((first.code, 1), (back.code, back.beReturned));
            Assert.Contains(new BRequest().readAll(pageType.allOpen, admin), i => Code(i) == "FS0001-1");
        }

        [Fact]
        public void AnEditKeepsTheCodeAndTheStatus()
        {
            ERequest r = Request();
            var edit = new ERequest { id = r.id, active = true, processType = processType.تعمیر, urgency = urgency.A, licenseCode = "L9", enterDate = "1403/01/06",
                descriptionRequest = "پمپ", employerCode = "E9" };
            // The edit stays on the same contract. The code and status are kept, but the
            // authorized date is derived again from the new urgency and date.
            Assert.True(new BRequest().updateRequestEditRecive(edit, admin, r.contract.id, admin).ok);
            ERequest read = new BRequest().readById(r.id);
            Assert.Equal(("پمپ", "L9", r.code, statusRequest.New, "1403/02/05"), (read.descriptionRequest, read.licenseCode, read.code, read.status, read.authorizedDate));
        }

        [Fact]
        public void AnEditOntoAnotherContractTakesItsNextCodeAndIsNoLongerAReturn()
        {
            ERequest first = Request();
            ERequest back = Request(first.id);
            EContract other = DefinitionTests.Contract(first.contract.employer.id, "C2");
            // A request is added to the other contract first so that it takes code 1. The moved
            // return must then take 2 and lose its return number.
            Assert.True(new BRequest().addRequest(new ERequest { active = true, enterDate = "1403/01/06" }, admin, other.id, admin).ok);
            var edit = new ERequest { id = back.id, active = true, processType = back.processType, urgency = back.urgency, enterDate = back.enterDate };
            Assert.True(new BRequest().updateRequestEditRecive(edit, admin, other.id, admin).ok);
            ERequest read = new BRequest().readById(back.id);
            Assert.Equal((other.id, 2, 0), (read.contract.id, read.code, read.beReturned));
        }

        [Fact]
        public void RequestsUnderOneSupervisorShareOneSupervisorObject()
        {
            Received();
            Received();
            Assert.Single(new BRequest().readAll(pageType.Prepare, admin).Select(i => i.supervisor).Distinct());
        }

        [Fact]
        public void PagesWithoutARequestListReadTheOpenRequests()
        {
            Request();
            // `Run`, `BuyService` and `Material` each list the single new request.
            foreach (var page in new[] { pageType.Run, pageType.BuyService, pageType.Material })
                Assert.Single(new BRequest().readAll(page, admin));
        }

        [Fact]
        public void FinalReceptionStoresTheFormAndItsFileAndSendsTheRequestToPlanning()
        {
            ERequest r = Received();
            Assert.Equal((statusRequest.WaitForPlaning, 12L, "M1", "نوری"), (r.status, r.mapNumber, r.materialCode, r.supervisor.family));
            Assert.Equal(new byte[] { 1, 2 }, r.relativeFiles.Single().fileData);
            Assert.Single(new BRequest().readAll(pageType.Prepare, admin));
            // Once it is in planning, the request is gone from the reception tab.
            Assert.Empty(new BRequest().readAll(pageType.Recieved, admin));
            // Final reception is refused once the request has left it.
            Assert.False(new BRequest().updateRequest(r, admin).ok);
        }

        [Fact]
        public void FilesAreUploadedAndDeletedAndNotesAdded()
        {
            ERequest r = Request();
            var file = new EAtachFile { id = -1, fileName = "a.jpg", uploadDate = "1403/01/05", fileGroup = fileGroup.Standerd, fileData = new byte[] { 9 } };
            Assert.True(new BRequest().uoloadFile(new List<EAtachFile> { file }, r.id).ok);
            r = new BRequest().readById(r.id);
            Assert.Equal("a.jpg", r.relativeFiles.Single().fileName);
            Assert.True(new BRequest().deleteFile(r.relativeFiles).ok);
            Assert.False(new BRequest().uoloadFile(new List<EAtachFile>(), r.id).ok);

            Assert.True(new BRequest().addDescription(r.id, admin, "قطعه ترک دارد", "پذیش").ok);
            r = new BRequest().readById(r.id);
            Assert.Empty(r.relativeFiles);
            // The note reads back with its text and the name of the personnel record behind
            // `admin`.
            Assert.Equal(("قطعه ترک دارد", "مدیر"), (r.description.Single().text, r.description.Single().user.personel.name));
        }

        [Fact]
        public void AnExcelImportSavesTheGoodRowsAndReportsTheBadOne()
        {
            Request();
            // The first row is the header, so the three data rows are sheet rows 2 to 4. Row 4
            // holds 9 in the fourth column and is the one reported.
            string path = Workbook(
                new object[] { "کد قرارداد" },
                new object[] { "C1", "E1", 1, 1, "", 1, "1403/01/07", "الف" },
                new object[] { "C1", "E2", 2, 4, "", "", "1403/01/08", "ب" },
                new object[] { "C1", "E3", 1, 9, "", 1, "1403/01/08", "ج" });
            Result res = new BExcelFile().createMultiRequest(new BExcelFile().loadRequestFromExcel(path), admin);
            Assert.True(res.ok);
            // The result stays ok even with a bad row, and its message has four lines.
            Assert.Equal(4, res.message.Split('\n').Length);
            Assert.Contains("ردیف 4: نوع پردازش", res.message);
            Assert.Equal(new[] { "E-0", "E1", "E2" }, new BRequest().readAll(pageType.Recieved, admin).Select(i => i.employerCode));
        }

        [Fact]
        public void TheLabelIsRenderedWithTheRequestsValues()
        {
            ERequest r = Received();
            var report = new StiReport();
            // The label template is read from the Reports folder beside the test binaries.
            report.Load(Path.Combine(AppContext.BaseDirectory, "Reports", "RequestLable.mrt"));
            report.Dictionary.Variables["requestCode"].Value = r.contract.preNumber + r.code.ToString("0000");
            report.Dictionary.Variables["employerCode"].Value = r.employerCode;
            report.Dictionary.Variables["enterDate"].Value = r.enterDate;
            report.Dictionary.Variables["description"].Value = r.descriptionRequest;
            // An empty string stands for a missing supervisor; otherwise name and family are
            // joined by a space.
            report.Dictionary.Variables["supervisor"].Value = r.supervisor == null ? "" : r.supervisor.name + " " + r.supervisor.family;
            // The report is compiled and then rendered before `RenderedText` is read.
            report.Compile();
            report.Render();
            Assert.Contains("کد درخواست: FS0001", report.RenderedText);
            Assert.Contains("ناظر: حسن نوری", report.RenderedText);
        }

        [Fact]
        public void EachTabListsItsStatuses()
        {
            ERequest r = Request();
            var expected = new Dictionary<statusRequest, pageType[]>
            {
                { statusRequest.New, new[] { pageType.allOpen, pageType.Recieved } },
                { statusRequest.PriorityPlaning, new[] { pageType.allOpen, pageType.Prepare } },
                { statusRequest.OnTheSuspention, new[] { pageType.allOpen, pageType.Prepare, pageType.Propration } },
                { statusRequest.InPreparation, new[] { pageType.allOpen, pageType.Propration } },
                { statusRequest.InProccess, new[] { pageType.allOpen, pageType.Propration, pageType.cost } },
                { statusRequest.SendToEmployer, new[] { pageType.cost } }
            };
            foreach (var e in expected)
            {
                // The same request is moved through each status in turn; the result is not
                // checked.
                new BRequest().updateRequestEditStatus(r.id, e.Key, admin);
                var tabs = new[] { pageType.allOpen, pageType.Recieved, pageType.Prepare, pageType.Propration, pageType.cost }
                    .Where(p => new BRequest().readAll(p, admin).Any()).ToArray();
                Assert.Equal(e.Value, tabs);
                // Whatever the status, the `all` page still lists the one request, even after it
                // leaves `allOpen`.
                Assert.Single(new BRequest().readAll(pageType.all, admin));
            }
        }
    }
}
