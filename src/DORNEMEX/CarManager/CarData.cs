using UnityEngine;

namespace DORNEMEX.CarManager
{
    /////////////////////////////////////////////////
    // A class holding all the data for a car.
    // Shell and animators are responsible for generating & clearing their own data.
    // The extra_buffers can be generated anywhere as long as they get uploaded
    // and unloaded together during the generic car creation/cleanup functions
    /////////////////////////////////////////////////
    public class CarData
    {
        public GameObject shell;
        public CarBlendSphereSet blendSpheres;
        public CarAnimator[] animators;
        /// <summary>
        /// Holds one slot per CarBuffer value. Every slot stays null until filled, and the slots
        /// are uploaded and released together.
        /// </summary>
        public ComputeBuffer[] extra_buffers = new ComputeBuffer[(int)CarBuffer.COUNT];
    }
}
