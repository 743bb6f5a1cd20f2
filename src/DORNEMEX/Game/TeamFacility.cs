/*
 * Manages one team's car-building facility: the bays, the parts each bay owns or can buy, and the
 * work plans that assign owned parts to departments. The constructor loads league static data, and
 * ConfigureFacility (or NotifyLoad) then fills the serializable Data, which every other method
 * reads through m_data.teamBays[bay_idx]. A purchase appends both an owned part and a matching
 * work plan, and a sale removes both. Assigning a plan to a department is what makes a part count
 * as installed. Prices start from the static series price, less a brand discount and a
 * facility-manager saving. Repair costs and sell prices are derived from that price and the part's
 * condition.
 */
using System;
using System.Collections.Generic;
using DORNEMEX.GameState;
using DORNEMEX.Types;
using UnityEngine;

namespace DORNEMEX.Game
{
    public class TeamFacility
    {
        /// <summary>
        /// Serializable save state. It is returned as-is by GetSaveData and replaced wholesale by
        /// NotifyLoad, so any field added here is persisted with it.
        /// </summary>
        [Serializable]
        public class Data
        {
            /// <summary>
            /// Set only at the end of config_facility. Until then teamBays is null.
            /// </summary>
            public bool configured;
            public int bayCap;
            /// <summary>
            /// Written as BAY_MAX by config_facility.
            /// </summary>
            public int chassisCountMax;
            /// <summary>
            /// One entry per bay. config_facility creates exactly one, the player's.
            /// </summary>
            public TeamBay[] teamBays;
        }

        /// <summary>
        /// Bay limit reported by GetBayCountMax. config_facility builds exactly this many bays.
        /// </summary>
        const int BAY_MAX = 1;
        /// <summary>
        /// Index of the player's bay in teamBays. It is the only bay config_facility creates.
        /// </summary>
        const int PLAYER_BAY = 0;

        /// <summary>
        /// Persistent per-save state. It is null after a failed NotifyLoad.
        /// </summary>
        Data                    m_data;
        /// <summary>
        /// League tables used for price lookups. They are fixed at construction, even though some
        /// other methods read the current league instead.
        /// </summary>
        StaticTeamFacilityData  m_static_data;

        //-------------------------------------------------------------------
        void init_static_data(LeagueId league)
        {
            // Loads the price data for the league given to the constructor. All cost calculations
            // that take m_static_data depend on it.
            m_static_data = TeamDataLibrary.GetStaticDataByLeague(league);
        }

        //-------------------------------------------------------------------
        PersonaId get_player_persona_id()
        {
            // The player's bay always belongs to the career persona.
            return PersonaId.CAREER_PERSONA_ID;
        }

        //-------------------------------------------------------------------
        static TeamDepartment find_department(TeamDepartment[] departments, TeamDepartmentType department_type)
        {
            // Returns the first department of the given type, or null if the bay has none.
            return Array.Find(departments, (d) => d.type == department_type);
        }

        //-------------------------------------------------------------------
        static WorkPlanNode find_work_plan(WorkPlanNode[] work_plans, CarPartId car_part_id)
        {
            // Returns the first work plan for the part, or null. Each owned part is expected to
            // have exactly one plan.
            return Array.Find(work_plans, (wp) => (wp.carPartId == car_part_id));
        }

        //-------------------------------------------------------------------
        static CarPart find_installed_car_part_by_department(WorkPlanNode[] work_plans, CarPart[] car_parts, TeamDepartmentType department)
        {
            // A part counts as installed in a department only when its work plan is assigned
            // there. AssignCarPart keeps at most one such plan per department, so index 0 is that
            // part.
            WorkPlanNode[] work_plan_nodes = Array.FindAll(work_plans, (wp) => (wp.departmentType == department
                                                                              && wp.isAssigned));

            if (work_plan_nodes.Length == 0)
            {
                // An empty department yields null. Callers such as DegradePart and RepairPart
                // check for this, while GetInstalledCarParts puts the null into its list.
                return null;
            }

            // Returns null if the plan's part is not among the given parts.
            return find_car_part(car_parts, work_plan_nodes[0].carPartId);
        }

        //-------------------------------------------------------------------
        static List<CarPart> find_car_part_by_department(CarPart[] car_parts, TeamDepartmentType department)
        {
            List<CarPart> list = new List<CarPart>();

            for (int i = 0; i < car_parts.Length; ++i)
            {
                CarPart cp = car_parts[i];
                if (cp.GetPartType() == department)
                {
                    list.Add(cp);
                }
            }

            return list;
        }

        //-------------------------------------------------------------------
        static CarPart find_car_part(CarPart[] car_parts, CarPartId car_part_id)
        {
            // Linear search by id. It returns null when no part matches.
            return Array.Find(car_parts, (cp) => (cp.id == car_part_id));
        }

