/*
 * Tests the run stage: calendar days, daily personnel rows, logging workshop hours and final
 * reports, and the run list with suspension and its printout. `Referred` builds on
 * `PreparationTests.Prepared` to put two workshop activities on the run list. Hours can be logged
 * only after the day has a calendar entry and daily rows, so the tests set those first.
 */
using System.Collections.Generic;
using System.Linq;

namespace FenlaTra.Tests
{
    public class RunTests : Database
    {
        /// <summary>A request with two workshop activities referred to the run.</summary>
        private static List<EActivity> Referred()
        {
            // `Prepared` returns the prepared activity ids and the job used to create workshops.
            var (ids, job) = PreparationTests.Prepared();
            new BWorkshop().addActivityWorkshop(new List<int> { ids[0] }, PreparationTests.Workshop(job), admin);
            new BWorkshop().addActivityWorkshop(new List<int> { ids[0] }, PreparationTests.Workshop(job), admin);
            // Marking the activity prepared is what refers it to the run; the run page is read
            // afterwards.
            new BActivity().updatePreparated(ids[0], admin);
            return new BActivity().readAll(pageType.Run);
        }

        [Fact]
        public void TheCalendarTakesAWeekAndRefusesADuplicateDay()
        {
            // Before any day is added here, the last calendar date is 1403/01/09.
            Assert.Equal("1403/01/09", new BDailyOperation().readLastDate());
            for (int d = 10; d <= 16; d++)
                Assert.True(new BDailyOperation().calendarDaySet(new ECalendar { date = "1403/01/" + d, time = 8 }).ok);
            // A second entry for an existing date is refused with a message, and the last date
            // stays 1403/01/16.
            Result again = new BDailyOperation().calendarDaySet(new ECalendar { date = "1403/01/12", time = 6 });
            Assert.False(again.ok);
            Assert.NotEmpty(again.message);
            Assert.Equal("1403/01/16", new BDailyOperation().readLastDate());

            ECalendar day = new BDailyOperation().readCalendar()[2];
            day.time = 4;
            Assert.True(new BDailyOperation().calendarDaySet(day).ok);
            Assert.Equal(new byte[] { 8, 8, 4 }, new BDailyOperation().readCalendar().Take(3).Select(c => c.time));
        }

        [Fact]
        public void DailyOperationsAreCreatedAndAnEditLeavesTheRequiredHours()
        {
            Assert.Equal(0, new BDailyOperation().readDayHourly("1403/01/10"));
            // With no calendar day, the day has 0 hours and daily operations cannot be created.
            Assert.False(new BDailyOperation().createDailyOperation("1403/01/10").ok);
            new BDailyOperation().calendarDaySet(new ECalendar { date = "1403/01/10", time = 8 });
            new BPersonel().create(new EPersonel { name = "علی", family = "رضایی" });
            // Creates one row per personnel: the one just added and the one named "مدیر". A second
            // create for the same day is refused.
            Assert.True(new BDailyOperation().createDailyOperation("1403/01/10").ok);
            Assert.False(new BDailyOperation().createDailyOperation("1403/01/10").ok);

            var rows = new BDailyOperation().readDailyOperation("1403/01/10", "1403/01/10");
            Assert.Equal(new[] { "علی", "مدیر" }, rows.Select(r => r.personel.name).OrderBy(n => n));
            Assert.True(new BDailyOperation().updateDailyOperation(new EDailyOperation { id = rows[0].id, vacation = 2, overtime = 3, absent = 1 }).ok);
            EDailyOperation edited = new BDailyOperation().readDailyOperation("1403/01/01", "1403/01/30").Single(r => r.id == rows[0].id);
            // The default hours stay at the calendar's 8 after vacation, overtime and absence are
            // set.
            Assert.Equal((8, 2, 3, 1), (edited.defult, edited.vacation, edited.overtime, edited.absent));
            // The day's required total is still 16 after the edit, two rows of 8.
            Assert.Equal(16, new BDailyOperation().readDayHourly("1403/01/10"));
            // A range that starts after it ends returns nothing.
            Assert.Empty(new BDailyOperation().readDailyOperation("1403/01/11", "1403/01/10"));
        }

