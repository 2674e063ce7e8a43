/*
 * Defines three booking types as static instances: regular ride, airport transfer, and a booking
 * the driver creates. It gathers them in BookingTypeList in that order. The list is built from the
 * fields above it and relies on static initializers running top to bottom.
 */
using System.Collections.Generic;
using BelviZa.Helpers.NorlelorRelated.ApiModel;

namespace BelviZa.Helpers.NorlelorRelated.Constant
{
    public class BookingTypeConstant
    {
        public BookingTypeConstant()
        {
        }

        public static BookingTypeViewModel BT01 = new BookingTypeViewModel()
        {
            Code = "BT01",
            Name = "Regular Ride",
            Description = "Regular Booking",
        };

        public static BookingTypeViewModel BT02 = new BookingTypeViewModel()
        {
            Code = "BT02",
            Name = "Airport Transfer",
            Description = "Airport Booking",
        };

        public static BookingTypeViewModel BT03 = new BookingTypeViewModel()
        {
            Code = "BT03",
            Name = "Driver Booking",
            Description = "Booking created by driver",
        };

        public static List<BookingTypeViewModel> BookingTypeList = new List<BookingTypeViewModel>
        {
            BT01,
            BT02,
            BT03,
        };

    }
}