        //-------------------------------------------------------------------
        void apply_work(int bay_idx, TeamDepartmentType department_type, int adjust_amt)
        {
            TeamBay bay = m_data.teamBays[bay_idx];
            TeamChassis c = bay.GetTeamChassis();

            // The bay must contain a department of this type; otherwise cd is null and reading
            // cd.type throws.
            TeamDepartment cd = find_department(bay.departments, department_type);
            switch (cd.type)
            {
                case TeamDepartmentType.TDT_CHASSIS:    c.chassis    += adjust_amt; break;
                case TeamDepartmentType.TDT_ENGINE:     c.engine     += adjust_amt; break;
                case TeamDepartmentType.TDT_SUSPENSION: c.suspension += adjust_amt; break;
                case TeamDepartmentType.TDT_TIRES:      c.tires      += adjust_amt; break;
                case TeamDepartmentType.TDT_WINGS:      c.wings      += adjust_amt; break;
            }

            // The flag is cleared for every department type, even one the switch does not handle.
            c.needsRepairs = false;
        }

        //-------------------------------------------------------------------
        void add_new_part(TeamBay bay, CarPartId car_part_id)
        {
            // The part comes from the bay's purchasable pool, so cp is null when the id is not in
            // it.
            CarPart cp = find_car_part(bay.purchasableParts, car_part_id);

            // Arrays are grown by copying into a new array one longer; the new part goes last.
            CarPart[] nop = new CarPart[bay.ownedParts.Length + 1];

            for (int i = 0; i < bay.ownedParts.Length; ++i)
            {
                nop[i] = bay.ownedParts[i];
            }

            nop[nop.Length - 1] = cp;

            bay.ownedParts = nop;

            // The pool is regenerated only when it has become empty. Buying does not remove the
            // part from the pool here.
            if (bay.purchasableParts.Length == 0)
            {
                bay.purchasableParts = generate_purchasable_parts();
            }
        }

        //-------------------------------------------------------------------
        void add_new_work_plan(TeamBay bay, CarPartId car_part_id)
        {
            // New plans start unassigned with work not done. The department set here is
            // overwritten when AssignCarPart installs the part.
            WorkPlanNode wpn = new WorkPlanNode(car_part_id, false, false, TeamDepartmentType.TDT_CHASSIS);

            WorkPlanNode[] new_work_plans = new WorkPlanNode[bay.workPlans.Length + 1];

            for (int i = 0; i < bay.workPlans.Length; ++i)
            {
                new_work_plans[i] = bay.workPlans[i];
            }

            new_work_plans[new_work_plans.Length - 1] = wpn;

            bay.workPlans = new_work_plans;
        }

        //-------------------------------------------------------------------
        static int calc_purchase_cost(CarPart car_part, StaticTeamFacilityData static_data, CarPart[] owned_parts, float discount, CarPartBrand discount_brand)
        {
            CarPart cp = Array.Find(owned_parts, (p) => (p.id == car_part.id));
            if (cp != null)
            {
                return 0;
            }

            return calc_original_purchase_cost(car_part, static_data, discount, discount_brand);
        }

        //-------------------------------------------------------------------
        static int calc_original_purchase_cost(CarPart car_part, StaticTeamFacilityData static_data, float discount, CarPartBrand discount_brand)
        {
            // Null pool entries are skipped. A part with no series entry costs 0.
            CarPartSeriesInfo cpsi = Array.Find(static_data.carPartSeriesPool, (cps) => (cps != null && cps.info.id == car_part.id));

            if (cpsi != null)
            {
                // For example, a price of 1000 with savings of 300 gives 700. Savings above the
                // price clamp the result to 0 rather than going negative.
                int sa = calc_savings_amount(car_part, cpsi.price, discount, discount_brand);
                return DORNEMEXMath.iMax((cpsi.price - sa), 0);
            }

            return 0;
        }

        //-------------------------------------------------------------------
        static int calc_savings_amount(CarPart car_part, StaticTeamFacilityData static_data, float discount, CarPartBrand discount_brand)
        {
            CarPartSeriesInfo cpsi = Array.Find(static_data.carPartSeriesPool, (cps) => (cps != null && cps.info.id == car_part.id));

            if (cpsi != null)
            {
                return DORNEMEXMath.iMax(calc_savings_amount(car_part, cpsi.price, discount, discount_brand), 0);
            }

            return 0;
        }

