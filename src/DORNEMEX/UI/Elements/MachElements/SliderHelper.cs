/*
 * Turns a list of slider definitions into vertical-list sub-elements whose steps are indices, and
 * converts between those indices and float values. Each step node has the index text as id, the
 * value formatted to four decimals as label, and the index as int payload. So GetVal,
 * GetNearestIdx and the controller helpers all work in index space. Lookups use the first
 * definition with a matching id, and an unknown id gives null, 0 or 0.0.
 */
using System.Collections.Generic;
using DORNEMEX.UI.ElementControllers.MachElementControllers;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class SliderHelper
    {
        // id label min max step
        // 00  01    02  03  04
        public class SliderDef
        {
            public readonly string id;
            public readonly string label;
            public readonly float min;
            public readonly float max;
            public readonly float step;

            public SliderDef(string _id, string _label, float _min, float _max, float _step)
            {
                id = _id;
                label = _label;
                min = _min;
                max = _max;
                step = _step;
            }
        }

        private readonly List<SliderDef> m_sliders;

        private SliderDef find_slider(string id)
        {
            return m_sliders.Find( x => x.id == id );
        }

        private const string SL_FMT = "N4";

        private static List<MachVListBasicControlNode> create_slider_control_nodes(float min_value, float max_value, float step_value)
        {
            List<MachVListBasicControlNode> controls = new List<MachVListBasicControlNode>();

            int i = 0;
            // The half-step margin keeps max_value despite float drift. For example, min 0, max 1,
            // step 0.25 gives five nodes, indexed 0 to 4 and labelled "0.0000" to "1.0000".
            for (float p = min_value; p <= max_value + step_value * 0.5f; p += step_value)
            {
                controls.Add(MachDataElementUtil.CreateControlNode(i, p.ToString(SL_FMT)));
                i++;
            }

            return controls;
        }

        public SliderHelper(List<SliderDef> sliders)
        {
            m_sliders = sliders;
        }

        // this creates a single SubElement
        public MachVListSubDataElement MakeSlider(string id)
        {
            var slider_def = find_slider( id );

            return slider_def == null ? null : new MachVListSubDataElement(slider_def.id, slider_def.label, create_slider_control_nodes(slider_def.min, slider_def.max, slider_def.step), null);
        }

        public float GetVal(string id, int idx)
        {
            var slider_def = find_slider( id );

            // Maps an index back linearly: with min 0 and step 0.25, index 3 gives 0.75. Indices
            // are not clamped to max.
            return slider_def == null ? 0.0f : slider_def.min + (slider_def.step * idx );
        }

        public int GetNearestIdx(string id, float val)
        {
            var slider_def = find_slider( id );

            if ( slider_def == null) 
            {
                return 0;
            }

            var i = 0;
            var step_center = slider_def.step * 0.5f;
            // Returns the index of the first step whose upper half-step bound lies above val. With
            // min 0, max 1, step 0.25, val 0.6 fails 0.125 and 0.375 and passes 0.625, giving 2.
            // Values below min give 0, and values past the last step give the last index, 4.
            for( var p = slider_def.min; p <= slider_def.max + step_center; p += slider_def.step )
            {
                if ( val < p + step_center )
                {
                    return i;
                }
                i++;
            }

            return i - 1;
        }

        public string GetNearestStepId(string id, float val)
        {
            return GetNearestIdx( id, val ).ToString();
        }

        public void SetValInController(DORNEMEX.UI.ElementControllers.MachElementControllers.MachBasicVerticalListController controller, string id, float val)
        {
            // Works because node ids are the index text, which is the same text GetNearestStepId
            // returns.
            controller.SetSubControlSelectedById( id, GetNearestStepId( id, val ) );
        }

        public float GetValFromController(DORNEMEX.UI.ElementControllers.MachElementControllers.MachBasicVerticalListController controller, string id)
        {
            var payload = controller.GetPayloadById<int>( id );
            return GetVal( id, payload );
        }

    }
}
