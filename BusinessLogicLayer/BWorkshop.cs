/*
 * Creates workshop activities for requests and logs worked hours against them. Adding makes an
 * activity row through BActivity.insert and a workshop row for each request, all in one
 * transaction. Logging finds the open workshop of an activity, copies its data into
 * action_workshop, adds the hours to the executor's daily_operation row and updates the workshop
 * status. A final report also closes the activity. When none of the request's workshops is left
 * open, it moves the request from in progress to ready to send to the employer.
 */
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
                // All requests share one transaction, so one failing insert rolls back every one.
                // An empty list commits nothing and still reports a count of 0.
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
            // Only workshop columns change; the activity row is not touched.
            return Db.Execute("UPDATE workshop SET job_action_id = $2, executor_id = $3, hourly_forecast = $4, tool_description = $5, activity_statment = $6 WHERE id = $1",
                w.id, w.jobAction.id, w.executor?.id, w.hourlyForecast, w.toolDescription ?? "", w.activityStatment ?? "") == 1
                ? Db.Ok("فعالیت کارگاهی ویرایش شد") : Db.Fail("فعالیت کارگاهی پیدا نشد");
        }
        /// <summary>The hours logged on the date.</summary>
        public int readSumActionInDate(string date) =>
            Convert.ToInt32(Db.Scalar("SELECT coalesce(sum(hourly_done), 0) FROM action_workshop WHERE done_date = $1", date));

        /// <summary>
        /// Logs hours on the workshop of the activity that action.id names, and on the executor's day.
        /// A final report closes the workshop; when none of the request's workshops is open, the request
        /// is ready to go back to the employer.
        /// </summary>
        public Result addActionWorkshop(EActionWorkshop action, bool isFinal, int userId) =>
            Db.Run(isFinal ? "گزارش پایانی ثبت شد و فعالیت بسته شد" : action.hourlyDone + " نفرساعت ثبت شد", (c, t) =>
            {
                // No open workshop gives null, and the throw rolls back the whole log. If several
                // are open, the first row returned is used.
                object workshop = Db.Value(c, t, "SELECT id FROM workshop WHERE activity_id = $1 AND status <> $2", action.id, (int)workshopStatus.Done)
                    ?? throw new InvalidOperationException("فعالیت کارگاهی باز پیدا نشد");
                // The row is copied from the workshop. coalesce(NULLIF($3, 0), …) falls back to
                // the workshop's own job action when none is sent, e.g. a null jobActionDone gives
                // 0, then NULL, then the workshop's job_action_id.
                Db.Exec(c, t, "INSERT INTO action_workshop (workshop_id, done_date, job_action_id, executor_id, description_done, hourly_done, user_id) " +
                    "SELECT id, $2, coalesce(NULLIF($3, 0), job_action_id), $4, $5, $6, $7 FROM workshop WHERE id = $1",
                    workshop, action.doneDate, action.jobActionDone?.id ?? 0, action.executorDone?.id, action.descriptionDone ?? "", action.hourlyDone, userId);
                // With no executor the id is 0. If no row exists for that person and date, nothing
                // is updated and no error is raised.
                Db.Exec(c, t, "UPDATE daily_operation SET present = present + $3 WHERE personel_id = $1 AND date = $2", action.executorDone?.id ?? 0, action.doneDate, action.hourlyDone);
                // A non-final report sets the workshop to in progress.
                Db.Exec(c, t, "UPDATE workshop SET status = $2 WHERE id = $1", workshop, (int)(isFinal ? workshopStatus.Done : workshopStatus.InProccess));
                if (!isFinal)
                    return;
                Db.Exec(c, t, "UPDATE activity SET status = $2 WHERE id = $1", action.id, (int)activityStatus.Done);
                // The request moves only while it is InProccess and no workshop of any of its
                // activities is still not Done. The workshop closed above already counts as Done
                // because the update runs in the same transaction.
                Db.Exec(c, t, "UPDATE request SET status = $2 WHERE id = (SELECT request_id FROM activity WHERE id = $1) AND status = $3 AND NOT EXISTS " +
                    "(SELECT 1 FROM activity a JOIN workshop w ON w.activity_id = a.id WHERE a.request_id = request.id AND w.status <> $4)",
                    action.id, (int)statusRequest.ReadyToSendToEmployer, (int)statusRequest.InProccess, (int)workshopStatus.Done);
            });
    }
}