        //-------------------------------------------------------------------
        static int calc_savings_amount(CarPart car_part, int price, float discount, CarPartBrand discount_brand)
        {
            // The brand discount applies only when the part's brand matches discount_brand.
            int discounted_saving = (car_part.GetBrand() == discount_brand) ? Mathf.RoundToInt(discount * (float)price) : 0;
                      
            // Reads the facility manager from global career state, so the saving depends on game
            // state outside this class.
            ICompanyManager fm  = GSProxy.gameState.GetCareerProgress().GetCompanyManagerTeam().GetManager(CompanyManagerType.FACILITY);
            // A cost factor of 0.9 gives mcm 0.1. With no facility manager, mcm is 0 and there is
            // no manager saving.
            float           mcm = (fm != null) ? (1.0f - fm.GetPartsCostFactor()) : 0.0f;
            // Example: a price of 1000, discount 0.2 on a matching brand and a cost factor of 0.9
            // gives 200 + 100 = 300 total savings.
            int             manager_saving = Mathf.RoundToInt(mcm * (float)price);

            return (discounted_saving + manager_saving);
        }

        //-------------------------------------------------------------------
        static CarPart[] generate_purchasable_parts()
        {
            // Always uses the current league, not the league the facility was constructed with.
            return TeamDataLibrary.GetCarPartPool(LeagueManager.GetCurrentLeagueId());
        }

        //-------------------------------------------------------------------
        bool has_car_part_completed_work(int bay_idx, CarPartId car_part_id)
        {
            // Parts without a work plan report no completed work.
            WorkPlanNode wpn = find_work_plan(m_data.teamBays[bay_idx].workPlans, car_part_id);
            if (wpn == null)
            {
                return false;
            }
            return wpn.workDone;
        }

        //-------------------------------------------------------------------
        static PurchasableCarPart convert_to_purchasable_car_part(CarPart                   car_part, 
                                                                  StaticTeamFacilityData    static_data, 
                                                                  CarPart[]                 owned_parts, 
                                                                  float                     discount, 
                                                                  CarPartBrand              discount_brand)
        {
            PurchasableCarPart pcp = new PurchasableCarPart()
            {
                carPart = new CarPartDisplay(car_part),
                purchaseCost = calc_purchase_cost(car_part, static_data, owned_parts, discount, discount_brand)
            };

            bool dis = (car_part.GetBrand() == discount_brand);
            // The display shows the discount percentage only for the discounted brand, matching
            // how calc_savings_amount applies it.
            pcp.discountPercentage = (dis ? discount : 0.0f);
            pcp.savingsAmount = calc_savings_amount(car_part, static_data, discount, discount_brand);

            return pcp;
        }

        //-------------------------------------------------------------------
        static PurchasableCarPart[] convert_to_purchasable_car_parts(CarPart[]                  car_parts, 
                                                                     StaticTeamFacilityData     static_data, 
                                                                     CarPart[]                  owned_parts,
                                                                     float                      discount,
                                                                     CarPartBrand               discount_brand)
        {
            PurchasableCarPart[] a = new PurchasableCarPart[car_parts.Length];

            for (int i = 0; i < car_parts.Length; ++i)
            {
                a[i] = convert_to_purchasable_car_part(car_parts[i], static_data, owned_parts, discount, discount_brand);
            }

            return a;
        }

        //-------------------------------------------------------------------
        PurchasableCarPart[] get_parts_to_purchase_by_type(int bay_idx, TeamDepartmentType department_type, float discount, CarPartBrand discount_brand)
        {
            // Filters the bay's purchasable pool to one department type and prices each part
            // against the bay's owned parts and m_static_data.
            CarPart[] ps = m_data.teamBays[bay_idx].purchasableParts;

            List<PurchasableCarPart> l = new List<PurchasableCarPart>();

            for (int i = 0; i < ps.Length; ++i)
            {
                if (ps[i].GetPartType() == department_type)
                {
                    l.Add(convert_to_purchasable_car_part(ps[i], m_static_data, m_data.teamBays[bay_idx].ownedParts, discount, discount_brand));
                }
            }

            return l.ToArray();
        }

        //-------------------------------------------------------------------
        bool league_chassis_has_wings(LeagueId league_id)
        {
            IChassisInfo lci = LeagueManager.GetChassisForLeague(league_id);
            // Whether the league's career chassis has a wing decides if the wings department
            // counts toward the performance totals.
            return lci.GetCareerData().HasWing();
        }

        //-------------------------------------------------------------------
        static TeamFacilityConfig create_player_owned_config(LeagueId league)
        {
            // The player config starts every department at the league's minimum part performance
            // and has no parts.
            TeamFacilityConfig cfg          = new TeamFacilityConfig();
                               cfg.engineChassisStart    = TeamDataLibrary.GetPartPerformanceMinimum(league);
                               cfg.chassisChassisStart   = TeamDataLibrary.GetPartPerformanceMinimum(league);
                               cfg.suspensionChassisStart= TeamDataLibrary.GetPartPerformanceMinimum(league);
                               cfg.tiresChassisStart     = TeamDataLibrary.GetPartPerformanceMinimum(league);
                               cfg.wingsChassisStart     = TeamDataLibrary.GetPartPerformanceMinimum(league);
                               cfg.carParts              = new CarPart[] { };
                               cfg.league                = league;
            return cfg;
        }

