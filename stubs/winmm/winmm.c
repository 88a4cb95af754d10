/*
 * Stand-in for the Windows multimedia API (winmm.dll), the device layer that NAudio's WaveOut and
 * MidiIn call, for Linux, where .NET loads it in place of winmm.dll. Only the functions those
 * classes call, in their Windows signatures and structure layouts (the A forms of the
 * capabilities, as CharSet.Auto means on Linux).
 *
 * - One wave output device. Each buffer written to it is played for its real duration at the
 *   opened format, then marked done and handed back through the callback (WOM_DONE), so playback
 *   takes real time. With CALLBACK_EVENT the event is a .NET wait handle that native code cannot
 *   set on Linux: NAudio then finds the done buffers when its wait times out. Where WINMM_OUT names
 *   a folder, each opened output writes every byte it plays to waveout-N.raw there, N counting
 *   the outputs from 0 in the order they were opened.
 * - One MIDI input device. Where WINMM_MIDI_IN names a file or FIFO, device 0 reads raw MIDI
 *   messages from it once started and delivers each to the callback as MIM_DATA (status byte in
 *   bits 0-7, data bytes in 8-15 and 16-23, the milliseconds since start as the second parameter).
 */
#include <fcntl.h>
#include <poll.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

typedef uint8_t BYTE;
typedef uint16_t WORD;
typedef uint32_t DWORD;
typedef uint32_t UINT;
typedef uint32_t MMRESULT;
typedef uintptr_t DWORD_PTR;
typedef uintptr_t UINT_PTR;

#define MMSYSERR_NOERROR 0
#define MMSYSERR_BADDEVICEID 2
#define MMSYSERR_INVALHANDLE 5
#define MMSYSERR_NOMEM 7
#define WAVERR_STILLPLAYING 33

#define CALLBACK_TYPEMASK 0x00070000
#define CALLBACK_FUNCTION 0x00030000

#define WOM_OPEN 0x3BB
#define WOM_CLOSE 0x3BC
#define WOM_DONE 0x3BD
#define MIM_OPEN 0x3C1
#define MIM_CLOSE 0x3C2
#define MIM_DATA 0x3C3

#define WHDR_DONE 0x01
#define WHDR_PREPARED 0x02
#define WHDR_INQUEUE 0x10
#define MHDR_DONE 0x01
#define MHDR_PREPARED 0x02
#define MHDR_INQUEUE 0x04

#define TIME_BYTES 0x0004

#pragma pack(push, 1)
typedef struct {
    WORD wFormatTag;
    WORD nChannels;
    DWORD nSamplesPerSec;
    DWORD nAvgBytesPerSec;
    WORD nBlockAlign;
    WORD wBitsPerSample;
    WORD cbSize;
} WAVEFORMATEX;
#pragma pack(pop)

typedef struct wavehdr_tag {
    char *lpData;
    DWORD dwBufferLength;
    DWORD dwBytesRecorded;
    DWORD_PTR dwUser;
    DWORD dwFlags;
    DWORD dwLoops;
    struct wavehdr_tag *lpNext;
    DWORD_PTR reserved;
} WAVEHDR;

typedef struct midihdr_tag {
    char *lpData;
    DWORD dwBufferLength;
    DWORD dwBytesRecorded;
    DWORD_PTR dwUser;
    DWORD dwFlags;
    struct midihdr_tag *lpNext;
    DWORD_PTR reserved;
    DWORD dwOffset;
    DWORD_PTR dwReserved[8];
} MIDIHDR;

typedef struct {
    UINT wType;
    union {
        DWORD ms;
        DWORD sample;
        DWORD cb;
        BYTE smpte[8];
    } u;
} MMTIME;

typedef struct { DWORD d1; WORD d2; WORD d3; BYTE d4[8]; } GUID;

typedef struct {
    WORD wMid;
    WORD wPid;
    UINT vDriverVersion;
    char szPname[32];
    DWORD dwFormats;
    WORD wChannels;
    WORD wReserved1;
    DWORD dwSupport;
    GUID ManufacturerGuid;
    GUID ProductGuid;
    GUID NameGuid;
} WAVEOUTCAPS2A;

