/*
 * Stand-in for the cloud player's native render plugin: it builds the 8K sphere and field-of-view tile
 * meshes, and keeps the video surfaces that the render events create, stamp and shut down. Surface and
 * texture handles are plain numbers; nothing is decoded or drawn.
 */
#include <math.h>
#include <stdint.h>
#include <string.h>
#include <time.h>

#define SPHERE_STEP 5.0
#define TILE_STEP 22.5
#define TILE_COLUMNS 16
#define SLOT_COLUMNS 6
#define SLOT_ROWS 3

enum { EVENT_INITIALIZE, EVENT_SHUTDOWN, EVENT_UPDATE, EVENT_UPDATE_FOV };

typedef struct
{
    intptr_t surface;
    intptr_t texture;
    int textureId;
    int width;
    int height;
    int64_t timestamp;
} Surface;

static Surface media, sphere, fov;
static intptr_t lastHandle = 0x7f000000;
static int fovExtOES;
static int fovVertexCount;

static void on_event(Surface *s, int event)
{
    struct timespec now;
    switch (event)
    {
    case EVENT_INITIALIZE:
        s->surface = ++lastHandle;
        s->texture = ++lastHandle;
        break;
    case EVENT_UPDATE:
    case EVENT_UPDATE_FOV:
        clock_gettime(CLOCK_MONOTONIC, &now);
        s->timestamp = (int64_t)now.tv_sec * 1000000000 + now.tv_nsec;
        break;
    case EVENT_SHUTDOWN:
        memset(s, 0, sizeof *s);
        break;
    }
}

static void media_event(int event) { on_event(&media, event); }
static void sphere_event(int event) { on_event(&sphere, event - 32); }
static void fov_event(int event) { on_event(&fov, event - 64); }

void Unity_Media_Surface_Init(void) { memset(&media, 0, sizeof media); }
void Unity_Media_Surface_SetTextureId(int id) { media.textureId = id; }
void Unity_Media_Surface_SetTextureParms(int width, int height) { media.width = width; media.height = height; }
intptr_t Unity_Media_Spere_Surface_GetObject(void) { return media.surface; }
intptr_t Unity_Media_Spere_Surface_GetNativeTexture(void) { return media.texture; }
void (*Unity_Media_Surface_Plugin_EventCallback(void))(int) { return media_event; }

void Dssr_Native_Sphere_Plugin_Init(void) { memset(&sphere, 0, sizeof sphere); }
intptr_t Dssr_Native_Sphere_Plugin_GetObject(void) { return sphere.surface; }
intptr_t Dssr_Native_Sphere_Plugin_GetNativeExtTextureId(void) { return sphere.texture; }
int64_t Dssr_Native_Sphere_Plugin_GetTimeStamp(void) { return sphere.timestamp; }
void (*Dssr_Native_Sphere_Plugin_EventCallback(void))(int) { return sphere_event; }

void Dssr_Native_Fov_Plugin_Init(void) { memset(&fov, 0, sizeof fov); }
intptr_t Dssr_Native_Fov_Plugin_GetObject(void) { return fov.surface; }
intptr_t Dssr_Native_Fov_Plugin_GetNativeExtTextureId(void) { return fov.texture; }
int64_t Dssr_Native_Fov_Plugin_GetTimeStamp(void) { return fov.timestamp; }
void (*Dssr_Native_Fov_Plugin_EventCallback(void))(int) { return fov_event; }

/* A point of the unit sphere at a longitude and latitude in degrees. */
static void sphere_point(double lon, double lat, float *v)
{
    double lonRad = lon * M_PI / 180.0, latRad = lat * M_PI / 180.0;
    v[0] = (float)(cos(latRad) * sin(lonRad));
    v[1] = (float)sin(latRad);
    v[2] = (float)(cos(latRad) * cos(lonRad));
}

/*
 * Writes the quad from (lon0, lat0) to (lon1, lat1) as two triangles of their own six vertices, starting
 * at vertex n, with uv (u0, v0) at the first corner and (u1, v1) at the opposite one; normals, when
 * given, point inward. Returns the next vertex.
 */
static int write_quad(int n, double lon0, double lat0, double lon1, double lat1, float u0, float v0, float u1, float v1,
                      float *vertices, float *normals, float *uvs, int *triangles)
{
    static const int corners[6][2] = { {0, 0}, {1, 0}, {1, 1}, {0, 0}, {1, 1}, {0, 1} };
    for (int i = 0; i < 6; i++, n++)
    {
        int x = corners[i][0], y = corners[i][1];
        sphere_point(x ? lon1 : lon0, y ? lat1 : lat0, vertices + 3 * n);
        if (normals)
        {
            for (int k = 0; k < 3; k++)
                normals[3 * n + k] = -vertices[3 * n + k];
        }
        uvs[2 * n] = x ? u1 : u0;
        uvs[2 * n + 1] = y ? v1 : v0;
        triangles[n] = n;
    }
    return n;
}

static float flip(float v, int extOES) { return extOES ? 1.0f - v : v; }

void initSphereMesh(float *vertices, float *normals, float *uvs, int *triangles, int extOES)
{
    int n = 0;
    for (int row = 0; row < 180 / SPHERE_STEP; row++)
    {
        double lat0 = 90.0 - row * SPHERE_STEP, lat1 = lat0 - SPHERE_STEP;
        for (int column = 0; column < 360 / SPHERE_STEP; column++)
        {
            double lon0 = column * SPHERE_STEP, lon1 = lon0 + SPHERE_STEP;
            n = write_quad(n, lon0, lat0, lon1, lat1, (float)(lon0 / 360.0), flip((float)((lat0 + 90.0) / 180.0), extOES),
                           (float)(lon1 / 360.0), flip((float)((lat1 + 90.0) / 180.0), extOES), vertices, normals, uvs, triangles);
        }
    }
}

void initFovMesh(int extOES) { fovExtOES = extOES; fovVertexCount = 0; }
void deallocFovMesh(void) { fovVertexCount = 0; }
int getVertexCount(void) { return fovVertexCount; }

/*
 * Each byte with bit 7 set names a tile (row * 16 + column) of 22.5-degree tiles; its position in the
 * array is the slot of the 6 x 3 tile texture that holds its picture.
 */
void updateFov(const unsigned char *tiles, int len, float *vertices, float *uvs, int *triangles)
{
    int n = 0;
    for (int slot = 0; slot < len; slot++)
    {
        if (!(tiles[slot] & 0x80))
            continue;
        int tile = tiles[slot] & 0x7f, row = tile / TILE_COLUMNS, column = tile % TILE_COLUMNS;
        double lat0 = 90.0 - row * TILE_STEP, lon0 = column * TILE_STEP;
        float u0 = (float)(slot % SLOT_COLUMNS) / SLOT_COLUMNS, v0 = 1.0f - (float)(slot / SLOT_COLUMNS) / SLOT_ROWS;
        n = write_quad(n, lon0, lat0, lon0 + TILE_STEP, lat0 - TILE_STEP, u0, flip(v0, fovExtOES),
                       u0 + 1.0f / SLOT_COLUMNS, flip(v0 - 1.0f / SLOT_ROWS, fovExtOES), vertices, NULL, uvs, triangles);
    }
    fovVertexCount = n;
}
