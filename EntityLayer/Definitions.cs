namespace EntityLayer.Definitions
{
    public enum userType { SystemAdmin, Admin, User, customer, customerRemittance, admin = Admin, user = User }

    // all lists the requests of every contract and status (WindowAddNewRequest reads it).
    public enum pageType { allOpen, Recieved, Prepare, Propration, Run, BuyService, Material, cost, all = 14 }

    // Values run 0..n-1 without gaps: WindowManageRequestStatusChange casts the combo index back.
    public enum statusRequest
    {
        New, Builded, WaitForPlaning, PriorityPlaning, Reject, OnTheSuspention, WaitForPreparation, InPreparation,
        Locked, ReturnFromQualityControl, ReadyToSendToEmployer, InProccess, SendToEmployer
    }

    // The reception combo saves 1 (build) and 2 (repair); both stand in the main window's filter list.
    public enum processType { Normal, EmergentInTheFactory, EmergentOutOfFactory, ساخت = EmergentInTheFactory, تعمیر = EmergentOutOfFactory }

    // The reception combo saves 1..4 (N, U, H, E); Normal is 0.
    public enum urgency { Normal, A, B, C, D }

    public enum fileGroup { Standerd, MAP, PIECE_BEFORE, PIECE_DURING, PIECE_AFTER, Picture, RightLeter, analysePath, مستندات = MAP, عکس = Picture }

    public enum activityType
    {
        workShop = 1, Meterial, MeterialConsume, BuyService, PlaningBuyService,
        workshop = workShop, اجرایی = workShop, materialANDpart = Meterial, پزشی = Meterial,
        materialConsuming = MeterialConsume, service = BuyService, تامین = BuyService
    }

    public enum activityStatus { New, Preparated, Suspended, Done, Canceled }

    public enum workshopStatus { New, InProccess, Done }

    public enum BuyServiceStatus
    {
        BuyServiceToApplicant, BuyServiceToManager, CanceledAfterRemittance, WaitToSendBuyServiceToPlace, SendToPlace,
        ReciveAfterSendToPlace, Done, Canceled
    }

    // 0 is none of the statuses the material tab tests, so a blank EMaterial enables nothing.
    public enum MaterialStatus
    {
        None, WaitToStatusAndWaitForRemittance, WaitToRemittance, ToManager, WaitForRentmancCancel, WaitForRentmance,
        InSupplyPlace, InStore, ReciveAfterCancel, Canceled, Done,
        store = InStore, exportingorder = WaitToRemittance, stay = Canceled
    }

    public enum transportDevice { Pickup, Truck, Trailer, Van, Car }
}
