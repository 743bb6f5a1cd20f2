/*
 * Collects the TV cameras and origins placed under the scene object named MGITVCams and serves
 * them to the host by index. The constructor searches that hierarchy and checks that each camera's
 * origin was found and that each origin is used. It then converts cameras and origins to host
 * data, keeping each object's name alongside. Camera origin indices are positions in the same
 * origin list that fills m_origin, so the host's indices line up. NotifyOnGUI shows the active
 * camera's name and lets the C key switch cameras.
 */
using System.Collections.Generic;
using UnityEngine;

public class TVCamProvider : NHostData.ITVCamProvider
{
    private List<NamePair<NHostData.TVCamData>> m_data;
    private List<NamePair<NHostData.TVCamOriginData>> m_origin;
    private class NamePair<T>
    {
        public string name;
        public T data;
        public NamePair(string name, T data)
        {
            this.name = name;
            this.data = data;
        }
    }

    /// <summary>
    /// Depth-first, parent before children, so the list order follows the hierarchy order.
    /// </summary>
    private static void add_objects_with_component<T>(
        Transform parent, List<T> l) where T : MonoBehaviour
    {
        T intf = parent.GetComponent<T>();
        if (intf != null)
            l.Add(intf);
        for (int i = 0; i < parent.childCount; i++)
            add_objects_with_component<T>(parent.GetChild(i), l);
    }
    private static List<T> find_objects_with_component<T>() where T : MonoBehaviour
    {
        var rv = new List<T>(32);
        // Only objects under MGITVCams count; with no such object, both lists stay empty.
        GameObject dynamic = GameObject.Find("MGITVCams");
        if (dynamic != null)
            add_objects_with_component<T>(dynamic.transform, rv);
        return rv;
    }

    bool NHostData.ITVCamProvider.GetOrigin(out NHostData.TVCamOriginData dst, int idx)
    {
        // An index at or past the count returns false and a default-constructed value.
        bool rv = idx < m_origin.Count;
        if (rv)
            dst = m_origin[idx].data;
        else
            dst = new NHostData.TVCamOriginData();
        return rv;
    }
    bool NHostData.ITVCamProvider.GetData(out NHostData.TVCamData dst, int idx)
    {
        bool rv = idx < m_data.Count;
        if (rv)
            dst = m_data[idx].data;
        else
            dst = new NHostData.TVCamData();
        return rv;
    }


    private void sanity_check_camdata(List<MGITVCamera> cam, List<MGITVCamOrigin> origin)
    {
        for (int i = 0; i < cam.Count; i++)
        {
            cam[i].SanityCheck();
            // Every camera's origin must be one of the origins found.
            DORNEMEXDebug.Assert(origin.FindIndex(p => p == cam[i].GetOrigin()) >= 0);
        }

        for (int i = 0; i < origin.Count; i++)
        {
            bool found = false;
            for (int j = 0; j < cam.Count; j++)
                if (cam[j].GetOrigin() == origin[i])
                {
                    found = true;
                    break;
                }
            if (!found)
            {
                DORNEMEXDebug.Panic(string.Format("MGITVCamOrigin({0}) is never used.", origin[i]));
            }
        }
    }

    public TVCamProvider()
    {
        m_data = new List<NamePair<NHostData.TVCamData>>(32);
        m_origin = new List<NamePair<NHostData.TVCamOriginData>>(32);

        var origin = find_objects_with_component<MGITVCamOrigin>();
        var cam = find_objects_with_component<MGITVCamera>();
        // Unless both origins and cameras are found, the provider serves nothing.
        if (origin.Count == 0 || cam.Count == 0)
            return;

        sanity_check_camdata(cam, origin);

        for (int i = 0; i < cam.Count; i++)
        {
            var pair = new NamePair<NHostData.TVCamData>(
                cam[i].name,
                cam[i].CreateData(o => origin.FindIndex(p => p == o)));
            m_data.Add(pair);
        }

        for (int i = 0; i < origin.Count; i++)
        {
            var pair = new NamePair<NHostData.TVCamOriginData>(
                origin[i].name, origin[i].CreateData());
            m_origin.Add(pair);
        }
    }
    public void NotifyOnGUI(bool is_tv_cam_active)
    {
        GUI.contentColor = Color.black;
        if (is_tv_cam_active == false)
        {
            GUILayout.Label("TV Cam is inactive.");
            return;
        }
        var data = new PhysType.TVCamInfo();
        // Asks the physics side for TV camera info, passing index 0; the returned camera index is
        // checked against m_data before its name is shown.
        PhysDLL.CameraGetTVCamInfo(out data, 0);
        if (data.active_camera_index >= 0 &&
            data.active_camera_index < m_data.Count)
            GUILayout.Label(string.Format(
                "Current TV Cam: {0}",
                m_data[data.active_camera_index].name));
        else
            GUILayout.Label("TV Cam out of range.");
        var e = Event.current;
        // Pressing C while this GUI runs switches the TV camera through the replay controller.
        if (e.GetTypeForControl(0) == EventType.KeyDown)
        {
            var k = e.keyCode;
            if (k == KeyCode.C)
            {
                DORNEMEXReplayController.GetGlobal().SwitchTVCamera();
            }
        }
    }
}
