/*
 * Keeps one driver's team bay: departments, owned parts, parts on offer, work plans and a part
 * cap. Each work plan node ties a part id to a department and marks whether that part is assigned.
 * GetTeamChassis makes one pass over the work plans for each of five department types, adding up
 * the current performance of the assigned parts of that type. Each sum is capped at the league's
 * performance cap before the five ratings go into a TeamChassis.
 */
using System;
using DORNEMEX.GameState;
using static DORNEMEX.GameState.SeasonProgress;

namespace DORNEMEX.Game
{
	[Serializable]
	public class WorkPlanNode
	{
		public CarPartId carPartId;
		public bool isAssigned;
		public bool workDone;
		public TeamDepartmentType departmentType;

		public WorkPlanNode()
		{
		}

		public WorkPlanNode(CarPartId car_part_id, bool is_assigned, bool work_done, TeamDepartmentType department_type)
		{
			this.carPartId = car_part_id;
			this.isAssigned = is_assigned;
			this.workDone = work_done;
			this.departmentType = department_type;
		}
	}


	[Serializable]
	public class TeamBay
	{
		public PersonaId driverId;
		public TeamDepartment[] departments;
		public CarPart[] ownedParts;
		public CarPart[] purchasableParts;
		public WorkPlanNode[] workPlans;
		public int carPartCap;

		public TeamBay()
		{
		}

		public TeamBay(PersonaId driver_id, TeamDepartment[] departs, CarPart[] cps, CarPart[] purchasable_parts, WorkPlanNode[] work_plans, int car_part_cap)
		{
			this.driverId = driver_id;
			this.departments = departs;
			this.ownedParts = cps;
			this.purchasableParts = purchasable_parts;
			this.workPlans = work_plans;
			this.carPartCap = car_part_cap;
		}

		private int calc_skill(TeamDepartmentType skill_type, CarPart[] car_part_list, WorkPlanNode[] work_plans)
		{
			int total_performance = 0;

			for (int i = 0; i < work_plans.Length; i++)
			{
				if (work_plans[i].isAssigned == true)
				{
					// Assumes every assigned plan names a part in ownedParts, since Array.Find
					// gives null otherwise. Two plans with the same id count that part twice.
					CarPart cp = Array.Find(car_part_list, delegate (CarPart p)
					{
						return p.id == work_plans[i].carPartId;
					});

					if (cp.GetPartType() == skill_type)
					{
						total_performance += cp.GetPerformanceSkill();
					}
				}
			}

			// The cap applies per department. Assigned engine parts worth 40 and 70 under a cap of
			// 100 give 100.
			return DORNEMEXMath.iMin(total_performance, TeamDataLibrary.GetPartPerformanceHighCap(LeagueManager.GetCurrentLeagueId()));
		}

		public TeamChassis GetTeamChassis()
		{
			int engine_rating = calc_skill(TeamDepartmentType.TDT_ENGINE, ownedParts, workPlans);
			int tranny_rating = calc_skill(TeamDepartmentType.TDT_CHASSIS, ownedParts, workPlans);
			int suspension_rating = calc_skill(TeamDepartmentType.TDT_SUSPENSION, ownedParts, workPlans);
			int tire_rating = calc_skill(TeamDepartmentType.TDT_TIRES, ownedParts, workPlans);
			int wing_rating = calc_skill(TeamDepartmentType.TDT_WINGS, ownedParts, workPlans);

			return new TeamChassis(engine_rating, tranny_rating, suspension_rating, tire_rating, wing_rating);
		}
	}
}