        //-------------------------------------------------------------------
        void config_facility(TeamFacilityConfig team_facility_config)
        {
            // Every bay gets one department of each of the five types, in a fixed order.
            TeamDepartment[]    departments                    = { new TeamDepartment(TeamDepartmentType.TDT_CHASSIS), 
                                                                   new TeamDepartment(TeamDepartmentType.TDT_ENGINE), 
                                                                   new TeamDepartment(TeamDepartmentType.TDT_SUSPENSION), 
                                                                   new TeamDepartment(TeamDepartmentType.TDT_TIRES), 
                                                                   new TeamDepartment(TeamDepartmentType.TDT_WINGS) };

            CarPart[]       car_parts                      = new CarPart[team_facility_config.carParts.Length];

            // Only the id is carried over; each configured part is rebuilt as a new CarPart from
            // that id.
            for (int j = 0; j < team_facility_config.carParts.Length; ++j)
            {
                CarPart cp = team_facility_config.carParts[j];
                car_parts[j] = new CarPart(cp.id);
            }

            WorkPlanNode[]  work_plans                     = new WorkPlanNode[car_parts.Length];

            // Each starting part gets one unassigned, not-done work plan. This is the owned-part
            // and work-plan pairing that SellPart and CreateBayWorkPlanDisplay rely on.
            for (int j = 0; j < car_parts.Length; ++j)
            {
                work_plans[j] = new WorkPlanNode(car_parts[j].id, false, false, TeamDepartmentType.TDT_ENGINE);
            }

            CarPart[] purchasable_parts                    = TeamDataLibrary.GetCarPartPool(team_facility_config.league);

            int carPartCap                                 = TeamDataLibrary.GetMaxCarPartCount(team_facility_config.league);

            // Replaces any existing bays with a single bay for the player persona.
            m_data.teamBays                                = new TeamBay[] { new TeamBay(get_player_persona_id(),
                                                                                         departments,
                                                                                         car_parts,
                                                                                         purchasable_parts,
                                                                                         work_plans,
                                                                                         carPartCap) };
            m_data.chassisCountMax                         = BAY_MAX;
            // The cap is passed to the TeamBay constructor and also assigned directly here.
            m_data.teamBays[PLAYER_BAY].carPartCap         = carPartCap;
            m_data.configured                              = true;
        }

        //-------------------------------------------------------------------
        public int GetBayCountMax()
        {
            return BAY_MAX;
        }

        //-------------------------------------------------------------------
        public int GetBayCount()
        {
            // Requires a configured or loaded facility; teamBays is null right after construction.
            return m_data.teamBays.Length;
        }

        //-------------------------------------------------------------------
        public int GetPlayerBayIdx()
        {
            return PLAYER_BAY;
        }

        //-------------------------------------------------------------------
        public TeamBay[] GetBays()
        {
            // Returns the live array, so callers share it with the save data.
            return m_data.teamBays;
        }

        //-------------------------------------------------------------------
        public CarPart[] GetAllCarParts(int bay_idx)
        {
            // Returns the live owned-parts array. PurchasePart and SellPart replace it with a new
            // array rather than editing this one.
            return m_data.teamBays[bay_idx].ownedParts;
        }

        //-------------------------------------------------------------------
        public int GetCarPartMaxCount()
        {
            // Reads the cap for the current league, which can differ from the per-bay cap stored
            // at configuration.
            LeagueId current_league = LeagueManager.GetCurrentLeagueId();
            return TeamDataLibrary.GetMaxCarPartCount(current_league);
        }

        //-------------------------------------------------------------------
        public bool IsConfigured()
        {
            return m_data.configured;
        }

        //-------------------------------------------------------------------
        public TeamChassis GetTeamChassis(int bay_idx)
        {
            return m_data.teamBays[bay_idx].GetTeamChassis();
        }

        //-------------------------------------------------------------------
        public TeamDepartment GetDepartment(int bay_idx, TeamDepartmentType type)
        {
            // Returns null if the bay has no department of that type.
            return find_department(m_data.teamBays[bay_idx].departments, type);
        }

        //-------------------------------------------------------------------
        public int GetCarPartCountCap(int bay_idx)
        {
            return m_data.teamBays[bay_idx].carPartCap;
        }

        //-------------------------------------------------------------------
        public CarPart FindCarPart(int bay_idx, CarPartId car_part_id, bool only_owned)
        {
            // only_owned picks between the owned parts and the purchasable pool. Either way, null
            // means not found.
            return find_car_part((only_owned) ? m_data.teamBays[bay_idx].ownedParts : m_data.teamBays[bay_idx].purchasableParts, car_part_id);
        }

        //-------------------------------------------------------------------
        public bool HasCarPartCompletedWork(int bay_idx, CarPartId car_part_id)
        {
            return has_car_part_completed_work(bay_idx, car_part_id);
        }

