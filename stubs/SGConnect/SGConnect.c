// Stand-in for the native connection library SGConnect: opens nothing, lists the serial ports that the devices file (env SGCORE_DEVICES) names.
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <ctype.h>

int Init(void) { return 1; }

int Dispose(void) { return 1; }

// Copies the value of "key" in the object text [obj, end) into val (a string without its quotes, or a literal); 0 if absent.
static int Field(const char* obj, const char* end, const char* key, char* val, int size)
{
    char pattern[32];
    snprintf(pattern, sizeof pattern, "\"%s\"", key);
    size_t len = strlen(pattern);
    for (const char* p = obj; p + len <= end; p++)
    {
        if (strncmp(p, pattern, len) != 0) continue;
        p += len;
        while (p < end && (isspace((unsigned char)*p) || *p == ':')) p++;
        int quoted = (p < end && *p == '"');
        if (quoted) p++;
        int n = 0;
        while (p < end && n < size - 1 && (quoted ? *p != '"' : (*p != ',' && *p != '}' && !isspace((unsigned char)*p)))) val[n++] = *p++;
        val[n] = 0;
        return 1;
    }
    return 0;
}

// Writes the ports of the devices as "COM3;USB Serial Device@COM5;Standard Serial over Bluetooth link" into out (4096 chars):
// USB ports of connected devices, and with withBT (a 4-byte bool) the Bluetooth serial ports. Returns 1.
int GetPortInfo(int withBT, char* out)
{
    out[0] = 0;
    const char* path = getenv("SGCORE_DEVICES");
    FILE* f = path ? fopen(path, "rb") : NULL;
    if (!f) return 1;
    static char text[1 << 20];
    size_t n = fread(text, 1, sizeof text - 1, f);
    fclose(f);
    text[n] = 0;

    int depth = 0, inString = 0;
    const char* start = NULL;
    for (const char* p = text; *p; p++)
    {
        if (inString) { if (*p == '\\' && p[1]) p++; else if (*p == '"') inString = 0; continue; }
        if (*p == '"') inString = 1;
        else if (*p == '{' && ++depth == 2) start = p;
        else if (*p == '}' && depth-- == 2)
        {
            // one device entry: {"port": .., "connection": .., "connected": ..}
            char port[64], conn[64] = "", connected[16] = "true", kind[64] = "";
            if (!Field(start, p, "port", port, sizeof port) || !port[0]) continue;
            Field(start, p, "connection", conn, sizeof conn);
            Field(start, p, "connected", connected, sizeof connected);
            int k = 0;
            for (char* c = conn; *c; c++) if (*c != ' ') kind[k++] = (char)tolower((unsigned char)*c);
            kind[k] = 0;
            const char* what = NULL;
            if (strcmp(kind, "ble") == 0) continue;
            if (strcmp(kind, "bluetoothserial") == 0) { if (withBT) what = "Standard Serial over Bluetooth link"; }
            else if (strcmp(connected, "false") != 0) what = "USB Serial Device";
            if (what && strlen(out) + strlen(port) + strlen(what) + 3 < 4096)
                sprintf(out + strlen(out), "%s%s;%s", out[0] ? "@" : "", port, what);
        }
    }
    return 1;
}
