using System;
using System.Collections.Generic;
using EntityLayer;
using EntityLayer.Definitions;

namespace BusinessLogicLayer
{
    public class BWorkshop
    {
        /// <summary>A workshop activity for each request.</summary>
        public Result addActivityWorkshop(List<int> requestIds, EActivity activity, int userId)
        {
            EWorkShop w = activity.workshop;
            if (w.jobAction == null || w.jobAction.id == 0)
                return Db.Fail("فعالیت کارگاهی را انتخاب کنید");
            return Db.Run("فعالیت کارگاهی برای " + requestIds.Count + " درخواست ثبت شد", (c, t) =>
            {
                foreach (int requestId in requestIds)
                    Db.Exec(c, t, "INSERT INTO workshop (activity_id, job_action_id, executor_id, hourly_forecast, tool_description, activity_statment) VALUES ($1, $2, $3, $4, $5, $6)",
                        BActivity.insert(c, t, requestId, activityType.workShop, null, userId), w.jobAction.id, w.executor?.id, w.hourlyForecast, w.toolDescription ?? "", w.activityStatment ?? "");
            });
        }

        /// <summary>The edit carries no activity id; the workshop is found by its own id.</summary>
        public Result editActivityWorkshop(EActivity activity)
        {
            EWorkShop w = activity.workshop;
            if (w.jobAction == null || w.jobAction.id == 0)
                return Db.Fail("فعالیت کارگاهی را انتخاب کنید");
            return Db.Execute("UPDATE workshop SET job_action_id = $2, executor_id = $3, hourly_forecast = $4, tool_description = $5, activity_statment = $6 WHERE id = $1",
                w.id, w.jobAction.id, w.executor?.id, w.hourlyForecast, w.toolDescription ?? "", w.activityStatment ?? "") == 1
                ? Db.Ok("فعالیت کارگاهی ویرایش شد") : Db.Fail("فعالیت کارگاهی پیدا نشد");
        }
        public int readSumActionInDate(string date) { throw new NotImplementedException(); }
        public Result addActionWorkshop(EActionWorkshop action, bool isFinal, int userId) { throw new NotImplementedException(); }
    }
}
