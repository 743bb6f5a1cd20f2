/*
 * Simple mutable pair of a car part's info and an integer price; the empty constructor leaves info
 * null and price zero.
 */
namespace DORNEMEX
{
    public class CarPartSeriesInfo
    {
        public CarPartInfo info;
        public int price;

        public CarPartSeriesInfo()
        {
        }

        public CarPartSeriesInfo(CarPartInfo car_part_info, int p)
        {
            info = car_part_info;
            price = p;
        }
    }
}
