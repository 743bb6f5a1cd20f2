/* Stand-in for the game's native XInput library (DORNEMEX_XInput), the Windows game pad reader.
   This machine has no pads: every user index reads as not connected, and vibration goes nowhere. */

#define ERROR_DEVICE_NOT_CONNECTED 1167

typedef void (*log_string_fn)(const char *msg);

void Initialize(log_string_fn log_fn)
{
	(void)log_fn;
}

int GetState(int user_index, void *state)
{
	(void)user_index;
	(void)state;
	return ERROR_DEVICE_NOT_CONNECTED;
}

int SetState(int user_index, void *vibration)
{
	(void)user_index;
	(void)vibration;
	return ERROR_DEVICE_NOT_CONNECTED;
}
