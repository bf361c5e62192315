/*
 * Plain data classes passed between layers: users with their access flags, staff, employers and
 * contracts, supply places, consumer items, and requests. Each request carries activities, and
 * each activity carries workshop, material and buy-service records. The classes hold no logic.
 * Records link to each other by object references. Every list property starts as an empty list, so
 * code can add to a new object without a null check. Enum properties start at the value 0, which
 * for activityType names no member. Some references run both ways (request and activity, activity
 * and material, category parent and child). Setting one side never sets the other, and the object
 * graph can hold cycles.
 */
using System.Collections.Generic;
using EntityLayer.Definitions;

namespace EntityLayer
{
    /// <summary>
    /// One flag per area of the program. Each starts false, so a new instance grants nothing until
    /// the flags are set.
    /// </summary>
    public class EUserAccess
    {
        public bool profile { get; set; }
        public bool nonWorkshopDaily { get; set; }
        public bool requestShow { get; set; }
        public bool contract { get; set; }
        public bool receiving { get; set; }
        public bool programing { get; set; }
        public bool preparation { get; set; }
        public bool running { get; set; }
        public bool buyService { get; set; }
        public bool material { get; set; }
        public bool supplyPlace { get; set; }
        public bool cost { get; set; }
        public bool statusReport { get; set; }
        public bool transportation { get; set; }
        public bool financial { get; set; }
        public bool report { get; set; }
    }

    /// <summary>
    /// access starts as a new EUserAccess, so the flags of a new user can be read without a null
    /// check. personel starts null.
    /// </summary>
    public class EUser
    {
        public int id { get; set; }
        /// <summary>
        /// Defaults to SystemAdmin, the zero member. The aliases admin and user equal Admin and
        /// User, so either spelling compares equal.
        /// </summary>
        public userType type { get; set; }
        public string userName { get; set; }
        public string password { get; set; }
        public EPersonel personel { get; set; }
        public EUserAccess access { get; set; } = new EUserAccess();
    }

    public class EUserLog
    {
        public string computerName { get; set; }
        public string enterDate { get; set; }
    }

    /// <summary>
    /// meliCode, tel and mobile are held as numbers, so a leading zero in the typed text is not
    /// kept: "0123" is stored as 123.
    /// </summary>
    public class EPersonel
    {
        public int id { get; set; }
        public string name { get; set; }
        public string family { get; set; }
        public string father { get; set; }
        public bool gender { get; set; }
        public string burth { get; set; }
        public string employmentDate { get; set; }
        public string place { get; set; }
        public string group { get; set; }
        public string LastDegreeEducation { get; set; }
        public string address { get; set; }
        public long meliCode { get; set; }
        public long tel { get; set; }
        public long mobile { get; set; }
        public long salary { get; set; }
        public int personalCode { get; set; }
        public int topProficiencyId { get; set; }
    }

    public class EJob
    {
        public int id { get; set; }
        public string name { get; set; }
        public string detail { get; set; }
        public int level { get; set; }
        public int determinLevel { get; set; }
        public bool type { get; set; }
    }

    /// <summary>
    /// supervisors starts empty. A request refers to a single ESupervisor through its own
    /// supervisor property.
    /// </summary>
    public class EEmployer
    {
        public int id { get; set; }
        public string companyName { get; set; }
        public string economicCode { get; set; }
        public string address1 { get; set; }
        public string address2 { get; set; }
        public string address3 { get; set; }
        public List<ESupervisor> supervisors { get; set; } = new List<ESupervisor>();
    }

    public class ESupervisor
    {
        public int id { get; set; }
        public string name { get; set; }
        public string family { get; set; }
        public string mobile { get; set; }
    }

    /// <summary>
    /// employer is a reference that starts null. amount is text here, while amounts on other
    /// entities are long.
    /// </summary>
    public class EContract
    {
        public int id { get; set; }
        public EEmployer employer { get; set; }
        public string code { get; set; }
        public string title { get; set; }
        public string amount { get; set; }
        public string startDate { get; set; }
        public string endtDate { get; set; }
        public string preNumber { get; set; }
        /// <summary>
        /// One day count per urgency letter, matching the letters urgencyToString gives for A..D.
        /// As bytes they hold 0..255.
        /// </summary>
        public byte dayUrgencyN { get; set; }
        public byte dayUrgencyU { get; set; }
        public byte dayUrgencyH { get; set; }
        public byte dayUrgencyE { get; set; }
        public int costCenter { get; set; }
        /// <summary>
        /// licenseCode is an int here but a string on ERequest, so moving it between the two needs
        /// a conversion.
        /// </summary>
        public int licenseCode { get; set; }
    }

    public class ESupplyCategory
    {
        public int id { get; set; }
        public string name { get; set; }
        public bool type { get; set; }
    }

