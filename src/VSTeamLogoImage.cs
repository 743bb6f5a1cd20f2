using DORNEMEX;
using UnityEngine;
using UnityEngine.UI;

// show team logo image as a sprite, based on the current driver selected.
[RequireComponent(typeof(Image))]
public class VSTeamLogoImage : VSSelectDriver
{
    /// <summary>
    /// Runs on enable and on each unlocked focus change, so the logo follows the driver.
    /// </summary>
    protected override void refresh()
    {
        // get sprite compm
        Image img = transform.GetComponent<Image>();

        IPersona person = get_persona_info();
        img.sprite = PersonaAssetWarehouse.GetTeamLogo(person);
    }
}
