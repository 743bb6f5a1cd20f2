using System;
using UnityEngine;

namespace DORNEMEX.UI.Screens
{
public class LoadingListener : MonoBehaviour
{

    public event Action e_onLoadingComplete;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void send_load_complete() 
    {
        // Copying to a local keeps the handler from going null between the check and the call if
        // the last subscriber leaves.
        var h = e_onLoadingComplete;
        if (h != null) 
        {
            h();
        }
    }


    public void LoadingIsFinished(string bundle, string scene) 
    {
        send_load_complete();
    }
}
}
