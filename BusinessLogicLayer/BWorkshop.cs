using System;
using System.Collections.Generic;
using EntityLayer;

namespace BusinessLogicLayer
{
    public class BWorkshop
    {
        public Result addActivityWorkshop(List<int> requestIds, EActivity activity, int userId) { throw new NotImplementedException(); }
        public Result editActivityWorkshop(EActivity activity) { throw new NotImplementedException(); }
        public int readSumActionInDate(string date) { throw new NotImplementedException(); }
        public Result addActionWorkshop(EActionWorkshop action, bool isFinal, int userId) { throw new NotImplementedException(); }
    }
}
