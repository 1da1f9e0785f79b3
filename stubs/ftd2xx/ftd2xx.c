/*
 * A stand-in for FTDI's D2XX library (ftd2xx) and the USB HUB 8 hardware behind it, for running
 * USBHub8.exe where neither exists. It exports only the D2XX functions that FtdiHardware calls and
 * presents the simulated hubs listed in the environment variable USBHUB8_SIM:
 *
 *   USBHUB8_SIM="SERIAL:DESCRIPTION[:key=value]...[;SERIAL:DESCRIPTION[:key=value]...]..."
 *
 *   devices=XX      hex mask of the ports with a device attached (bit 0 = port 1), default 00
 *   overcurrent=XX  hex mask of the ports in overcurrent, default 00
 *   standby=0|1     the hub is in standby and answers "off" to everything, default 0
 *   temperature=N   degrees C, default 25
 *   current=N.N     mA drawn by each powered port with a device attached, default 100.0
 *   mute=0|1        the hub never answers (no reply line), default 0
 *   refuse=CMD      the hub answers "error" to the commands that begin with CMD, default none
 *   version=X.Y     firmware version in the RV reply, default 1.0
 *
 * A description containing "3.0" makes a USB3 hub, any other a USB2 hub. Each hub keeps its state
 * (switched ports, multiplexer, stored configuration, standby-button lock) for the life of the
 * process and answers each command line from it: a port is powered when switched on and not in
 * overcurrent, a device is seen on a powered port, and commands a USB2 hub lacks (RPO, RMO, RI,
 * RT, DRH, DRL, DH, DL) or does not know get "error". A hub starts with its stored configuration
 * (at first: all ports on, multiplexer off, normal after power on).
 *
 * Build: gcc -shared -fPIC -o stubs/ftd2xx/libftd2xx.so stubs/ftd2xx/ftd2xx.c
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

typedef unsigned int FT_STATUS;
typedef unsigned int DWORD;
typedef void *FT_HANDLE;

#define FT_OK 0
#define FT_INVALID_HANDLE 1
#define FT_DEVICE_NOT_FOUND 2
#define FT_DEVICE_NOT_OPENED 3
#define FT_OPEN_BY_SERIAL_NUMBER 1
#define FT_OPEN_BY_DESCRIPTION 2
#define FT_FLAGS_OPENED 1
#define FT_DEVICE_232R 5
#define FT_PURGE_RX 1
#define FT_PURGE_TX 2

#define MAX_HUBS 32
#define BUFFER_SIZE 256

struct hub {
	char serial[16];
	char description[64];
	int usb3;
	/* given by USBHUB8_SIM */
	int devices, overcurrent, standby, mute, temperature, current;
	char version[16];
	char refuse[8];
	/* state */
	int open, ports, mux;
	unsigned readTimeout;
	/* stored configuration: DP DM DA DE DF DH, DC0..7, DL0..7, DSS DSI */
	int storedPorts, storedMux, detection, usbExceptions, muxExceptions, hostAlarm;
	int mode[8], limit[8];
	int normalAfterPowerOn, restoreAfterStandby;
	/* the standby-button lock: set by STS/STR and DSTS/DSTR, read by DRST */
	int lock;
	/* the command being received and the replies not read yet */
	char input[BUFFER_SIZE];
	int inputLength;
	char output[BUFFER_SIZE];
	int outputLength;
};

static struct hub hubs[MAX_HUBS];
static int hubCount = -1;

static void copy(char *target, size_t size, const char *source, size_t length)
{
	if (length >= size) {
		length = size - 1;
	}
	memcpy(target, source, length);
	target[length] = 0;
}

