/*
 * Follows a material through its statuses after preparation. The paths covered are stock taken
 * from the store and delivered, a remittance submitted to a supply place, confirmed or refused by
 * the manager and received, cancellation of an employer-supplied item, and a store material with
 * no request. Materials seeds one activity holding two materials on the first prepared request.
 * Read flattens every open material activity into one list, so index 0 is the ordinary material
 * and index 1 is the employer-supplied one.
 */
using System.Collections.Generic;
using System.Linq;

namespace FenlaTra.Tests
{
    public class MaterialTests : Database
    {
        /// <summary>Two materials of one activity added in preparation; the second is employer-supplied.</summary>
        private static List<EMaterial> Materials()
        {
            // Only the first of the two prepared requests gets the activity.
            var (ids, _) = PreparationTests.Prepared();
            var list = new List<EMaterial> {
                new EMaterial { id = -1, technicalDescription = "ورق", number = 2, unit = "شیت" },
                new EMaterial { id = -2, technicalDescription = "شفت", number = 1, unit = "عدد", employerSupply = true } };
            // The two materials carry distinct negative ids before they are saved. The activity's
            // requireDate comes back on each material's activity.
            new BMaterial().addMaterials(new List<int> { ids[0] }, new EActivity { activityType = activityType.Meterial, material = list, requireDate = "1403/01/13" }, admin);
            return Read();
        }

        /// <summary>
        /// The tests index this list by position, so they rely on it keeping the order in which the
        /// materials were added.
        /// </summary>
        private static List<EMaterial> Read() => new BMaterial().readMaterialAll(pageType.allOpen).SelectMany(a => a.material).ToList();

        [Fact]
        public void AMaterialInStoreIsDeliveredToTheWorkshop()
        {
            var m = Materials();
            Assert.Equal(("1403/01/13", "FS", 2), (m[0].activity.requireDate, m[0].activity.request.contract.preNumber, m[0].activity.material.Count));
            // Marking the material as taken from the store, with 5 as the second argument, moves
            // it to InStore.
            Assert.True(new BMaterial().updateIsMaterial(m[0].id, 5, MaterialStatus.store, admin).ok);
            Assert.Equal(MaterialStatus.InStore, Read()[0].status);
            // Delivery takes activity ids. Only the material already in store becomes Done with a
            // delivery date, the other keeps waiting, and a second delivery of the same activity
            // is refused.
            Assert.True(new BMaterial().deliveryMaterials(new List<int> { m[0].activity.id }, 1, admin).ok);
            Assert.Equal((MaterialStatus.Done, "1403/01/10", MaterialStatus.WaitToStatusAndWaitForRemittance), (Read()[0].status, Read()[0].deliveryDate, Read()[1].status));
            Assert.False(new BMaterial().deliveryMaterials(new List<int> { m[0].activity.id }, 1, admin).ok);
        }

        [Fact]
        public void ARemittanceIsConfirmedReceivedAndDelivered()
        {
            var m = Materials();
            new BSupplyPlace().addSupplyPlace(new ESupplyPlace { name = "بازار آهن" }, new List<int>());
            int place = new BSupplyPlace().readAllSupplyPlace().Single().id;
            // The exporting-order choice, with 0 as the second argument, puts the material in line
            // for a remittance.
            Assert.True(new BMaterial().updateIsMaterial(m[0].id, 0, MaterialStatus.exportingorder, admin).ok);
            Assert.Equal(MaterialStatus.WaitToRemittance, Read()[0].status);
            // The remittance names the place, an amount and a payment method, and it goes to the
            // manager with its issue date.
            Assert.True(new BMaterial().submitRemittance(m[0].id, place, 7000, "نقدی", admin).ok);
            Assert.Equal((MaterialStatus.ToManager, "بازار آهن", "1403/01/10"), (Read()[0].status, Read()[0].supplyPlace.name, Read()[0].issueRemittanceDate));
            Assert.True(new BMaterial().confirmRemittance(m[0].id, true, "", admin).ok);
            Assert.Equal(MaterialStatus.InSupplyPlace, Read()[0].status);

            // The receipt passes the transport and total amounts, the cost location, the receiving
            // user and a description paragraph. Each is read back, with the receiver resolved to
            // the administrator's personnel name.
            var received = new EMaterial { id = m[0].id, transportAmount = 300, totalAmount = 7200, costLocation = true, transferee = new EUser { id = admin } };
            received.description.Add(new EDescriptionParaph { id = admin, text = "کامل رسید" });
            Assert.True(new BMaterial().reciveFromPlace(received).ok);
            EMaterial read = Read()[0];
            Assert.Equal((MaterialStatus.InStore, 7200L, true, "مدیر", "کامل رسید"), (read.status, read.totalAmount, read.costLocation, read.transferee.personel.name, read.description.Single().text));
            // A material received from the place goes back into the store and can then be
            // delivered like store stock.
            Assert.True(new BMaterial().deliveryMaterials(new List<int> { read.activity.id }, 1, admin).ok);
            Assert.Equal(MaterialStatus.Done, Read()[0].status);
        }

        [Fact]
        public void ARefusedRemittanceWaitsForANewOne()
        {
            var m = Materials();
            new BSupplyPlace().addSupplyPlace(new ESupplyPlace { name = "بازار آهن" }, new List<int>());
            int place = new BSupplyPlace().readAllSupplyPlace().Single().id;
            new BMaterial().updateIsMaterial(m[0].id, 0, MaterialStatus.exportingorder, admin);
            new BMaterial().submitRemittance(m[0].id, place, 100, "نقدی", admin);
            // A refusal with a reason leaves the material waiting for a new remittance. Confirming
            // again is refused until another remittance is submitted.
            Assert.True(new BMaterial().confirmRemittance(m[0].id, false, "گران", admin).ok);
            Assert.Equal(MaterialStatus.WaitForRentmance, Read()[0].status);
            Assert.False(new BMaterial().confirmRemittance(m[0].id, true, "", admin).ok);
            Assert.True(new BMaterial().submitRemittance(m[0].id, place, 90, "نقدی", admin).ok);
        }

        [Fact]
        public void OnlyAnEmployerSuppliedMaterialIsCancelledWithStay()
        {
            var m = Materials();
            // Stay cancels only the employer-supplied material; for the ordinary one it is refused
            // and that status stays unchanged.
            Assert.False(new BMaterial().updateIsMaterial(m[0].id, 0, MaterialStatus.stay, admin).ok);
            Assert.True(new BMaterial().updateIsMaterial(m[1].id, 0, MaterialStatus.stay, admin).ok);
            Assert.Equal((MaterialStatus.WaitToStatusAndWaitForRemittance, MaterialStatus.Canceled), (Read()[0].status, Read()[1].status));
        }

        [Fact]
        public void ANewStoreMaterialIsListedWithoutARequest()
        {
            var list = new List<EMaterial> { new EMaterial { id = -1, technicalDescription = "روغن", number = 4, unit = "لیتر" } };
            // Store materials are added without request ids. The read shows an activity whose
            // request code is 0 and whose applicant is the calling user.
            Assert.True(new BMaterial().addStoreMaterials(new EActivity { activityType = activityType.Meterial, material = list }, admin).ok);
            EActivity a = new BMaterial().readMaterialAll(pageType.allOpen).Single();
            Assert.Equal((0, "روغن", MaterialStatus.WaitToStatusAndWaitForRemittance, "مدیر"), (a.request.code, a.material.Single().technicalDescription, a.material.Single().status, a.applicant.personel.name));
        }
    }
}