typedef struct {
    WORD wMid;
    WORD wPid;
    UINT vDriverVersion;
    char szPname[32];
    DWORD dwSupport;
} MIDIINCAPSA;

typedef void (*DRVCALLBACK)(void *handle, UINT msg, DWORD_PTR instance, DWORD_PTR param1, DWORD_PTR param2);

static int64_t now_ns(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return (int64_t)ts.tv_sec * 1000000000 + ts.tv_nsec;
}

static void copy_caps(void *dst, const void *src, UINT size, UINT full)
{
    memcpy(dst, src, size < full ? size : full);
}

/* ---------------------------------------------------------------- wave output */

typedef struct {
    WAVEFORMATEX format;
    DRVCALLBACK callback;
    DWORD_PTR instance;
    pthread_t thread;
    pthread_mutex_t lock;
    pthread_cond_t wake;
    WAVEHDR *head;          /* buffers waiting or playing, in order */
    int64_t played_ns;      /* how long the head buffer has played so far */
    int paused;
    int closing;
    uint64_t position;      /* bytes played since open or reset */
    DWORD volume;
    FILE *out;
} WAVEOUT;

static int waveout_count;

static void wave_notify(WAVEOUT *w, UINT msg, DWORD_PTR param1)
{
    if (w->callback)
        w->callback(w, msg, w->instance, param1, 0);
}

static void wave_done(WAVEOUT *w, WAVEHDR *hdr)
{
    hdr->dwFlags = (hdr->dwFlags & ~WHDR_INQUEUE) | WHDR_DONE;
    wave_notify(w, WOM_DONE, (DWORD_PTR)hdr);
}

static void *wave_player(void *arg)
{
    WAVEOUT *w = arg;
    pthread_mutex_lock(&w->lock);
    while (!w->closing) {
        if (w->head == NULL || w->paused) {
            pthread_cond_wait(&w->wake, &w->lock);
            continue;
        }
        WAVEHDR *hdr = w->head;
        DWORD rate = w->format.nAvgBytesPerSec ? w->format.nAvgBytesPerSec : 1;
        int64_t length_ns = (int64_t)hdr->dwBufferLength * 1000000000 / rate;
        int64_t step = length_ns - w->played_ns;
        if (step > 10000000)
            step = 10000000;
        int64_t start = now_ns();
        pthread_mutex_unlock(&w->lock);
        struct timespec ts = { step / 1000000000, step % 1000000000 };
        nanosleep(&ts, NULL);
        pthread_mutex_lock(&w->lock);
        if (w->head != hdr || w->paused)
            continue;       /* reset or paused meanwhile: that part did not play */
        w->played_ns += now_ns() - start;
        if (w->played_ns < length_ns)
            continue;
        w->head = hdr->lpNext;
        w->played_ns = 0;
        w->position += hdr->dwBufferLength;
        if (w->out) {
            fwrite(hdr->lpData, 1, hdr->dwBufferLength, w->out);
            fflush(w->out);
        }
        pthread_mutex_unlock(&w->lock);
        wave_done(w, hdr);
        pthread_mutex_lock(&w->lock);
    }
    pthread_mutex_unlock(&w->lock);
    return NULL;
}

UINT waveOutGetNumDevs(void)
{
    return 1;
}

MMRESULT waveOutGetDevCaps(UINT_PTR device, WAVEOUTCAPS2A *caps, UINT size)
{
    if (device != 0 && device != (UINT_PTR)-1 && device != (UINT)-1)
        return MMSYSERR_BADDEVICEID;
    WAVEOUTCAPS2A c = { 0 };
    strcpy(c.szPname, "winmm stand-in wave out");
    c.wChannels = 2;
    c.dwFormats = 0xFFFFF;
    c.ProductGuid.d1 = 0x57494E4D;  /* "WINM" */
    copy_caps(caps, &c, size, sizeof c);
    return MMSYSERR_NOERROR;
}

