/* Stand-in for the game's native DirectInputFF library, the Windows DirectInput wheel, pedal and
   force-feedback reader. It starts, finds no device, and has nothing to read or drive. */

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
	return 0;
}

/* The calls below name a device index; with no devices, none is valid. */

const void *GetDeviceNamePtr(int idx)
{
	(void)idx;
	return 0;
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

int AcquireDevice(int idx)
{
	(void)idx;
	return 0;
}

void ReleaseDevice(int idx)
{
	(void)idx;
}

int GetDeviceState(int idx, void *state)
{
	(void)idx;
	(void)state;
	return 0;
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

/* DirectInputControllerType.INVALID */
int GetDeviceType(int idx)
{
	(void)idx;
	return 0;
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
