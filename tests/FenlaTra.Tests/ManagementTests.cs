/*
 * Covers the management classes: personnel records, user accounts and their access flags, the
 * two-level job tree of proficiencies and their activities, and program settings. Person builds a
 * complete personnel record that differs only by name. Several checks rely on the seeded
 * administrator belonging to personnel id 1, as addJobs(1, …) followed by findUser("admin",
 * "admin") shows.
 */
using System.Collections.Generic;
using System.Linq;

namespace FenlaTra.Tests
{
    public class ManagementTests : Database
    {
        private static EPersonel Person(string name) => new EPersonel
        {
            name = name, family = "احمدی", father = "علی", gender = true, burth = "1370/01/01", employmentDate = "1400/01/01",
            address = "تهران", meliCode = 123, tel = 21, mobile = 912, salary = 1000, personalCode = 7
        };

        [Fact]
        public void APersonIsAddedEditedAndDeactivated()
        {
            Assert.True(new BPersonel().create(Person("رضا")).ok);
            // readAll(false) leaves deactivated people out and readAll(true) includes them, as the
            // checks after the deactivation show.
            EPersonel p = new BPersonel().readAll(false).Single(i => i.name == "رضا");
            p.family = "کریمی";
            Assert.True(new BPersonel().update(p, p.id).ok);
            Assert.Equal("کریمی", new BPersonel().readById(p.id).family);

            Assert.True(new BPersonel().active(p.id, false).ok);
            Assert.DoesNotContain(new BPersonel().readAll(false), i => i.id == p.id);
            Assert.Contains(new BPersonel().readAll(true), i => i.id == p.id);
        }

        [Fact]
        public void AnAccountLogsInAndAnAccessOnlySaveKeepsItsCredentials()
        {
            new BPersonel().create(Person("مریم"));
            int pid = new BPersonel().readAll(false).Single(i => i.name == "مریم").id;
            var user = new EUser { id = 0, userName = "maryam", password = "1", type = userType.admin, access = new EUserAccess { receiving = true } };
            // An id of 0 creates the account; it is created with userType.admin and read back as
            // userType.Admin.
            Assert.True(new BUser().userCreateUpdate(user, pid).ok);
            EUser found = new BUser().findUser("maryam", "1");
            Assert.Equal(userType.Admin, found.type);
            Assert.True(found.access.receiving);

            // The window sends only the id and the flags when the credentials were not edited.
            Assert.True(new BUser().userCreateUpdate(new EUser { id = found.id, access = new EUserAccess { cost = true } }, pid).ok);
            // The account still logs in with its old name and password and keeps its type, while
            // its access flags are replaced as a whole: cost becomes true and receiving goes back
            // to false.
            found = new BUser().findUser("maryam", "1");
            Assert.Equal(userType.Admin, found.type);
            Assert.True(found.access.cost);
            Assert.False(found.access.receiving);

            // A user name that another account holds is refused.
            Assert.False(new BUser().userCreateUpdate(new EUser { id = found.id, userName = "admin", password = "2", type = userType.user }, pid).ok);
            // The refused rename leaves the account unchanged and still tied to the same person.
            Assert.Equal(found.id, new BUser().findUserByPersonelId(pid).id);
        }

        [Fact]
        public void AJobTreeIsBuiltAnActivityRenamedInPlaceAndJobsAssigned()
        {
            // Level 0 with determinLevel 0 makes a proficiency. The next call passes that
            // proficiency's id as both id and level with determinLevel 1, which adds an activity
            // under it instead of changing it.
            new BJob().create(new EJob { id = 0, level = 0, name = "تراشکاری", type = true, determinLevel = 0 });
            int prof = new BJob().readProficiency().Single().id;
            new BJob().create(new EJob { id = prof, level = prof, name = "تراش", type = true, determinLevel = 1 });
            EJob act = new BJob().read().Single(j => j.determinLevel == 1);
            Assert.Equal(prof, act.level);

            // WindowDefineJob sends level = the job's own id and type false on an edit.
            Assert.True(new BJob().update(new EJob { id = act.id, level = act.id, type = false, determinLevel = 1, name = "تراش CNC", detail = "d" }).ok);
            // The update ignores the level and type it was sent. The activity still sits under the
            // proficiency with type true, and only its name and detail change.
            act = new BJob().readById(act.id);
            Assert.Equal(("تراش CNC", prof, true), (act.name, act.level, act.type));

            // Gives personnel 1 the proficiency both as a job and as its top proficiency; the
            // administrator's record then carries it, and one person is listed under it.
            Assert.True(new BPersonel().addJobs(1, new List<int> { prof }, prof).ok);
            Assert.Equal(prof, new BPersonel().readJobs(1).Single().id);
            Assert.Equal(prof, new BUser().findUser("admin", "admin").personel.topProficiencyId);
            Assert.Single(new BPersonel().readByProficiency(prof));
        }

        [Fact]
        public void SettingsAreSavedAndReadAsTheLoginDoes()
        {
            new BJob().create(new EJob { name = "مدیریت", type = false });
            int job = new BJob().readProficiency().Single().id;
            // One job can hold both the manager role and the preparation role.
            Assert.True(new BSetting().setJob(new Setting { ManagerJobId = job, PreprationJobId = job }).ok);
            Assert.True(new BSetting().setProgramDate(new Setting { isCustumParogramDate = true, customProgramDate = "1402/12/01" }).ok);
            // The company name is trimmed before it is saved, and a name made only of spaces is
            // refused.
            Assert.True(new BSetting().setCompanyName(" فولاد ").ok);
            Assert.False(new BSetting().setCompanyName("  ").ok);

            Setting s = new BSetting().getSetting();
            Assert.Equal((job, job, "فولاد"), (s.ManagerJobId, s.PreprationJobId, s.companyName));
            // Mirrors the login's choice: the custom program date when its flag is set, otherwise
            // the date from Divert.getDateNow.
            Assert.Equal("1402/12/01", s.isCustumParogramDate ? s.customProgramDate : Divert.getDateNow());
        }
    }
}
