namespace FenlaTra
{
    /// <summary>
    /// Row model for the request grid, projected from ERequestTravel in MainWindow.showRequest.
    /// isChecked is bound two-way to the row's check box.
    /// </summary>
    public class tempRequest
    {
        public int id { get; set; }
        public int row { get; set; }
        public string code { get; set; }
        public string status { get; set; }
        public string employerCode { get; set; }
        public string description { get; set; }
        public string processType { get; set; }
        public string urgency { get; set; }
        public string contractCode { get; set; }
        public string employer { get; set; }
        public string umber { get; set; }
        public string mapnumber { get; set; }
        public string materialCode { get; set; }
        public string licenseCode { get; set; }
        public string costCenter { get; set; }
        public string enter { get; set; }
        public string transtree { get; set; }
        public int priority { get; set; }
        public int Progress { get; set; }
        public bool isChecked { get; set; }
    }
}
