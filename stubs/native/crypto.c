/* Stand-in for the game's native network library crypto, its connection to the race (title) server,
   the clock synchronised with that server, and voice chat. No server is here: a connection starts
   and stays open until it is shut down, takes what is sent, and nothing arrives. The clock is this
   machine's own, so synchronising is done at once with no latency, and nobody is talking. */

#include <stdint.h>
#include <string.h>
#include <time.h>

#define MAX_CARS 64

/* CryptoDLL.StartResult */
#define SCR_OK 0

typedef void (*log_func_t)(const char *s);

/* CryptoDLL.StaticConnectionData */
struct static_connection_data {
	const char *game_id;
	const char *host;
	int32_t port;
	const char *token;
	int32_t user_idx;
	uint32_t local_port;
	int32_t enable_chat;
	int32_t chat_user_id;
};

/* FrameworkNetPacket */
struct net_packet {
	int32_t len;
	uint8_t data[1400];
};

struct chat_activity {
	uint8_t activity[MAX_CARS];
};

struct chat_environment {
	int32_t channel;
};

static log_func_t s_log;
static int s_open;
static int s_synced;
static int s_clock_started;
static uint64_t s_clock_base;

static uint64_t monotonic_ms(void)
{
	struct timespec ts;
	clock_gettime(CLOCK_MONOTONIC, &ts);
	return (uint64_t)ts.tv_sec * 1000u + (uint64_t)(ts.tv_nsec / 1000000);
}

void SetLogFunc(log_func_t f)
{
	s_log = f;
}

const char *VersionGetString(void)
{
	return "crypto stand-in 1";
}

int ConnectionStart(const struct static_connection_data *d)
{
	(void)d;
	s_open = 1;
	s_synced = 0;
	return SCR_OK;
}

int ConnectionUpdate(void)
{
	return s_open;
}

void ConnectionShutdown(void)
{
	s_open = 0;
	s_synced = 0;
}

int GameSendPacket(const struct net_packet *p)
{
	(void)p;
	return s_open;
}

int GameRecvPacket(struct net_packet *p)
{
	(void)p;
	return 0;
}

int LiveStatusSendPacket(const struct net_packet *p)
{
	(void)p;
	return s_open;
}

void ClockReset(void)
{
	s_clock_base = monotonic_ms();
	s_clock_started = 1;
}

uint32_t ClockElapsedMilliseconds(void)
{
	if (!s_clock_started)
		ClockReset();
	return (uint32_t)(monotonic_ms() - s_clock_base);
}

void SyncStart(void)
{
	s_synced = 1;
}

int SyncIsSynced(void)
{
	return s_synced;
}

/* The server's clock is this one. */
int SyncConvertServerToLocalMS(uint32_t *local_ms, uint32_t server_ms)
{
	*local_ms = server_ms;
	return 1;
}

uint32_t SyncGetLat2Way(void)
{
	return 0;
}

int GetChatActivity(struct chat_activity *a)
{
	memset(a->activity, 0, sizeof(a->activity));
	return 1;
}

void UpdateChatEnvironment(const struct chat_environment *e)
{
	(void)e;
}
