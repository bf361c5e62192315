/*
 * Follows an outsourced service through remittance, manager confirmation, dispatch to the supply
 * place and return, and also covers a refused remittance and a cancellation. Outsourcing seeds a
 * received request, a category with one supply place, and a planning service tied to that
 * category. It returns the open activity together with the place id. Read fetches the only open
 * service again after each step. The place's doNumber and finalNumber counters follow the service
 * as it is sent and received.
 */
using System.Collections.Generic;
using System.Linq;

namespace FenlaTra.Tests
{
    public class OutsourcingTests : Database
    {
        private static (EActivity activity, int place) Outsourcing()
        {
            ERequest r = ReceptionTests.Received();
            new BSupplyPlace().addCategory(new ESupplyCategory { name = "آبکاری", type = true });
            int category = new BSupplyPlace().readAllCategory().Single().id;
            new BSupplyPlace().addSupplyPlace(new ESupplyPlace { name = "آبکاری نور" }, new List<int> { category });
            var b = new EBuyService { technicalDescription = "آبکاری کروم", no = 2, unit = "عدد", requiredDate = "1403/01/20", supplyPlaceCategory = new ESupplyCategory { id = category } };
            new BBuyService().addActivityBuyService(new List<int> { r.id }, new EActivity { activityType = activityType.PlaningBuyService, buyService = b }, admin);
            // Both reads use Single, so they rely on this helper having added the only service and
            // the only supply place.
            return (new BBuyService().readBuySerrviceAll(pageType.allOpen).Single(), new BSupplyPlace().readAllSupplyPlace().Single().id);
        }

        private static EBuyService Read() => new BBuyService().readBuySerrviceAll(pageType.allOpen).Single().buyService;

        [Fact]
        public void AServiceIsSubmittedConfirmedSentAndReceived()
        {
            var (a, place) = Outsourcing();
            Assert.Equal(("FS", "مدیر"), (a.request.contract.preNumber, a.buyService.aplicant.personel.name));
            int id = a.buyService.id;
            // The remittance goes to the manager carrying the place, forecast amount, payment
            // method and issue date.
            Assert.True(new BBuyService().submitRemittance(id, place, 90000, "نقدی", admin).ok);
            EBuyService b = Read();
            Assert.Equal((BuyServiceStatus.BuyServiceToManager, "آبکاری نور", 90000L, "نقدی", "1403/01/10"), (b.status, b.donePlace.name, b.forecastAmount, b.paymentMethod, b.issueRemittanceDate));
            // Sending to the place is refused while the remittance is still unconfirmed.
            Assert.False(new BBuyService().sendToPlace(new EBuyService { id = id }, admin).ok);

            Assert.True(new BBuyService().confirmRemittance(id, true, "", admin).ok);
            Assert.Equal(BuyServiceStatus.SendToPlace, Read().status);

            var send = new EBuyService { id = id, transportDevice = transportDevice.Truck, transportDeviceNumber = "12ب345-67", driverName = "کریم", driverTel = "09121234567",
                sendAmount = 3000000000, contractDate = "1403/01/11", costContract = 2500000000, noContract = "1403/7", costLocation = true };
            // The amounts exceed the int range (3,000,000,000 against a maximum of 2,147,483,647)
            // and still read back whole as long values, along with the transport and contract
            // details.
            Assert.True(new BBuyService().sendToPlace(send, admin).ok);
            b = Read();
            Assert.Equal((BuyServiceStatus.ReciveAfterSendToPlace, transportDevice.Truck, "12ب345-67", "09121234567", 3000000000L, 2500000000L, "1403/7", "1403/01/11", true),
                (b.status, b.transportDevice, b.transportDeviceNumber, b.driverTel, b.sendAmount, b.costContract, b.noContract, b.contractDate, b.costLocation));
            // Sending raises the place's count of services in progress to 1.
            Assert.Equal(1, new BSupplyPlace().readAllSupplyPlace().Single().doNumber);

            // Receiving with the final amount closes the service with a done date. The transferee
            // reads back as a name string, the place's in-progress count drops back to 0, and its
            // finished count becomes 1.
            Assert.True(new BBuyService().reciveFromPlace(new EBuyService { id = id, finalAmount = 3200000000 }, "سالم", admin, admin).ok);
            b = Read();
            Assert.Equal((BuyServiceStatus.Done, 3200000000L, "مدیر سیستم", "1403/01/10"), (b.status, b.finalAmount, b.transferee, b.doneDate));
            Assert.Equal((0, 1), (new BSupplyPlace().readAllSupplyPlace().Single().doNumber, new BSupplyPlace().readAllSupplyPlace().Single().finalNumber));
        }

        [Fact]
        public void ARefusedRemittanceIsSubmittedAgain()
        {
            var (a, place) = Outsourcing();
            new BBuyService().submitRemittance(a.buyService.id, place, 1000, "نقدی", admin);
            // A refusal sets CanceledAfterRemittance and keeps the reason in the description.
            // Confirming is then refused until a new remittance is submitted, and its amount and
            // payment method replace the old ones.
            Assert.True(new BBuyService().confirmRemittance(a.buyService.id, false, "گران است", admin).ok);
            Assert.Equal(BuyServiceStatus.CanceledAfterRemittance, Read().status);
            Assert.Contains("گران است", Read().description);
            Assert.False(new BBuyService().confirmRemittance(a.buyService.id, true, "", admin).ok);
            Assert.True(new BBuyService().submitRemittance(a.buyService.id, place, 800, "مدت دار", admin).ok);
            Assert.Equal((BuyServiceStatus.BuyServiceToManager, 800L), (Read().status, Read().forecastAmount));
        }

        [Fact]
        public void ACancelledServiceIsStillReturnedByTheRead()
        {
            var (a, _) = Outsourcing();
            // Reversing cancels both the service and its activity, yet the allOpen read still
            // returns it; a second reversal is refused.
            Assert.True(new BBuyService().reversActivityBuyService("منصرف شد", a.id, admin).ok);
            EActivity read = new BBuyService().readBuySerrviceAll(pageType.allOpen).Single();
            Assert.Equal((BuyServiceStatus.Canceled, activityStatus.Canceled), (read.buyService.status, read.status));
            Assert.False(new BBuyService().reversActivityBuyService("دوباره", a.id, admin).ok);
        }
    }
}