/* Reads USBHUB8_SIM once. The hubs power on with the stored configuration's ports and mux. */
static void init(void)
{
	const char *list;
	if (hubCount >= 0) {
		return;
	}
	hubCount = 0;
	list = getenv("USBHUB8_SIM");
	while (list && *list && hubCount < MAX_HUBS) {
		const char *end = strchr(list, ';');
		size_t length = end ? (size_t) (end - list) : strlen(list);
		char entry[BUFFER_SIZE], *field, *next;
		struct hub *hub = &hubs[hubCount];
		int i;
		copy(entry, sizeof entry, list, length);
		list = end ? end + 1 : NULL;
		if (!strchr(entry, ':')) {
			continue;
		}
		memset(hub, 0, sizeof *hub);
		hub->temperature = 25;
		hub->current = 1000; /* tenths of mA */
		strcpy(hub->version, "1.0");
		hub->storedPorts = 0xFF;
		hub->detection = 0xFF;
		hub->normalAfterPowerOn = 1;
		field = entry;
		for (i = 0; field; i++, field = next) {
			next = strchr(field, ':');
			if (next) {
				*next++ = 0;
			}
			if (i == 0) {
				copy(hub->serial, sizeof hub->serial, field, strlen(field));
			} else if (i == 1) {
				copy(hub->description, sizeof hub->description, field, strlen(field));
			} else if (!strncmp(field, "devices=", 8)) {
				hub->devices = (int) strtol(field + 8, NULL, 16) & 0xFF;
			} else if (!strncmp(field, "overcurrent=", 12)) {
				hub->overcurrent = (int) strtol(field + 12, NULL, 16) & 0xFF;
			} else if (!strncmp(field, "standby=", 8)) {
				hub->standby = atoi(field + 8);
			} else if (!strncmp(field, "temperature=", 12)) {
				hub->temperature = atoi(field + 12);
			} else if (!strncmp(field, "current=", 8)) {
				hub->current = (int) (atof(field + 8) * 10 + 0.5);
			} else if (!strncmp(field, "mute=", 5)) {
				hub->mute = atoi(field + 5);
			} else if (!strncmp(field, "refuse=", 7)) {
				copy(hub->refuse, sizeof hub->refuse, field + 7, strlen(field + 7));
			} else if (!strncmp(field, "version=", 8)) {
				copy(hub->version, sizeof hub->version, field + 8, strlen(field + 8));
			}
		}
		hub->usb3 = strstr(hub->description, "3.0") != NULL;
		hub->ports = hub->storedPorts;
		hub->mux = hub->storedMux;
		hubCount++;
	}
}

static struct hub *find(FT_HANDLE handle)
{
	long index = (long) handle - 1;
	init();
	if (index < 0 || index >= hubCount || !hubs[index].open) {
		return NULL;
	}
	return &hubs[index];
}

/* Parses exactly two hex digits into value; leaves it as it was otherwise. */
static int hexByte(const char *text, int *value)
{
	char *end;
	long parsed;
	if (strlen(text) != 2 || text[0] == '-' || text[0] == '+' || text[0] == ' ') {
		return 0;
	}
	parsed = strtol(text, &end, 16);
	if (*end != 0) {
		return 0;
	}
	*value = (int) parsed;
	return 1;
}

/* A port index digit 0..7 followed by the given number of further characters. */
static int portIndex(const char *text, size_t rest)
{
	if (strlen(text) != 1 + rest || text[0] < '0' || text[0] > '7') {
		return -1;
	}
	return text[0] - '0';
}

static int isFlag(const char *text, int *flag)
{
	if (!strcmp(text, "S")) {
		*flag = 1;
	} else if (!strcmp(text, "R")) {
		*flag = 0;
	} else {
		return 0;
	}
	return 1;
}

