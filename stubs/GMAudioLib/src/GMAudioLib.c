/* Stand-in for GMAudioLib.dll, the native wave-in library behind 050 ISteth's PCPUSB (USB
 * stethoscope capture) and 052 MercuryAudio's device lists. No registry serves it. It offers the
 * one capture device "PCP-1" (the USB scope), whose sound is a steady 500 Hz tone: StartWaveIn
 * calls the callback on its own thread with one buffer of 16-bit mono samples every buffer's
 * length of time until StopWaveIn. There is no output device.
 * Strings come in as UTF-16 and go out as BSTRs (4-byte byte count before the UTF-16 text). */
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

typedef void (*ReceiveAudio)(void *buffer, int32_t length);

#define MAX_CAPTURES 8
static const char *DEVICE_NAME = "PCP-1";
static const char *DEVICE_DESCRIPTION = "PCP-1 USB Stethoscope";

struct capture { int used; volatile int running; pthread_t thread; int rate; int size; ReceiveAudio cb; };
static struct capture captures[MAX_CAPTURES];
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static unsigned short micVolume;

static int equals_utf16(const uint16_t *w, const char *s)
{
    if (w == NULL) return 0;
    while (*s && *w == (uint16_t)(unsigned char)*s) { w++; s++; }
    return *s == 0 && *w == 0;
}

static uint16_t *bstr(const char *s)
{
    uint32_t n = (uint32_t)strlen(s);
    uint32_t *p = malloc(4 + 2 * n + 2);
    uint16_t *w = (uint16_t *)(p + 1);
    p[0] = 2 * n;
    for (uint32_t i = 0; i <= n; i++) w[i] = (unsigned char)s[i];
    return w;
}

static void *capture_thread(void *arg)
{
    struct capture *c = arg;
    int16_t *buf = malloc(c->size);
    long phase = 0;
    while (c->running)
    {
        for (int i = 0; i < c->size / 2; i++, phase++)
            buf[i] = (phase * 500 * 2 / c->rate) % 2 ? 8000 : -8000;
        c->cb(buf, c->size);
        usleep((useconds_t)((long long)c->size / 2 * 1000000 / c->rate));
    }
    free(buf);
    return NULL;
}

/* Returns a handle, or -1 when the device id is unknown or the format can't be captured. */
int StartWaveIn(int DeviceID, int Channels, int Bits, int Samples, int BufferSize, ReceiveAudio Callback)
{
    if (DeviceID != 0 || Channels != 1 || Bits != 16 || Samples <= 0 || BufferSize < 2 || Callback == NULL)
        return -1;
    pthread_mutex_lock(&lock);
    int h = -1;
    for (int i = 0; i < MAX_CAPTURES && h < 0; i++)
        if (!captures[i].used) h = i;
    if (h >= 0)
    {
        struct capture *c = &captures[h];
        c->used = 1; c->running = 1; c->rate = Samples; c->size = BufferSize & ~1; c->cb = Callback;
        if (pthread_create(&c->thread, NULL, capture_thread, c) != 0) { c->used = 0; h = -1; }
    }
    pthread_mutex_unlock(&lock);
    return h;
}

void StopWaveIn(int Handle)
{
    if (Handle < 0 || Handle >= MAX_CAPTURES || !captures[Handle].used) return;
    captures[Handle].running = 0;
    pthread_join(captures[Handle].thread, NULL);
    pthread_mutex_lock(&lock);
    captures[Handle].used = 0;
    pthread_mutex_unlock(&lock);
}

int SetMicrophoneVolume(int ID, unsigned short Level)
{
    if (ID < 0 || ID >= MAX_CAPTURES || !captures[ID].used) return 0;
    micVolume = Level;
    return 1;
}

/* NULL means found (deviceID set); any other value means the name is unknown. */
void *GetAudioInDeviceID(const uint16_t *DeviceName, int *deviceID)
{
    if (!equals_utf16(DeviceName, DEVICE_NAME)) return (void *)1;
    *deviceID = 0;
    return NULL;
}

/* Looked up by the device's name or its description; left untouched (zero) for anything else. */
void *GetAudioInDeviceDescription(const uint16_t *DeviceName, uint16_t **Description)
{
    if (!equals_utf16(DeviceName, DEVICE_NAME) && !equals_utf16(DeviceName, DEVICE_DESCRIPTION)) return (void *)1;
    *Description = bstr(DEVICE_DESCRIPTION);
    return NULL;
}

/* The device lists as 052 MercuryAudio reads them: one BSTR of names separated by commas. */
int GetAudioInDevices(uint16_t **Devices)
{
    *Devices = bstr(DEVICE_NAME);
    return 0;
}

int GetAudioOutDevices(uint16_t **Devices)
{
    *Devices = bstr("");
    return 0;
}
