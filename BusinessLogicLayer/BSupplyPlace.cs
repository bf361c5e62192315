using System;
using System.Collections.Generic;
using EntityLayer;

namespace BusinessLogicLayer
{
    public class BSupplyPlace
    {
        public List<ESupplyCategory> readAllCategory() { throw new NotImplementedException(); }
        public List<ESupplyPlace> readAllSupplyPlace() { throw new NotImplementedException(); }
        public Result addSupplyPlace(ESupplyPlace place, List<int> categoryIds) { throw new NotImplementedException(); }
        public Result editSupplyPlace(ESupplyPlace place, List<int> categoryIds) { throw new NotImplementedException(); }
        public Result addCategory(ESupplyCategory category) { throw new NotImplementedException(); }
        public Result editCategory(ESupplyCategory category) { throw new NotImplementedException(); }
    }
}
