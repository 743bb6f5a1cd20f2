/*
 * Row for a car card: the series name, installed and possible performance values, a win rate, an
 * upgrade percent, and a SnapshotLoader from CareerCompany_MyCars that can supply a rendered
 * picture of the car. GetImage asks the loader on every call. The card therefore switches from the
 * default sprite to the snapshot once the loader reports its texture ready, and GetBool exposes
 * that same readiness.
 */
using System.Collections.Generic; // List

using UnityEngine;
using CareerCompany_MyCars = DORNEMEX.UI.Screens.CareerCompany_MyCars;

using DORNEMEX.UI.Screens;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class CarInfoCardDataElement : AMachListDataElement
    {
        // #####
        // member data
        // #####
        string m_series_name;
        Sprite m_default_car_image;
        float m_upgrade_percent;
        
        int m_total_installed_performance;
        int m_max_installed_performance;
        int m_max_possible_performance;
        float m_win_rate;

        /// <summary>
        /// Kept by reference and queried on each GetImage and GetBool call. Neither method checks
        /// it for null.
        /// </summary>
        CareerCompany_MyCars.SnapshotLoader m_snapshot_loader;

        // #####
        // public methods
        // #####
        public CarInfoCardDataElement(string series_name, Sprite default_car_image, float upgrade_percent, int total_installed, int max_installed, int max_possible, float win_rate, CareerCompany_MyCars.SnapshotLoader snapshot_loader)
        {
            init(series_name, default_car_image, upgrade_percent, total_installed, max_installed, max_possible, win_rate, snapshot_loader);
        }

        private void init(string series_name, Sprite default_car_image, float upgrade_percent, int total_installed, int max_installed, int max_possible, float win_rate, CareerCompany_MyCars.SnapshotLoader snapshot_loader)
        {
            m_series_name = series_name;
            m_default_car_image = default_car_image;
            m_upgrade_percent = upgrade_percent;
            m_total_installed_performance = total_installed;
            m_max_installed_performance = max_installed;
            m_max_possible_performance = max_possible;
            m_win_rate = win_rate;
            m_snapshot_loader = snapshot_loader;
        }

        public override string GetId()
        {
            return (m_series_name);
        }

        public override string GetLabel()
        {
            return (m_series_name);
        }

        public override Sprite GetImage()
        {
            // Checked per call rather than cached, so a view that keeps reading this slot picks up
            // the snapshot as soon as it is ready.
            if (m_snapshot_loader.isTextureReady)
            {
                return m_snapshot_loader.GetSprite();
            }
            else return m_default_car_image;
        }

        /// <summary>
        /// The int slots follow constructor order: total installed, max installed, then max
        /// possible performance.
        /// </summary>
        public override int GetInt()
        {
            return (m_total_installed_performance);
        }

        public override int GetInt2()
        {
            return (m_max_installed_performance);
        }

        public override int GetInt3()
        {
            return (m_max_possible_performance);
        }

        /// <summary>
        /// The float slots run opposite to constructor order: win rate is GetFloat and upgrade
        /// percent is GetFloat2.
        /// </summary>
        public override float GetFloat()
        {
            return (m_win_rate);
        }

        public override float GetFloat2()
        {
            return (m_upgrade_percent);
        }

        public override bool GetBool()
        {
            return (m_snapshot_loader.isTextureReady);
        }
    }
}