    /// <summary>
    /// category can list several categories for one place. Materials and buy services keep a
    /// category and a place as separate references, so nothing here ties them to each other.
    /// </summary>
    public class ESupplyPlace
    {
        public int id { get; set; }
        public string name { get; set; }
        public string address { get; set; }
        public string tel { get; set; }
        public string fax { get; set; }
        public string mobile { get; set; }
        public string economicCode { get; set; }
        public string operatorName { get; set; }
        public int quality { get; set; }
        public int doNumber { get; set; }
        public int finalNumber { get; set; }
        public List<ESupplyCategory> category { get; set; } = new List<ESupplyCategory>();
    }

    /// <summary>
    /// Forms a tree. parent starts null and childeCategory starts empty. Setting a parent does not
    /// add the node to the parent's list.
    /// </summary>
    public class EConsumerItemCategory
    {
        public int id { get; set; }
        public string name { get; set; }
        public EConsumerItemCategory parent { get; set; }
        public List<EConsumerItemCategory> childeCategory { get; set; } = new List<EConsumerItemCategory>();
    }

    public class EConsumerItem
    {
        public int id { get; set; }
        public EConsumerItemCategory category { get; set; }
        public string specification { get; set; }
        public string demensions { get; set; }
        public long price { get; set; }
        public string buyDate { get; set; }
        /// <summary>
        /// An int here, while EMaterial keeps factorNo as a string.
        /// </summary>
        public int factorNumber { get; set; }
    }

    /// <summary>
    /// fileData holds the whole file in memory. fileGroup defaults to Standerd, which
    /// fileGroupToString shows through its default branch.
    /// </summary>
    public class EAtachFile
    {
        public int id { get; set; }
        public string fileName { get; set; }
        public string uploadDate { get; set; }
        public fileGroup fileGroup { get; set; }
        public byte[] fileData { get; set; }
    }

    /// <summary>A dated note; id is the writer's user id when it is handed in.</summary>
    public class EDescriptionParaph
    {
        public int id { get; set; }
        public string text { get; set; }
        public string date { get; set; }
        public string stage { get; set; }
        public EUser user { get; set; }
    }

    /// <summary>
    /// statusAnalys is a plain int, not an enum. Each amount has its own date string, and nothing
    /// here keeps an amount and its date in step. preparer starts null.
    /// </summary>
    public class EPlaning
    {
        public int liquity { get; set; }
        public int volume { get; set; }
        public int priority { get; set; }
        public string commitmentDate { get; set; }
        public long estimateAmount { get; set; }
        public int statusAnalys { get; set; }
        public long submitAnalisAmount { get; set; }
        public string submitAnalysDate { get; set; }
        public long confirmAnalysAmount { get; set; }
        public string confirmAnalysDate { get; set; }
        public EUser preparer { get; set; }
    }

    /// <summary>
    /// A new request has status New, processType Normal and urgency Normal, with empty lists.
    /// planing stays null until it is set.
    /// </summary>
    public class ERequest
    {
        public int id { get; set; }
        /// <summary>
        /// code is an int while employerCode is text, so the two are not interchangeable.
        /// </summary>
        public int code { get; set; }
        public int beReturned { get; set; }
        public bool active { get; set; }
        public statusRequest status { get; set; }
        public EContract contract { get; set; }
        public ESupervisor supervisor { get; set; }
        public EUser transfereeUser { get; set; }
        public string employerCode { get; set; }
        public processType processType { get; set; }
        public urgency urgency { get; set; }
        public string licenseCode { get; set; }
        public int number { get; set; }
        public string enterDate { get; set; }
        public string authorizedDate { get; set; }
        public string finishDate { get; set; }
        public bool statusSEndToEmployer { get; set; }
        public string descriptionRequest { get; set; }
        public long mapNumber { get; set; }
        public int costCenter { get; set; }
        public string materialCode { get; set; }
        public int priorityNumber { get; set; }
        public int priorityTiming { get; set; }
        public EPlaning planing { get; set; }
        /// <summary>
        /// Each EActivity has its own request reference back to its request. Adding an activity
        /// here does not set that reference.
        /// </summary>
        public List<EActivity> activity { get; set; } = new List<EActivity>();
        public List<EDescriptionParaph> description { get; set; } = new List<EDescriptionParaph>();
        public List<EAtachFile> relativeFiles { get; set; } = new List<EAtachFile>();
    }

    /// <summary>A request as the lists show it, with its progress in percent of its done activities.</summary>
    public class ERequestTravel : ERequest
    {
        public int Progress { get; set; }
    }

