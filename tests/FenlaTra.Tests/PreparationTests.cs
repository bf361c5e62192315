/*
 * Covers preparation. Workshop, material and outsourcing activities are added to several requests
 * at once, edited, deleted and linked as prerequisites, and a request moves into the run and then
 * to the employer. Prepared supplies two requests waiting for preparation, one referred through
 * the planning steps and one set directly by status, plus a proficiency with one activity.
 * Workshop builds an eight-hour workshop activity for that activity job. The material tests start
 * from Prepared.
 */
using System.Collections.Generic;
using System.Linq;

namespace FenlaTra.Tests
{
    public class PreparationTests : Database
    {
        /// <summary>Two requests waiting for preparation, and a proficiency with one activity.</summary>
        internal static (List<int> ids, EJob activity) Prepared()
        {
            int first = PlanningTests.Referred().id;
            int second = ReceptionTests.Request().id;
            // The second request skips planning and is put straight into WaitForPreparation.
            new BRequest().updateRequestEditStatus(second, statusRequest.WaitForPreparation, admin);
            new BJob().create(new EJob { name = "جوشکاری", type = true });
            int prof = new BJob().read().Single(j => j.name == "جوشکاری").id;
            // Passing the proficiency id as both id and level with determinLevel 1 adds an
            // activity under it.
            new BJob().create(new EJob { id = prof, level = prof, name = "جوش قوس", type = true, determinLevel = 1 });
            return (new List<int> { first, second }, new BJob().read().Single(j => j.name == "جوش قوس"));
        }

        /// <summary>
        /// Only the job id is filled in; reads resolve it to the job's name.
        /// </summary>
        internal static EActivity Workshop(EJob job) => new EActivity { activityType = activityType.workShop,
            workshop = new EWorkShop { jobAction = new EJob { id = job.id }, hourlyForecast = 8, toolDescription = "دستگاه", activityStatment = "جوش بدنه" } };

        [Fact]
        public void EachKindOfActivityIsAddedToTheCheckedRequestsAndEditedAlone()
        {
            var (ids, job) = Prepared();
            new BSupplyPlace().addCategory(new ESupplyCategory { name = "ورق", type = false });
            var category = new BSupplyPlace().readAllCategory().Single();
            // Each call adds the activity to every checked request, and the second request moves
            // from WaitForPreparation to InPreparation.
            Assert.True(new BWorkshop().addActivityWorkshop(ids, Workshop(job), admin).ok);
            var materials = new List<EMaterial> { new EMaterial { id = -1, technicalDescription = "ورق 5", number = 2, unit = "شیت", supplyPlaceCategory = category } };
            Assert.True(new BMaterial().addMaterials(ids, new EActivity { activityType = activityType.Meterial, material = materials, requireDate = "1403/01/13" }, admin).ok);
            var service = new EBuyService { technicalDescription = "آبکاری", no = 3, unit = "عدد", requiredDate = "1403/01/20", supplyPlaceCategory = category };
            Assert.True(new BBuyService().addActivityBuyService(ids, new EActivity { activityType = activityType.BuyService, buyService = service }, admin).ok);

            ERequest first = new BRequest().readById(ids[0]);
            ERequest second = new BRequest().readById(ids[1]);
            Assert.Equal(statusRequest.InPreparation, second.status);
            // Activities come back in the order they were added: workshop, then material, then
            // outsourcing.
            Assert.Equal(new[] { activityType.workShop, activityType.Meterial, activityType.BuyService }, second.activity.Select(a => a.activityType));
            Assert.Equal(("جوش قوس", "1403/01/13"), (second.activity[0].workshop.jobAction.name, second.activity[1].requireDate));

            // The edits carry no activity id: each is found by the workshop's or the outsourcing's own id.
            EWorkShop w = first.activity[0].workshop;
            // Each request got its own rows, so changing the first request's workshop hours and
            // service count leaves the second request's at 8 and 3.
            w.hourlyForecast = 12;
            Assert.True(new BWorkshop().editActivityWorkshop(new EActivity { activityType = activityType.workShop, workshop = w }).ok);
            EBuyService b = first.activity[2].buyService;
            b.no = 7;
            Assert.True(new BBuyService().editActivityBuyService(new EActivity { activityType = activityType.BuyService, buyService = b }).ok);
            first = new BRequest().readById(ids[0]);
            second = new BRequest().readById(ids[1]);
            Assert.Equal((12, 7), (first.activity[0].workshop.hourlyForecast, first.activity[2].buyService.no));
            Assert.Equal((8, 3), (second.activity[0].workshop.hourlyForecast, second.activity[2].buyService.no));
            // A workshop with an empty job and no activity type is refused.
            Assert.False(new BWorkshop().addActivityWorkshop(ids, new EActivity { workshop = new EWorkShop { jobAction = new EJob() } }, admin).ok);
        }