        //-------------------------------------------------------------------
        public PurchasableCarPart[] GetPartsToPurchaseByType(int                  bay_idx,
                                                             TeamDepartmentType   department_type,
                                                             float                discount,
                                                             CarPartBrand         discount_brand)
        {
            return get_parts_to_purchase_by_type(bay_idx, 
                                                 department_type,
                                                 discount,
                                                 discount_brand);
        }

        //-------------------------------------------------------------------
        public static PurchasableCarPart[] GetNewTeamStartingCarParts(LeagueId league)
        {
            // Static and independent of any facility instance: it reads the league's tables
            // directly.
            StaticTeamFacilityData static_data = TeamDataLibrary.GetStaticDataByLeague(league);

            CarPart[] parts = TeamDataLibrary.GetCarPartPool(league);

            List<PurchasableCarPart> starting_parts = new List<PurchasableCarPart>();

            for (int i = 0; i < parts.Length; ++i)
            {
                CarPart cp = parts[i];
                // Starting offers are the pool parts whose brand value is 0 and whose rank is 1.
                if ((int)cp.GetBrand() == 0 && cp.GetRank() == 1)
                {
                    // The owned list is empty, so no offer is priced at 0 for being owned. The
                    // discount is 0, but the facility-manager saving still lowers the cost.
                    starting_parts.Add(convert_to_purchasable_car_part(parts[i], static_data, new CarPart[0] { }, 0.0f, CarPartBrand.BUDGET));
                }
            }

            return starting_parts.ToArray();
        }

        //-------------------------------------------------------------------
        public void PurchasePart(int bay_idx, CarPartId car_part_id)
        {
            TeamBay bay = m_data.teamBays[bay_idx];
            add_new_part(bay, car_part_id);
            add_new_work_plan(bay, car_part_id);
        }

        //-------------------------------------------------------------------
        public int CalcCarPartPurchaseCost(int bay_idx, CarPartId car_part_id, float discount, CarPartBrand discount_brand)
        {
            // Returns 0 for a part that is already owned or has no series price. A part missing
            // from the pool leaves null for calc_purchase_cost.
            return calc_purchase_cost(find_car_part(m_data.teamBays[bay_idx].purchasableParts, car_part_id), m_static_data, m_data.teamBays[bay_idx].ownedParts, discount, discount_brand);
        }

        //-------------------------------------------------------------------
        public void AssignCarPart(int bay_idx, TeamDepartmentType department_type, CarPartId car_part_id)
        {
            TeamBay bay = m_data.teamBays[bay_idx];

            // if another part is assigned to the department in question, un-assign it
            WorkPlanNode old_wpn = Array.Find(bay.workPlans,
                                              (wp) => (wp != null
                                                      && wp.isAssigned
                                                      && (wp.departmentType == department_type)));
            // Clearing the current occupant first keeps at most one assigned plan per department.
            if (old_wpn != null)
            {
                old_wpn.isAssigned = false;
            }

            // The part must already have a work plan from configuration or PurchasePart; otherwise
            // wpn is null and the assignment throws. Assigning an installed part to another
            // department moves it and leaves its old department empty.
            WorkPlanNode wpn = find_work_plan(bay.workPlans, car_part_id);
            wpn.isAssigned    = true;
            wpn.departmentType = department_type;
        }

        //-------------------------------------------------------------------
        public void UninstallCarPart(int bay_idx, CarPartId car_part_id)
        {
            // Leaves the plan's departmentType as it is; only the assignment flag is cleared. The
            // part must have a work plan.
            find_work_plan(m_data.teamBays[bay_idx].workPlans, car_part_id).isAssigned = false;
        }

