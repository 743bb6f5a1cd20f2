/*
 * Shows the pit entry warning by activating the object and setting the "ShowDialog" trigger a
 * frame later; hiding deactivates it at once.
 */
using System.Collections;
using UnityEngine;

public class VSPitEntryWarningHelper : VisualComponent
{
    public override IEnumerator StartTransition(Overlay.Vis v, Overlay.TransitionType tt)
    {
        if (v == Overlay.Vis.Off)
        {
            this.gameObject.SetActive(false);
            yield break;
        }

        this.gameObject.SetActive(true);
        yield return null;

        GetComponent<Animator>().SetTrigger("ShowDialog");
    }
}
