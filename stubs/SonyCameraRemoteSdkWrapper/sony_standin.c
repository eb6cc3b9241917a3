// Stand-in for the native camera remote wrapper library (libSonyCameraRemoteSdkWrapper.so) that Sony calls
// through RawSonySdk: one or more simulated cameras with a property table, live-view setting, shutter and settings
// file. Written from the calls in 006 only. Cameras come from SONY_STANDIN_CAMERAS ("id|model|connection;..."), the
// reported SDK version from SONY_STANDIN_VERSION. Callbacks run on the calling thread before the call returns.
// Numbers of errors, property codes and setting keys match Sony/src/Sony/SCRSDK.Codes.cs.
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <uchar.h>
#include <jpeglib.h>

#define EXPORT __attribute__((visibility("default")))
#define WIDTH 9504
#define HEIGHT 6336
#define MAX_CAMERAS 8

typedef struct { int32_t code; char16_t message[256]; } SonyResult;
typedef struct { char16_t* buffer; int32_t size; } CStringOut;
typedef struct { uint32_t code; uint32_t type; uint64_t value; } DeviceProperty;
typedef struct
{
    void (*on_connected)(void* camera, uint32_t version);
    void (*on_disconnected)(void* camera, int32_t error);
    void (*on_property_changed)(void* camera);
    void (*on_property_changed_codes)(void* camera, uint32_t count, const uint32_t* codes);
    void (*on_complete_download)(void* camera, const char16_t* fullPath);
    void (*on_warning)(void* camera, int32_t warning);
    void (*on_error)(void* camera, int32_t error);
} Callbacks;

enum { ERROR_NONE = 0, ERROR_CONNECT = 0x8000, ERROR_GENERIC_INVALID_PARAMETER = 0x8201, ERROR_GENERIC_NOT_FOUND = 0x8202,
       WARNING_EXPOSURE_STARTED = 0x20000 };
enum { DRIVE_MODE = 1, BATTERY_REMAIN, BATTERY_LEVEL, BATTERY_REMAIN_DISPLAY_UNIT, BATTERY_REMAINING_MINUTES,
       BATTERY_REMAINING_VOLTAGE, SECOND_BATTERY_LEVEL, SECOND_BATTERY_REMAIN, TOTAL_BATTERY_LEVEL, TOTAL_BATTERY_REMAIN,
       PROPERTY_COUNT };
enum { TYPE_UINT8 = 1, TYPE_UINT16 = 2, TYPE_UINT32 = 3 };
enum { SETTING_ENABLE_LIVE_VIEW = 0 };

typedef struct { int count; char id[MAX_CAMERAS][64], model[MAX_CAMERAS][64], connection[MAX_CAMERAS][16]; } Enumeration;

typedef struct
{
    Callbacks callbacks;
    int connected;
    uint64_t value[PROPERTY_COUNT];
    uint32_t type[PROPERTY_COUNT];
    int32_t liveView;
    char folder[1024], prefix[256];
    int32_t nextNumber;
    struct timespec shutterDown;
    int shutterIsDown;
} Camera;

static int initCount;

static SonyResult ok(void)
{
    SonyResult r;
    memset(&r, 0, sizeof r);
    return r;
}

static SonyResult fail(int32_t code, const char* message)
{
    SonyResult r = ok();
    r.code = code;
    for (int i = 0; message[i] && i < 255; i++) r.message[i] = (unsigned char)message[i];
    return r;
}

static void put(CStringOut* out, const char* text)
{
    if (!out || !out->buffer || out->size <= 0) return;
    int i = 0;
    for (; text[i] && i < out->size - 1; i++) out->buffer[i] = (unsigned char)text[i];
    out->buffer[i] = 0;
}