/* Answers one command from the hub's state; reply gets the line without its "\r". */
static void answer(struct hub *hub, const char *command, char *reply)
{
	int powered = hub->ports & ~hub->overcurrent;
	int value, i;
	if (hub->standby) {
		strcpy(reply, "off");
		return;
	}
	strcpy(reply, "error");
	if (hub->refuse[0] && !strncmp(command, hub->refuse, strlen(hub->refuse))) {
		return;
	}
	if (!strcmp(command, "RV")) {
		sprintf(reply, "V%s USB %s HUB 8", hub->version, hub->usb3 ? "3.0" : "2.0");
	} else if (!strcmp(command, "RP")) {
		sprintf(reply, "%02X", hub->ports);
	} else if (!strcmp(command, "RPP")) {
		sprintf(reply, "%02X", powered);
	} else if (!strcmp(command, "RPO") && hub->usb3) {
		sprintf(reply, "%02X", hub->ports & hub->overcurrent);
	} else if (!strcmp(command, "RAA")) {
		sprintf(reply, "%02X", powered & hub->devices);
	} else if (command[0] == 'P' && hexByte(command + 1, &value)) {
		hub->ports = value;
		strcpy(reply, "ok");
	} else if (!strcmp(command, "RM")) {
		sprintf(reply, "%02X", hub->mux);
	} else if (!strcmp(command, "RMO") && hub->usb3) {
		sprintf(reply, "%02X", hub->mux & hub->overcurrent);
	} else if (command[0] == 'M' && hexByte(command + 1, &value)) {
		hub->mux = value;
		strcpy(reply, "ok");
	} else if (!strncmp(command, "RI", 2) && hub->usb3 && (i = portIndex(command + 2, 0)) >= 0) {
		/* tenths of mA */
		sprintf(reply, "%X", (powered & hub->devices & (1 << i)) ? hub->current : 0);
	} else if (!strcmp(command, "RT") && hub->usb3) {
		sprintf(reply, "%02X", hub->temperature & 0xFF);
	} else if (!strcmp(command, "STS") || !strcmp(command, "STR")) {
		hub->lock = command[2] == 'S';
		strcpy(reply, "ok");
	} else if (!strcmp(command, "DRM")) {
		sprintf(reply, "%02X", hub->storedMux);
	} else if (!strcmp(command, "DRP")) {
		sprintf(reply, "%02X", hub->storedPorts);
	} else if (!strcmp(command, "DRA")) {
		sprintf(reply, "%02X", hub->detection);
	} else if (!strcmp(command, "DRE")) {
		sprintf(reply, "%02X", hub->usbExceptions);
	} else if (!strcmp(command, "DRF")) {
		sprintf(reply, "%02X", hub->muxExceptions);
	} else if (!strcmp(command, "DRH") && hub->usb3) {
		sprintf(reply, "%02X", hub->hostAlarm);
	} else if (!strncmp(command, "DRC", 3) && (i = portIndex(command + 3, 0)) >= 0) {
		sprintf(reply, "%d", hub->mode[i]);
	} else if (!strncmp(command, "DRL", 3) && hub->usb3 && (i = portIndex(command + 3, 0)) >= 0) {
		sprintf(reply, "%d", hub->limit[i]);
	} else if (!strcmp(command, "DRSS")) {
		strcpy(reply, hub->normalAfterPowerOn ? "S" : "R");
	} else if (!strcmp(command, "DRSI")) {
		strcpy(reply, hub->restoreAfterStandby ? "S" : "R");
	} else if (!strcmp(command, "DRST")) {
		strcpy(reply, hub->lock ? "S" : "R");
	} else if (!strncmp(command, "DP", 2) && hexByte(command + 2, &hub->storedPorts)) {
		strcpy(reply, "ok");
	} else if (!strncmp(command, "DM", 2) && hexByte(command + 2, &hub->storedMux)) {
		strcpy(reply, "ok");
	} else if (!strncmp(command, "DA", 2) && hexByte(command + 2, &hub->detection)) {
		strcpy(reply, "ok");
	} else if (!strncmp(command, "DE", 2) && hexByte(command + 2, &hub->usbExceptions)) {
		strcpy(reply, "ok");
	} else if (!strncmp(command, "DF", 2) && hexByte(command + 2, &hub->muxExceptions)) {
		strcpy(reply, "ok");
	} else if (!strncmp(command, "DH", 2) && hub->usb3 && hexByte(command + 2, &hub->hostAlarm)) {
		strcpy(reply, "ok");
	} else if (!strncmp(command, "DC", 2) && (i = portIndex(command + 2, 1)) >= 0
			&& command[3] >= '0' && command[3] <= '3') {
		hub->mode[i] = command[3] - '0';
		strcpy(reply, "ok");
	} else if (!strncmp(command, "DL", 2) && hub->usb3 && (i = portIndex(command + 2, 1)) >= 0
			&& command[3] >= '0' && command[3] <= '7') {
		hub->limit[i] = command[3] - '0';
		strcpy(reply, "ok");
	} else if (!strncmp(command, "DSS", 3) && isFlag(command + 3, &hub->normalAfterPowerOn)) {
		strcpy(reply, "ok");
	} else if (!strncmp(command, "DSI", 3) && isFlag(command + 3, &hub->restoreAfterStandby)) {
		strcpy(reply, "ok");
	} else if (!strncmp(command, "DST", 3) && isFlag(command + 3, &hub->lock)) {
		strcpy(reply, "ok");
	}
}

FT_STATUS FT_CreateDeviceInfoList(DWORD *numDevs)
{
	init();
	*numDevs = (DWORD) hubCount;
	return FT_OK;
}

FT_STATUS FT_GetDeviceInfoDetail(DWORD index, DWORD *flags, DWORD *type, DWORD *id, DWORD *locId,
		char *serialNumber, char *description, FT_HANDLE *handle)
{
	init();
	if (index >= (DWORD) hubCount) {
		return FT_DEVICE_NOT_FOUND;
	}
	*flags = hubs[index].open ? FT_FLAGS_OPENED : 0;
	*type = FT_DEVICE_232R;
	*id = 0x04036001;
	*locId = index + 1;
	strcpy(serialNumber, hubs[index].serial);
	strcpy(description, hubs[index].description);
	*handle = hubs[index].open ? (FT_HANDLE) (long) (index + 1) : NULL;
	return FT_OK;
}

