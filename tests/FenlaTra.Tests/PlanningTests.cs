/*
 * Covers the planning steps for a received request: priority, commitment date and estimate,
 * analysis with its files, a planning outsourcing, referral to a preparer, and suspension of a
 * request or of an activity. Referred runs the first steps in order, and the preparation and
 * material tests reuse it. Priority must come before the estimate. The referral needs a
 * preparation job set in the settings and held by a person, here the administrator's personnel 1.
 */
using System.Collections.Generic;
using System.Linq;

namespace FenlaTra.Tests
{
    public class PlanningTests : Database
    {
        /// <summary>A received request prioritised, estimated and referred to the administrator as its preparer.</summary>
        internal static ERequest Referred()
        {
            ERequest r = ReceptionTests.Received();
            // Priority must be saved first; before it, the estimate is refused, as the next test
            // checks.
            Assert.True(new BRequest().updateSavePriority(200, 150, 300, r.id, admin).ok);
            Assert.True(new BRequest().updateCommitAmount("1403/01/12", 5000, r.id, admin).ok);
            new BJob().create(new EJob { name = "آماده سازی", type = false });
            int job = new BJob().readProficiency().Single().id;
            // readAllPrepration finds users through this setting and the job given to personnel 1
            // next; before either exists it returns null.
            new BSetting().setJob(new Setting { PreprationJobId = job });
            new BPersonel().addJobs(1, new List<int> { job }, job);
            Assert.True(new BRequest().updateSavePlaning(r.id, new BUser().readAllPrepration().Single().id, admin).ok);
            return new BRequest().readById(r.id);
        }

        [Fact]
        public void PriorityEstimateAndReferralMoveTheRequestOn()
        {
            ERequest r = ReceptionTests.Received();
            Assert.Null(new BUser().readAllPrepration());
            // The estimate is refused while the request has no priority.
            Assert.False(new BRequest().updateCommitAmount("1403/01/12", 5000, r.id, admin).ok);

            Assert.True(new BRequest().updateSavePriority(200, 150, 300, r.id, admin).ok);
            ERequestTravel listed = new BRequest().readAll(pageType.Prepare, admin).Single();
            // priorityNumber is the sum of the three values, 200 + 150 + 300 = 650, and
            // priorityTiming is the first one, 200.
            Assert.Equal((statusRequest.PriorityPlaning, 650, 200), (listed.status, listed.priorityNumber, listed.priorityTiming));
            // Saving a priority leaves the estimate at 0.
            Assert.Equal(0, new BRequest().readById(r.id).planing.estimateAmount);

            // An estimate beyond the int range is stored as a long.
            Assert.True(new BRequest().updateCommitAmount("1403/01/12", 3000000000, r.id, admin).ok);
            EPlaning p = new BRequest().readById(r.id).planing;
            Assert.Equal(("1403/01/12", 3000000000L), (p.commitmentDate, p.estimateAmount));

            r = Referred();
            Assert.Equal((statusRequest.WaitForPreparation, admin), (r.status, r.planing.preparer.id));
            // Once referred, the request is listed on the preparer's page.
            Assert.Single(new BRequest().readAll(pageType.Propration, admin), i => i.id == r.id);
        }

        [Fact]
        public void TheAnalysisIsSubmittedThenConfirmedWithItsFiles()
        {
            ERequest r = ReceptionTests.Received();
            new BRequest().updateSavePriority(200, 150, 300, r.id, admin);
            var files = new List<EAtachFile> { new EAtachFile { id = -1, fileName = "a.xlsx", fileGroup = fileGroup.MAP, fileData = new byte[] { 3 } } };
            // Stage 1 records the submitted amount and the attached file. Stage 2 records the
            // confirmed amount and date and leaves both in place, so 700 stays submitted and 650
            // is confirmed. The file, sent in the MAP group, reads back in the analysePath group.
            Assert.True(new BRequest().updateAnalys(1, 700, files, r.id, admin).ok);
            Assert.True(new BRequest().updateAnalys(2, 650, new List<EAtachFile>(), r.id, admin).ok);
            r = new BRequest().readById(r.id);
            Assert.Equal((2, 700L, 650L, "1403/01/10"), (r.planing.statusAnalys, r.planing.submitAnalisAmount, r.planing.confirmAnalysAmount, r.planing.confirmAnalysDate));
            Assert.Single(r.relativeFiles, f => f.fileGroup == fileGroup.analysePath);
        }

        [Fact]
        public void APlanningOutsourcingIsListedOnTheRequest()
        {
            ERequest r = ReceptionTests.Received();
            // The service is planned directly on a received request that has no priority, and its
            // description is the request's own description.
            var b = new EBuyService { technicalDescription = r.descriptionRequest, no = 1, unit = "عدد", requiredDate = "1403/01/20", aplicant = new EUser { id = admin } };
            Assert.True(new BBuyService().addActivityBuyService(new List<int> { r.id }, new EActivity { activityType = activityType.PlaningBuyService, buyService = b }, admin).ok);
            r = new BRequest().readById(r.id);
            EActivity a = r.activity.Single();
            // The service starts with the applicant, and the request moves to WaitForPlaning.
            Assert.Equal((activityType.PlaningBuyService, BuyServiceStatus.BuyServiceToApplicant, "شفت"), (a.activityType, a.buyService.status, a.buyService.technicalDescription));
            Assert.Equal(statusRequest.WaitForPlaning, r.status);
        }

        [Fact]
        public void ARequestAndAnActivityAreSuspendedAndLiftedBackToTheirStatus()
        {
            ERequest r = Referred();
            // Suspending with the value 3 holds the request, and suspending it again is refused.
            // Lifting returns it to WaitForPreparation, the status it had before, and a second
            // lift is refused.
            Assert.True(new BRequest().updateSuspension(r.id, admin, 3).ok);
            Assert.Equal(statusRequest.OnTheSuspention, new BRequest().readById(r.id).status);
            Assert.False(new BRequest().updateSuspension(r.id, admin, 4).ok);
            Assert.True(new BRequest().updateDeSuspension(r.id, admin).ok);
            Assert.Equal(statusRequest.WaitForPreparation, new BRequest().readById(r.id).status);
            Assert.False(new BRequest().updateDeSuspension(r.id, admin).ok);

            new BBuyService().addActivityBuyService(new List<int> { r.id }, new EActivity { activityType = activityType.BuyService, buyService = new EBuyService { no = 1 } }, admin);
            int activity = new BRequest().readById(r.id).activity.Single().id;
            // An activity is suspended and lifted the same way, going from Suspended back to New.
            Assert.True(new BActivity().updateSuspension(activity, admin, 1).ok);
            Assert.Equal(activityStatus.Suspended, new BRequest().readById(r.id).activity.Single().status);
            Assert.True(new BActivity().updateDeSuspension(activity, admin).ok);
            Assert.Equal(activityStatus.New, new BRequest().readById(r.id).activity.Single().status);
        }
    }
}