MMRESULT waveOutOpen(WAVEOUT **handle, UINT_PTR device, const WAVEFORMATEX *format,
                     DWORD_PTR callback, DWORD_PTR instance, DWORD flags)
{
    if (device != 0 && device != (UINT_PTR)-1 && device != (UINT)-1)
        return MMSYSERR_BADDEVICEID;
    WAVEOUT *w = calloc(1, sizeof *w);
    if (!w)
        return MMSYSERR_NOMEM;
    w->format = *format;
    w->volume = 0xFFFFFFFF;
    if ((flags & CALLBACK_TYPEMASK) == CALLBACK_FUNCTION)
        w->callback = (DRVCALLBACK)callback;
    w->instance = instance;
    const char *dir = getenv("WINMM_OUT");
    int number = __sync_fetch_and_add(&waveout_count, 1);
    if (dir && *dir) {
        char path[4096];
        snprintf(path, sizeof path, "%s/waveout-%d.raw", dir, number);
        w->out = fopen(path, "wb");
    }
    pthread_mutex_init(&w->lock, NULL);
    pthread_cond_init(&w->wake, NULL);
    pthread_create(&w->thread, NULL, wave_player, w);
    *handle = w;
    wave_notify(w, WOM_OPEN, 0);
    return MMSYSERR_NOERROR;
}

MMRESULT waveOutPrepareHeader(WAVEOUT *w, WAVEHDR *hdr, UINT size)
{
    if (!w)
        return MMSYSERR_INVALHANDLE;
    hdr->dwFlags = (hdr->dwFlags & ~WHDR_DONE) | WHDR_PREPARED;
    return MMSYSERR_NOERROR;
}

MMRESULT waveOutUnprepareHeader(WAVEOUT *w, WAVEHDR *hdr, UINT size)
{
    if (!w)
        return MMSYSERR_INVALHANDLE;
    if (hdr->dwFlags & WHDR_INQUEUE)
        return WAVERR_STILLPLAYING;
    hdr->dwFlags &= ~WHDR_PREPARED;
    return MMSYSERR_NOERROR;
}

MMRESULT waveOutWrite(WAVEOUT *w, WAVEHDR *hdr, UINT size)
{
    if (!w)
        return MMSYSERR_INVALHANDLE;
    pthread_mutex_lock(&w->lock);
    hdr->dwFlags = (hdr->dwFlags & ~WHDR_DONE) | WHDR_INQUEUE;
    hdr->lpNext = NULL;
    WAVEHDR **tail = &w->head;
    while (*tail)
        tail = &(*tail)->lpNext;
    *tail = hdr;
    pthread_cond_signal(&w->wake);
    pthread_mutex_unlock(&w->lock);
    return MMSYSERR_NOERROR;
}

MMRESULT waveOutPause(WAVEOUT *w)
{
    if (!w)
        return MMSYSERR_INVALHANDLE;
    pthread_mutex_lock(&w->lock);
    w->paused = 1;
    pthread_mutex_unlock(&w->lock);
    return MMSYSERR_NOERROR;
}

MMRESULT waveOutRestart(WAVEOUT *w)
{
    if (!w)
        return MMSYSERR_INVALHANDLE;
    pthread_mutex_lock(&w->lock);
    w->paused = 0;
    pthread_cond_signal(&w->wake);
    pthread_mutex_unlock(&w->lock);
    return MMSYSERR_NOERROR;
}

/* Stops playback, hands every pending buffer back as done and sets the position to zero. */
MMRESULT waveOutReset(WAVEOUT *w)
{
    if (!w)
        return MMSYSERR_INVALHANDLE;
    pthread_mutex_lock(&w->lock);
    WAVEHDR *hdr = w->head;
    w->head = NULL;
    w->played_ns = 0;
    w->position = 0;
    w->paused = 0;
    pthread_mutex_unlock(&w->lock);
    while (hdr) {
        WAVEHDR *next = hdr->lpNext;
        wave_done(w, hdr);
        hdr = next;
    }
    return MMSYSERR_NOERROR;
}

