/*
 * IControl reads one input either as an analog float or as a digital bool, and reports whether the
 * input is present.
 */
using Newtonsoft.Json;
namespace NHostData
{
    public interface IControl
    {
        bool IsDigital();
        float ReadAnalog();
        bool ReadDigital();
        bool IsPresent();
    }
}