    /// <summary>
    /// activityType starts at 0, which no member of that enum names because its members begin at 1.
    /// status starts as New. Setting prerequisiteSet does not change prerequisite, and changing
    /// prerequisite does not change prerequisiteSet.
    /// </summary>
    public class EActivity
    {
        public int id { get; set; }
        public activityType activityType { get; set; }
        public activityStatus status { get; set; }
        public int priority { get; set; }
        public string requireDate { get; set; }
        public bool prerequisiteSet { get; set; }
        public ERequest request { get; set; }
        public EUser applicant { get; set; }
        public EWorkShop workshop { get; set; }
        public EBuyService buyService { get; set; }
        /// <summary>
        /// The materials of this activity. Each EMaterial also points back through its own activity
        /// property, which must be set separately.
        /// </summary>
        public List<EMaterial> material { get; set; } = new List<EMaterial>();
        public List<EActivity> prerequisite { get; set; } = new List<EActivity>();
    }

    /// <summary>
    /// jobAction, executor and hourlyForecast belong to the workshop itself. Each EActionWorkshop
    /// in action carries its own job, person and hours, and nothing here sums them. status starts
    /// as New.
    /// </summary>
    public class EWorkShop
    {
        public int id { get; set; }
        public EJob jobAction { get; set; }
        public EPersonel executor { get; set; }
        public int hourlyForecast { get; set; }
        public string toolDescription { get; set; }
        public string activityStatment { get; set; }
        public int priority { get; set; }
        public workshopStatus status { get; set; }
        public List<EActionWorkshop> action { get; set; } = new List<EActionWorkshop>();
    }

    public class EActionWorkshop
    {
        public int id { get; set; }
        public string doneDate { get; set; }
        public EJob jobActionDone { get; set; }
        public EPersonel executorDone { get; set; }
        public string descriptionDone { get; set; }
        public int hourlyDone { get; set; }
    }

    /// <summary>
    /// status starts at None. The amount, forecastAmount, totalAmount and transportAmount values
    /// are independent, and nothing here derives one from another. transferee is an EUser here but
    /// a string on EBuyService.
    /// </summary>
    public class EMaterial
    {
        public int id { get; set; }
        public EActivity activity { get; set; }
        public EConsumerItem consumerItem { get; set; }
        public string technicalDescription { get; set; }
        public int number { get; set; }
        public string unit { get; set; }
        public bool employerSupply { get; set; }
        public ESupplyCategory supplyPlaceCategory { get; set; }
        public ESupplyPlace supplyPlace { get; set; }
        public EAtachFile picture { get; set; }
        public MaterialStatus status { get; set; }
        public long amount { get; set; }
        public long forecastAmount { get; set; }
        public string paymentMethod { get; set; }
        public string issueRemittanceDate { get; set; }
        public string confirmRemittanceDate { get; set; }
        public string supplyDate { get; set; }
        public long totalAmount { get; set; }
        public long transportAmount { get; set; }
        public string factorNo { get; set; }
        public bool costLocation { get; set; }
        public bool payOk { get; set; }
        public string payDate { get; set; }
        public string deliveryDate { get; set; }
        public EUser transferee { get; set; }
        public List<EDescriptionParaph> description { get; set; } = new List<EDescriptionParaph>();
    }

    /// <summary>
    /// status starts at BuyServiceToApplicant and transportDevice at Pickup. supplyPlace and
    /// donePlace are separate references that may point to different places.
    /// </summary>
    public class EBuyService
    {
        public int id { get; set; }
        public BuyServiceStatus status { get; set; }
        public string technicalDescription { get; set; }
        public int no { get; set; }
        public string unit { get; set; }
        public string requiredDate { get; set; }
        public EUser aplicant { get; set; }
        public ESupplyCategory supplyPlaceCategory { get; set; }
        public ESupplyPlace supplyPlace { get; set; }
        public ESupplyPlace donePlace { get; set; }
        public EAtachFile picture { get; set; }
        public long forecastAmount { get; set; }
        public string paymentMethod { get; set; }
        public string issueRemittanceDate { get; set; }
        public string confirmRemittanceDate { get; set; }
        public transportDevice transportDevice { get; set; }
        public string transportDeviceNumber { get; set; }
        public string driverName { get; set; }
        public string driverTel { get; set; }
        public long sendAmount { get; set; }
        public string contractDate { get; set; }
        public long costContract { get; set; }
        public string noContract { get; set; }
        public bool costLocation { get; set; }
        public int exitPermitNumber { get; set; }
        public long finalAmount { get; set; }
        public string transferee { get; set; }
        public string doneDate { get; set; }
        public string deliveryDate { get; set; }
        public string description { get; set; }
    }

    /// <summary>
    /// Each count is set on its own. Nothing here checks how they relate to one another.
    /// </summary>
    public class EDailyOperation
    {
        public int id { get; set; }
        public EPersonel personel { get; set; }
        public string date { get; set; }
        public int defult { get; set; }
        public int absent { get; set; }
        public int vacation { get; set; }
        public int overtime { get; set; }
        public int disposal { get; set; }
        public int present { get; set; }
    }

    public class ECalendar
    {
        public int id { get; set; }
        public string date { get; set; }
        /// <summary>
        /// A byte, so it holds 0..255.
        /// </summary>
        public byte time { get; set; }
    }
}
