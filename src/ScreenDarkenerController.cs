/*
 * Pushes a "Popup" darkener onto the shared ScreenDarkener when the element starts. It pops it
 * once, on whichever comes first of an explicit early pop, a disable or a destroy. alreadyPopped
 * stops a second pop, and every push and pop is skipped when no ScreenDarkener component was
 * found.
 */
using DORNEMEX.UI.Elements;
using DORNEMEX.Types;
using DORNEMEX.UI.Attach;

public class ScreenDarkenerController : AValuelessElement
{
	ScreenDarkener m_darkener;
	bool alreadyPopped;

    protected override void Element_Awake()
	{
		m_darkener = BaseMonoSingleton<UI_Attach, UI_Attach>.Instance.GetScreenDarkenerAttachPoint().GetComponent<ScreenDarkener>();
	}

	protected override void Element_Start()
	{
		if (m_darkener)
		{
			m_darkener.PushDarkener("Popup", false);
			alreadyPopped = false;
		}
	}

	public void ScreenDarkener_EarlyPop()
	{
		if (m_darkener && !alreadyPopped)
		{
			m_darkener.PopDarkener("Popup");
			alreadyPopped = true;
		}
	}

	private void OnDestroy()
	{
		if (m_darkener && !alreadyPopped)
		{
			m_darkener.PopDarkener("Popup");
			alreadyPopped = true;
		}
	}

	private void OnDisable()
	{
		if (m_darkener && !alreadyPopped)
		{
			m_darkener.PopDarkener("Popup");
			alreadyPopped = true;
		}
	}

}
