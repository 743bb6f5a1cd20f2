/*
 * Adapts a CarList to ICarPassportListSupplier through explicit interface members. Passports and
 * the racing-car count are only reachable through the interface, and car indices go straight to
 * the list.
 */
using UnityEngine;
using DORNEMEX.GameState;

namespace DORNEMEX.Game
{
    public class RaceCarPassportListSupplier : ICarPassportListSupplier
    {
        CarList m_car_list;

        CarPassport ICarPassportListSupplier.GetPassport(int car)
        {
            return m_car_list[car].passport;
        }

        int ICarPassportListSupplier.GetRacingCarCount()
        {
            return m_car_list.GetRacingCarCount();
        }

        public RaceCarPassportListSupplier(CarList car_list)
        {
            m_car_list = car_list;
        }
    }
}
