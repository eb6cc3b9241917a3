/*
 * Stand-in for the native UnispectralWrapper.dll of the Unispectral "Monarch II" camera (10 spectral bands,
 * 1280 x 1024 pixels per band, 10-bit samples). Only the functions the C# UnispectralLib calls are exported.
 * The simulated camera is not ready until InitController and InitCam both ran; it keeps the LUT (the bands to
 * capture, in the order given), the frame rate (the exposure is one frame period) and the gain it is given, and
 * CaptureLUT fills one 1024 x 1280 plane per LUT band from a scene scaled by exposure and gain.
 * Built by gcc during `dotnet build` (UnispectralWrapper.csproj) and copied next to the assemblies.
 */
#include <math.h>
#include <stdint.h>
#include <stdlib.h>
#include <time.h>

#define WIDTH 1280
#define HEIGHT 1024
#define NUMBER_OF_BANDS 10

typedef struct
{
    int controllerReady;
    int cameraReady;
    int led;
    double ledOnSince;
    uint32_t fps;
    float gain;
    int lut[NUMBER_OF_BANDS];
    int lutLength;
} camera_t;

static double now_seconds(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec + ts.tv_nsec / 1e9;
}

static int centre_wavelength(int band)
{
    return 713 + 23 * band;
}

static void restore_lut(camera_t *camera)
{
    for (int i = 0; i < NUMBER_OF_BANDS; i++)
    {
        camera->lut[i] = i;
    }
    camera->lutLength = NUMBER_OF_BANDS;
}

void *CreateInstance(void)
{
    camera_t *camera = calloc(1, sizeof *camera);
    camera->fps = 10;
    camera->gain = 1.0f;
    restore_lut(camera);
    return camera;
}

void ReleaseInstance(void *handle)
{
    free(handle);
}

void InitController(void *handle)
{
    ((camera_t *)handle)->controllerReady = 1;
}

void InitCam(void *handle)
{
    ((camera_t *)handle)->cameraReady = 1;
}

void PowerLed(void *handle, int32_t state)
{
    camera_t *camera = handle;
    if (state && !camera->led)
    {
        camera->ledOnSince = now_seconds();
    }
    camera->led = state != 0;
}

/* The sensor warms from 25 degrees towards 35 while the LED is on. */
float GetTemperature(void *handle)
{
    camera_t *camera = handle;
    if (!camera->led)
    {
        return 25.0f;
    }
    return (float)(25.0 + 10.0 * (1.0 - exp(-(now_seconds() - camera->ledOnSince) / 120.0)));
}

uint32_t GetSerialNumber(void *handle)
{
    (void)handle;
    return 20230117u;
}

int32_t GetFwVersion(void *handle)
{
    (void)handle;
    return 112;
}

int32_t GetApiVersion(void *handle)
{
    (void)handle;
    return 3;
}

/* Milliseconds: one frame period. */
int32_t GetExposureTime(void *handle)
{
    return (int32_t)(1000 / ((camera_t *)handle)->fps);
}

int32_t SetExposureFps(void *handle, uint32_t fps)
{
    if (fps < 1 || fps > 1000)
    {
        return 1;
    }
    ((camera_t *)handle)->fps = fps;
    return 0;
}

int32_t SetGain(void *handle, float gain)
{
    if (!(gain > 0.0f && gain <= 16.0f))
    {
        return 1;
    }
    ((camera_t *)handle)->gain = gain;
    return 0;
}

float GetGain(void *handle)
{
    return ((camera_t *)handle)->gain;
}

int32_t RestoreLUT(void *handle, int32_t isUpdateVars)
{
    (void)isUpdateVars;
    restore_lut(handle);
    return 0;
}

int32_t BuildCustomLUT(void *handle, const int32_t *indexes, int32_t length)
{
    camera_t *camera = handle;
    if (length < 1 || length > NUMBER_OF_BANDS)
    {
        return 1;
    }
    for (int i = 0; i < length; i++)
    {
        if (indexes[i] < 0 || indexes[i] >= NUMBER_OF_BANDS)
        {
            return 1;
        }
    }
    for (int i = 0; i < length; i++)
    {
        camera->lut[i] = indexes[i];
    }
    camera->lutLength = length;
    return 0;
}

/* LUT line `index`: the band's filter voltages, frame rate, gain and centre wavelength; all 0 past the LUT's end. */
int32_t GetLUTLine(void *handle, int32_t index, uint16_t *voltages, uint16_t *fps, uint16_t *gain, uint16_t *cwl)
{
    camera_t *camera = handle;
    int used = index >= 0 && index < camera->lutLength;
    int band = used ? camera->lut[index] : 0;
    for (int k = 0; k < 4; k++)
    {
        voltages[k] = used ? (uint16_t)(1200 + 35 * band + 5 * k) : 0;
    }
    *fps = used ? (uint16_t)camera->fps : 0;
    *gain = used ? (uint16_t)camera->gain : 0;
    *cwl = used ? (uint16_t)centre_wavelength(band) : 0;
    return used ? 0 : 1;
}

/* Scene reflectance 0.2..0.9 by column, line and band; signal = reflectance * exposure (ms) * gain * 10, 10-bit. */
static uint16_t sample(const camera_t *camera, int x, int line, int band)
{
    double reflectance = 0.2 + 0.7 * (0.5 + 0.5 * sin(x / 80.0 + line / 160.0)) * (0.4 + 0.06 * band);
    double value = reflectance * (1000.0 / camera->fps) * camera->gain * 10.0;
    return (uint16_t)(value > 1023.0 ? 1023.0 : value);
}

uint32_t CaptureLUT(void *handle, int32_t numberOfFramesForBands, uint16_t *frames)
{
    camera_t *camera = handle;
    if (!camera->controllerReady || !camera->cameraReady)
    {
        return 1;
    }
    if (numberOfFramesForBands < 1)
    {
        return 2;
    }
    for (int plane = 0; plane < camera->lutLength; plane++)
    {
        uint16_t *out = frames + (size_t)plane * HEIGHT * WIDTH;
        for (int line = 0; line < HEIGHT; line++)
        {
            for (int x = 0; x < WIDTH; x++)
            {
                out[(size_t)line * WIDTH + x] = sample(camera, x, line, camera->lut[plane]);
            }
        }
    }
    return 0;
}