        [Fact]
        public void AMaterialJoinsItsActivityAnotherIsEditedAndOneDeleted()
        {
            var (ids, _) = Prepared();
            var one = new List<EMaterial> { new EMaterial { id = -1, technicalDescription = "پیچ", number = 10, unit = "عدد" } };
            new BMaterial().addMaterials(new List<int> { ids[0] }, new EActivity { activityType = activityType.Meterial, material = one, requireDate = "1403/01/13" }, admin);
            EActivity activity = new BRequest().readById(ids[0]).activity.Single();
            var two = new List<EMaterial> { new EMaterial { id = -1, technicalDescription = "مهره", number = 10, unit = "عدد", employerSupply = true } };
            // Passing the existing activity id adds the second material to that activity instead
            // of creating a new one, so the activity then holds 2.
            Assert.True(new BMaterial().addMaterials(new List<int> { ids[0] }, new EActivity { id = activity.id, activityType = activityType.Meterial, material = two }, admin).ok);

            activity = new BRequest().readById(ids[0]).activity.Single();
            Assert.Equal(2, activity.material.Count);
            EMaterial edited = activity.material[0];
            edited.number = 20;
            // The edit takes the request id and updates the material in place. The delete removes
            // only the employer-supplied material, and the activity keeps the requireDate from its
            // first add.
            Assert.True(new BMaterial().editMaterials(new EActivity { activityType = activityType.Meterial, material = new List<EMaterial> { edited } }, ids[0], admin).ok);
            Assert.True(new BMaterial().deleteMaterials(new List<EMaterial> { activity.material[1] }, admin).ok);
            activity = new BRequest().readById(ids[0]).activity.Single();
            Assert.Equal((20, MaterialStatus.WaitToStatusAndWaitForRemittance, "1403/01/13"), (activity.material.Single().number, activity.material.Single().status, activity.requireDate));
        }

        [Fact]
        public void DeletingTheLastMaterialTakesItsActivityAndItsPrerequisiteLinks()
        {
            var (ids, job) = Prepared();
            new BWorkshop().addActivityWorkshop(new List<int> { ids[0] }, Workshop(job), admin);
            var one = new List<EMaterial> { new EMaterial { id = -1, technicalDescription = "پیچ", number = 10, unit = "عدد" } };
            new BMaterial().addMaterials(new List<int> { ids[0] }, new EActivity { activityType = activityType.Meterial, material = one }, admin);
            var activities = new BRequest().readById(ids[0]).activity;
            // The two activities are made prerequisites of each other.
            new BActivity().updateActivityPreequist(activities[0].id, new List<int> { activities[1].id });
            new BActivity().updateActivityPreequist(activities[1].id, new List<int> { activities[0].id });

            // Deleting the activity's last material removes the activity and, with it, the
            // workshop's link to it, so the workshop has no prerequisites left.
            Assert.True(new BMaterial().deleteMaterials(activities[1].material, admin).ok);
            EActivity left = new BRequest().readById(ids[0]).activity.Single();
            Assert.Equal((activityType.workShop, 0), (left.activityType, left.prerequisite.Count));
        }

        [Fact]
        public void PrerequisitesAreSetThenClearedToNone()
        {
            var (ids, job) = Prepared();
            new BWorkshop().addActivityWorkshop(new List<int> { ids[0] }, Workshop(job), admin);
            new BWorkshop().addActivityWorkshop(new List<int> { ids[0] }, Workshop(job), admin);
            var activities = new BRequest().readById(ids[0]).activity;
            // prerequisiteSet starts false while no prerequisites have been chosen.
            Assert.False(activities[1].prerequisiteSet);
            Assert.True(new BActivity().updateActivityPreequist(activities[1].id, new List<int> { activities[0].id }).ok);
            activities = new BRequest().readById(ids[0]).activity;
            // Assert.Same shows that the prerequisite is the very activity object held in the
            // list, not a copy.
            Assert.Same(activities[0], activities[1].prerequisite.Single());

            // Clearing to an empty list still marks the prerequisites as set, so "none chosen" is
            // kept apart from "never chosen".
            Assert.True(new BActivity().updateActivityPreequist(activities[1].id, new List<int>()).ok);
            activities = new BRequest().readById(ids[0]).activity;
            Assert.True(activities[1].prerequisiteSet && activities[1].prerequisite.Count == 0);
        }

        [Fact]
        public void TheRequestIsReferredToTheRunAndFinishedOnlyWhenReady()
        {
            var (ids, job) = Prepared();
            new BWorkshop().addActivityWorkshop(new List<int> { ids[0] }, Workshop(job), admin);
            // Marking preparation done moves the request into the run and its activity to
            // Preparated.
            Assert.True(new BActivity().updatePreparated(ids[0], admin).ok);
            ERequest r = new BRequest().readById(ids[0]);
            Assert.Equal((statusRequest.InProccess, activityStatus.Preparated), (r.status, r.activity.Single().status));

            // Sending to the employer is refused until the status is ReadyToSendToEmployer. After
            // that the request gets SendToEmployer, a finish date and the sent flag.
            Assert.False(new BRequest().updateReadySendToEmployerRequest(ids[0], admin, "").ok);
            new BRequest().updateRequestEditStatus(ids[0], statusRequest.ReadyToSendToEmployer, admin);
            Assert.True(new BRequest().updateReadySendToEmployerRequest(ids[0], admin, "").ok);
            r = new BRequest().readById(ids[0]);
            Assert.Equal((statusRequest.SendToEmployer, "1403/01/10", true), (r.status, r.finishDate, r.statusSEndToEmployer));
        }
    }
}