        [Fact]
        public void HoursAreLoggedAndAFinalReportClosesTheWorkshopAndReadiesTheRequest()
        {
            var run = Referred();
            // Today needs a calendar day and daily rows before hours can be logged.
            new BDailyOperation().calendarDaySet(new ECalendar { date = PublicVariable.ToDayDate, time = 8 });
            new BDailyOperation().createDailyOperation(PublicVariable.ToDayDate);
            var action = new EActionWorkshop { id = run[0].id, doneDate = PublicVariable.ToDayDate, jobActionDone = new EJob { id = 0 },
                executorDone = new EPersonel { id = 1 }, descriptionDone = "برش", hourlyDone = 3 };
            // `false` logs hours without a final report.
            Assert.True(new BWorkshop().addActionWorkshop(action, false, admin).ok);
            // Free hours are the day's hours less the hours logged that day; 3 were just logged,
            // leaving 5.
            Assert.Equal(5, new BDailyOperation().readDayHourly(PublicVariable.ToDayDate) - new BWorkshop().readSumActionInDate(PublicVariable.ToDayDate));
            EActionWorkshop logged = new BActivity().readActionWorkshop(run[0].id).Single();
            Assert.Equal(("جوش قوس", 3), (logged.jobActionDone.name, logged.hourlyDone));
            // The executor's daily row shows the 3 hours as present.
            Assert.Equal(3, new BDailyOperation().readDailyOperation(PublicVariable.ToDayDate, PublicVariable.ToDayDate).Single().present);

            // `true` is the final report. After it, further logging on that workshop is refused.
            Assert.True(new BWorkshop().addActionWorkshop(action, true, admin).ok);
            Assert.False(new BWorkshop().addActionWorkshop(action, false, admin).ok);
            Assert.Equal(workshopStatus.Done, new BActivity().readAll(pageType.Run).Single(a => a.id == run[0].id).workshop.status);
            Assert.Equal(statusRequest.InProccess, new BRequest().readById(run[0].request.id).status);
            new BWorkshop().addActionWorkshop(new EActionWorkshop { id = run[1].id, doneDate = "1403/01/11", executorDone = new EPersonel { id = 1 }, hourlyDone = 1 }, true, admin);
            Assert.Equal(statusRequest.ReadyToSendToEmployer, new BRequest().readById(run[0].request.id).status);
        }

        [Fact]
        public void TheRunListHoldsTheReferredActivitiesButNotASuspendedOneUntilPreparationLiftsItAndIsPrinted()
        {
            var run = Referred();
            Assert.Equal(2, run.Count);
            Assert.Equal(("جوش قوس", 8), (run[0].workshop.jobAction.name, run[0].workshop.hourlyForecast));
            // The workshop job's `level` matches the id of a job in the job list.
            Assert.Contains(new BJob().read(), j => j.id == run[0].workshop.jobAction.level);

            // A suspended activity drops off the run list, leaving only `run[0]`.
            new BActivity().updateSuspension(run[1].id, admin, 2);
            Assert.Equal(run[0].id, new BActivity().readAll(pageType.Run).Single().id);

            var report = new BActivity().reportActivity();
            // The activity report is compiled and then rendered before its text is checked.
            report.Compile();
            report.Render();
            Assert.Contains("FS0001 | جوش قوس | جوش بدنه |", report.RenderedText);
            Assert.Contains("0/8 | منتظر اجرا", report.RenderedText);

            // The preparation tab lists the request in process, and lifting the suspension there puts the activity back on the run list.
            ERequestTravel listed = new BRequest().readAll(pageType.Propration, admin).Single(i => i.status == statusRequest.InProccess);
            // The suspended activity is found through the request read from the preparation tab.
            EActivity suspended = new BRequest().readById(listed.id).activity.Single(a => a.id == run[1].id);
            Assert.Equal(activityStatus.Suspended, suspended.status);
            // Lifting the suspension puts both activities back on the run list.
            Assert.True(new BActivity().updateDeSuspension(suspended.id, admin).ok);
            Assert.Equal(2, new BActivity().readAll(pageType.Run).Count);
        }
    }
}
