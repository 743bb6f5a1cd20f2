using System;
using System.Collections;
using DORNEMEX;
using DORNEMEX.Types;
using DORNEMEX.UI;
using UnityEngine;

/// <summary>
/// The car shown in the menus' garage, its driver, and the garage camera modes. One car is shown
/// at a time: setting an appearance loads it and replaces the car. The last appearance asked for
/// is kept across Shutdown, so the car can be shown again after a race or a change of game data.
/// </summary>
public class UICar : MonoSingleton<UICar>
{
    [SerializeField] private Transform m_car_locator = null;
    [SerializeField] private GameObject m_driver = null;
    [SerializeField] private PostFXProfile m_basic_garage_profile = null;
    [SerializeField] private PostFXProfile m_character_creator_garage_profile = null;
    [SerializeField] private RenderTexture m_garage_full_screen_texture = null;
    [SerializeField] private RenderTexture m_garage_driver_selection_texture = null;
    [SerializeField] private bool m_driver_select_show_driver_outside_car = false;

    private static CarAppearanceId s_appearance_id = null;

    private CarInstanceUI m_car = null;
    private ChassisId m_car_chassis = null;
    private GameObject m_custom_name = null;
    private bool m_custom_driver_names_enabled = false;
    private DORNEMEX.CharacterManager.ICharacterInstance m_driver_ci = null;
    private bool m_car_above_ground = true;
    private UICar_ObjectAndCameraMovement m_movement = new UICar_ObjectAndCameraMovement();
    private UICar_UIGarageCoordinator m_coordinator;

    protected override void Awake()
    {
        base.Awake();
        m_coordinator = new UICar_UIGarageCoordinator();
        m_coordinator.Init(new UICar_UIGarageCoordinator.Resources
        {
            basic_garage_profile = m_basic_garage_profile,
            character_creator_garage_profile = m_character_creator_garage_profile,
            garage_full_screen_texture = m_garage_full_screen_texture,
            garage_driver_selection_texture = m_garage_driver_selection_texture,
        });
    }

    private void Update()
    {
        // The movement turns the garage rig, so it runs only while the garage scene is loaded.
        if (UIGarage.GetGarageUIScript() != null)
        {
            m_movement.Update();
        }
    }

    private Transform car_parent()
    {
        return m_car_locator != null ? m_car_locator : transform;
    }

    private void destroy_car()
    {
        if (m_car != null)
        {
            m_car.DestroyMe();
            m_car = null;
        }
    }

    private void show_car(CarInstanceUI car, ChassisId chassis)
    {
        destroy_car();
        m_car = car;
        m_car_chassis = chassis;
        m_car.transform.SetParent(car_parent(), false);
        m_car.SetVisibility(m_car_above_ground);
        update_custom_name();
    }

    // The driver's name on the car body is shown only while custom names are enabled.
    private void update_custom_name()
    {
        if (m_custom_name != null)
        {
            Destroy(m_custom_name);
            m_custom_name = null;
        }
        if (m_custom_driver_names_enabled && m_car != null && BaseMonoSingleton<CustomDriverNameBuilder, CustomDriverNameBuilder>.isInstantiated)
        {
            m_custom_name = BaseMonoSingleton<CustomDriverNameBuilder, CustomDriverNameBuilder>.Instance
                .CreateAndPositionCustomCarName(m_car.transform, m_car_chassis, m_car.GetManufacturerId());
        }
    }

    public void SetCustomDriverNamesEnabled(bool enabled)
    {
        m_custom_driver_names_enabled = enabled;
        update_custom_name();
    }

    /// <summary>
    /// The appearance last asked for, or null before any was set.
    /// </summary>
    public CarAppearanceId GetDesiredCarAppearance()
    {
        return s_appearance_id;
    }

    public Transform GetAttachTransform()
    {
        return car_parent();
    }

    public bool DriverSelectShowDriverOutsideCar()
    {
        return m_driver_select_show_driver_outside_car;
    }

