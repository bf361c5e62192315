using System;
using System.Collections.Generic;
using EntityLayer;
using EntityLayer.Definitions;

namespace BusinessLogicLayer
{
    public class BMaterial
    {
        public List<EActivity> readMaterialAll(pageType page) { throw new NotImplementedException(); }
        public Result addMaterials(List<int> requestIds, EActivity activity, int userId) { throw new NotImplementedException(); }
        public Result editMaterials(EActivity activity, int requestId, int userId) { throw new NotImplementedException(); }
        public Result deleteMaterials(List<EMaterial> materials, int userId) { throw new NotImplementedException(); }
        public Result addStoreMaterials(EActivity activity, int userId) { throw new NotImplementedException(); }
        public Result updateIsMaterial(int materialId, long amount, MaterialStatus status, int userId) { throw new NotImplementedException(); }
        public Result reciveFromPlace(EMaterial material) { throw new NotImplementedException(); }
        public Result deliveryMaterials(List<int> activityIds, int transfereePersonelId, int userId) { throw new NotImplementedException(); }
        public Result submitRemittance(int materialId, int supplyPlaceId, long forecastAmount, string paymentMethod, int userId) { throw new NotImplementedException(); }
        public Result confirmRemittance(int materialId, bool confirm, string description, int userId) { throw new NotImplementedException(); }
    }
}
