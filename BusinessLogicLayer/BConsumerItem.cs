using System;
using System.Collections.Generic;
using EntityLayer;

namespace BusinessLogicLayer
{
    public class BConsumerItem
    {
        public List<EConsumerItemCategory> readConsumerCategoryAll() { throw new NotImplementedException(); }
        public List<EConsumerItem> readConsumerAll() { throw new NotImplementedException(); }
        public Result addConsumerCategory(string name, int parentId) { throw new NotImplementedException(); }
        public Result editConsumerCategory(string name, int categoryId) { throw new NotImplementedException(); }
        public Result addConsumerItem(EConsumerItem item) { throw new NotImplementedException(); }
        public Result editConsumerItem(EConsumerItem item) { throw new NotImplementedException(); }
    }
}
