/*
 * Loads requests and drives them through reception, planning, preparation, suspension and
 * hand-back to the employer. read<T> first loads every contract and user, then runs the shared
 * select with a WHERE clause and builds each row through map, sharing the employer and supervisor
 * objects between rows. readAll chooses statuses from the tabs table and falls back to the allOpen
 * list for a page it lacks. Most status moves put the expected current status in the WHERE clause
 * and judge success by the affected row count. Changes made of several statements run inside
 * Db.Run with a connection and transaction. suspend and deSuspend take a table name and save and
 * restore the status through prev_status.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using EntityLayer;
using EntityLayer.Definitions;
using Npgsql;

namespace BusinessLogicLayer
{
    public class BRequest
    {
        /// <summary>
        /// Each row carries two counts, all of its activities and those with status Done, which map
        /// turns into progress. The LEFT JOIN keeps requests that have no supervisor; their s_
        /// columns are then empty. The trailing space lets callers append a WHERE clause directly.
        /// </summary>
        private static readonly string select = "SELECT r.*, " +
            "(SELECT count(*) FROM activity a WHERE a.request_id = r.id) AS activities, " +
            "(SELECT count(*) FROM activity a WHERE a.request_id = r.id AND a.status = " + (int)activityStatus.Done + ") AS done, " +
            "s.name AS s_name, s.family AS s_family, s.mobile AS s_mobile FROM request r LEFT JOIN supervisor s ON s.id = r.supervisor_id ";

        // The statuses each tab lists; pageType.all lists every request, and a page with no list of its own reads allOpen.
        private static readonly Dictionary<pageType, statusRequest[]> tabs = new Dictionary<pageType, statusRequest[]>
        {
            { pageType.allOpen, Enum.GetValues(typeof(statusRequest)).Cast<statusRequest>().Where(s => s != statusRequest.SendToEmployer).ToArray() },
            { pageType.Recieved, new[] { statusRequest.New, statusRequest.Builded } },
            { pageType.Prepare, new[] { statusRequest.WaitForPlaning, statusRequest.PriorityPlaning, statusRequest.Reject, statusRequest.OnTheSuspention } },
            { pageType.Propration, new[] { statusRequest.WaitForPreparation, statusRequest.InPreparation, statusRequest.Locked, statusRequest.OnTheSuspention,
                statusRequest.ReturnFromQualityControl, statusRequest.ReadyToSendToEmployer, statusRequest.InProccess } },
            { pageType.cost, new[] { statusRequest.InProccess, statusRequest.ReturnFromQualityControl, statusRequest.ReadyToSendToEmployer, statusRequest.SendToEmployer } },
            { pageType.all, Enum.GetValues(typeof(statusRequest)).Cast<statusRequest>().ToArray() }
        };

        /// <summary>
        /// The contracts, users and supervisors dictionaries come from read and are shared across
        /// every row of one query. Every request's contract_id must be a key in contracts, or the
        /// indexer throws and the whole read fails.
        /// </summary>
        private static T map<T>(DbDataReader r, Dictionary<int, EContract> contracts, Dictionary<int, EUser> users, Dictionary<int, ESupervisor> supervisors) where T : ERequest, new()
        {
            // A supervisor id of 0 means no supervisor. The first row that names a supervisor
            // builds the ESupervisor from its joined s_ columns, and later rows with the same id
            // reuse that object.
            int supervisorId = r.Int("supervisor_id");
            if (supervisorId != 0 && !supervisors.ContainsKey(supervisorId))
                supervisors[supervisorId] = new ESupervisor { id = supervisorId, name = r.Str("s_name"), family = r.Str("s_family"), mobile = r.Str("s_mobile") };
            var request = new T
            {
                id = r.Int("id"),
                code = r.Int("code"),
                beReturned = r.Int("be_returned"),
                active = r.Bool("active"),
                status = (statusRequest)r.Int("status"),
                contract = contracts[r.Int("contract_id")],
                supervisor = supervisors.Find(supervisorId),
                transfereeUser = users.Find(r.Int("transferee_user_id")),
                employerCode = r.Str("employer_code"),
                processType = (processType)r.Int("process_type"),
                urgency = (urgency)r.Int("urgency"),
                licenseCode = r.Str("license_code"),
                number = r.Int("number"),
                enterDate = r.Str("enter_date"),
                authorizedDate = r.Str("authorized_date"),
                finishDate = r.Str("finish_date"),
                statusSEndToEmployer = r.Bool("status_send_to_employer"),
                descriptionRequest = r.Str("description_request"),
                mapNumber = r.Long("map_number"),
                costCenter = r.Int("cost_center"),
                materialCode = r.Str("material_code"),
                priorityNumber = r.Int("priority_number"),
                priorityTiming = r.Int("priority_timing")
            };
            // Progress is filled only for ERequestTravel and only when there are activities, which
            // avoids dividing by zero. Integer arithmetic rounds down: 3 done of 7 gives 300 / 7 =
            // 42.
            if (request is ERequestTravel travel && r.Long("activities") > 0)
                travel.Progress = (int)(r.Long("done") * 100 / r.Long("activities"));
            return request;
        }

        /// <summary>
        /// Every call reads all contracts and all users before the request query, whatever the
        /// WHERE clause matches.
        /// </summary>
        private static List<T> read<T>(string where, params object[] args) where T : ERequest, new()
        {
            // Every request of one contract shares one EContract, so its employer is one object too; so does a supervisor.
            var employers = new Dictionary<int, EEmployer>();
            // Contracts with the same employer id are given the first EEmployer seen for that id,
            // so equal employers are one shared object.
            var contracts = new BContract().readAll().ToDictionary(c => c.id, c =>
            {
                if (!employers.ContainsKey(c.employer.id)) employers[c.employer.id] = c.employer;
                c.employer = employers[c.employer.id];
                return c;
            });
            // Users are keyed by id so that map can look up the transferee for each row.
            var users = new BUser().readAll().ToDictionary(u => u.id);
            // Starts empty and is filled by map as supervisors appear in the rows.
            var supervisors = new Dictionary<int, ESupervisor>();
            return Db.Read(select + where, r => map<T>(r, contracts, users, supervisors), args);
        }

        /// <summary>
        /// Matches the ids as one array parameter through ANY and returns the requests keyed by id;
        /// ids with no row are simply absent.
        /// </summary>
        internal static Dictionary<int, ERequest> readByIds(int[] ids) => read<ERequest>("WHERE r.id = ANY($1)", ids).ToDictionary(r => r.id);

        /// <summary>The requests the tab lists.</summary>
        public List<ERequestTravel> readAll(pageType page, int userId) =>
            read<ERequestTravel>("WHERE r.status = ANY($1) ORDER BY r.id", (tabs.ContainsKey(page) ? tabs[page] : tabs[pageType.allOpen]).Select(s => (int)s).ToArray());

        /// <summary>The request with its planing (null when none), activities, notes and files.</summary>
        public ERequest readById(int id)
        {
            // The shared read also fills contract, supervisor and transferee; the parts below are
            // loaded only for this single-request view.
            ERequest request = read<ERequest>("WHERE r.id = $1", id).FirstOrDefault();
            if (request == null)
                return null;
            // At most one planing row is taken. Any preparer is given only as an EUser holding its
            // id, and a preparer_user_id of 0 gives null.
            request.planing = Db.Read("SELECT * FROM planing WHERE request_id = $1", r => new EPlaning
            {
                liquity = r.Int("liquity"),
                volume = r.Int("volume"),
                priority = r.Int("priority"),
                commitmentDate = r.Str("commitment_date"),
                estimateAmount = r.Long("estimate_amount"),
                statusAnalys = r.Int("status_analys"),
                submitAnalisAmount = r.Long("submit_analis_amount"),
                submitAnalysDate = r.Str("submit_analys_date"),
                confirmAnalysAmount = r.Long("confirm_analys_amount"),
                confirmAnalysDate = r.Str("confirm_analys_date"),
                preparer = r.Int("preparer_user_id") == 0 ? null : new EUser { id = r.Int("preparer_user_id") }
            }, id).FirstOrDefault();
            // Each activity is pointed back to this request object, so code holding an activity
            // reaches the same request instance.
            request.activity = BActivity.load("a.request_id = $1", id);
            foreach (var a in request.activity) a.request = request;
            // Each note's user_id must exist among these users, or the indexer throws.
            var users = new BUser().readAll().ToDictionary(u => u.id);
            request.description = Db.Read("SELECT * FROM request_description WHERE request_id = $1 ORDER BY id", r => new EDescriptionParaph
            {
                id = r.Int("id"), text = r.Str("text"), date = r.Str("date"), stage = r.Str("stage"), user = users[r.Int("user_id")]
            }, id);
            // The file bytes are loaded for every attached file, not just the names.
            request.relativeFiles = Db.Read("SELECT * FROM atach_file WHERE request_id = $1 ORDER BY id", readFile, id);
            return request;
        }

        /// <summary>
        /// Casts file_data straight to byte[], so the column is expected to hold binary data on
        /// every row read.
        /// </summary>
        internal static EAtachFile readFile(DbDataReader r) => new EAtachFile
        {
            id = r.Int("id"), fileName = r.Str("file_name"), uploadDate = r.Str("upload_date"), fileGroup = (fileGroup)r.Int("file_group"), fileData = (byte[])r["file_data"]
        };

        /// <summary>Every supply place with its categories.</summary>
        public List<ESupplyPlace> readSupplyPlace() => new BSupplyPlace().readAllSupplyPlace();

        /// <summary>The code the windows show: pre-number, four-digit code and the return number after a dash.</summary>
        internal static string displayCode(EContract contract, int code, int beReturned) =>
            contract.preNumber + code.ToString("0000") + (beReturned != 0 ? "-" + beReturned : "");

        /// <summary>The days the contract allows for the urgency, counted from the enter date.</summary>
        private static string authorizedDate(EContract contract, urgency urgency, string enterDate)
        {
            // The urgency chooses the contract's day count: B uses dayUrgencyU, C dayUrgencyH, D
            // dayUrgencyE, and any other value dayUrgencyN. For urgency C with dayUrgencyH = 5,
            // the authorized date is the enter date plus 5 days through Divert.addDays.
            int days = urgency == urgency.B ? contract.dayUrgencyU : urgency == urgency.C ? contract.dayUrgencyH : urgency == urgency.D ? contract.dayUrgencyE : contract.dayUrgencyN;
            return Divert.addDays(enterDate, days);
        }

        /// <summary>
        /// A new request (status New) gets the contract's next code; when request.id names an earlier
        /// request, the new one is its return: same contract and code, the next beReturned.
        /// </summary>
        public Result addRequest(ERequest request, int userId, int contractId, int transfereeUserId)
        {
            // Any exception below, including a missing original request or contract, becomes a
            // failed Result that carries the exception message.
            try
            {
                // beReturned stays 0 for a new request; only a return sets it.
                int code, beReturned = 0;
                if (request.id != 0)
                {
                    // Single throws when the earlier request is missing. The contractId argument
                    // is then replaced by the original's, so a return always keeps its original
                    // contract.
                    var original = Db.Read("SELECT contract_id, code FROM request WHERE id = $1", r => (contract: r.Int("contract_id"), code: r.Int("code")), request.id).Single();
                    contractId = original.contract;
                    code = original.code;
                    beReturned = new BContract().getLastReturnRequestCode(request.id);
                }
                else
                    code = new BContract().getLastRequestCode(contractId);
                // Reloads every contract to find this one; it is needed for the urgency day counts
                // and the pre-number in the message.
                EContract contract = new BContract().readAll().Single(c => c.id == contractId);
                // A transferee id of 0 or less is stored as null, and null strings become empty
                // text. Every insert starts at status New, and the authorized date is computed
                // here from the urgency.
                Db.Execute("INSERT INTO request (contract_id, code, be_returned, status, transferee_user_id, user_id, employer_code, process_type, urgency, " +
                    "license_code, number, enter_date, authorized_date, description_request, active) VALUES ($1, $2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12, $13, $14, $15)",
                    contractId, code, beReturned, (int)statusRequest.New, transfereeUserId > 0 ? (object)transfereeUserId : null, userId, request.employerCode ?? "",
                    (int)request.processType, (int)request.urgency, request.licenseCode ?? "", request.number, request.enterDate,
                    authorizedDate(contract, request.urgency, request.enterDate), request.descriptionRequest ?? "", request.active);
                // For example, a preNumber of "AB", code 37 and beReturned 2 would show as
                // "AB0037-2"; when beReturned is 0 the dash part is left off.
                return Db.Ok("درخواست " + displayCode(contract, code, beReturned) + " ثبت شد");
            }
            catch (Exception ex)
            {
                // The caller sees the failure text followed by the database or lookup error
                // message.
                return Db.Fail("درخواست ثبت نشد: " + ex.Message);
            }
        }

        /// <summary>
        /// Stores what the reception form edits; status and planing stay. On another contract the request takes
        /// that contract's next code and is no longer a return; otherwise code and return number stay.
        /// </summary>
        public Result updateRequestEditRecive(ERequest request, int userId, int contractId, int transfereeUserId)
        {
            // Failures from the contract lookup or the update come back as a failed Result instead
            // of an exception.
            try
            {
                // Single throws when contractId names no contract, which the catch reports.
                EContract contract = new BContract().readAll().Single(c => c.id == contractId);
                // The next code ($15) is computed on every call but used only when the contract
                // changes. In PostgreSQL every SET expression reads the old row, so the CASE tests
                // compare against the previous contract_id even though contract_id is also set
                // here.
                int rows = Db.Execute("UPDATE request SET code = CASE WHEN contract_id = $2 THEN code ELSE $15 END, " +
                    "be_returned = CASE WHEN contract_id = $2 THEN be_returned ELSE 0 END, contract_id = $2, transferee_user_id = $3, employer_code = $4, process_type = $5, urgency = $6, license_code = $7, " +
                    "number = $8, enter_date = $9, authorized_date = $10, description_request = $11, active = $12, finish_date = $13, status_send_to_employer = $14 WHERE id = $1",
                    request.id, contractId, transfereeUserId > 0 ? (object)transfereeUserId : null, request.employerCode ?? "", (int)request.processType, (int)request.urgency,
                    request.licenseCode ?? "", request.number, request.enterDate, authorizedDate(contract, request.urgency, request.enterDate),
                    request.descriptionRequest ?? "", request.active, request.finishDate, request.statusSEndToEmployer, new BContract().getLastRequestCode(contractId));
                // A count other than one means no request has the id.
                return rows == 1 ? Db.Ok("درخواست ویرایش شد") : Db.Fail("درخواست پیدا نشد");
            }
            catch (Exception ex)
            {
                return Db.Fail("درخواست ویرایش نشد: " + ex.Message);
            }
        }

        /// <summary>Final reception: supervisor, map number, cost center, material code and the new files; the request then waits for planning.</summary>
        public Result updateRequest(ERequest request, int userId) =>
            Db.Run("پذیرش نهایی ثبت شد", (c, t) =>
            {
                // The update only applies to a request in status Builded and moves it to
                // WaitForPlaning. Any other status matches no row, and the throw stops the step
                // before insertFiles runs. request.supervisor must not be null here.
                if (Db.Exec(c, t, "UPDATE request SET supervisor_id = $2, map_number = $3, cost_center = $4, material_code = $5, status = $6 WHERE id = $1 AND status = $7",
                    request.id, request.supervisor.id, request.mapNumber, request.costCenter, request.materialCode ?? "", (int)statusRequest.WaitForPlaning, (int)statusRequest.Builded) != 1)
                    throw new InvalidOperationException("درخواست در وضعیت پذیرش نهایی نیست");
                // Files are added within the same Db.Run as the status change.
                insertFiles(c, t, request.relativeFiles, request.id);
            });

        /// <summary>
        /// Sets each file's id from RETURNING so the caller's objects match the stored rows. A
        /// requestId of 0 or less stores a null request_id.
        /// </summary>
        internal static void insertFiles(NpgsqlConnection c, NpgsqlTransaction t, List<EAtachFile> files, int requestId)
        {
            foreach (var f in files)
                f.id = Convert.ToInt32(Db.Value(c, t, "INSERT INTO atach_file (request_id, file_name, upload_date, file_group, file_data) VALUES ($1, $2, $3, $4, $5) RETURNING id",
                    requestId > 0 ? (object)requestId : null, f.fileName, f.uploadDate, (int)f.fileGroup, f.fileData));
        }

        /// <summary>
        /// Unlike the other status moves, this one checks no current status, so it can set any
        /// status on any existing request.
        /// </summary>
        public Result updateRequestEditStatus(int requestId, statusRequest status, int userId) =>
            Db.Execute("UPDATE request SET status = $2 WHERE id = $1", requestId, (int)status) == 1
                ? Db.Ok("وضعیت درخواست به " + status.statusRequestToString() + " تغییر کرد") : Db.Fail("درخواست پیدا نشد");

        /// <summary>
        /// Stores the planner's scores. The planning list sorts by priorityNumber (their sum) plus
        /// priorityTiming (the urgency on the same 100-step scale); a request waiting for planning moves on.
        /// </summary>
        public Result updateSavePriority(int liquity, int volume, int priority, int requestId, int userId) =>
            Db.Run("اولویت درخواست ثبت شد", (c, t) =>
            {
                // Makes sure a planing row exists. ON CONFLICT leaves an existing row alone, so
                // calling this again only overwrites the scores below.
                Db.Exec(c, t, "INSERT INTO planing (request_id) VALUES ($1) ON CONFLICT (request_id) DO NOTHING", requestId);
                // Stores the three scores on the planing row.
                Db.Exec(c, t, "UPDATE planing SET liquity = $2, volume = $3, priority = $4 WHERE request_id = $1", requestId, liquity, volume, priority);
                // priority_number is the sum of the three scores, e.g. 30 + 20 + 40 = 90, and
                // priority_timing comes from the stored urgency, e.g. 2 × 100 = 200. The status
                // changes only from WaitForPlaning to PriorityPlaning, so scoring again later
                // leaves other statuses as they are.
                if (Db.Exec(c, t, "UPDATE request SET priority_number = $2, priority_timing = urgency * 100, status = CASE WHEN status = $3 THEN $4 ELSE status END WHERE id = $1",
                    requestId, liquity + volume + priority, (int)statusRequest.WaitForPlaning, (int)statusRequest.PriorityPlaning) != 1)
                    throw new InvalidOperationException("درخواست پیدا نشد");
            });

        /// <summary>The commitment date and the estimate amount of a prioritised request.</summary>
        public Result updateCommitAmount(string commitmentDate, long amount, int requestId, int userId) =>
            Db.Execute("UPDATE planing SET commitment_date = $2, estimate_amount = $3 WHERE request_id = $1", requestId, commitmentDate, amount) == 1
                ? Db.Ok("تعهد درخواست ثبت شد") : Db.Fail("ابتدا اولویت درخواست را تنظیم کنید");

        /// <summary>Refers the request to its preparer; it then waits for preparation.</summary>
        public Result updateSavePlaning(int requestId, int preparerUserId, int userId) =>
            Db.Run("درخواست به آماده ساز ارجاع شد", (c, t) =>
            {
                // No row updated means updateSavePriority has not created the planing row yet, and
                // the status is not touched.
                if (Db.Exec(c, t, "UPDATE planing SET preparer_user_id = $2 WHERE request_id = $1", requestId, preparerUserId) != 1)
                    throw new InvalidOperationException("ابتدا اولویت درخواست را تنظیم کنید");
                // The status is set without checking what it was.
                Db.Exec(c, t, "UPDATE request SET status = $2 WHERE id = $1", requestId, (int)statusRequest.WaitForPreparation);
            });

        /// <summary>Suspends the request for the reason; lifting it returns the status it had.</summary>
        public Result updateSuspension(int requestId, int userId, int suspensionId) => suspend("request", requestId, suspensionId, (int)statusRequest.OnTheSuspention);

        /// <summary>
        /// Delegates to deSuspend, which restores the status saved when the request was suspended.
        /// </summary>
        public Result updateDeSuspension(int requestId, int userId) => deSuspend("request", requestId, (int)statusRequest.OnTheSuspention);

        /// <summary>
        /// The status &lt;&gt; suspended guard stops a second suspension. Without it, prev_status
        /// would be overwritten with the suspended status, and lifting it would leave the row
        /// suspended. The table name is placed directly into the SQL.
        /// </summary>
        internal static Result suspend(string table, int id, int suspensionId, int suspended) =>
            Db.Execute("UPDATE " + table + " SET prev_status = status, status = $2, suspension_id = $3 WHERE id = $1 AND status <> $2", id, suspended, suspensionId) == 1
                ? Db.Ok("تعلیق شد: " + Divert.suspentionToText(suspensionId)) : Db.Fail("قابل تعلیق نیست");

        /// <summary>
        /// Works only on a row that is currently suspended. It puts prev_status back as the status
        /// and clears both prev_status and suspension_id.
        /// </summary>
        internal static Result deSuspend(string table, int id, int suspended) =>
            Db.Execute("UPDATE " + table + " SET status = prev_status, prev_status = NULL, suspension_id = NULL WHERE id = $1 AND status = $2", id, suspended) == 1
                ? Db.Ok("تعلیق برداشته شد") : Db.Fail("در حالت تعلیق نیست");
        /// <summary>Finishes a request that is ready to go back to the employer; a note is kept with it.</summary>
        public Result updateReadySendToEmployerRequest(int requestId, int userId, string note)
        {
            // Only a request in ReadyToSendToEmployer matches. It becomes SendToEmployer with
            // today's finish date and the sent flag set.
            if (Db.Execute("UPDATE request SET status = $2, finish_date = $3, status_send_to_employer = true WHERE id = $1 AND status = $4",
                requestId, (int)statusRequest.SendToEmployer, PublicVariable.ToDayDate, (int)statusRequest.ReadyToSendToEmployer) != 1)
                return Db.Fail("فقط درخواست آماده ارسال به کارفرما پایان می یابد");
            // The note is written by a separate call only after the status change succeeds, and a
            // blank note is skipped.
            if (!string.IsNullOrWhiteSpace(note))
                addDescription(requestId, userId, note, "پایان");
            return Db.Ok("درخواست پایان یافت و به کارفرما ارسال شد");
        }

        /// <summary>
        /// A null or empty list is refused before any database work.
        /// </summary>
        public Result uoloadFile(List<EAtachFile> files, int requestId)
        {
            if (files == null || files.Count == 0)
                return Db.Fail("فایل جدیدی انتخاب نشده است");
            // The files are inserted under the request id, and each file's id is filled in by
            // insertFiles.
            return Db.Run(files.Count + " فایل بارگذاری شد", (c, t) => insertFiles(c, t, files, requestId));
        }

        /// <summary>
        /// Deletes by each file's id; ids that match no row are passed over without error, and the
        /// message still counts the whole list.
        /// </summary>
        public Result deleteFile(List<EAtachFile> files) =>
            Db.Run(files.Count + " فایل حذف شد", (c, t) =>
            {
                foreach (var f in files)
                    Db.Exec(c, t, "DELETE FROM atach_file WHERE id = $1", f.id);
            });

        /// <summary>
        /// A blank note is refused. Each note is stamped with today's date and the stage text.
        /// </summary>
        public Result addDescription(int requestId, int userId, string text, string stage)
        {
            if (string.IsNullOrWhiteSpace(text))
                return Db.Fail("متن توضیح را بنویسید");
            Db.Execute("INSERT INTO request_description (request_id, user_id, text, date, stage) VALUES ($1, $2, $3, $4, $5)",
                requestId, userId, text, PublicVariable.ToDayDate, stage);
            return Db.Ok("توضیح ثبت شد");
        }

        /// <summary>
        /// Status 1 stores the submitted amount; 2 (confirmed) and 3 (rejected) the manager's amount. The
        /// files are stored as analysis files.
        /// </summary>
        public Result updateAnalys(int statusAnalys, long amount, List<EAtachFile> files, int requestId, int userId) =>
            Db.Run("آنالیز ثبت شد", (c, t) =>
            {
                // Status 1 writes the submitted columns; any other value, such as 2 or 3, writes
                // the confirmed columns. For example, status 2 with amount 5000 sets
                // confirm_analys_amount to 5000 and the confirm date to today.
                string columns = statusAnalys == 1 ? "submit_analis_amount = $3, submit_analys_date = $4" : "confirm_analys_amount = $3, confirm_analys_date = $4";
                // The planing row must already exist, and the throw stops the step before any
                // files are stored.
                if (Db.Exec(c, t, "UPDATE planing SET status_analys = $2, " + columns + " WHERE request_id = $1", requestId, statusAnalys, amount, PublicVariable.ToDayDate) != 1)
                    throw new InvalidOperationException("ابتدا اولویت درخواست را تنظیم کنید");
                // Changes the group on the caller's file objects, so every file passed in is
                // stored as an analysis file whatever group it had.
                foreach (var f in files)
                    f.fileGroup = fileGroup.analysePath;
                insertFiles(c, t, files, requestId);
            });
    }
}
