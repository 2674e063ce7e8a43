/*
 * Holds eight car-type image file names in a fixed order as a static list; no car type ID or code
 * is stored alongside them.
 */
using System.Collections.Generic;

namespace BelviZa.Helpers.NorlelorRelated.Constant
{
    public class CarTypeImage
    {
        public CarTypeImage()
        {
        }
        public static List<string> CarTypeImageList = new List<string>
        {
            "CompactBudget.png",
            "BudgetSedan.png",
            "PSaloon.png",
            "compactbudgetresize.png",
            "StandardMpv.png",
            "PremiumMpv.png",
            "AlphardVellfire.png",
            "Van.png",
        };
    }
}
