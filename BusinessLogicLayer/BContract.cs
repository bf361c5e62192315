using System;
using System.Collections.Generic;
using EntityLayer;

namespace BusinessLogicLayer
{
    public class BContract
    {
        public List<EContract> readAll() { throw new NotImplementedException(); }
        public Result addContract(EContract contract, int employerId) { throw new NotImplementedException(); }
        public int getLastRequestCode(int contractId) { throw new NotImplementedException(); }
        public int getLastReturnRequestCode(int requestId) { throw new NotImplementedException(); }
        public List<ESupervisor> readAllSupervisorsByContractId(int contractId) { throw new NotImplementedException(); }
    }
}
