using System;
using System.Collections.Generic;
using EntityLayer;
using EntityLayer.Definitions;
using Stimulsoft.Report;

namespace BusinessLogicLayer
{
    public class BActivity
    {
        public List<EActivity> readAll(pageType page) { throw new NotImplementedException(); }
        public Result updatePreparated(int requestId, int userId) { throw new NotImplementedException(); }
        public Result updateSuspension(int activityId, int userId, int suspensionId) { throw new NotImplementedException(); }
        public Result updateDeSuspension(int activityId, int userId) { throw new NotImplementedException(); }
        public Result updateActivityPreequist(int activityId, List<int> prerequisiteIds) { throw new NotImplementedException(); }
        public List<EActionWorkshop> readActionWorkshop(int activityId) { throw new NotImplementedException(); }
        public StiReport reportActivity() { throw new NotImplementedException(); }
    }
}
