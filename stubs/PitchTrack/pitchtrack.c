/*
 * Stand-in for the native PitchTrack engine (PitchTrack.dll / PitchTrack64.dll) that
 * 019_MusicPitchTrack4CS/TrackPitchApi calls. It estimates the pitch of mono frames by normalised
 * autocorrelation (the normalised square difference of McLeod's method). A short frame is analysed
 * together with the end of the frames before it, so each tracker keeps that history from Init to Free.
 * Result array: [0] frequency in Hz, [1] fractional MIDI note number (69 = 440 Hz), [2] clarity of the
 * period (0..1); all 0, and the call returns 0, where there is no pitch.
 */
#include <math.h>
#include <stdlib.h>
#include <string.h>

#ifdef _WIN32
#define PT_API __declspec(dllexport)
#else
#define PT_API
#endif

#define MAX_FREQ 1200.0   /* highest sung note looked for */
#define MIN_RMS 0.003     /* quieter frames (about -50 dBFS) are silence */
#define MIN_CLARITY 0.8   /* a weaker period is noise */
#define PEAK_SHARE 0.9    /* the first peak this close to the best one is the period (no octave-down errors) */

typedef struct {
    int sampleRate, minLag, maxLag, window;
    float *history; /* the last `window` samples, oldest first */
} Tracker;

/* 0: InitTracking/ComputePitch (float samples); 1: the ..._1 functions (16-bit samples) */
static Tracker trackers[2];

static void free_tracker(Tracker *t)
{
    free(t->history);
    memset(t, 0, sizeof *t);
}

static int init_tracker(Tracker *t, int minFreq, int sampleRate)
{
    free_tracker(t);
    if (minFreq <= 0 || sampleRate <= 0) return 0;
    t->sampleRate = sampleRate;
    t->minLag = (int)(sampleRate / MAX_FREQ);
    if (t->minLag < 2) t->minLag = 2;
    t->maxLag = sampleRate / minFreq;
    t->window = 3 * t->maxLag;
    t->history = calloc(t->window, sizeof(float));
    return t->history != NULL;
}

/* The lag of the highest point of the next positive region from *tau on, or 0 when none ends by `last`. */
static int next_peak(const double *d, int *tau, int last)
{
    int t = *tau, best = 0;
    while (t < last && d[t] <= 0) t++;
    for (; t < last && d[t] > 0; t++)
        if (best == 0 || d[t] > d[best]) best = t;
    *tau = t;
    return best;
}

static int estimate(const Tracker *tr, const float *x, int len, double *out)
{
    double energy = 0, best = 0, shift, clarity, period, freq;
    int maxLag = tr->maxLag < len / 2 ? tr->maxLag : len / 2, last = maxLag + 1, tau, j, peak = 0, p;
    double *d;

    for (j = 0; j < len; j++) energy += (double)x[j] * x[j];
    if (sqrt(energy / len) < MIN_RMS || maxLag <= tr->minLag) return 0;

    d = malloc((last + 1) * sizeof(double));
    if (!d) return 0;
    for (tau = 0; tau <= last; tau++) {
        double r = 0, m = 0;
        for (j = 0; j + tau < len; j++) {
            r += (double)x[j] * x[j + tau];
            m += (double)x[j] * x[j] + (double)x[j + tau] * x[j + tau];
        }
        d[tau] = m > 0 ? 2 * r / m : 0;
    }

    /* Skip the lobe around lag 0, then take the first peak near the highest one. */
    for (tau = 1; tau < last && d[tau] > 0; tau++) ;
    for (j = tau; (p = next_peak(d, &j, last)) != 0; )
        if (p >= tr->minLag && d[p] > best) best = d[p];
    for (j = tau; (p = next_peak(d, &j, last)) != 0; )
        if (p >= tr->minLag && d[p] >= PEAK_SHARE * best) { peak = p; break; }

    if (peak > 0) {
        double a = d[peak - 1], b = d[peak], c = d[peak + 1], denom = a - 2 * b + c;
        shift = denom != 0 ? 0.5 * (a - c) / denom : 0;
        clarity = b - 0.25 * (a - c) * shift;
        period = peak + shift;
        freq = tr->sampleRate / period;
        if (clarity >= MIN_CLARITY) {
            out[0] = freq;
            out[1] = 69 + 12 * log2(freq / 440.0);
            out[2] = clarity > 1 ? 1 : clarity;
        }
    }
    free(d);
    return out[1] > 0;
}

/* Appends the frame to the history and analyses the frame, or the history when the frame is shorter. */
static int track(Tracker *t, const float *x, int n, double *out)
{
    const float *buf = t->history;
    int len = t->window;

    out[0] = out[1] = out[2] = 0;
    if (!t->history || !x || n <= 0) return 0;
    if (n >= t->window) {
        memcpy(t->history, x + n - t->window, t->window * sizeof(float));
        buf = x;
        len = n;
    } else {
        memmove(t->history, t->history + n, (t->window - n) * sizeof(float));
        memcpy(t->history + t->window - n, x, n * sizeof(float));
    }
    return estimate(t, buf, len, out);
}

PT_API int InitTracking(int minFreq, int sampleRate)
{
    return init_tracker(&trackers[0], minFreq, sampleRate);
}

PT_API int ComputePitch(float *samples, int sampleCount, double *pitchTrack)
{
    return track(&trackers[0], samples, sampleCount, pitchTrack);
}

PT_API void InitTrackingByByte_1(int minFreq, int sampleRate)
{
    init_tracker(&trackers[1], minFreq, sampleRate);
}

/* sampleCount is the byte count of 16-bit little-endian mono samples. */
PT_API int ComputePitchByByte_1(unsigned char *samples, int sampleCount, double *pitchTrack)
{
    int n = sampleCount / 2, i, found;
    float *x;

    pitchTrack[0] = pitchTrack[1] = pitchTrack[2] = 0;
    if (!samples || n <= 0 || !(x = malloc(n * sizeof(float)))) return 0;
    for (i = 0; i < n; i++)
        x[i] = (short)(samples[2 * i] | samples[2 * i + 1] << 8) / 32768.0f;
    found = track(&trackers[1], x, n, pitchTrack);
    free(x);
    return found;
}

PT_API void FreeMemery_1(void)
{
    free_tracker(&trackers[1]);
}
