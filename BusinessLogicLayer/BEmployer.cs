using System;
using System.Collections.Generic;
using EntityLayer;

namespace BusinessLogicLayer
{
    public class BEmployer
    {
        public List<EEmployer> readAll() { throw new NotImplementedException(); }
        public Result create(EEmployer employer) { throw new NotImplementedException(); }
        public Result editEmployer(EEmployer employer) { throw new NotImplementedException(); }
        public Result addSupervisor(ESupervisor supervisor, int employerId) { throw new NotImplementedException(); }
        public Result editSupervisor(ESupervisor supervisor, int employerId) { throw new NotImplementedException(); }
    }
}
