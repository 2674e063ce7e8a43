/*
 * Bundles the car type and payment option lists; neither list is created here, so both start null.
 */
using System.Collections.Generic;

namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
    public class BookingPreDefinedInfo
    {
        public List<CarTypeViewModel> CarTypeList { get; set; }
        public List<PaymentOptionViewModel> PaymentOptionList { get; set; }

    }
}