FT_STATUS FT_OpenEx(void *arg, DWORD flags, FT_HANDLE *handle)
{
	int i;
	init();
	for (i = 0; i < hubCount; i++) {
		const char *name = flags == FT_OPEN_BY_SERIAL_NUMBER ? hubs[i].serial
			: flags == FT_OPEN_BY_DESCRIPTION ? hubs[i].description : NULL;
		if (name && !strcmp(name, (const char *) arg)) {
			if (hubs[i].open) {
				return FT_DEVICE_NOT_OPENED;
			}
			hubs[i].open = 1;
			hubs[i].inputLength = 0;
			hubs[i].outputLength = 0;
			*handle = (FT_HANDLE) (long) (i + 1);
			return FT_OK;
		}
	}
	return FT_DEVICE_NOT_FOUND;
}

FT_STATUS FT_Close(FT_HANDLE handle)
{
	struct hub *hub = find(handle);
	if (!hub) {
		return FT_INVALID_HANDLE;
	}
	hub->open = 0;
	return FT_OK;
}

FT_STATUS FT_SetBaudRate(FT_HANDLE handle, DWORD baudRate)
{
	(void) baudRate;
	return find(handle) ? FT_OK : FT_INVALID_HANDLE;
}

FT_STATUS FT_SetDataCharacteristics(FT_HANDLE handle, unsigned char wordLength, unsigned char stopBits,
		unsigned char parity)
{
	(void) wordLength;
	(void) stopBits;
	(void) parity;
	return find(handle) ? FT_OK : FT_INVALID_HANDLE;
}

FT_STATUS FT_SetTimeouts(FT_HANDLE handle, DWORD readTimeout, DWORD writeTimeout)
{
	struct hub *hub = find(handle);
	(void) writeTimeout;
	if (!hub) {
		return FT_INVALID_HANDLE;
	}
	hub->readTimeout = readTimeout;
	return FT_OK;
}

FT_STATUS FT_Purge(FT_HANDLE handle, DWORD mask)
{
	struct hub *hub = find(handle);
	if (!hub) {
		return FT_INVALID_HANDLE;
	}
	if (mask & FT_PURGE_RX) {
		hub->outputLength = 0;
	}
	if (mask & FT_PURGE_TX) {
		hub->inputLength = 0;
	}
	return FT_OK;
}

/* Each "\r" ends a command; its reply and "\r" are queued for FT_Read. */
FT_STATUS FT_Write(FT_HANDLE handle, void *buffer, DWORD bytesToWrite, DWORD *bytesWritten)
{
	struct hub *hub = find(handle);
	DWORD i;
	if (!hub) {
		return FT_INVALID_HANDLE;
	}
	for (i = 0; i < bytesToWrite; i++) {
		char c = ((const char *) buffer)[i];
		if (c == '\r') {
			char reply[BUFFER_SIZE];
			size_t length;
			hub->input[hub->inputLength] = 0;
			hub->inputLength = 0;
			if (hub->mute) {
				continue;
			}
			answer(hub, hub->input, reply);
			strcat(reply, "\r");
			length = strlen(reply);
			if (hub->outputLength + length <= BUFFER_SIZE) {
				memcpy(hub->output + hub->outputLength, reply, length);
				hub->outputLength += (int) length;
			}
		} else if (hub->inputLength < BUFFER_SIZE - 1) {
			hub->input[hub->inputLength++] = c;
		}
	}
	*bytesWritten = bytesToWrite;
	return FT_OK;
}

/* As the real library: when fewer bytes than asked are waiting, returns them after the read timeout. */
FT_STATUS FT_Read(FT_HANDLE handle, void *buffer, DWORD bytesToRead, DWORD *bytesReturned)
{
	struct hub *hub = find(handle);
	DWORD count;
	if (!hub) {
		return FT_INVALID_HANDLE;
	}
	if ((DWORD) hub->outputLength < bytesToRead) {
		usleep(hub->readTimeout * 1000);
	}
	count = (DWORD) hub->outputLength < bytesToRead ? (DWORD) hub->outputLength : bytesToRead;
	memcpy(buffer, hub->output, count);
	memmove(hub->output, hub->output + count, hub->outputLength - count);
	hub->outputLength -= (int) count;
	*bytesReturned = count;
	return FT_OK;
}

FT_STATUS FT_GetQueueStatus(FT_HANDLE handle, DWORD *amountInRxQueue)
{
	struct hub *hub = find(handle);
	if (!hub) {
		return FT_INVALID_HANDLE;
	}
	*amountInRxQueue = (DWORD) hub->outputLength;
	return FT_OK;
}
