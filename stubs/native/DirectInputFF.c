/* Stand-in for the game's native DirectInputFF library, the Windows DirectInput wheel, pedal and
   force-feedback reader. It starts and finds one device, the machine's keyboard (index 0), with no
   key down; there is nothing else to read or drive. */

#include <stdint.h>
#include <string.h>

typedef void (*log_string_fn)(const void *msg);

void InstallLogStringFn(log_string_fn fn)
{
	(void)fn;
}

int Initialize(void)
{
	return 1;
}

void Destroy(void)
{
}

int FindDevices(void)
{
	return 1;
}

int GetNumDevices(void)
{
	return 1;
}

/* The calls below name a device index; only 0, the keyboard, is valid. */

/* UTF-16, as the game reads it. */
static const uint16_t keyboard_name[] = { 'K', 'e', 'y', 'b', 'o', 'a', 'r', 'd', 0 };

const void *GetDeviceNamePtr(int idx)
{
	return idx == 0 ? keyboard_name : 0;
}

void GetDeviceGUID(int idx, void *guid)
{
	(void)idx;
	memset(guid, 0, 16);
}

void GetProductGUID(int idx, void *guid)
{
	(void)idx;
	memset(guid, 0, 16);
}

void ReleaseDevice(int idx)
{
	(void)idx;
}

/* Eight axes and eight 32-bit button words, all zero: no key is down. */
int GetDeviceState(int idx, void *state)
{
	if (idx != 0)
		return 0;
	memset(state, 0, 16 * sizeof(int32_t));
	return 1;
}

void SetForce(int idx, float f)
{
	(void)idx;
	(void)f;
}

void SetRumble(int idx, float f1, float f2)
{
	(void)idx;
	(void)f1;
	(void)f2;
}

/* DirectInputControllerType: GENERIC_KEYBOARD (1) for the keyboard, else INVALID (0). */
int GetDeviceType(int idx)
{
	return idx == 0 ? 1 : 0;
}

void UpdateTelemetry(int idx, void *telemetry)
{
	(void)idx;
	(void)telemetry;
}

/* DeviceCaps.NONE */
int GetCaps(int idx)
{
	(void)idx;
	return 0;
}