        //-------------------------------------------------------------------
        public BayWorkPlanDisplay CreateBayWorkPlanDisplay(int bay_idx)
        {
            // Builds the UI model: assigned parts go into their department slots on the chassis
            // display, and unassigned parts go into a flat list.
            TeamBay bay = m_data.teamBays[bay_idx];

            BayWorkPlanDisplay bwpd = new BayWorkPlanDisplay();

            List<CarPartDisplay> un_assigned_list = new List<CarPartDisplay>();

            TeamChassis a = bay.GetTeamChassis();
            bwpd.chassisWorkPlan = new ChassisWorkPlanDisplay();

            ChassisWorkPlanDisplay cwpd = new ChassisWorkPlanDisplay();
            cwpd.chassis = new ChassisDisplay(a);
            bwpd.chassisWorkPlan = cwpd;

            for (int i = 0; i < bay.workPlans.Length; ++i)
            {
                WorkPlanNode wpn = bay.workPlans[i];
                // Every work plan must refer to an owned part; otherwise carPart is null and the
                // property reads below throw.
                CarPart carPart = find_car_part(bay.ownedParts, wpn.carPartId);

                CarPartDisplay cpd = new CarPartDisplay()
                {
                    partType                = carPart.GetPartType(),
                    performanceSkill        = carPart.GetPerformanceSkill(),
                    performanceSkillMax     = carPart.GetMaxPerformanceSkill(),
                    name                    = carPart.GetName(),
                    workComplete            = false,
                    id                      = carPart.id
                };

                if (!wpn.isAssigned)
                {
                    un_assigned_list.Add(cpd);
                }
                else
                {
                    // Each department slot stays null when nothing is assigned to it.
                    ChassisWorkPlanDisplay v = bwpd.chassisWorkPlan;
                    switch (wpn.departmentType)
                    {
                        case TeamDepartmentType.TDT_CHASSIS:    v.chassisCarPart    = cpd; break;
                        case TeamDepartmentType.TDT_ENGINE:     v.engineCarPart     = cpd; break;
                        case TeamDepartmentType.TDT_SUSPENSION: v.suspensionCarPart = cpd; break;
                        case TeamDepartmentType.TDT_TIRES:      v.tiresCarPart      = cpd; break;
                        case TeamDepartmentType.TDT_WINGS:      v.wingsCarPart      = cpd; break;
                    }
                }
            }

            bwpd.uninstalledCarParts = un_assigned_list.ToArray();

            return bwpd;
        }

        //-------------------------------------------------------------------
        public WorkPlanNode[] GetWorkPlans(int bay_idx)
        {
            return m_data.teamBays[bay_idx].workPlans;
        }

        //-------------------------------------------------------------------
        public void ResetWorkDone()
        {
            // Clears workDone on every plan in every bay, so HasCarPartCompletedWork returns false
            // for all parts afterwards.
            for (int i = 0; i < m_data.teamBays.Length; ++i)
            {
                TeamBay bay = m_data.teamBays[i];

                for (int j = 0; j < bay.workPlans.Length; ++j)
                {
                    bay.workPlans[j].workDone = false;
                }
            }
        }

        //-------------------------------------------------------------------
        public List<IPersona> GetMembers()
        {
            // Returns one persona per bay, looked up by the bay's driver id across all leagues.
            List<IPersona> members = new List<IPersona>();

            for (int i = 0; i < m_data.teamBays.Length; ++i)
            {
                members.Add(LeagueManager.Instance.GetPersonaFromAnyLeagueByPersonaId(m_data.teamBays[i].driverId));
            }

            return members;
        }

        //-------------------------------------------------------------------
        public void RefreshPartsPool()
        {
            for (int i = 0; i < m_data.teamBays.Length; ++i)
            {
                // Each bay gets a fresh pool for the current league, replacing any parts left in
                // the old one.
                m_data.teamBays[i].purchasableParts = generate_purchasable_parts();
            }
        }

        //-------------------------------------------------------------------
        public void DegradePart(int bay_idx, TeamDepartmentType department, int amount_to_degrade)
        {
            CarPart cp = find_installed_car_part_by_department(m_data.teamBays[bay_idx].workPlans, m_data.teamBays[bay_idx].ownedParts, department);
            if (cp != null)
            {
                // Condition never drops below 1. For example, condition 5 degraded by 10 becomes
                // 1. Nothing happens when the department has no installed part.
                cp.condition = DORNEMEXMath.iMax(1, cp.condition - amount_to_degrade);
            }
        }

        //-------------------------------------------------------------------
        public void RepairPart(int bay_idx, TeamDepartmentType department)
        {
            CarPart cp = find_installed_car_part_by_department(m_data.teamBays[bay_idx].workPlans, m_data.teamBays[bay_idx].ownedParts, department);
            if (cp != null)
            {
                // Only the installed part in that department is repaired; an empty department is
                // skipped.
                cp.Repair();
            }
        }

