using System;
using System.Collections.Generic;
using EntityLayer;
using EntityLayer.Definitions;

namespace BusinessLogicLayer
{
    public class BRequest
    {
        public List<ERequestTravel> readAll(pageType page, int userId) { throw new NotImplementedException(); }
        public ERequest readById(int id) { throw new NotImplementedException(); }
        public List<ESupplyPlace> readSupplyPlace() { throw new NotImplementedException(); }
        public Result addRequest(ERequest request, int userId, int contractId, int transfereeUserId) { throw new NotImplementedException(); }
        public Result updateRequestEditRecive(ERequest request, int userId, int contractId, int transfereeUserId) { throw new NotImplementedException(); }
        public Result updateRequest(ERequest request, int userId) { throw new NotImplementedException(); }
        public Result updateRequestEditStatus(int requestId, statusRequest status, int userId) { throw new NotImplementedException(); }
        public Result updateSavePriority(int liquity, int volume, int priority, int requestId, int userId) { throw new NotImplementedException(); }
        public Result updateCommitAmount(string commitmentDate, int amount, int requestId, int userId) { throw new NotImplementedException(); }
        public Result updateSavePlaning(int requestId, int preparerUserId, int userId) { throw new NotImplementedException(); }
        public Result updateSuspension(int requestId, int userId, int suspensionId) { throw new NotImplementedException(); }
        public Result updateDeSuspension(int requestId, int userId) { throw new NotImplementedException(); }
        public Result updateReadySendToEmployerRequest(int requestId, int userId, string note) { throw new NotImplementedException(); }
        public Result uoloadFile(List<EAtachFile> files, int requestId) { throw new NotImplementedException(); }
        public Result deleteFile(List<EAtachFile> files) { throw new NotImplementedException(); }
        public Result addDescription(int requestId, int userId, string text, string stage) { throw new NotImplementedException(); }
        public Result updateAnalys(int statusAnalys, long amount, List<EAtachFile> files, int requestId, int userId) { throw new NotImplementedException(); }
    }
}