MMRESULT waveOutClose(WAVEOUT *w)
{
    if (!w)
        return MMSYSERR_INVALHANDLE;
    pthread_mutex_lock(&w->lock);
    if (w->head) {
        pthread_mutex_unlock(&w->lock);
        return WAVERR_STILLPLAYING;
    }
    w->closing = 1;
    pthread_cond_signal(&w->wake);
    pthread_mutex_unlock(&w->lock);
    pthread_join(w->thread, NULL);
    wave_notify(w, WOM_CLOSE, 0);
    if (w->out)
        fclose(w->out);
    pthread_mutex_destroy(&w->lock);
    pthread_cond_destroy(&w->wake);
    free(w);
    return MMSYSERR_NOERROR;
}

MMRESULT waveOutGetPosition(WAVEOUT *w, MMTIME *time, UINT size)
{
    if (!w)
        return MMSYSERR_INVALHANDLE;
    pthread_mutex_lock(&w->lock);
    time->wType = TIME_BYTES;
    time->u.cb = (DWORD)w->position;
    pthread_mutex_unlock(&w->lock);
    return MMSYSERR_NOERROR;
}

MMRESULT waveOutSetVolume(WAVEOUT *w, DWORD volume)
{
    if (!w)
        return MMSYSERR_INVALHANDLE;
    w->volume = volume;
    return MMSYSERR_NOERROR;
}

MMRESULT waveOutGetVolume(WAVEOUT *w, DWORD *volume)
{
    if (!w)
        return MMSYSERR_INVALHANDLE;
    *volume = w->volume;
    return MMSYSERR_NOERROR;
}

/* ---------------------------------------------------------------- MIDI input */

typedef struct {
    DRVCALLBACK callback;
    DWORD_PTR instance;
    pthread_t thread;
    int started;
    volatile int stopping;
    int in;
    MIDIHDR *buffers;
} MIDIIN;

/* Data bytes that follow each status byte's high nibble (0x8 to 0xE), and for 0xF0 to 0xFF. */
static int midi_data_bytes(int status)
{
    static const int channel[] = { 2, 2, 2, 2, 1, 1, 2 };
    static const int system[] = { -1, 1, 2, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0 };
    if (status < 0xF0)
        return channel[(status >> 4) - 8];
    return system[status & 0x0F];
}

static void *midi_reader(void *arg)
{
    MIDIIN *m = arg;
    struct stat st;
    int fifo = fstat(m->in, &st) == 0 && S_ISFIFO(st.st_mode);
    int64_t start = now_ns();
    int status = 0, need = 0, have = 0;
    DWORD message = 0;
    while (!m->stopping) {
        struct pollfd pfd = { m->in, POLLIN, 0 };
        if (poll(&pfd, 1, 20) <= 0)
            continue;
        BYTE b;
        if (read(m->in, &b, 1) != 1) {
            if (!fifo)
                break;  /* end of the file; a FIFO waits for its next writer */
            struct timespec ts = { 0, 20000000 };
            nanosleep(&ts, NULL);
            continue;
        }
        int c = b;
        if (c & 0x80) {
            if (c == 0xF0 || c == 0xF7) {
                status = 0; /* system exclusive is not delivered as MIM_DATA */
                continue;
            }
            status = c;
            need = midi_data_bytes(c);
            have = 0;
            message = (DWORD)c;
        } else if (status && have < need) {
            message |= (DWORD)c << (8 * (1 + have));
            have++;
        } else {
            continue;
        }
        if (have == need) {
            DWORD ms = (DWORD)((now_ns() - start) / 1000000);
            m->callback(m, MIM_DATA, m->instance, message, ms);
            if (status < 0xF0) {
                message = (DWORD)status;   /* running status */
                have = 0;
            } else {
                status = 0;
            }
        }
    }
    return NULL;
}

