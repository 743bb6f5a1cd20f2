using System.Collections;
using System.Collections.Generic;
using DORNEMEX.Input;

namespace DORNEMEX.Platform.PC
{
    /// <summary>
    /// A player's controller built from mappings of physical PC controls to virtual ones.
    /// </summary>
    public interface IVirtualPCController
    {
        void ResolveActiveDevices();
        void SetKeyboardMuted(bool b);
        IEnumerator AddDigitalMapping(ControllerDigitalControlType con);
        IEnumerator AddAnalogMapping(ControllerAnalogControlType con);
        void ClearDigitalMappingsForControl(ControllerDigitalControlType con);
        void ClearAnalogMappingsForControl(ControllerAnalogControlType con);
        IList<IInputMapping<ControllerDigitalControlType>> GetDigitalMappings();
        IList<IInputMapping<ControllerAnalogControlType>> GetAnalogMappings();
        void SaveMappings();
        void SaveStandardProductMappings();
        bool HasSavedMappings();
        bool HasStandardMappings(string filename);
        void LoadMappings();
        void LoadStandardMappings();
        void AddStandardMappings();
        void LoadDefaultXInputMappings();
    }

    /// <summary>
    /// One link from a physical control to the virtual control T.
    /// </summary>
    public interface IInputMapping<T>
    {
        string GetControlName();
        string GetControllerName();
        T GetVirtualControl();
    }
}