    public void SetDriverCharacterInstance(DORNEMEX.CharacterManager.ICharacterInstance driver_ci)
    {
        m_driver_ci = driver_ci;
    }

    public DORNEMEX.CharacterManager.ICharacterInstance GetDriverCharacterInstance()
    {
        return m_driver_ci;
    }

    private IEnumerator set_car_appearance(CarAppearanceId id, Action on_shown)
    {
        s_appearance_id = id;
        yield return CarAppearanceManager.LoadCarAppearance(id, CarAppearanceLoader.PitCrewLoadOptions.NONE);
        // A request made while this one loaded wins, so quick changes end on the last choice.
        if (s_appearance_id != id)
        {
            yield break;
        }

        ICarAppearance appearance = CarAppearanceManager.GetCarAppearance(id);
        CarInstanceUI car = DORNEMEX.CarManager.CarManager.CreateUICar(appearance.manufacturer, appearance.chassis);
        car.SetPaintjob(appearance);
        show_car(car, appearance.chassis);

        if (on_shown != null)
        {
            on_shown();
        }
    }

    /// <summary>
    /// Loads the appearance and shows it in place of the current car.
    /// </summary>
    public static IEnumerator SetCarAppearance(CarAppearanceId id, Action on_shown = null)
    {
        yield return Instance.set_car_appearance(id, on_shown);
    }

    /// <summary>
    /// As SetCarAppearance; used where the caller does not wait, so a newer request may win.
    /// </summary>
    public static IEnumerator SetCarAppearanceQuick(CarAppearanceId id, Action on_shown)
    {
        yield return Instance.set_car_appearance(id, on_shown);
    }

    /// <summary>
    /// Shows the car being painted in the paint kit: the chassis and make with the live paint
    /// texture.
    /// </summary>
    public void SetupPaintKitCar(ChassisId chassis, ManufacturerId manufacturer, Texture paint_texture, Material rim_material)
    {
        CarInstanceUI car = DORNEMEX.CarManager.CarManager.CreateUICar(manufacturer, chassis);
        car.SetPaintjob(manufacturer, paint_texture, null, null, null, rim_material);
        show_car(car, chassis);
    }

    public static UICar_UIGarageCoordinator GetGarageScriptCoordinator()
    {
        return Instance.m_coordinator;
    }

    public static UICar_ObjectAndCameraMovement GetMovement()
    {
        return Instance.m_movement;
    }

    public static void ShowDriver(bool show)
    {
        if (Instance.m_driver != null)
        {
            Instance.m_driver.SetActive(show);
        }
    }

    public static void PutCarUnderground()
    {
        Instance.set_above_ground(false);
    }

    public static void PutCarAboveground()
    {
        Instance.set_above_ground(true);
    }

    public static bool IsCarAboveGround()
    {
        return Instance.m_car_above_ground;
    }

    private void set_above_ground(bool above_ground)
    {
        m_car_above_ground = above_ground;
        if (m_car != null)
        {
            m_car.SetVisibility(above_ground);
        }
    }

    /// <summary>
    /// Removes the car before the menus are left (for a race or a change of game year).
    /// </summary>
    public static void Shutdown()
    {
        if (isInstantiated)
        {
            m_instance.destroy_car();
        }
    }

    /// <summary>
    /// After the game data changed, shows the last appearance again if it still belongs to a
    /// driver; otherwise the garage stays empty until an appearance is set.
    /// </summary>
    public static IEnumerator ReloadForGameDataChange()
    {
        Shutdown();
        if (s_appearance_id != null && CarAppearanceManager.IsValidCarAppearanceForAnyPersona(s_appearance_id))
        {
            yield return SetCarAppearanceQuick(s_appearance_id, null);
        }
    }

    public static IEnumerator ReloadAfterReturningFromTrack()
    {
        if (s_appearance_id != null)
        {
            yield return SetCarAppearanceQuick(s_appearance_id, null);
        }
    }
}
