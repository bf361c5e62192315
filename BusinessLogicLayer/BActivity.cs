/*
 * Builds complete activity objects from the activity table and the tables hanging off it, and
 * records the activity-level changes of the run and outsourcing flows. The static load takes a SQL
 * condition and reads the matching activity rows. It then fills them in batched ANY($1) queries
 * keyed by the collected ids: requests, workshop with actions, materials, outsourcing and
 * prerequisites. Foreign ids are resolved through dictionaries of users, jobs, personnel, supply
 * places, categories, items and files read up front. Other classes call insert and insertPicture
 * inside their own connection and transaction, while the public methods wrap their writes in
 * Db.Run or hand suspension to BRequest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EntityLayer;
using EntityLayer.Definitions;
using Npgsql;
using Stimulsoft.Report;

namespace BusinessLogicLayer
{
    public class BActivity
    {
        /// <summary>
        /// The activities the condition selects, each with its request (a blank one for the store's own
        /// material), applicant, workshop with its actions, materials, outsourcing and prerequisites.
        /// </summary>
        internal static List<EActivity> load(string where, params object[] args)
        {
            // Users are read once and indexed by id, and they serve the activity applicant, the
            // material transferee and the outsourcing applicant and transferee.
            var users = new BUser().readAll().ToDictionary(u => u.id);
            // The condition is appended after WHERE, so callers write it with a as the activity
            // alias and pass its parameters as args. Each row keeps its raw request_id so that all
            // requests can be fetched in one batch.
            var list = Db.Read("SELECT a.* FROM activity a WHERE " + where + " ORDER BY a.id", r => (activity: new EActivity
            {
                id = r.Int("id"),
                activityType = (activityType)r.Int("activity_type"),
                status = (activityStatus)r.Int("status"),
                priority = r.Int("priority"),
                requireDate = r.Str("require_date"),
                prerequisiteSet = r.Bool("prerequisite_set"),
                applicant = users.Find(r.Int("applicant_user_id"))
            }, request: r.Int("request_id")), args);
            // With no matching activity the follow-up queries are skipped and an empty list is
            // returned.
            if (list.Count == 0)
                return new List<EActivity>();
            int[] ids = list.Select(a => a.activity.id).ToArray();
            // This index attaches workshops, materials, outsourcings and prerequisites to their
            // owners, and the id array feeds every ANY($1) query below.
            var activities = list.ToDictionary(a => a.activity.id, a => a.activity);
            // Distinct ids mean one lookup per request even when several activities share it. An
            // activity whose request id is not among the results gets a blank ERequest instead of
            // null.
            var requests = BRequest.readByIds(list.Select(a => a.request).Distinct().ToArray());
            foreach (var a in list)
                a.activity.request = requests.TryGetValue(a.request, out ERequest request) ? request : new ERequest();

            // Reference data is read whole and indexed, so each row below resolves its foreign ids
            // from memory instead of running a query per row.
            var jobs = new BJob().read().ToDictionary(j => j.id);
            var people = new BPersonel().readAll(true).ToDictionary(p => p.id);
            var places = new BSupplyPlace().readAllSupplyPlace().ToDictionary(p => p.id);
            var categories = new BSupplyPlace().readAllCategory().ToDictionary(c => c.id);
            // Only files referenced by the loaded activities' materials or outsourcings are read,
            // and the same $1 array serves both halves of the UNION.
            var files = Db.Read("SELECT * FROM atach_file WHERE id IN (SELECT picture_id FROM material WHERE activity_id = ANY($1) UNION SELECT picture_id FROM buy_service WHERE activity_id = ANY($1))",
                BRequest.readFile, ids).ToDictionary(f => f.id);
            // A job that Find does not resolve falls back to a blank EJob, so code reading
            // workshop.jobAction.name, such as the run report, gets an object.
            var workshops = Db.Read("SELECT * FROM workshop WHERE activity_id = ANY($1)", r => (activity: r.Int("activity_id"), workshop: new EWorkShop
            {
                id = r.Int("id"),
                jobAction = jobs.Find(r.Int("job_action_id")) ?? new EJob(),
                executor = people.Find(r.Int("executor_id")),
                hourlyForecast = r.Int("hourly_forecast"),
                toolDescription = r.Str("tool_description"),
                activityStatment = r.Str("activity_statment"),
                priority = r.Int("priority"),
                status = (workshopStatus)r.Int("status")
            }), ids);
            // Actions are fetched for all workshops at once and kept in id order, and the
            // per-workshop filter below preserves that order.
            var actions = Db.Read("SELECT * FROM action_workshop WHERE workshop_id = ANY($1) ORDER BY id", r => (workshop: r.Int("workshop_id"), action: new EActionWorkshop
            {
                id = r.Int("id"),
                doneDate = r.Str("done_date"),
                jobActionDone = jobs.Find(r.Int("job_action_id")) ?? new EJob(),
                executorDone = people.Find(r.Int("executor_id")),
                descriptionDone = r.Str("description_done"),
                hourlyDone = r.Int("hourly_done")
            }), workshops.Select(w => w.workshop.id).ToArray());
            // Each activity holds a single workshop field, so should two workshop rows name the
            // same activity, the one read later stays.
            foreach (var w in workshops)
            {
                w.workshop.action = actions.Where(a => a.workshop == w.workshop.id).Select(a => a.action).ToList();
                activities[w.activity].workshop = w.workshop;
            }

            var items = new BConsumerItem().readConsumerAll().ToDictionary(i => i.id);
            // Materials are read in id order and appended to their activity's material list, so
            // each list keeps that order. The stored description is split on newlines with blank
            // lines dropped, so "a\n\nb" becomes two paragraphs.
            foreach (var m in Db.Read("SELECT * FROM material WHERE activity_id = ANY($1) ORDER BY id", r => new EMaterial
            {
                id = r.Int("id"),
                activity = activities[r.Int("activity_id")],
                consumerItem = items.Find(r.Int("consumer_item_id")),
                technicalDescription = r.Str("technical_description"),
                number = r.Int("number"),
                unit = r.Str("unit"),
                employerSupply = r.Bool("employer_supply"),
                supplyPlaceCategory = categories.Find(r.Int("supply_category_id")),
                supplyPlace = places.Find(r.Int("supply_place_id")),
                picture = files.Find(r.Int("picture_id")),
                status = (MaterialStatus)r.Int("status"),
                amount = r.Long("amount"),
                forecastAmount = r.Long("forecast_amount"),
                paymentMethod = r.Str("payment_method"),
                issueRemittanceDate = r.Str("issue_remittance_date"),
                confirmRemittanceDate = r.Str("confirm_remittance_date"),
                supplyDate = r.Str("supply_date"),
                totalAmount = r.Long("total_amount"),
                transportAmount = r.Long("transport_amount"),
                factorNo = r.Str("factor_no"),
                costLocation = r.Bool("cost_location"),
                payOk = r.Bool("pay_ok"),
                payDate = r.Str("pay_date"),
                deliveryDate = r.Str("delivery_date"),
                transferee = users.Find(r.Int("transferee_user_id")),
                description = r.Str("description").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(t => new EDescriptionParaph { text = t }).ToList()
            }, ids))
                m.activity.material.Add(m);

            // The outsourcing is also a single field per activity. Its transferee is kept as the
            // user's name and family joined by a space, or null when the id is not among the
            // loaded users.
            foreach (var b in Db.Read("SELECT * FROM buy_service WHERE activity_id = ANY($1)", r => (activity: r.Int("activity_id"), buyService: new EBuyService
            {
                id = r.Int("id"),
                status = (BuyServiceStatus)r.Int("status"),
                technicalDescription = r.Str("technical_description"),
                no = r.Int("no"),
                unit = r.Str("unit"),
                requiredDate = r.Str("required_date"),
                aplicant = users.Find(r.Int("aplicant_user_id")),
                supplyPlaceCategory = categories.Find(r.Int("supply_category_id")),
                supplyPlace = places.Find(r.Int("supply_place_id")),
                donePlace = places.Find(r.Int("done_place_id")),
                picture = files.Find(r.Int("picture_id")),
                forecastAmount = r.Long("forecast_amount"),
                paymentMethod = r.Str("payment_method"),
                issueRemittanceDate = r.Str("issue_remittance_date"),
                confirmRemittanceDate = r.Str("confirm_remittance_date"),
                transportDevice = (transportDevice)r.Int("transport_device"),
                transportDeviceNumber = r.Str("transport_device_number"),
                driverName = r.Str("driver_name"),
                driverTel = r.Str("driver_tel"),
                sendAmount = r.Long("send_amount"),
                contractDate = r.Str("contract_date"),
                costContract = r.Long("cost_contract"),
                noContract = r.Str("no_contract"),
                costLocation = r.Bool("cost_location"),
                exitPermitNumber = r.Int("exit_permit_number"),
                finalAmount = r.Long("final_amount"),
                transferee = users.TryGetValue(r.Int("transferee_user_id"), out EUser t) ? t.personel.name + " " + t.personel.family : null,
                doneDate = r.Str("done_date"),
                deliveryDate = r.Str("delivery_date"),
                description = r.Str("description")
            }), ids))
                activities[b.activity].buyService = b.buyService;

            // Prerequisites are the loaded activity objects where they are loaded, so loops can be followed.
            var links = Db.Read("SELECT * FROM activity_prerequisite WHERE activity_id = ANY($1)", r => (activity: r.Int("activity_id"), prerequisite: r.Int("prerequisite_id")), ids);
            // Prerequisite ids that are outside this load's result are gathered once, without
            // duplicates.
            int[] missing = links.Select(l => l.prerequisite).Where(id => !activities.ContainsKey(id)).Distinct().ToArray();
            // These are fetched by a recursive call to load, so they arrive fully filled, their
            // own prerequisites included.
            var others = missing.Length == 0 ? new Dictionary<int, EActivity>() : load("a.id = ANY($1)", missing).ToDictionary(a => a.id);
            // A prerequisite already in this load is linked as the same object rather than as a
            // second copy.
            foreach (var l in links)
                activities[l.activity].prerequisite.Add(activities.TryGetValue(l.prerequisite, out EActivity p) ? p : others[l.prerequisite]);
            // Results follow the ORDER BY a.id of the first query.
            return list.Select(a => a.activity).ToList();
        }

        /// <summary>
        /// Adds an activity to the request (none for the store's own material). An activity added in
        /// preparation starts the request's preparation.
        /// </summary>
        internal static int insert(NpgsqlConnection c, NpgsqlTransaction t, int requestId, activityType type, string requireDate, int userId)
        {
            // The request moves to InPreparation only while it is still WaitForPreparation, so
            // later activities leave it unchanged. A requestId of 0 and planning outsourcing skip
            // this step.
            if (requestId > 0 && type != activityType.PlaningBuyService)
                Db.Exec(c, t, "UPDATE request SET status = $2 WHERE id = $1 AND status = $3", requestId, (int)statusRequest.InPreparation, (int)statusRequest.WaitForPreparation);
            // NULLIF turns a requestId of 0 into a NULL request_id, and the new activity id comes
            // back through RETURNING. Status is not set by this insert.
            return Convert.ToInt32(Db.Value(c, t, "INSERT INTO activity (request_id, activity_type, require_date, applicant_user_id) VALUES (NULLIF($1, 0), $2, $3, $4) RETURNING id",
                requestId, (int)type, requireDate, userId));
        }

        /// <summary>Stores a material's document or an outsourcing's picture; its id, or null.</summary>
        internal static object insertPicture(NpgsqlConnection c, NpgsqlTransaction t, EAtachFile picture)
        {
            // A null picture gives a NULL picture_id in the caller's insert or update.
            if (picture == null)
                return null;
            // A picture with a positive id is already stored and is reused. Otherwise
            // BRequest.insertFiles stores it first, and its id is read afterwards.
            if (picture.id <= 0)
                BRequest.insertFiles(c, t, new List<EAtachFile> { picture }, 0);
            return picture.id;
        }

        /// <summary>The run list: the workshop activities referred to the run of the requests in process, suspended ones left out.</summary>
        public List<EActivity> readAll(pageType page) =>
            load("a.activity_type = $1 AND a.status IN ($2, $3) AND a.request_id IN (SELECT id FROM request WHERE status = $4)",
                (int)activityType.workShop, (int)activityStatus.Preparated, (int)activityStatus.Done, (int)statusRequest.InProccess);
        /// <summary>Refers the prepared request to the run: it is in process and its new activities are referred.</summary>
        public Result updatePreparated(int requestId, int userId) =>
            Db.Run("درخواست به اجرا ارجاع شد", (c, t) =>
            {
                // All New activities of the request become Preparated first, and then the request
                // is set InProccess. A request id matching no row throws inside the Db.Run body
                // instead of reporting success.
                Db.Exec(c, t, "UPDATE activity SET status = $2 WHERE request_id = $1 AND status = $3", requestId, (int)activityStatus.Preparated, (int)activityStatus.New);
                if (Db.Exec(c, t, "UPDATE request SET status = $2 WHERE id = $1", requestId, (int)statusRequest.InProccess) != 1)
                    throw new InvalidOperationException("درخواست پیدا نشد");
            });
        /// <summary>
        /// Suspension and its reversal are the shared BRequest routines applied to the activity
        /// table with the Suspended status.
        /// </summary>
        public Result updateSuspension(int activityId, int userId, int suspensionId) => BRequest.suspend("activity", activityId, suspensionId, (int)activityStatus.Suspended);

        public Result updateDeSuspension(int activityId, int userId) => BRequest.deSuspend("activity", activityId, (int)activityStatus.Suspended);
        /// <summary>Replaces the activity's prerequisites; an empty list records that it has none.</summary>
        public Result updateActivityPreequist(int activityId, List<int> prerequisiteIds) =>
            Db.Run("پیش نیازها ثبت شد", (c, t) =>
            {
                // Old links are deleted and the distinct new ids inserted, so a repeated id
                // produces one row. prerequisite_set is then marked true even for an empty list,
                // which tells "none" apart from "not yet set".
                Db.Exec(c, t, "DELETE FROM activity_prerequisite WHERE activity_id = $1", activityId);
                foreach (int id in prerequisiteIds.Distinct())
                    Db.Exec(c, t, "INSERT INTO activity_prerequisite (activity_id, prerequisite_id) VALUES ($1, $2)", activityId, id);
                Db.Exec(c, t, "UPDATE activity SET prerequisite_set = true WHERE id = $1", activityId);
            });
        /// <summary>
        /// An unknown id, or an activity without a workshop, yields an empty list rather than null.
        /// </summary>
        public List<EActionWorkshop> readActionWorkshop(int activityId) =>
            load("a.id = $1", activityId).SingleOrDefault()?.workshop?.action ?? new List<EActionWorkshop>();

        /// <summary>The run list on the report template Reports\RunList.mrt, one line per activity.</summary>
        public StiReport reportActivity()
        {
            // The template is read from the Reports folder under the application's base directory.
            var report = new StiReport();
            report.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Reports", "RunList.mrt"));
            report.Dictionary.Variables["date"].Value = PublicVariable.ToDayDate;
            // Each run-list activity becomes one line of fields separated by " | ": request code,
            // job, statement, executor name, done over forecast hours and workshop status. For
            // actions of 3 and 2 hours with a forecast of 8, the hours field reads 5/8.
            report.Dictionary.Variables["activities"].Value = string.Join(Environment.NewLine, readAll(pageType.Run).Select(a =>
                BRequest.displayCode(a.request.contract, a.request.code, a.request.beReturned) + " | " +
                a.workshop.jobAction.name + " | " + a.workshop.activityStatment + " | " + a.workshop.executor?.name + " " + a.workshop.executor?.family + " | " +
                a.workshop.action.Sum(x => x.hourlyDone) + "/" + a.workshop.hourlyForecast + " | " + a.workshop.status.workshopStatusToString()));
            return report;
        }
    }
}