        //-------------------------------------------------------------------
        public int GetRepairCost(int bay_idx, CarPartId car_part_id, float discount, CarPartBrand discount_brand)
        {
            CarPart cp = find_car_part(m_data.teamBays[bay_idx].ownedParts, car_part_id);
            if (cp == null)
            {
                return 0;
            }

            // Missing parts and parts that cannot be repaired both cost 0.
            if (!cp.CanBeRepaired())
            {
                return 0;
            }

            LeagueId current_league = LeagueManager.GetCurrentLeagueId();

            // The base is the discounted series price, computed as if buying the part again,
            // whether or not it is owned.
            float total_repair_cost = calc_original_purchase_cost(cp, m_static_data, discount, discount_brand);

            switch (cp.GetBrand())
            {
                // Only BUDGET and PREMIUM parts are divided by a league cost adjustment. Other
                // brands keep the full base.
                case CarPartBrand.BUDGET:  total_repair_cost /= TeamDataLibrary.GetBudgetCostAdjustment(current_league);  break;
                case CarPartBrand.PREMIUM: total_repair_cost /= TeamDataLibrary.GetPremiumCostAdjustment(current_league); break;
            }

            float[] repair_adjustments = TeamDataLibrary.GetRepairAdjustmentTable(current_league);

            // Rank 1 reads entry 0, so the rank must lie between 1 and the table length.
            total_repair_cost *= repair_adjustments[cp.GetRank() - 1]; // Normalize index.

            // The percent amount which the player must pay to repair the part.
            // Ranges from 5% at zero condition to 1% at full condition.
            float fraction_condition = (float)cp.condition / (float)cp.GetConditionMax(); // Get fraction based on current condition and max condition possible.
            // Condition at half of the maximum maps to 0.03. With a base of 1000, a budget
            // adjustment of 2, a table entry of 1.0 and a repair rate of 1, the cost is floor(500
            // × 0.03) = 15.
            float overhaul_percent = DORNEMEXMath.Map(0.0f, 1.0f, 0.05f, 0.01f, fraction_condition) * cp.GetRepairRate();
            return Mathf.FloorToInt(total_repair_cost * overhaul_percent);
        }

        //-------------------------------------------------------------------
        public CarPart GetInstalledCarPart(int bay_idx, TeamDepartmentType department)
        {
            // Returns null when nothing is assigned to that department.
            return find_installed_car_part_by_department(m_data.teamBays[bay_idx].workPlans, m_data.teamBays[bay_idx].ownedParts, department);
        }

        //-------------------------------------------------------------------
        public CarPart[] GetCarPartsByType(int bay_idx, TeamDepartmentType department)
        {
            // Returns all owned parts of that type, installed or not.
            List<CarPart> list = find_car_part_by_department(m_data.teamBays[bay_idx].ownedParts, department);
            return list.ToArray();
        }

        //-------------------------------------------------------------------
        public List<CarPart> GetInstalledCarParts(int bay_idx)
        {
            // Builds the list in a fixed order: engine, chassis, suspension, tires, then wings.
            // Empty departments add null entries, so the list length stays fixed.
            WorkPlanNode[]  wps = m_data.teamBays[bay_idx].workPlans;
            List<CarPart>   l   = new List<CarPart>();

            CarPart cp;
            cp = find_installed_car_part_by_department(wps, m_data.teamBays[bay_idx].ownedParts, TeamDepartmentType.TDT_ENGINE); l.Add(cp);
            cp = find_installed_car_part_by_department(wps, m_data.teamBays[bay_idx].ownedParts, TeamDepartmentType.TDT_CHASSIS); l.Add(cp);
            cp = find_installed_car_part_by_department(wps, m_data.teamBays[bay_idx].ownedParts, TeamDepartmentType.TDT_SUSPENSION); l.Add(cp);
            cp = find_installed_car_part_by_department(wps, m_data.teamBays[bay_idx].ownedParts, TeamDepartmentType.TDT_TIRES); l.Add(cp);

            // Wings are included based on the current league's chassis, not a league passed in.
            var cl = LeagueManager.GetCurrentLeagueInfo().chassisInfo.GetCareerData();
           bool has_wings  = cl.HasWing();
            if (has_wings)
            {
                cp = find_installed_car_part_by_department(wps, m_data.teamBays[bay_idx].ownedParts, TeamDepartmentType.TDT_WINGS); l.Add(cp);
            }

           return l;
        }

        //-------------------------------------------------------------------
        public void SellPart(int bay_idx, CarPartId part_id)
        {
            // Selling a part the bay does not own does nothing.
            if (find_car_part(m_data.teamBays[bay_idx].ownedParts, part_id) == null)
            {
                return; // Cannot find part!
            }

            // Remove Owned Part.
            CarPart[] owned_parts             = new CarPart[m_data.teamBays[bay_idx].ownedParts.Length - 1];
            // This offset turns to -1 after the sold entry, shifting later entries down. For
            // example, selling B from [A,B,C] writes A to 0 and C to 1. This relies on exactly one
            // owned entry with the id.
            int       owned_parts_array_index = 0;
            for (int i = 0; i < m_data.teamBays[bay_idx].ownedParts.Length; ++i)
            {
                if (m_data.teamBays[bay_idx].ownedParts[i].id != part_id)
                {
                    owned_parts[i + owned_parts_array_index] = m_data.teamBays[bay_idx].ownedParts[i];
                }
                else
                {
                    owned_parts_array_index--; // Skip this index.
                }
            }

            // The part is removed from the owned list only; it is not returned to the purchasable
            // pool.
            m_data.teamBays[bay_idx].ownedParts = owned_parts;

            // Remove Work Plan.
            WorkPlanNode[] work_plans             = new WorkPlanNode[m_data.teamBays[bay_idx].workPlans.Length - 1];
            // The same shift is used for work plans, and it assumes the part has exactly one plan,
            // which PurchasePart and config_facility create.
            int            work_plans_array_index = 0;
            for (int i = 0; i < m_data.teamBays[bay_idx].workPlans.Length; ++i)
            {
                if (m_data.teamBays[bay_idx].workPlans[i].carPartId != part_id)
                {
                    work_plans[i + work_plans_array_index] = m_data.teamBays[bay_idx].workPlans[i];
                }
                else
                {
                    work_plans_array_index--; // Skip this index.
                }
            }

            m_data.teamBays[bay_idx].workPlans = work_plans;
        }