static void toUtf8(const char16_t* s, char* out, size_t capacity)
{
    size_t k = 0;
    for (; s && *s && k + 4 < capacity; s++)
    {
        uint32_t c = *s;
        if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000) { c = 0x10000 + ((c - 0xD800) << 10) + (s[1] - 0xDC00); s++; }
        if (c < 0x80) out[k++] = (char)c;
        else if (c < 0x800) { out[k++] = 0xC0 | (c >> 6); out[k++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { out[k++] = 0xE0 | (c >> 12); out[k++] = 0x80 | ((c >> 6) & 0x3F); out[k++] = 0x80 | (c & 0x3F); }
        else { out[k++] = 0xF0 | (c >> 18); out[k++] = 0x80 | ((c >> 12) & 0x3F); out[k++] = 0x80 | ((c >> 6) & 0x3F); out[k++] = 0x80 | (c & 0x3F); }
    }
    out[k] = 0;
}

static void toUtf16(const char* s, char16_t* out, size_t capacity)
{
    size_t k = 0;
    for (; s[k] && k + 1 < capacity; k++) out[k] = (unsigned char)s[k];
    out[k] = 0;
}

static void enumerate(Enumeration* e)
{
    const char* list = getenv("SONY_STANDIN_CAMERAS");
    char buffer[1024];
    snprintf(buffer, sizeof buffer, "%s", list ? list : "D10A1B2C3|StandInCam|USB");
    e->count = 0;
    char* outer = 0;
    for (char* entry = strtok_r(buffer, ";", &outer); entry && e->count < MAX_CAMERAS; entry = strtok_r(0, ";", &outer))
    {
        char* inner = 0;
        char* id = strtok_r(entry, "|", &inner);
        char* model = strtok_r(0, "|", &inner);
        char* connection = strtok_r(0, "|", &inner);
        snprintf(e->id[e->count], 64, "%s", id ? id : "");
        snprintf(e->model[e->count], 64, "%s", model ? model : "");
        snprintf(e->connection[e->count], 16, "%s", connection ? connection : "USB");
        e->count++;
    }
}

// The battery figures all follow the remaining percentage; there is no second battery.
static void updateBattery(Camera* c)
{
    uint64_t remain = c->value[BATTERY_REMAIN];
    c->value[BATTERY_LEVEL] = (remain + 24) / 25;
    c->value[BATTERY_REMAIN_DISPLAY_UNIT] = 1;
    c->value[BATTERY_REMAINING_MINUTES] = remain * 3;
    c->value[BATTERY_REMAINING_VOLTAGE] = 6600 + remain * 18;
    c->value[SECOND_BATTERY_LEVEL] = 0;
    c->value[SECOND_BATTERY_REMAIN] = 0;
    c->value[TOTAL_BATTERY_LEVEL] = c->value[BATTERY_LEVEL];
    c->value[TOTAL_BATTERY_REMAIN] = remain;
}

static void reportChanged(Camera* c, uint32_t count, const uint32_t* codes)
{
    c->callbacks.on_property_changed(c);
    c->callbacks.on_property_changed_codes(c, count, codes);
}

static void reportAllChanged(Camera* c)
{
    uint32_t codes[PROPERTY_COUNT - 1];
    for (uint32_t i = 1; i < PROPERTY_COUNT; i++) codes[i - 1] = i;
    reportChanged(c, PROPERTY_COUNT - 1, codes);
}

static int storeProperty(Camera* c, uint32_t code, uint32_t type, uint64_t value)
{
    if (code == 0 || code >= PROPERTY_COUNT) return ERROR_GENERIC_NOT_FOUND;
    if (type != c->type[code]) return ERROR_GENERIC_INVALID_PARAMETER;
    c->value[code] = value;
    if (code == BATTERY_REMAIN) updateBattery(c);
    return ERROR_NONE;
}

EXPORT void sony_camera_remote_sdk_get_sdk_version(CStringOut* version)
{
    const char* v = getenv("SONY_STANDIN_VERSION");
    put(version, v ? v : "1.13.0");
}

EXPORT SonyResult sony_camera_remote_sdk_init(void)
{
    initCount++;
    return ok();
}

EXPORT void sony_camera_remote_sdk_release(void)
{
    if (initCount > 0) initCount--;
}

EXPORT SonyResult sony_camera_remote_sdk_enumerate_available_devices_begin(void** context, int32_t* count)
{
    if (!initCount) return fail(ERROR_GENERIC_INVALID_PARAMETER, "SDK not initialised");
    Enumeration* e = calloc(1, sizeof *e);
    enumerate(e);
    *context = e;
    *count = e->count;
    return ok();
}

EXPORT SonyResult sony_camera_remote_sdk_enumerate_available_devices_get(void* context, int32_t index, CStringOut* id, CStringOut* model, CStringOut* connection)
{
    Enumeration* e = context;
    if (!e || index < 0 || index >= e->count) return fail(ERROR_GENERIC_INVALID_PARAMETER, "no device at this index");
    put(id, e->id[index]);
    put(model, e->model[index]);
    put(connection, e->connection[index]);
    return ok();
}

EXPORT void sony_camera_remote_sdk_enumerate_available_devices_end(void* context)
{
    free(context);
}

EXPORT void* sony_camera_remote_sdk_create_camera(Callbacks callbacks)
{
    Camera* c = calloc(1, sizeof *c);
    c->callbacks = callbacks;
    c->type[DRIVE_MODE] = TYPE_UINT32;
    c->value[DRIVE_MODE] = 1;
    for (int p = BATTERY_REMAIN; p < PROPERTY_COUNT; p++) c->type[p] = TYPE_UINT16;
    c->type[BATTERY_LEVEL] = c->type[BATTERY_REMAIN_DISPLAY_UNIT] = c->type[SECOND_BATTERY_LEVEL] = c->type[TOTAL_BATTERY_LEVEL] = TYPE_UINT8;
    c->value[BATTERY_REMAIN] = 100;
    updateBattery(c);
    c->liveView = 1;
    c->nextNumber = 1;
    return c;
}

EXPORT SonyResult sony_camera_remote_sdk_connect_camera(void* context, int32_t index, void* camera)
{
    Enumeration* e = context;
    Camera* c = camera;
    if (!e || !c || index < 0 || index >= e->count) return fail(ERROR_CONNECT, "no such camera");
    c->connected = 1;
    c->callbacks.on_connected(c, 0x010D00);
    reportAllChanged(c);
    return ok();
}

EXPORT SonyResult sony_camera_remote_sdk_disconnect_camera(void* camera)
{
    Camera* c = camera;
    c->connected = 0;
    c->callbacks.on_disconnected(c, ERROR_NONE);
    return ok();
}

EXPORT SonyResult sony_camera_remote_sdk_release_camera(void* camera)
{
    Camera* c = camera;
    return c->connected ? fail(ERROR_GENERIC_INVALID_PARAMETER, "camera still connected") : ok();
}

EXPORT void sony_camera_remote_sdk_delete_camera(void* camera)
{
    free(camera);
}

EXPORT SonyResult sony_camera_remote_sdk_set_save_info(void* camera, const char16_t* folder, const char16_t* prefix, int32_t startNumber)
{
    Camera* c = camera;
    toUtf8(folder, c->folder, sizeof c->folder);
    toUtf8(prefix, c->prefix, sizeof c->prefix);
    c->nextNumber = startNumber;
    return ok();
}

EXPORT SonyResult sony_camera_remote_sdk_get_device_properties(void* camera, const uint32_t* codes, int32_t count, DeviceProperty* out, int32_t outSize, int32_t* outCount)
{
    Camera* c = camera;
    int k = 0;
    for (int i = 0; i < count && k < outSize; i++)
    {
        if (codes[i] == 0 || codes[i] >= PROPERTY_COUNT) continue;
        out[k].code = codes[i];
        out[k].type = c->type[codes[i]];
        out[k].value = c->value[codes[i]];
        k++;
    }
    *outCount = k;
    return ok();
}

EXPORT SonyResult sony_camera_remote_sdk_set_device_property(void* camera, uint32_t code, uint32_t type, uint64_t value)
{
    Camera* c = camera;
    int error = storeProperty(c, code, type, value);
    if (error) return fail(error, "cannot set this property");
    reportChanged(c, 1, &code);
    return ok();
}

EXPORT SonyResult sony_camera_remote_sdk_get_device_setting(void* camera, uint32_t key, int32_t* value)
{
    Camera* c = camera;
    if (key != SETTING_ENABLE_LIVE_VIEW) return fail(ERROR_GENERIC_NOT_FOUND, "unknown setting");
    *value = c->liveView;
    return ok();
}

EXPORT SonyResult sony_camera_remote_sdk_set_device_setting(void* camera, uint32_t key, int32_t value)
{
    Camera* c = camera;
    if (key != SETTING_ENABLE_LIVE_VIEW) return fail(ERROR_GENERIC_NOT_FOUND, "unknown setting");
    c->liveView = value;
    return ok();
}

// 9504 x 6336 RGB: red follows the exposure (the time the shutter was held, 10 ms a step), green rises across the
// columns, blue is 16 times the picture number plus one step every 64 rows.
static int writePicture(const char* path, int number, long exposureMs)
{
    FILE* f = fopen(path, "wb");
    if (!f) return 0;
    struct jpeg_compress_struct ci;
    struct jpeg_error_mgr errors;
    ci.err = jpeg_std_error(&errors);
    jpeg_create_compress(&ci);
    jpeg_stdio_dest(&ci, f);
    ci.image_width = WIDTH;
    ci.image_height = HEIGHT;
    ci.input_components = 3;
    ci.in_color_space = JCS_RGB;
    jpeg_set_defaults(&ci);
    jpeg_set_quality(&ci, 95, TRUE);
    for (int i = 0; i < 3; i++) ci.comp_info[i].h_samp_factor = ci.comp_info[i].v_samp_factor = 1;
    jpeg_start_compress(&ci, TRUE);
    unsigned char* row = malloc(WIDTH * 3);
    unsigned char red = exposureMs / 10 > 255 ? 255 : (unsigned char)(exposureMs / 10);
    for (int x = 0; x < WIDTH; x++)
    {
        row[3 * x] = red;
        row[3 * x + 1] = (unsigned char)(x * 255 / (WIDTH - 1));
    }
    for (int y = 0; y < HEIGHT; y++)
    {
        unsigned char blue = (unsigned char)(number * 16 + y / 64);
        for (int x = 0; x < WIDTH; x++) row[3 * x + 2] = blue;
        JSAMPROW r = row;
        jpeg_write_scanlines(&ci, &r, 1);
    }
    jpeg_finish_compress(&ci);
    jpeg_destroy_compress(&ci);
    free(row);
    fclose(f);
    return 1;
}

EXPORT SonyResult sony_camera_remote_sdk_shutter_button_down(void* camera)
{
    Camera* c = camera;
    if (!c->connected) return fail(ERROR_GENERIC_INVALID_PARAMETER, "camera not connected");
    clock_gettime(CLOCK_MONOTONIC, &c->shutterDown);
    c->shutterIsDown = 1;
    c->callbacks.on_warning(c, WARNING_EXPOSURE_STARTED);
    return ok();
}

EXPORT SonyResult sony_camera_remote_sdk_shutter_button_up(void* camera)
{
    Camera* c = camera;
    if (!c->shutterIsDown) return fail(ERROR_GENERIC_INVALID_PARAMETER, "shutter button is not down");
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    long exposureMs = (now.tv_sec - c->shutterDown.tv_sec) * 1000 + (now.tv_nsec - c->shutterDown.tv_nsec) / 1000000;
    c->shutterIsDown = 0;
    char path[1400];
    char16_t widePath[1400];
    int number = c->nextNumber++;
    snprintf(path, sizeof path, "%s/%s%05d.JPG", c->folder, c->prefix, number);
    if (!writePicture(path, number, exposureMs)) return fail(ERROR_GENERIC_INVALID_PARAMETER, "cannot write the picture");
    if (c->value[BATTERY_REMAIN] > 0)
    {
        uint32_t code = BATTERY_REMAIN;
        storeProperty(c, code, c->type[code], c->value[code] - 1);
        reportChanged(c, 1, &code);
    }
    toUtf16(path, widePath, 1400);
    c->callbacks.on_complete_download(c, widePath);
    return ok();
}

// The settings file holds one "code type value" line per property.
EXPORT SonyResult sony_camera_remote_sdk_download_settings_file(void* camera, const char16_t* folder, const char16_t* fileName)
{
    Camera* c = camera;
    char folder8[1024], name8[512], path[1600];
    char16_t widePath[1600];
    toUtf8(folder, folder8, sizeof folder8);
    toUtf8(fileName, name8, sizeof name8);
    snprintf(path, sizeof path, "%s/%s", folder8, name8);
    FILE* f = fopen(path, "w");
    if (!f) return fail(ERROR_GENERIC_INVALID_PARAMETER, "cannot write the settings file");
    for (int p = 1; p < PROPERTY_COUNT; p++) fprintf(f, "%d %u %llu\n", p, c->type[p], (unsigned long long)c->value[p]);
    fclose(f);
    toUtf16(path, widePath, 1600);
    c->callbacks.on_complete_download(c, widePath);
    return ok();
}

EXPORT SonyResult sony_camera_remote_sdk_upload_settings_file(void* camera, const char16_t* fullPath)
{
    Camera* c = camera;
    char path[1600];
    toUtf8(fullPath, path, sizeof path);
    FILE* f = fopen(path, "r");
    if (!f) return fail(ERROR_GENERIC_NOT_FOUND, "no such settings file");
    unsigned code, type;
    unsigned long long value;
    int error = ERROR_NONE;
    while (!error && fscanf(f, "%u %u %llu", &code, &type, &value) == 3) error = storeProperty(c, code, type, value);
    fclose(f);
    if (error) return fail(error, "bad line in the settings file");
    reportAllChanged(c);
    return ok();
}
