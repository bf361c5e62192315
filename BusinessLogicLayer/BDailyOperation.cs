using System;
using System.Collections.Generic;
using EntityLayer;

namespace BusinessLogicLayer
{
    public class BDailyOperation
    {
        public int readDayHourly(string date) { throw new NotImplementedException(); }
        public List<ECalendar> readCalendar() { throw new NotImplementedException(); }
        public Result calendarDaySet(ECalendar day) { throw new NotImplementedException(); }
        public string readLastDate() { throw new NotImplementedException(); }
        public List<EDailyOperation> readDailyOperation(string from, string until) { throw new NotImplementedException(); }
        public Result createDailyOperation(string date) { throw new NotImplementedException(); }
        public Result updateDailyOperation(EDailyOperation operation) { throw new NotImplementedException(); }
    }
}