        //-------------------------------------------------------------------
        public int CalculatePartSellPrice(int bay_idx, CarPartId car_part_id)
        {
            // The part must be owned; otherwise cp is null and the next line throws.
            CarPart cp                       = find_car_part(m_data.teamBays[bay_idx].ownedParts, car_part_id);
            // Condition 1 maps to 0.1 of the price and full condition to 0.5. Example: a
            // full-condition part with a series price of 1000 sells for 500.
            float   condition_fraction       = DORNEMEXMath.Map(1.0f, cp.GetConditionMax(), 0.1f, 0.5f, cp.condition);
            // The price is computed with no brand discount, but the facility-manager saving still
            // reduces it.
            int     initial_purchase_cost = calc_original_purchase_cost(cp, m_static_data, 0.0f, CarPartBrand.BUDGET);
            return Mathf.FloorToInt(condition_fraction * initial_purchase_cost);
        }

        //-------------------------------------------------------------------
        public int CalculateMaxPossiblePerformance(LeagueId league_id, int bay_idx)
        {
            int total = 0;

            // Walks the department enum from TDT_ENGINE up to but not including TDT_MAX; wings
            // count only when the league chassis has them, and a department with no parts adds 0.
            for (TeamDepartmentType i = TeamDepartmentType.TDT_ENGINE; i < TeamDepartmentType.TDT_MAX; ++i)
            {
               int current_depart_value = 0;

                if ((i != TeamDepartmentType.TDT_WINGS) 
                 ||  league_chassis_has_wings(league_id))
                {
                    // Get the pool to try to purchase this cycle.
                    PurchasableCarPart[] parts = get_parts_to_purchase_by_type(bay_idx, i, 1.0f, CarPartBrand.BUDGET);
                    for (int j = 0; j < parts.Length; ++j)
                    {
                        // Each department contributes the best maximum performance among its
                        // purchasable parts.
                        current_depart_value = DORNEMEXMath.iMax(current_depart_value, parts[j].carPart.performanceSkillMax);
                    }
                }

                total += current_depart_value;
            }

            return total;
        }

        //-------------------------------------------------------------------
        public int CalculateMaxPurchasedPerformance(LeagueId league_id, int bay_idx)
        {
            // Mirrors CalculateMaxPossiblePerformance but scans owned parts. An owned part counts
            // whether or not it is installed.
            int total = 0;

            for (TeamDepartmentType i = TeamDepartmentType.TDT_ENGINE; i < TeamDepartmentType.TDT_MAX; ++i)
            {
                int current_depart_value = 0;

                if ((i != TeamDepartmentType.TDT_WINGS)
                    || league_chassis_has_wings(league_id))
                {
                    CarPart[] parts = m_data.teamBays[bay_idx].ownedParts;

                    for (int j = 0; j < parts.Length; ++j)
                    {
                        if (parts[j].GetPartType() == i)
                        {
                            current_depart_value = DORNEMEXMath.iMax(current_depart_value, parts[j].GetMaxPerformanceSkill());
                        }
                    }
                }

                total += current_depart_value;
            }

            return total;
        }

        //-------------------------------------------------------------------
        public static TeamFacilityConfig CreatePlayerOwnedConfig(LeagueId league)
        {
            // Public static entry point for building a player config before ConfigureFacility.
            return create_player_owned_config(league);
        }

        //-------------------------------------------------------------------
        public void ConfigureFacility(TeamFacilityConfig team_facility_config)
        {
            // Must run before the bay methods, unless the state comes from NotifyLoad, because it
            // creates teamBays.
            config_facility(team_facility_config);
        }

        //-------------------------------------------------------------------
        public bool NotifyLoad(object data)
        {
            // A null or wrongly typed object leaves m_data null and returns false. Later calls
            // would then throw, so callers must check the result.
            m_data = data as Data;
            return (m_data != null);
        }

        //-------------------------------------------------------------------
        public object GetSaveData()
        {
            // Returns the live Data object itself, so later changes to the facility also change
            // what the caller holds.
            return m_data;
        }

        //-------------------------------------------------------------------
        public TeamFacility(LeagueId league)
        {
            // The new Data has no bays and configured is false; ConfigureFacility or NotifyLoad
            // must follow before any bay access.
            m_data = new Data();
            init_static_data(league);
        }
    }
}