UINT midiInGetNumDevs(void)
{
    return 1;
}

MMRESULT midiInGetDevCaps(UINT_PTR device, MIDIINCAPSA *caps, UINT size)
{
    if (device != 0)
        return MMSYSERR_BADDEVICEID;
    MIDIINCAPSA c = { 0 };
    strcpy(c.szPname, "winmm stand-in MIDI in");
    copy_caps(caps, &c, size, sizeof c);
    return MMSYSERR_NOERROR;
}

MMRESULT midiInOpen(MIDIIN **handle, UINT_PTR device, DWORD_PTR callback, DWORD_PTR instance, DWORD flags)
{
    if (device != 0)
        return MMSYSERR_BADDEVICEID;
    MIDIIN *m = calloc(1, sizeof *m);
    if (!m)
        return MMSYSERR_NOMEM;
    if ((flags & CALLBACK_TYPEMASK) == CALLBACK_FUNCTION)
        m->callback = (DRVCALLBACK)callback;
    m->instance = instance;
    *handle = m;
    if (m->callback)
        m->callback(m, MIM_OPEN, m->instance, 0, 0);
    return MMSYSERR_NOERROR;
}

MMRESULT midiInStart(MIDIIN *m)
{
    if (!m)
        return MMSYSERR_INVALHANDLE;
    const char *path = getenv("WINMM_MIDI_IN");
    if (m->started || !m->callback || !path || !*path)
        return MMSYSERR_NOERROR;
    m->in = open(path, O_RDONLY | O_NONBLOCK);
    if (m->in < 0)
        return MMSYSERR_NOERROR;
    m->stopping = 0;
    m->started = 1;
    pthread_create(&m->thread, NULL, midi_reader, m);
    return MMSYSERR_NOERROR;
}

MMRESULT midiInStop(MIDIIN *m)
{
    if (!m)
        return MMSYSERR_INVALHANDLE;
    if (m->started) {
        m->stopping = 1;
        pthread_join(m->thread, NULL);
        close(m->in);
        m->started = 0;
    }
    return MMSYSERR_NOERROR;
}

MMRESULT midiInReset(MIDIIN *m)
{
    MMRESULT r = midiInStop(m);
    if (r != MMSYSERR_NOERROR)
        return r;
    for (MIDIHDR *hdr = m->buffers; hdr; hdr = hdr->lpNext)
        hdr->dwFlags = (hdr->dwFlags & ~MHDR_INQUEUE) | MHDR_DONE;
    m->buffers = NULL;
    return MMSYSERR_NOERROR;
}

MMRESULT midiInClose(MIDIIN *m)
{
    if (!m)
        return MMSYSERR_INVALHANDLE;
    midiInReset(m);
    if (m->callback)
        m->callback(m, MIM_CLOSE, m->instance, 0, 0);
    free(m);
    return MMSYSERR_NOERROR;
}

MMRESULT midiInPrepareHeader(MIDIIN *m, MIDIHDR *hdr, UINT size)
{
    if (!m)
        return MMSYSERR_INVALHANDLE;
    hdr->dwFlags |= MHDR_PREPARED;
    return MMSYSERR_NOERROR;
}

MMRESULT midiInUnprepareHeader(MIDIIN *m, MIDIHDR *hdr, UINT size)
{
    if (!m)
        return MMSYSERR_INVALHANDLE;
    hdr->dwFlags &= ~MHDR_PREPARED;
    return MMSYSERR_NOERROR;
}

/* Sysex buffers wait here unused until reset hands them back as done. */
MMRESULT midiInAddBuffer(MIDIIN *m, MIDIHDR *hdr, UINT size)
{
    if (!m)
        return MMSYSERR_INVALHANDLE;
    hdr->dwFlags = (hdr->dwFlags & ~MHDR_DONE) | MHDR_INQUEUE;
    hdr->lpNext = m->buffers;
    m->buffers = hdr;
    return MMSYSERR_NOERROR;
}
