/*
 * Holds the paint-job display data for a driver row: whether to show a paint job, its name, its
 * index and the total count, all set in one constructor call.
 */
using UnityEngine;

using DORNEMEX.GameState;
using DORNEMEX.Types;


namespace DORNEMEX.UI.Screens.Common_DriverSelection
{
	public struct DLCPaintSchemeStruct
	{
		public DLCPaintSchemeStruct(bool display_paintjob, string cur_paintjob_name, int cur_paint_job_idx, int total_paint_jobs)
		{
			this.display_paintjob = display_paintjob;
			this.paintjob_name = cur_paintjob_name;
			this.paint_job_idx = cur_paint_job_idx;
			this.paint_job_total = total_paint_jobs;
		}
		public bool display_paintjob;
		public string paintjob_name;
		public int paint_job_idx;
		public int paint_job_total;
	}
}
